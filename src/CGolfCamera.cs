using UnityEngine;

/// <summary>
/// The range camera. It starts at the player's view from the tee and, while a behaviour is set,
/// lets that behaviour move it around the target ball every frame.
/// </summary>
public class CGolfCamera : MonoBehaviour
{
    public enum CAMERA_BEHAVIOR
    {
        CAMERA_45_DEGREES,
        CAMERA_STATIC_USER_PERSPECTIVE,
        CAMERA_FOLLOW_BEHIND_BALL,
        CAMERA_LAND_DYNAMIC
    }

    private FlightsModel _flightsModel;
    private CBall _target;
    private Vector3 _userPosition;
    private Quaternion _userRotation;
    private IBehaviorInterface _behavior;
    private CBehavior45DegreesZoom _behavior45Degrees;
    private CBehaviorFollowBehind _behaviorFollowBehind;
    private CBehaviorDynamic _behaviorDynamic;
    private CBehaviorStaticDownrange _behaviorStaticDownrange;

    public void Init(FlightsModel flightsModel)
    {
        _flightsModel = flightsModel;
        _userPosition = transform.position;
        _userRotation = transform.rotation;
        _behavior45Degrees = new CBehavior45DegreesZoom(transform);
        _behaviorFollowBehind = new CBehaviorFollowBehind(transform);
        _behaviorDynamic = new CBehaviorDynamic(transform);
        _behaviorStaticDownrange = new CBehaviorStaticDownrange(transform);
    }

    public void SetTarget(CBall ball)
    {
        _target = ball;
        _behavior?.Init(_target, _flightsModel);
    }

    /// <summary>
    /// Setting the behaviour already in use changes nothing, so it may be called every frame. The
    /// static user perspective puts the camera back at the player's view and holds it there.
    /// </summary>
    public void SetCameraBehavior(CAMERA_BEHAVIOR behavior)
    {
        switch (behavior)
        {
            case CAMERA_BEHAVIOR.CAMERA_45_DEGREES:
                Use(_behavior45Degrees);
                break;
            case CAMERA_BEHAVIOR.CAMERA_FOLLOW_BEHIND_BALL:
                Use(_behaviorFollowBehind);
                break;
            case CAMERA_BEHAVIOR.CAMERA_LAND_DYNAMIC:
                Use(_behaviorDynamic);
                break;
            default:
                _behavior = null;
                transform.position = _userPosition;
                transform.rotation = _userRotation;
                break;
        }
    }

    /// <summary>
    /// Cuts to a static camera on the ground behind where the ball will stop.
    /// </summary>
    public void SetBehaviorStaticCutBehindBall(bool lookAtTarget, Vector3 ballRestPosition)
    {
        _behaviorStaticDownrange.SetInitialPosition(ballRestPosition);
        _behaviorStaticDownrange.SetLookAtTarget(lookAtTarget);
        Use(_behaviorStaticDownrange);
    }

    private void Use(IBehaviorInterface behavior)
    {
        if (_behavior == behavior)
        {
            return;
        }
        _behavior = behavior;
        _behavior.Init(_target, _flightsModel);
    }

    private void LateUpdate()
    {
        _behavior?.CameraUpdate();
    }
}
