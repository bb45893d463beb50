/*
 * Runs a skills assessment over five fixed distances with three shots at each, in response to
 * calls from GameImprovementController and the simulation. SetupCompleted builds the targets and
 * starts play. SetupNextPoint moves the pin to the active target. ShotDone measures a finished
 * shot against the pin, and AddShotToCurrentTarget stores that measurement, so ShotDone must run
 * first. The targets, the active target and the point and shot counters live in
 * GameImprovementModel, shared with the controller. This class reads them to choose between shot
 * buttons, the next-green popup and the results screen.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Skills assessment: a fixed series of greens at rising distances, a few shots at each. Each
/// shot is measured from the pin (which stands on the current green) and scored with a dynamic
/// handicap; the results screen sums it all up.
/// </summary>
public class SkillsAssessmentGameType
{
    /// <summary>
    /// Target distances in yards, in playing order.
    /// </summary>
    private static readonly float[] TargetDistances = { 50f, 75f, 100f, 125f, 150f };
    /// <summary>
    /// SetupCompleted uses this both as the shots allowed per green and as the best-shot count.
    /// </summary>
    private const int ShotsPerTarget = 3;
    /// <summary>
    /// Yard distances are multiplied by this to place the pin, so 150 yards becomes 137.16 along z.
    /// </summary>
    private const float MetresPerYard = 0.9144f;

    private readonly SkillsAssessmentTargetInfoView _targetInfoView;
    /// <summary>
    /// It holds a view only while the results screen is open. ExitGame, NewGame and RepeatGame
    /// check it before popping that screen.
    /// </summary>
    private SkillAssessmentPerformanceView _resultsView;

    private BallService _ballService;
    private GameModel _gameModel;
    private GameImprovementModel _gameImprovementModel;
    private GameTypeModel _gameTypeModel;
    private CSimulationManager _simulationManager;
    private FlightsModel _flightDataStorage;
    private PinView _pinView;
    private GameImprovementController _gameImprovementController;

    /// <summary>
    /// ShotDone sets this to a new object for every shot, and AddShotToCurrentTarget adds that
    /// object itself to the active target.
    /// </summary>
    private SkillAssessmentShotData _currentShotData;

    public SkillsAssessmentGameType(BallService ballService, GameModel gameModel, GameImprovementModel gameImprovementModel,
                                    GameTypeModel gameTypeModel, CSimulationManager simulationManager, FlightsModel flightDataStorage,
                                    PinView pinView, GameImprovementController gameImprovementController)
    {
        _ballService = ballService;
        _gameModel = gameModel;
        _gameImprovementModel = gameImprovementModel;
        _gameTypeModel = gameTypeModel;
        _simulationManager = simulationManager;
        _flightDataStorage = flightDataStorage;
        _pinView = pinView;
        _gameImprovementController = gameImprovementController;

        // The pin marks the green being played.
        _pinView.pinAndFlag.SetActive(true);
        _pinView.theGreen.SetActive(true);
        // Rings and yard markers are hidden, so only the green and the flag remain on the range.
        _pinView.targetRings.SetActive(false);
        _pinView.yardMarkers.SetActive(false);
        _pinView.SetToggleToMarkers();

        // The target panel is created here so its replay and delete buttons are wired to the
        // controller, but it stays hidden until StartGameplay.
        _targetInfoView = ScreenController.Instance.ShowScreen<SkillsAssessmentTargetInfoView>(false, ShowScreenMode.HUD);
        _targetInfoView.Init(_gameImprovementController.OnReplayShotButtonClick, _gameImprovementController.OnDeleteShotButtonClick);
        _targetInfoView.gameObject.SetActive(false);

        _simulationManager.SetBallTracerHasColor(true);
        // The constructor ends by showing the intro popup, so building this object puts that popup
        // on screen at once.
        ShowSettings();
    }

    private SkillAssessmentTargetSetup ActiveTarget => _gameImprovementModel.SAActiveTarget;

    /// <summary>
    /// The assessment has no choices to make: the player is shown the first green and starts when
    /// ready (or when the popup's countdown ends).
    /// </summary>
    public void ShowSettings()
    {
        // The popup gets a temporary target with the first distance and the undefined club.
        // Proceed, redo-point and redo-shot all lead to SetupCompleted, which builds the targets
        // actually played.
        ShowPopup(new SkillAssessmentTargetSetup { Distance = TargetDistances[0], ClubInfo = Club.UndefinedClubInfo }, 1, SetupCompleted, SetupCompleted, SetupCompleted);
    }

    public void StartGameplay()
    {
        _targetInfoView.gameObject.SetActive(true);
    }

    public void ShotStarted()
    {
        _targetInfoView.ShowButtons(false);
    }

    /// <summary>
    /// Measures where the ball stopped from the pin, in yards: x is left/right, y short/long.
    /// </summary>
    public void ShotDone(Vector3 ballPosition)
    {
        // Both positions pass through GetRelativeBallPos so they share one frame. An offset of (3,
        // -4) stores 5 as the distance to the pin, 3 as left/right and -4 as short/long.
        var offset = _ballService.GetRelativeBallPos(ballPosition) - _ballService.GetRelativeBallPos(_pinView.transform.position);
        var flight = _flightDataStorage.GetMostRecentFlight();
        // The latest flight is tagged with the active green's distance before it is wrapped in the
        // shot data.
        flight.targetDistance = ActiveTarget.Distance;
        _currentShotData = new SkillAssessmentShotData(offset.magnitude, offset.x, offset.y, flight);
        _currentShotData.CalculateDynamicHandicap(ActiveTarget.Distance);
        _gameImprovementController.ShowBallHitResult();
    }

    public void AddShotToCurrentTarget(Vector3 ballPosition)
    {
        // During a replay the shot was measured by ShotDone but is never added, so the target's
        // statistics stay unchanged and only the buttons come back.
        if (_gameModel.IsReplay)
        {
            _targetInfoView.ShowButtons(true);
            return;
        }

        ActiveTarget.AddShot(_currentShotData);
        // For a signed-in user, the last stored shot of the current activity gets the target
        // distance and is marked dirty before it is written back.
        if (LoginManager.IsUserLoggedIn)
        {
            var dbShot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
            dbShot.TargetDistance = ActiveTarget.Distance;
            dbShot.IsDirty = true;
            DatabaseManager.InsertOrUpdate(dbShot);
        }

        UpdateTargetInfoPanel();
        // Completion is checked right after the shot is added, so the last shot of the last green
        // goes straight to the results.
        if (_gameImprovementModel.IsGameCompleted)
        {
            ShowFinalResult();
        }
        else
        {
            // Buttons show only while the green has shots left. After 2 of 3 they appear; after
            // the third they stay hidden.
            _targetInfoView.ShowButtons(ActiveTarget.Shots.Count < _gameImprovementModel.MaxShotsPerPoint);
        }
    }

    public void ExitGame()
    {
        if (_resultsView != null)
        {
            ScreenController.Instance.Back();
        }
    }

    public void NewGame()
    {
        if (_resultsView != null)
        {
            // The results screen is popped before its view is told that a new game started.
            ScreenController.Instance.Back();
            _resultsView.HideViewWhenStartedNewGame();
        }
        _resultsView = null;
        // Clearing the game data makes RepeatGame return early until SetupCompleted builds new
        // data.
        _gameImprovementModel.SkillsAssessmentGameData = null;
        _targetInfoView.ShowButtons(false);
    }

    public void RepeatGame()
    {
        if (_gameImprovementModel.SkillsAssessmentGameData == null)
        {
            return;
        }

        if (_resultsView != null)
        {
            ScreenController.Instance.Back();
            _resultsView.HideViewWhenStartedNewGame();
        }
        _resultsView = null;
        // Unlike NewGame, the existing game data object is kept and reset.
        _gameImprovementModel.SkillsAssessmentGameData.Reset();
        _targetInfoView.ShowButtons(false);
    }

    public void OnFlightWasDeleted(TFlightData flightData)
    {
        _targetInfoView.ShowButtons(false);
        // Shots are matched by esnShotId, so deleting a flight that isn't on the active target
        // leaves it unchanged. The shot counter is then set to the remaining count plus one, for
        // example 3 after one of three shots is deleted.
        var deletedShot = ActiveTarget.Shots.FirstOrDefault(shot => shot.ShotFlightData.esnShotId == flightData.esnShotId);
        if (deletedShot != null)
        {
            ActiveTarget.RemoveShot(deletedShot);
        }
        _gameImprovementModel.CurrentShot = ActiveTarget.Shots.Count + 1;
        UpdateTargetInfoPanel();
    }

    public void ShowNextTargetPopup()
    {
        // CurrentPoint + 1 must be a valid index into the targets, so this applies between greens,
        // not after the last one.
        var nextTarget = _gameImprovementModel.SkillsAssessmentGameData.Targets[_gameImprovementModel.CurrentPoint + 1];
        // Proceed goes to the controller's NextPoint. Redo-point first clears the active target's
        // shots, and redo-shot goes to the controller's RedoShot.
        ShowPopup(nextTarget, _gameImprovementModel.NextPointNumber, () => _gameImprovementController.NextPoint(), RedoPoint, () => _gameImprovementController.RedoShot());
        _targetInfoView.ShowButtons(false);
    }

    public void StartSubActivity()
    {
        // When signed out, or when creation returns null, no sub-activity is kept, and
        // FinishSubActivity then does nothing.
        if (!LoginManager.IsUserLoggedIn)
        {
            return;
        }

        _gameImprovementModel.SubActivity = SessionAndActivityManager.Instance.CreateSubActivity(_gameTypeModel);
        if (_gameImprovementModel.SubActivity == null)
        {
            return;
        }
        _gameImprovementModel.SubActivity.TypeId = (int)TypesDB.GameType.GameImprovement;
        _gameImprovementModel.SubActivity.SubTypeId = (int)TypesDB.ActivitySubType.SkillsAssessment;
        // This records the distance of whichever target is active when the call is made.
        _gameImprovementModel.SubActivity.DistanceToTarget = ActiveTarget.Distance;
        _gameImprovementModel.SubActivity.IsDirty = true;
        DatabaseManager.InsertOrUpdate(_gameImprovementModel.SubActivity);
    }

    public void FinishSubActivity()
    {
        if (_gameImprovementModel.SubActivity == null)
        {
            return;
        }
        SessionAndActivityManager.Instance.CloseSubActivity();
        _gameImprovementModel.SubActivity = null;
    }

    /// <summary>
    /// Every shot at a green counts towards the assessment, so none is dropped.
    /// </summary>
    public void CleanupPrevPoint()
    {
    }

    /// <summary>
    /// Moves the pin, with its green, straight downrange of the tee to the new target's distance.
    /// </summary>
    public void SetupNextPoint()
    {
        var tee = CBallFlightManager.TeePosition;
        // x keeps the tee's value, height is fixed at 0, and z moves downrange by the distance
        // times 0.9144. A tee at z 0 with a 100-yard target puts the pin at z 91.44.
        _pinView.transform.position = new Vector3(tee.x, 0f, tee.z + ActiveTarget.Distance * MetresPerYard);
    }

    public void UpdateHUDPanel()
    {
        UpdateTargetInfoPanel();
    }

    /// <summary>
    /// Target distance, shot count, the last shot's distance to the pin and the green's handicap.
    /// </summary>
    public void UpdateTargetInfoPanel()
    {
        var target = ActiveTarget;
        var lastShot = target.Shots.LastOrDefault();
        // The last shot's distance is converted to display units with one decimal. With no shots a
        // dash is shown.
        string distanceToPin = lastShot == null ? "-" : $"{UnitsConverter.Instance.GetDistance(lastShot.DistanceToPin):F1} {UnitsConverter.CurrentDistanceUnitsShort}";
        // Reading AvgHandicapValue makes the target recompute its statistics when a shot was added
        // or removed since the last read.
        string handicap = target.Shots.Count == 0 ? "-" : SkillAssessmentTargetSetup.GetHandicapString(target.AvgHandicapValue);
        _targetInfoView.UpdateInfo(Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(target.Distance)), _gameImprovementModel.CurrentShot,
            _gameImprovementModel.MaxShotsPerPoint, distanceToPin, handicap);
    }

    private void SetupCompleted()
    {
        // One new target per distance, each with the undefined club and no shots.
        var targets = TargetDistances.Select(distance => new SkillAssessmentTargetSetup { Distance = distance, ClubInfo = Club.UndefinedClubInfo }).ToList();
        _gameImprovementModel.MaxShotsPerPoint = ShotsPerTarget;
        _gameImprovementModel.MaxBestShotsSelected = ShotsPerTarget;
        _gameImprovementModel.SkillsAssessmentGameData = new SAGameData(targets, DateTime.Now.ToLocalTime());
        _gameImprovementModel.SetupCompleted = true;
        _gameModel.IsReadyForGameStart = _gameImprovementModel.SetupCompleted;
        // The simulation is unlocked only after the game data and the setup flag are in place,
        // just before the controller starts gameplay.
        _simulationManager.IsLocked = false;
        _gameImprovementController.StartGameplay();
    }

    private void RedoPoint()
    {
        // The active target's shots are cleared before the controller redoes the point.
        ActiveTarget.Reset();
        _gameImprovementController.RedoPoint();
    }

    private void ShowFinalResult()
    {
        _targetInfoView.ShowButtons(false);
        CleanupPrevPoint();
        ScreenController.Instance.ForceHideAll();
        // Results open with the screen history cleared, after every other screen is hidden. Their
        // exit button opens the controller's exit popup.
        _resultsView = ScreenController.Instance.ShowScreen<SkillAssessmentPerformanceView>(true, ShowScreenMode.ClearHistory);
        _resultsView.Init(_gameImprovementModel, () => _gameImprovementController.ShowExitPopup());
        SlideInAndOutPanel.HideAll();
    }

    /// <summary>
    /// The next-green popup (shared with bag mapping), showing the green's number and club.
    /// </summary>
    private void ShowPopup(SkillAssessmentTargetSetup target, int targetNumber, Action onProceed, Action onRedoPoint, Action onRedoShot)
    {
        var popup = ScreenController.Instance.ShowScreen<BagMappingNextPointPopupView>(true, ShowScreenMode.ClearHistory);
        // The total shown beside the green number is the count of target distances, five.
        popup.Init(target.ClubInfo.ClubName, targetNumber, TargetDistances.Length, onProceed, onRedoPoint, onRedoShot);
    }
}
