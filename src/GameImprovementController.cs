/*
 * Drives practice games for three rule sets (bag mapping, skills assessment, wedge matrix) by
 * forwarding each game step to the handler object of the type currently held in GameTypeModel. It
 * registers itself with the game controller and tee controller, and is installed as the watch
 * controller's WatchShot delegate. Progress and gating flags live in GameImprovementModel:
 * CurrentPoint and CurrentShot count progress, while IsReadyForShot, IsHitResultDisplayed and
 * IsGameCompleted steer the flow. A shot cycles through PrepareTee creating a ball, TakeShot
 * reacting once the simulation reports launch, WatchShot reacting to completion and
 * ShowBallHitResult advancing the shot or ending the point. NextPoint, RedoPoint and RedoShot
 * reset progress. FinishGame closes the activity and drops the flight-deletion subscription that
 * StartGameplay made.
 */
using System;
using UnityEngine;

public class GameImprovementController
{
    /// <summary>
    /// Raised after OnDeleteShotButtonClick has deleted the most recent flight; it stays unraised
    /// when nothing is subscribed.
    /// </summary>
    public Action OnDeleteShot;

    private BallModel _ballModel;
    private BallController _ballController;
    private GameController _gameController;

    private ActivityModel _activityModel;
    private ActivityContoller _activityContoller;

    private CBallFlightManager _flightManager;
    private WeatherManager _weatherManager;
    private TimerModel _timerModel;
    private WatchController _watchController;
    private DelayedJobsController _delayedJobsController;
    private GameModel _gameModel;
    private GameImprovementModel _gameImprovementModel;
    private CSimulationManager _simulationManager;
    private FlightsModel _flightDataStorage;
    private TracerManager _tracerManager;
    private GameUIHolder _gameUiHolder;
    private PinView _pinView;
    private GameTypeModel _gameTypeModel;
    private ClubController _clubController;

    /// <summary>
    /// Handlers for each rule set, supplied by Init. Every dispatcher below calls one of them by
    /// CurrentGameType, so Init must run before those calls or they reach a null field.
    /// </summary>
    private BagMappingGameType _bagMappingGameType;
    private WedgeMatrixGameType _wedgeMatrixGameType;
    private SkillsAssessmentGameType _skillsAssessmentGameType;

    public GameImprovementController(
        float timeWatchBall,
        BallModel ballModel,
        BallController ballController,
        GameController gameController,
        ActivityModel activityModel,
        ActivityContoller activityContoller,
        CBallFlightManager flightManager,
        WeatherManager weatherManager,
        TimerModel timerModel,
        WatchController watchController,
        DelayedJobsController delayedJobsController,
        GameModel gameModel,
        GameImprovementModel gameImprovementModel,
        CSimulationManager simulationManager,
        FlightsModel flightDataStorage,
        TracerManager tracerManager,
        TeeController teeController,
        GameUIHolder gameUiHolder,
        PinView pinView,
        GameTypeModel gameTypeModel,
        ClubController clubController
    )
    {
        _ballModel = ballModel;
        _ballController = ballController;
        _gameController = gameController;

        _activityModel = activityModel;
        _activityContoller = activityContoller;

        _flightManager = flightManager;
        _weatherManager = weatherManager;
        _timerModel = timerModel;
        _watchController = watchController;
        // Registers WatchShot as the watch controller's delegate, which is how that controller
        // reaches this class's watch logic.
        _watchController.WatchShotDelegate = WatchShot;
        _delayedJobsController = delayedJobsController;
        _gameModel = gameModel;
        _gameImprovementModel = gameImprovementModel;
        _simulationManager = simulationManager;
        _flightDataStorage = flightDataStorage;
        _tracerManager = tracerManager;
        _gameUiHolder = gameUiHolder;
        _pinView = pinView;
        _gameTypeModel = gameTypeModel;
        _clubController = clubController;

        _weatherManager.ShowUI(false);

        _gameController.AddReferenceToGameImprovementBehaviour(this);
        teeController.GameImprovementController = this;
        // The constructor argument sets both the stored watch time and the wait value of the
        // KtWatchBall timer, keeping the two in step.
        _timerModel.TimeWatchBall = timeWatchBall;
        _timerModel.KtWatchBall.OverideTimerToWaitValue(timeWatchBall);
        _gameUiHolder.UiDialsParent.SetActive(true);
        _gameUiHolder.UiClubSelect.SetActive(true);

        // The pin view is optional. When present, only the yard markers stay visible and its
        // toggle is set to markers, while the pin, green and target rings are hidden.
        PinView pv = _pinView;
        if (pv != null)
        {
            pv.pinAndFlag.SetActive(false);
            pv.theGreen.SetActive(false);
            pv.targetRings.SetActive(false);
            pv.yardMarkers.SetActive(true);
            pv.SetToggleToMarkers();
        }
        
        _gameUiHolder.NumericDisplays.SetPanels();
    }

