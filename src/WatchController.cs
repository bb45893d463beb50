/*
 * Drives the watching of one shot one call at a time: WatchShot returns false until the shot is
 * fully watched, then returns true. On the first call after the simulation completes, it saves
 * carry and rest positions into the latest flight and, for a logged-in user, into the stored shot.
 * While the ball flies, the follow-behind camera waits before the camera behaviour is applied.
 * Landing marks the ball model, and completion shows result panels until the watch-ball timer
 * ends. Two flags carry this progress between calls.
 */
using System;

public class WatchController
{
	#region private members

    private CGolfCamera _golfCamera;
    private CameraModel _cameraModel;
    private GameTypeModel _gameTypeModel;
    private BallModel _ballModel;
    private PanelFade _panelFade;
    private TimerModel _timerModel;
    private LeaderboardMenuView _leaderboardMenuView;
    private DistanceLineManager _distanceLineManager;
    private GameModel _gameModel;
    private ClubDataView _clubDataView;
    private CSimulationManager _simulationManager;
    private FlightsModel _flightDataStorage;
    private BallService _ballService;
    private TeeModel _teeModel;
    private ClosestToPinGameType _closestToPinGameType;
    private LongDriveGameType _longDriveGameType;
    private TargetPracticeGameType _targetPracticeGameType;

    /// <summary>
    /// Set once the current shot's positions are saved, so later calls after completion don't save
    /// again. It is cleared when WatchShot returns true.
    /// </summary>
    private bool _shotValuesWasSaved;
    /// <summary>
    /// False while the pre-follow delay runs. Once it is true, mid-flight calls update the camera
    /// instead of ticking the delay.
    /// </summary>
    private bool _waitToWatchBallEnded;
    #endregion

    public WatchController(CGolfCamera golfCamera, CameraModel cameraModel, GameTypeModel gameTypeModel, 
        BallModel ballModel, PanelFade panelFade, TimerModel timerModel,
        LeaderboardMenuView leaderboardMenuView, DistanceLineManager distanceLineManager, GameModel gameModel,
        ClubDataView clubDataView, CSimulationManager simulationManager, FlightsModel flightDataStorage,
        BallService ballService, TeeModel teeModel)
    {
        _golfCamera = golfCamera;
        _cameraModel = cameraModel;
        _gameTypeModel = gameTypeModel;
        _ballModel = ballModel;
        _panelFade = panelFade;
        _timerModel = timerModel;
        _leaderboardMenuView = leaderboardMenuView;
        _distanceLineManager = distanceLineManager;
        _gameModel = gameModel;
        _clubDataView = clubDataView;
        _simulationManager = simulationManager;
        _flightDataStorage = flightDataStorage;
        _ballService = ballService;
        _teeModel = teeModel;

        // Defaults the delegate to WatchShot. The settable property lets a caller swap in another
        // check.
        WatchShotDelegate = WatchShot;
    }

    public Func<bool> WatchShotDelegate { get; set; }

