/*
 * Switches the 3D course between its normal and fairways versions and shapes the dog-leg target
 * through the target mesh's material. ShowFairways and ShowRoughGameField swap the two field
 * objects. SetDogTargetParams writes meter values as fractions of MaxDistance and moves the flag
 * column, and the wedge-matrix methods reuse the same material with another texture. Awake caches
 * the material, so the setters must not run before it.
 */
using UnityEngine;

public class GolfFieldFairwaysView : MonoBehaviour
{
    #region Inspector Fields
    
    [SerializeField] private GameObject _golfFieldNormal;
    [SerializeField] private GameObject _golfFieldFairways;
    [SerializeField] private GameObject _dogTarget;
    [SerializeField] private GameObject _dogTargetColumn;
    [SerializeField] private Texture2D _wedgeMatrixTexture;

    #endregion
    
    #region Private Fields
    
    private Material _dogTargetMat;

    // field scale factor:
    private const float MaxDistance = 365.76f;

    private const float DistanceToLowerThreshold = 68.58f;
    private const float WidthDistanceAddedFactor = 0.2f;
    private const float AngleOffsetDegrees = 0.001f;
    private const float DogTargetColumnZeroPosZ = -178.7f;

    private const string Albedo = "_MainTex";
    private const string DogTargetDistance = "_Distance";
    private const string DogTargetWidth = "_Width";
    private const string FirstBoneLength = "_FirsBoneLength";
    private const string AngleDegrees = "_Angle";
    private const string BorderTextureWidth = "_BorderTextureWidth";
    private const string TargetVerticalLimit = "_TargetVerticalLimit";

    #endregion
    
    #region Unity lifecycle
    
    private void Awake()
    {
        _dogTargetMat = _dogTarget.GetComponent<MeshRenderer>().material;
    }
    
    #endregion
    
    #region Public Methods
    
    public void ShowFairways(bool show, bool showFlag = false)
    {
        _golfFieldNormal.SetActive(!show);
        _golfFieldFairways.SetActive(show);
        _dogTarget.SetActive(show);
        // The column follows showFlag alone, so calling this after SetDogTargetParams replaces the
        // angle-based visibility set there.
        _dogTargetColumn.SetActive(showFlag);
    }
    
    /// <summary>
    /// Unlike ShowFairways, this leaves the dog target and its column as they are.
    /// </summary>
    public void ShowRoughGameField(bool show)
    {
        _golfFieldNormal.SetActive(!show);
        _golfFieldFairways.SetActive(show);
    }

    public void ShowWedgeMatrix(bool show)
    {
        // Shows or hides the fairways field; the dog-leg target stays hidden.
        ShowFairways(show);
        _dogTarget.SetActive(false);
    }

    public void SetDogTargetParams(float widthMeters, float distanceToDogLegBendMeters, float angleDegrees)
    {
        var borderTextureWidthMeters = _dogTargetMat.GetFloat(BorderTextureWidth) * MaxDistance;
        _dogTargetMat.SetFloat(DogTargetWidth, widthMeters / MaxDistance);
        // Same width-dependent lower edge as the offline panel: 18.288 m gives (68.58 - 12.8016) /
        // 365.76, about 0.1525.
        _dogTargetMat.SetFloat(DogTargetDistance, (DistanceToLowerThreshold - widthMeters * 0.7f) / MaxDistance);
        _dogTargetMat.SetFloat(AngleDegrees, angleDegrees + AngleOffsetDegrees);
        _dogTargetMat.SetFloat(FirstBoneLength, (distanceToDogLegBendMeters - DistanceToLowerThreshold
                                  + (widthMeters * WidthDistanceAddedFactor) - borderTextureWidthMeters) / MaxDistance);

        _dogTargetColumn.SetActive(!angleDegrees.NearEquals(0f));
        // The column is placed at the bend, with z equal to -178.7 plus the distance, so 182.88 m
        // puts it at about 4.18.
        _dogTargetColumn.transform.localPosition = new Vector3(_dogTargetColumn.transform.localPosition.x, 
            _dogTargetColumn.transform.localPosition.y, DogTargetColumnZeroPosZ + distanceToDogLegBendMeters);
    }

    public void SetWedgeMatrixParams(float widthMeters, float lengthMeters)
    {
        // The main texture is swapped for the wedge texture, the distance is zeroed, and the angle
        // is only the offset, so the target is drawn straight.
        _dogTargetMat.SetTexture(Albedo, _wedgeMatrixTexture);
        _dogTargetMat.SetFloat(DogTargetWidth, widthMeters / MaxDistance);
        _dogTargetMat.SetFloat(DogTargetDistance, 0f);
        _dogTargetMat.SetFloat(AngleDegrees, AngleOffsetDegrees);
        _dogTargetMat.SetFloat(TargetVerticalLimit, 0.45f);
    }
#endregion
}