    public void Init(
        BagMappingGameType bagMappingGameType,
        WedgeMatrixGameType wedgeMatrixGameType,
        SkillsAssessmentGameType skillsAssessmentGameType)
    {
        _bagMappingGameType = bagMappingGameType;
        _wedgeMatrixGameType = wedgeMatrixGameType;
        _skillsAssessmentGameType = skillsAssessmentGameType;
    }

    /// <summary>
    /// Readies the tee for the next shot. A running replay is cleaned up first so the new ball is
    /// not created alongside it. Always returns true.
    /// </summary>
    public bool PrepareTee()
    {
        if (_gameModel.IsReplay)
        {
            _gameController.CleanUpReplay();
        }

        _ballController.CreateNewBall();
        // Re-applies the tracer amount from the game settings for the new ball.
        _tracerManager.ChangeTracerDisplay(_gameUiHolder.GameSettings.TracerAmount);
        _gameUiHolder.PanelFade.FadeIn();
        _gameUiHolder.UiClubSelect.SetActive(true);

        return true;
    }

    /// <summary>
    /// Returns false and changes nothing until the simulation reports ballLaunched. On launch it
    /// marks replay unavailable, fades the panel out, hides club selection and notifies the active
    /// handler.
    /// </summary>
    public bool TakeShot()
    {
        if (_simulationManager.ballLaunched)
        {
            _gameModel.IsReplayAvailable = false;
            _gameUiHolder.PanelFade.FadeOut();
            _gameUiHolder.UiClubSelect.SetActive(false);
            ShotStarted();

            return true;
        }

        return false;
    }

