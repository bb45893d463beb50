/*
 * Sends whether the ball's position counts as a hit on the greens to the receiver given in Init.
 */
using UnityEngine;

public class PracticeGreensTargetView : MonoBehaviour
{
    private ITargetHitResultReceiver _hitResultReceiver;
    private GreensDetectService _detectService;

    public void Remove()
    {
        _hitResultReceiver = null;
        Destroy(gameObject);
    }

    public void Init(ITargetHitResultReceiver hitResultReceiver)
    {
        _hitResultReceiver = hitResultReceiver;
    }

    public void CheckBall(Transform ballTrans)
    {
        if (_detectService == null)
        {
            // Finds the detect service on the first check and caches it. While the scene has no
            // such service, each check does nothing.
            _detectService = FindObjectOfType(typeof(GreensDetectService)) as GreensDetectService;
        }

        if (_detectService != null) {
            // Init must run before this point, since the receiver is used without a null check,
            // and Remove clears it.
            _hitResultReceiver.SetBallHitResult(_detectService.CheckIsHit(ballTrans.position));
        }
    }
}
