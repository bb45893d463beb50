/// <summary>
/// Manages golf balls in the simulation through a shared BallModel. CreateNewBall asks the
/// simulation for a ball, resets the landed flag and points the camera at the new ball.
/// ClearAllBalls destroys each previous ball and hands it to BallService, and removes null entries
/// directly; its loop ends only if that service call shrinks PreviousBalls. It then destroys the
/// current ball and empties the list. LockShot and UnlockShot set and clear the simulation's lock
/// flag.
/// </summary>
public class BallController {
    private CSimulationManager _simulationManager;
    private CGolfCamera _golfCameraManager;
    private BallModel _ballModel;
    private BallService _ballService;
    private TracerManager _tracerManager;

    public BallController(BallModel ballModel, CSimulationManager simulationManager, CGolfCamera golfCameraManager, BallService ballService, TracerManager tracerManager) {
        _simulationManager = simulationManager;
        _golfCameraManager = golfCameraManager;
        _ballModel = ballModel;
        _ballService = ballService;
        _tracerManager = tracerManager;
    }

    public void CreateNewBall() {
        _ballModel.CurrentBall = _simulationManager.GetNewBall();
        _ballModel.BallHasLanded = false;
        _golfCameraManager.SetTarget(_ballModel.CurrentBall);
    }

    public void ClearAllBalls() {
        while(_ballModel.PreviousBalls.Count > 0) {
            if(_ballModel.PreviousBalls[0] != null) {
                _simulationManager.DestroyBall(_ballModel.PreviousBalls[0]);
                _ballService.RemovePrevBall(_ballModel.PreviousBalls[0]);
            } else {
                _ballModel.PreviousBalls.RemoveAt(0);
            }
        }
        _simulationManager.DestroyBall(_ballModel.CurrentBall);
        _ballModel.CurrentBall = null;
        _ballModel.PreviousBalls.Clear();
    }

    public void LockShot() {
        _simulationManager.IsLocked = true;
    }

    public void UnlockShot() {
        _simulationManager.IsLocked = false;
    }
}
