/*
 * Decides whether a ball landing spot counts as on a green, using feet coordinates relative to a
 * fixed ball origin. The feet-based check decides by game type and practice-area settings. Listed
 * game types always answer false, fairway mode inverts the DogTargetHelper result and
 * practice-green mode always answers true. Otherwise CheckIsHit raycasts down onto the range and
 * tests texture alpha at the hit. Init must run before the feet-based check or CheckIsHit, since
 * both read the injected models. The Vector3 overload hands the decision to CameraFairwayDetect
 * through a callback.
 */
using DigitalOpus.MB.Core;
using UnityEngine;

public class GreensDetectService : MonoBehaviour
{
    [SerializeField] private float _detectHeight;
    [SerializeField] private Vector3 _ballZeroPos = new Vector3(118.5399f, 0.06167692f, 0.0f);
    [SerializeField] private CameraFairwayDetect _fairwayDetect;
    [SerializeField] private DogTargetHelper _dogTargetHelper;
    
    private Ray _lastRay;
    private CGameManager _cGameManager;
    private GameTypeModel _gameTypeModel;
    private GameUIHolder _gameUiHolder;

    /// <summary>
    /// Offset and divisor, in metres, that map world x/z into coordinates relative to the dog
    /// target.
    /// </summary>
    private const float DogTargetXZeroPos = -64.34f;
    private const float DogTargetSize = 365.76f;

    public void Init(CGameManager cGameManager, GameTypeModel gameTypeModel, GameUIHolder gameUiHolder)
    {
        _cGameManager = cGameManager;
        _gameTypeModel = gameTypeModel;
        _gameUiHolder = gameUiHolder;
    }

    public void CheckIsGreen(Vector3 pos, System.Action<bool> callback)
    {
        _fairwayDetect.Detect(pos, callback);
    }

    public bool CheckIsGreen(double posXfeet, double posZfeet)
    {
        var type = _gameTypeModel.CurrentGameType;

        if (type == GameTypeModel.GAME_RULES_TYPE.BagMapping ||
            type == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix ||
            type == GameTypeModel.GAME_RULES_TYPE.Bullseye ||
            type == GameTypeModel.GAME_RULES_TYPE.ClosestToPin ||
            type == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            return false;
        }
        if (_gameUiHolder.PracticeAreaSettingsView.IsFairwayEnabled)
        {
            var posMeters = ConvertFromFeetToMeters(posXfeet, posZfeet);
            var relativePos = ConvertToRelativePos(posMeters);
            // In fairway mode, a target hit means not green, so the result is negated. CheckIsHit
            // in the same mode returns it un-negated.
            return !_dogTargetHelper.CheckTarget(relativePos.x, relativePos.y);
        }
        if (_gameUiHolder.PracticeAreaSettingsView.IsPracticeGreenEnabled)
        {
            return true;
        }

        return CheckIsHit(ConvertFromFeetToMeters(posXfeet, posZfeet));
    }

    public bool CheckIsHit(Vector3 pos)
    {
        if (_gameUiHolder.PracticeAreaSettingsView.IsFairwayEnabled)
        {
            var relativePos = ConvertToRelativePos(pos);
            return _dogTargetHelper.CheckTarget(relativePos.x, relativePos.y);
        }
        
        // The ray starts at _detectHeight and reaches only 3 units down, on the "Driving Range
        // Environment" layer. Surfaces below _detectHeight - 3 are missed.
        _lastRay = new Ray(new Vector3(pos.x, _detectHeight, pos.z), Vector3.down);
        if (Physics.Raycast(_lastRay, out var hitInfo, 3f, LayerMask.GetMask("Driving Range Environment")))
        {
            var mr = hitInfo.transform.gameObject.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                Texture2D tex = mr.material.GetTexture("_MainTex") as Texture2D;
                if (tex == null)
                {
                    return false;
                }
                int pixelUVx = Mathf.RoundToInt(tex.width * hitInfo.textureCoord.x);
                int pixelUVy = Mathf.RoundToInt(tex.height * hitInfo.textureCoord.y);
                // A hit is green only where the texel's alpha is near 1. Example: UV (0.5, 0.25)
                // on a 512x512 texture samples pixel (256, 128).
                if (tex.GetPixel(pixelUVx, pixelUVy).a.NearEquals(1f, 4))
                {
                    return true;
                }
            }
        }
        
        return false;
    }

    private Vector3 ConvertFromFeetToMeters(double posXfeet, double posZfeet)
    {
        // Converts feet to metres and offsets from _ballZeroPos. For example, (100, 10) feet adds
        // (30.48, 0, 3.048).
        return _ballZeroPos + new Vector3((float) posXfeet * 0.3048f, 0f, (float) posZfeet * 0.3048f);
    }

    public Vector2 ConvertToRelativePos(Vector3 posMeters)
    {
        // Only x is shifted by the target origin, and z is used as is.
        var relativeXt = (posMeters.x - DogTargetXZeroPos) / DogTargetSize;
        var relativeZt = posMeters.z / DogTargetSize;
        return new Vector2(relativeXt, relativeZt);
    }
}