    private void ShotStarted()
    {
        // Like every dispatcher here, a game type outside the listed cases matches no case and
        // nothing happens.
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.ShotStarted();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.ShotStarted();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.ShotStarted();
                break;
        }
    }

    private void ShowHideHUDPanels(bool show)
    {
        Transform parent = _gameUiHolder.UiDialsParent.transform;
        parent.Find("BottomPanel").gameObject.SetActive(show);
        parent.Find("RightPanel").gameObject.SetActive(show);
        parent.Find("TopRightPanel").gameObject.SetActive(show);
    }

    /// <summary>
    /// Two independent checks run on each call. Once the simulation is complete, ShotDone gets the
    /// ball's current position; the IsHitResultDisplayed flag keeps this from repeating while the
    /// flag stays true, and it is not reset here. Then, when the watch controller's own WatchShot
    /// returns true, the shot is added to the current target and this returns true.
    /// </summary>
    public bool WatchShot()
    {
        if (_simulationManager.isSimulationComplete && !_gameImprovementModel.IsHitResultDisplayed)
        {
            ShotDone(_ballModel.CurrentBall.transform.position);
            _gameImprovementModel.IsHitResultDisplayed = true;
        }

        if (_watchController.WatchShot())
        {
            AddShotToCurrentTarget(_ballModel.CurrentBall.transform.position);

            return true;
        }

        return false;
    }

    private void ShotDone(Vector3 ballPosition)
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.ShotDone(ballPosition);
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.ShotDone(ballPosition);
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.ShotDone(ballPosition);
                break;
        }
    }

    private void AddShotToCurrentTarget(Vector3 ballPosition)
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.AddShotToCurrentTarget(ballPosition);
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.AddShotToCurrentTarget(ballPosition);
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.AddShotToCurrentTarget(ballPosition);
                break;
        }
    }

    public void RequestExitGame()
    {
        ShowExitPopup();
    }

    /// <summary>
    /// Advances to the next point, and the order matters. CleanupPrevPoint and FinishSubActivity
    /// run while CurrentPoint still names the old point. Tracers, flight data, replay/delete
    /// buttons and numeric displays are cleared next. Only then is CurrentPoint incremented and
    /// CurrentShot reset to 1, so StartSubActivity and the panel updates see the new point.
    /// </summary>
    public void NextPoint()
    {
        CleanupPrevPoint();
        FinishSubActivity();
        // Removes the last MaxShotsPerPoint tracers, one point's worth of shots.
        _tracerManager.DestroyLastAmount(_gameImprovementModel.MaxShotsPerPoint);
        _flightDataStorage.ClearAllData();
        _gameUiHolder.ReplayDeleteView.SetButtonsVisiblity(false, false);
        _gameUiHolder.NumericDisplays.NewSession();
        // StartGameplay sets CurrentPoint to -1, so its first call here yields point 0.
        _gameImprovementModel.CurrentPoint++;
        _gameImprovementModel.CurrentShot = 1;
        StartSubActivity();
        UpdateTargetInfoPanel();
        SetupNextPoint();
        _clubController.SetClub();
        UpdateHUDPanel();
        _gameImprovementModel.IsReadyForShot = true;
        ScreenController.Instance.Back();
    }

    /// <summary>
    /// Restarts the current point: it deletes MaxShotsPerPoint shots through the flight manager,
    /// resets the shot counter to 1 and unlocks the ball so shooting can resume. CurrentPoint does
    /// not change.
    /// </summary>
    public void RedoPoint()
    {
        _flightManager.DeleteCountOfShots(_gameImprovementModel.MaxShotsPerPoint);
        _gameImprovementModel.CurrentShot = 1;
        UpdateTargetInfoPanel();
        _gameImprovementModel.IsReadyForShot = true;
        _ballController.UnlockShot();
        ScreenController.Instance.Back();
    }

    /// <summary>
    /// Deletes only the most recent flight, refreshes the target panel and unlocks the ball for
    /// another attempt.
    /// </summary>
    public void RedoShot()
    {
        _flightManager.DeleteShot(_flightDataStorage.GetMostRecentFlight());
        UpdateTargetInfoPanel();
        _gameImprovementModel.IsReadyForShot = true;
        ScreenController.Instance.Back();
        _ballController.UnlockShot();
    }

    public void ShowSettings()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.ShowSettings();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.ShowSettings();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.ShowSettings();
                break;
        }
    }

    /// <summary>
    /// The three callbacks map to new game, repeat and exit in that order. The repeat callback pops
    /// the current screen before RepeatGame restarts play.
    /// </summary>
    public void ShowExitPopup()
    {
        _gameUiHolder.GameExitPanel.ShowInit(
            _gameImprovementModel.NewGameButtonName,
            _gameImprovementModel.RestartGameButtonName,
            LocalizationManager.GetLocalizedString("Menu_Exit"),
            () => NewGame(),
            () =>
            {
                ScreenController.Instance.Back();
                RepeatGame();
            },
            () => ExitGame());
    }

    public void OnReplayShotButtonClick()
    {
        // SelectedShot counts from 1 while flight data is indexed from 0, so selected shot 3
        // replays entry 2.
        _gameController.DoReplay(_flightDataStorage.GetFlightData(_gameUiHolder.NumericDisplays.SelectedShot - 1));
    }

    /// <summary>
    /// A completed game finishes the sub-activity and activity, clears the completion flag and
    /// requests a new game. An unfinished one closes and deletes any current activity and drops
    /// both activity references. Either way it unsubscribes from flight deletions, pairing with the
    /// subscription in StartGameplay.
    /// </summary>
    private void FinishGame()
    {
        if (_gameImprovementModel.IsGameCompleted)
        {
            FinishSubActivity();
            _activityContoller.FinishActivity();
            _gameImprovementModel.IsGameCompleted = false;
            _gameModel.IsNewGameRequested = true;
        }
        else
        {
            if (_activityModel.Activity != null)
            {
                SessionAndActivityManager.Instance.CloseAndDeleteCurrentActivities();
            }

            _activityModel.Activity = null;
            _gameImprovementModel.SubActivity = null;
        }

        _flightDataStorage.OnFlightWasDeleted -= OnFlightWasDeleted;
    }

    /// <summary>
    /// Skipped during replays. Before the last shot of a point it only increments CurrentShot. On
    /// the last shot it locks the ball, then either marks the game completed when this is the last
    /// target, or clears IsReadyForShot and schedules ShowNextTargetPopup after a 3.5 delay.
    /// </summary>
    public void ShowBallHitResult()
    {
        if (_gameModel.IsReplay)
        {
            return;
        }

        if (_gameImprovementModel.IsCurrentShotTheLastOne)
        {
            _ballController.LockShot();

            if (_gameImprovementModel.IsCurrentTargetTheLastOne)
            {
                _gameImprovementModel.IsGameCompleted = true;
            }
            else
            {
                _gameImprovementModel.IsReadyForShot = false;
                _delayedJobsController.CreateDelayedJob(ShowNextTargetPopup, 3.5f);
            }
        }
        else
        {
            _gameImprovementModel.CurrentShot++;
        }
    }

    /// <summary>
    /// Starts or restarts play. Wedge matrix runs its own start first, flight data is cleared, and
    /// an activity is started only for a logged-in user who has none. Bag mapping and skills
    /// assessment then call NextPoint, moving from -1 to point 0; wedge matrix does not call
    /// NextPoint here.
    /// </summary>
    public void StartGameplay()
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix)
        {
            _wedgeMatrixGameType.StartGameplay();
        }

        AppLog.Log("GameImprovementBehaviour StartGameplay()");
        _flightDataStorage.ClearAllData();

        if (LoginManager.IsUserLoggedIn && (_activityModel.Activity == null))
        {
            _activityContoller.StartActivity();
        }

        _gameImprovementModel.CurrentPoint = -1;
        _gameImprovementModel.CurrentShot = 1;

        // Each subscription here must be undone by FinishGame before StartGameplay runs again, or
        // the handler would run once per subscription for every deleted flight. RepeatGame keeps
        // that order.
        _flightDataStorage.OnFlightWasDeleted += OnFlightWasDeleted;

        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.BagMapping)
        {
            _bagMappingGameType.StartGameplay();
            NextPoint();
        }
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment)
        {
            _skillsAssessmentGameType.StartGameplay();
            NextPoint();
        }
    }

    /// <summary>
    /// The handler exits first, then the game is finished and shutdown is flagged.
    /// </summary>
    private void ExitGame()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.ExitGame();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.ExitGame();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.ExitGame();
                break;
        }

        FinishGame();
        _gameModel.IsShutDown = true;
    }

    /// <summary>
    /// After the game is finished, settings are shown and the ball controller's shot is locked
    /// while a new configuration is chosen.
    /// </summary>
    private void NewGame()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.NewGame();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.NewGame();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.NewGame();
                break;
        }

        FinishGame();
        ShowSettings();
        _ballController.LockShot();
    }

    /// <summary>
    /// FinishGame runs before StartGameplay so the old activity and flight-deletion subscription
    /// are closed before new ones are made.
    /// </summary>
    private void RepeatGame()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.RepeatGame();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.RepeatGame();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.RepeatGame();
                break;
        }

        FinishGame();
        StartGameplay();
    }

    /// <summary>
    /// Deletes the most recent flight through the flight manager, then raises OnDeleteShot.
    /// </summary>
    public void OnDeleteShotButtonClick()
    {
        _flightManager.DeleteShot(_flightDataStorage.GetMostRecentFlight());
        OnDeleteShot?.Invoke();
    }

    /// <summary>
    /// Subscribed to FlightsModel.OnFlightWasDeleted between StartGameplay and FinishGame; it
    /// forwards the deleted flight to the active handler.
    /// </summary>
    private void OnFlightWasDeleted(TFlightData flightData)
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.OnFlightWasDeleted(flightData);
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.OnFlightWasDeleted(flightData);
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.OnFlightWasDeleted(flightData);
                break;
        }
    }

    private void ShowNextTargetPopup()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.ShowNextTargetPopup();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.ShowNextTargetPopup();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.ShowNextTargetPopup();
                break;
        }
    }

    private void StartSubActivity()
    {
        // The ball is unlocked before the handler starts the new sub-activity.
        _ballController.UnlockShot();
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.StartSubActivity();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.StartSubActivity();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.StartSubActivity();
                break;
        }
    }

    private void FinishSubActivity()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.FinishSubActivity();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.FinishSubActivity();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.FinishSubActivity();
                break;
        }
    }

    private void CleanupPrevPoint()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.CleanupPrevPoint();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.CleanupPrevPoint();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.CleanupPrevPoint();
                break;
        }
    }

    /// <summary>
    /// Only skills assessment has a per-point setup step; other game types do nothing here.
    /// </summary>
    private void SetupNextPoint()
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment)
        {
            _skillsAssessmentGameType.SetupNextPoint();
        }
    }

    private void UpdateHUDPanel()
    {
        // Bag mapping has no HUD update, so nothing happens for it.
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.UpdateHUDPanel();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.UpdateHUDPanel();
                break;
        }
    }

    /// <summary>
    /// Called after the counters change in NextPoint, RedoPoint and RedoShot, so the panel shows
    /// the updated shot and point.
    /// </summary>
    private void UpdateTargetInfoPanel()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                _bagMappingGameType.UpdateTargetInfoPanel();
                break;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                _skillsAssessmentGameType.UpdateTargetInfoPanel();
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                _wedgeMatrixGameType.UpdateTargetInfoPanel();
                break;
        }
    }
}