    public bool WatchShot()
    {
        // Saving is skipped during replay, but a replay still runs the completion steps below.
        if (!_gameModel.IsReplay && _simulationManager.isSimulationComplete && !_shotValuesWasSaved)
        {
            TFlightData flightData = _flightDataStorage.GetMostRecentFlight();

            // The carry point comes from the flight data, while the total position is the ball's
            // transform position, read once the simulation has completed.
            var carryPos = _ballService.GetRelativeBallPos(flightData.carryPoint.location);
            var totalPos = _ballService.GetRelativeBallPos(_ballModel.CurrentBall.transform.position);

            flightData.carryPosX = carryPos.x;
            flightData.carryPosY = carryPos.y;

            flightData.totalPosX = totalPos.x;
            flightData.totalPosY = totalPos.y;

            if (LoginManager.IsUserLoggedIn)
            {
                var lastShotFromCurrentActivity = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();

                lastShotFromCurrentActivity.CarryPosX = carryPos.x;
                lastShotFromCurrentActivity.CarryPosY = carryPos.y;

                lastShotFromCurrentActivity.TotalPosX = totalPos.x;
                lastShotFromCurrentActivity.TotalPosY = totalPos.y;
                lastShotFromCurrentActivity.IsDirty = true;

                DatabaseManager.InsertOrUpdate(lastShotFromCurrentActivity);
            }

            _shotValuesWasSaved = true;

            flightData.IsClubDataComplete = true;
            _clubDataView.UpdateFlightData();

            AppLog.Log("+++++++ DALVIREL CLUB DATA ++++++++");
            AppLog.Log($"Angle of Attack: { flightData.attackAngle:F2}");
            AppLog.Log($"Clubhead Speed: { flightData.clubSpeed:F2}");
            AppLog.Log($"Face To Path: { flightData.faceAngle:F2}");
            AppLog.Log($"Swing Path: { flightData.swingPath :F2}");
            AppLog.Log($"Dynamic Loft: { flightData.dynamicLoft :F2}");
            AppLog.Log("+++++++ END ++++++++");
        }

        // This check comes after the save, so the first completed call both saves the values and
        // starts ticking the result timer. Clearing both flags on finish lets the next shot save
        // and wait again.
        if (_simulationManager.isSimulationComplete)
        {
            if (ProcessWatchShot_IsSimulationComplete())
            {
                _shotValuesWasSaved = false;
                _waitToWatchBallEnded = false;
                return true;
            }
        } else
        {
            // Landing is recorded only once, since BallHasLanded stays true after it is set, and
            // IgnoreBallLand suppresses it. A call that records the landing does not update the
            // camera.
            if (_ballModel.CurrentBall.hasBallLanded && !_ballModel.BallHasLanded && !_cameraModel.IgnoreBallLand)
            {
                ProcessWatchShot_BallHasLanded();
            }
            else
            {
                if (_ballModel.CurrentBall.GetTrajectory() != null && _ballModel.CurrentBall.GetTrajectory().IsMidFlight)
                {
                    if (_waitToWatchBallEnded)
                    {
                        ProcessWatchShot_BallIsMidFlight();
                    } else
                    {
                        ProcessWatchShot_WaitBeforeFollowing();
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only the follow-behind behaviour waits, and any other behaviour ends the wait at once. The
    /// timer ticks once per call and is reset when done, so each shot waits the full duration
    /// again.
    /// </summary>
    private void ProcessWatchShot_WaitBeforeFollowing()
    {
        if (_cameraModel.CameraBehaviour != CGolfCamera.CAMERA_BEHAVIOR.CAMERA_FOLLOW_BEHIND_BALL)
        {
            _waitToWatchBallEnded = true;
            return;
        }

        _timerModel.KtWaitBeforeFollowing.UpdateDeltaTime();

        if (_timerModel.KtWaitBeforeFollowing.isDone)
        {
            _timerModel.KtWaitBeforeFollowing.Reset();
            _waitToWatchBallEnded = true;
            return;
        }

        _waitToWatchBallEnded = false;
    }

    /// <summary>
    /// In closest to pin, the land-dynamic behaviour is replaced by a static cut behind the ball,
    /// aimed at the trajectory's end position. Every other case applies the chosen behaviour on
    /// each call.
    /// </summary>
    private void ProcessWatchShot_BallIsMidFlight()
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin)
        {
            if (_cameraModel.CameraBehaviour == CGolfCamera.CAMERA_BEHAVIOR.CAMERA_LAND_DYNAMIC)
            {
                _golfCamera.SetBehaviorStaticCutBehindBall(false, _ballModel.CurrentBall.GetTrajectory().EndPosition);
            }
            else
            {
                _golfCamera.SetCameraBehavior(_cameraModel.CameraBehaviour);
            }
        } else
        {
            _golfCamera.SetCameraBehavior(_cameraModel.CameraBehaviour);
        }
    }

    private void ProcessWatchShot_BallHasLanded()
    {
        _ballModel.BallHasLanded = true;
    }

    /// <summary>
    /// In closest to pin, the distance line is re-attached and presented only when it is inactive,
    /// so repeated calls don't present it again, and it is hidden when the timer finishes. Other
    /// types fade the panel in on each call, and long drive also shows the distance panels. Each
    /// path returns true once KtWatchBall is done and resets it.
    /// </summary>
    private bool ProcessWatchShot_IsSimulationComplete()
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin)
        {
            _leaderboardMenuView.SetDistancePanelsActive(true);
            _panelFade.FadeIn();

            if (!_distanceLineManager.gameObject.activeInHierarchy)
            {
                _distanceLineManager.ReAttach();
                _distanceLineManager.Present();
            }

            _timerModel.KtWatchBall.UpdateDeltaTime();

            if (_timerModel.KtWatchBall.isDone)
            {
                _timerModel.KtWatchBall.Reset();
                _distanceLineManager.Hide();
                return true;
            }

            return false;
        }

        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            _leaderboardMenuView.SetDistancePanelsActive(true);
        }

        _panelFade.FadeIn();

        _timerModel.KtWatchBall.UpdateDeltaTime();

        if (_timerModel.KtWatchBall.isDone)
        {
            _timerModel.KtWatchBall.Reset();
            return true;
        }

        return false;
    }

}
