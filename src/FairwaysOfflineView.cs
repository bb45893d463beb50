/*
 * Draws the dog-leg target on a UI image by writing shader parameters into the image's material.
 * Lengths are divided by FieldSize so the shader gets fractions of the field. Awake caches the
 * material, so SetDogTargetParams must not run before it, and Show only toggles the image's
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main Practice Only Offline Fairways Mode UI
/// </summary>
public class FairwaysOfflineView : MonoBehaviour
{
    #region Inspector Fields

    [SerializeField] private Image _dogTargetImage;

    #endregion

    #region Private Fields

    private Material _dogTargetMat;

    // field scale factor:
    private const float FieldSize = 365.76f;

    private const float DistanceToLowerThreshold = 68.58f;
    private const float WidthDistanceFactor = 0.7f;
    private const float WidthDistanceAddedFactor = 0.2f;
    private const float AngleOffsetDegrees = 0.001f;
    private const float AngleCenterPointSize1 = 0.025f;
    private const float AngleCenterPointSize2 = 0.01f;
    private const float MetricVerticalLimit = 0.1f;
    private const float YardsVerticalLimit = 0.015750896f;

    private const string DogTargetDistance = "_Distance";
    private const string DogTargetWidth = "_Width";
    private const string FirstBoneLength = "_FirsBoneLength";
    private const string AngleDegrees = "_Angle";
    private const string BorderTextureWidth = "_BorderTextureWidth";
    private const string TargetVerticalLimit = "_TargetVerticalLimit";
    private const string CenterPointSize1 = "_CenterPointSize1";
    private const string CenterPointSize2 = "_CenterPointSize2";

    #endregion

    #region Unity lifecycle

    private void Awake()
    {
        _dogTargetMat = _dogTargetImage.material;
    }

    #endregion

    #region Public Methods

    public void Show(bool show)
    {
        _dogTargetImage.gameObject.SetActive(show);
    }

    public void SetDogTargetParams(float width, float distanceToDogLegBend, float angleDegrees)
    {
        // The border width is stored on the material as a fraction and is scaled back up here so
        // it can be subtracted from the first leg length.
        var borderTextureWidthMeters = _dogTargetMat.GetFloat(BorderTextureWidth) * FieldSize;
        _dogTargetMat.SetFloat(DogTargetWidth, width / FieldSize);
        // The lower edge moves closer as the target widens: width 20 gives (68.58 - 14) / 365.76,
        // about 0.149.
        _dogTargetMat.SetFloat(DogTargetDistance, (DistanceToLowerThreshold - width * WidthDistanceFactor) / FieldSize);
        // With the offset, the shader gets 0.001 rather than exactly 0 for a straight fairway.
        _dogTargetMat.SetFloat(AngleDegrees, angleDegrees + AngleOffsetDegrees);
        _dogTargetMat.SetFloat(FirstBoneLength, (distanceToDogLegBend - DistanceToLowerThreshold + 
                                  (width * WidthDistanceAddedFactor) - borderTextureWidthMeters) / FieldSize);

        // The vertical limit follows whether UnitsConverter reports metric units, matching the
        // display units in which width and distance arrive here.
        _dogTargetMat.SetFloat(TargetVerticalLimit, UnitsConverter.Instance.IsMetricsEnabled ? MetricVerticalLimit : YardsVerticalLimit);
        
        // A straight target zeroes both center point sizes and returns early; any bend sets them
        // to the fixed sizes below.
        if (angleDegrees.NearEquals(0f))
        {
            _dogTargetMat.SetFloat(CenterPointSize1, 0f);
            _dogTargetMat.SetFloat(CenterPointSize2, 0f);
            return;
        }

        _dogTargetMat.SetFloat(CenterPointSize1, AngleCenterPointSize1);
        _dogTargetMat.SetFloat(CenterPointSize2, AngleCenterPointSize2);
    }

    #endregion
}
