using System;
using Data;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drives the challenge modes: sets up screens and leaderboards, prepares each tee, watches for the
/// launch and stores shot scores.
/// </summary>
public class ChallengesGameController
{
    public ChallengeOptions ChallengeOptions;
    public RoundsAndTurnsView RoundsAndTurnsView;
    public ChallengeLeaderboard ChallengeLeaderboard;
    public LeaderboardMenuView LeaderboardMenuView;
    public MiniScoreBoardManager UiMiniScoreBoard;

    private BallController _ballController;
    private GameModel _gameModel;
    private GameController _gameController;
    private ActivityModel _activityModel;
    private ActivityContoller _activityContoller;
    private TimerModel _timerModel;
    private TeeModel _teeModel;
    private ChallengeGameModel _challengeGameModel;
    private ChallengesTurnModel _challengesTurnModel;
    private ShotController _shotController;
    private GameTypeModel _gameTypeModel;
    private CSimulationManager _simulationManager;
    private FlightsModel _flightDataStorage;
    private TracerManager _tracerManager;
    private SetupController _setupController;
    private GameUIHolder _gameUiHolder;
    private PinView _pinView;
    private NextPlayerPopUp _nextPlayerPopUp;
    private GameExitPanelView _gameExitPanelView;

    private ClosestToPinGameType _closestToPinGameType;
    private LongDriveGameType _longDriveGameType;
    private TargetPracticeGameType _targetPracticeGameType;
    private CGameManager _cGameManager;
    private DistanceLineManager _distanceLineManager;

    #region Start and Ending Game

    public ChallengesGameController(
        GameModel gameModel,
        BallController ballController,
        GameController gameController,
        ActivityModel activityModel,
        ActivityContoller activityController,
        TimerModel timerModel,
        TeeModel teeModel,
        ChallengeGameModel challengeGameModel,
        ChallengesTurnModel challengesTurnModel,
        ShotController shotController,
        GameTypeModel gameTypeModel,
        CSimulationManager simulationManager,
        FlightsModel flightDataStorage,
        TracerManager tracerManager,
        TeeController teeController,
        SetupController setupController,
        GameUIHolder gameUiHolder,
        PinView pinView,
        NextPlayerPopUp nextPlayerPop,
        GameExitPanelView gameExitPanelView,
        CGameManager cGameManager,
        DistanceLineManager distanceLineManager)
    {
        _gameUiHolder = gameUiHolder;
        // Fades the panel out before the screens are set up.
        _gameUiHolder.PanelFade.FadeOut();
        _challengeGameModel = challengeGameModel;
        _gameModel = gameModel;
        _ballController = ballController;
        _gameController = gameController;
        _activityModel = activityModel;
        _activityContoller = activityController;
        _timerModel = timerModel;
        _teeModel = teeModel;
        _challengesTurnModel = challengesTurnModel;
        _shotController = shotController;
        _gameTypeModel = gameTypeModel;
        _simulationManager = simulationManager;
        _flightDataStorage = flightDataStorage;
        _tracerManager = tracerManager;
        _setupController = setupController;
        _pinView = pinView;
        _nextPlayerPopUp = nextPlayerPop;
        _gameExitPanelView = gameExitPanelView;
        _cGameManager = cGameManager;
        _distanceLineManager = distanceLineManager;
        _challengeGameModel.ScoreCard = new CGameScoreCard();

        // On a new instance this field is still null, so this check has no effect; the view is
        // assigned below.
        if (LeaderboardMenuView != null)
        {
            LeaderboardMenuView.SetAllActive(false);
        }

        UiMiniScoreBoard = _gameUiHolder.MiniScoreBoardManager;
        UiMiniScoreBoard.Init();
        _gameController.AddReferenceToMiniScoreBoardManager(UiMiniScoreBoard);
        _gameController.AddReferenceToChallengeGameBehaviour(this);
        teeController.ChallengesGameController = this;

        RoundsAndTurnsView = _gameUiHolder.RoundsAndTurnsView;
        ChallengeOptions = ScreenController.Instance.ShowScreen<ChallengeOptions>(false, ShowScreenMode.ClearHistory);
        // The rounds view gets its round count only once the options screen starts the game, which
        // is when the count is known.
        ChallengeOptions.OnGameStartedCallback = value =>
        {
            RoundsAndTurnsView.Init(ChallengeOptions.GetNumberOfRounds(), _gameTypeModel);
            _gameModel.IsReadyForGameStart = value;
        };
        _activityContoller.AddReferenceToChallengeOptions(ChallengeOptions);

        // Throws if the scene has no object tagged "Tee"; the pin distance is measured from this
        // spot.
        _teeModel.TeePosition = GameObject.FindGameObjectWithTag("Tee").transform.position;

        ChallengeLeaderboard = ScreenController.Instance.ShowScreen<ChallengeLeaderboard>(false, ShowScreenMode.ClearHistory);
        // Shown once to initialise it, then hidden until it is needed.
        ChallengeLeaderboard.InitShow();
        ChallengeLeaderboard.Init(_flightDataStorage, _gameTypeModel, _gameModel);
        ChallengeLeaderboard.Hide();

        ChallengeOptions.InitialSetUp(_gameUiHolder, _gameTypeModel, _gameModel);

        LeaderboardMenuView = _gameUiHolder.ChallengesGameView;
        LeaderboardMenuView.Init(ChallengeLeaderboard, _gameUiHolder);

        _simulationManager.SetBallTracerHasColor(true);
        _gameController.AddReferenceToChallengeLeaderboard(ChallengeLeaderboard);
        _shotController.AddReferenceToChallengeLeaderboard(ChallengeLeaderboard);

        _setupController.ChallengesGameController = this;
        _gameUiHolder.NumericDisplays.SetPanels();
    }


    /// <summary>
    /// Returns false and ends the game when every turn has been played; otherwise readies the
    /// current player and a new ball.
    /// </summary>
    public bool PrepareTee()
    {
        _gameModel.IsNewPlayerAdded = false;

        // Leftovers from a replay are cleared before the new ball is made.
        if (_gameModel.IsReplay)
        {
            _gameController.CleanUpReplay();
        }

        //Scoreboard inactive until after shot
        RoundsAndTurnsView.gameObject.SetActive(false);
        _gameController.AddReferenceToRoundsAndTurnsView(RoundsAndTurnsView);

        if (_challengesTurnModel.Complete)
        {
            _gameController.SetGameOver();
            return false;
        }

        // if multi, set up handedness and club of the current player.
        if (_gameModel.GamePlayersType != GAME_TYPE.SINGLE_PLAYER)
        {
            // CurrentPlayer starts at 1, hence the -1. With no players both steps are skipped.
            if (_gameModel.Players.Count > 0)
            {
                _gameUiHolder.GameSettings.UpdateHandnessValue(_gameModel.Players[_challengesTurnModel.CurrentPlayer - 1].IsLHanded);
                _gameUiHolder.ClubPopUpManager.SetClub(_gameModel.Players[_challengesTurnModel.CurrentPlayer - 1].SelectedClub);
            }
        }

        if (!LeaderboardMenuView.AreButtonsActive())
        {
            LeaderboardMenuView.SetButtonsActive(true);
        }

        if (LeaderboardMenuView.AreDistancePanelsActive())
        {
            LeaderboardMenuView.SetDistancePanelsActive(false);
        }
        // The mini scoreboard is shown for every mode but events.
        UiMiniScoreBoard.Display(_gameModel.GamePlayersType != GAME_TYPE.EVENT);

        _ballController.CreateNewBall();

        _gameUiHolder.NumericDisplays.ForceDistanceDisplayZero(true);
        return true;
    }

    /// <summary>
    /// Called every frame. It runs the "next up" popup timer and returns true only on the frame the
    /// ball launches, after the shot UI is hidden.
    /// </summary>
    public bool TakeShot()
    {
        // The "round N" and player name popup is shown only in multiplayer.
        if (_timerModel.KtWatchNextUp.CurrentState == CKitchenTimer.COUNTER_STATE.START)
        {
            if (_gameModel.GamePlayersType == GAME_TYPE.MULTI_PLAYER)
            {
                _nextPlayerPopUp.SetPlayerFade(
                    LocalizationManager.GetLocalizedString("ChallengesMisc_Round") + " " + _challengesTurnModel.CurrentRound,
                    _gameModel.Players[_challengesTurnModel.CurrentPlayer - 1].Name);
            }

            // The timer is advanced here and again below, so it can move twice in one frame while
            // it is running.
            _timerModel.KtWatchNextUp.UpdateDeltaTime();
        }

        if (_timerModel.KtWatchNextUp.CurrentState == CKitchenTimer.COUNTER_STATE.DONE)
        {
            if (_timerModel.KtWatchNextUp.isDone)
            {
                _nextPlayerPopUp.TurnOffPopUp();
            }
            _timerModel.KtWatchNextUp.DoOnce();
        }

        _timerModel.KtWatchNextUp.UpdateDeltaTime();

        if (_simulationManager.ballLaunched)
        {
            _gameModel.IsReplayAvailable = false;

            //deactivate leaderboard
            ChallengeLeaderboard.DisplayScreen(false);
            RoundsAndTurnsView.gameObject.SetActive(false);

            //Run Time Display Goes Off
            UiMiniScoreBoard.Display(false);

            //Change To Inactive Dials
            _gameUiHolder.UiDialsParent.SetActive(false);
            _gameUiHolder.PrePostPill.gameObject.SetActive(false);

            _gameUiHolder.NumericDisplays.ForceDistanceDisplayZero(false);

            _gameUiHolder.UiClubSelect.SetActive(false);

            LeaderboardMenuView.SetAllActive(false);

            _tracerManager.ChangeTracerDisplay(TracerManager.TRACER_AMOUNT.ONE);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps the pin on its current line from the tee and sets its distance; 0.9144 converts yards
    /// to metres, so 100 yd is 91.44 m.
    /// </summary>
    public void MovePinToDistance(float distanceYards)
    {
        var desiredDifference = _pinView.transform.position - _teeModel.TeePosition;
        // If the pin sits on the tee the vector is zero and stays zero, so the pin does not move.
        desiredDifference.Normalize();
        desiredDifference *= distanceYards * .9144f;
        _pinView.transform.position = _teeModel.TeePosition + desiredDifference;

        // The pin is dropped to ground level, y = 0, after it is moved.
        _pinView.transform.position = new Vector3(_pinView.transform.position.x, 0, _pinView.transform.position.z);
    }

    public void DoPillPreShot()
    {
        // 1.09361 converts metres to yards, so 91.44 m shows as 100 yd.
        _gameUiHolder.PrePostPill.Display(true, (_pinView.transform.position - _teeModel.TeePosition).magnitude * 1.09361f);
    }

    public void UpdateChallengeScore(float score)
    {
        // Scores are saved only with an activity and a logged-in user; otherwise nothing is
        // stored.
        if (_activityModel.Activity == null || !LoginManager.IsUserLoggedIn) return;
        var flightData = _flightDataStorage.GetMostRecentFlight();
        if (flightData != null)
        {
            // The score is written to the most recent flight's shot.
            var shot = DataEntry.GetInstance<Shot>(flightData.esnShotId);
            shot.Score = score;
            DatabaseManager.InsertOrUpdate(shot);
        }
    }

    #endregion

    public void Init(ClosestToPinGameType closestToPinGameType, LongDriveGameType longDriveGameType, TargetPracticeGameType targetPracticeGameType)
    {
        _closestToPinGameType = closestToPinGameType;
        _longDriveGameType = longDriveGameType;
        _targetPracticeGameType = targetPracticeGameType;
    }

    public void RequestExitGame()
    {
        ShowExitPopup();
    }

    public void ShowExitPopup()
    {
        _gameExitPanelView.ShowInit(
            "Menu_NewChallenge",
            "Menu_RepeatChallenge",
            "Menu_Exit",
            delegate
            {
                // Each choice first closes the exit popup.
                ScreenController.Instance.Back();
                NewGame();
            },
            delegate
            {
                ScreenController.Instance.Back();
                _gameModel.IsPlayAgain = true;
            },
            delegate
            {
                _gameModel.IsShutDown = true;
            });
    }

    public void NewGame()
    {
        // Any other game type starts nothing here, but the exit buttons below are still reset.
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
                _closestToPinGameType.NewGame();
                break;
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                _targetPracticeGameType.NewGame();
                break;
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
                _longDriveGameType.NewGame();
                break;
        }

        _gameExitPanelView.SetButtonsState(true, _gameModel.GamePlayersType != GAME_TYPE.EVENT, true);
    }

    public void StartNewGame()
    {
        ResetForNewGame();
        ShowStartScreen();
    }

    private void ResetForNewGame()
    {
        _gameModel.Reset();
        _gameController.ResetGame();
        // The next substate asks for the next turn.
        _cGameManager.ChangeGameSubState(CGameManager.GAME_SUBSTATE.SET_NEXT_TURN);
    }

    private void ShowStartScreen()
    {
        var startScreen = ScreenController.Instance.ShowScreen<ChallengeOptions>(false, ShowScreenMode.ClearHistory);
        // Setup waits for the options screen to start the game; only after that is the game marked
        // ready.
        startScreen.OnGameStartedCallback = (value) =>
        {
            BaseSetUpForNewGame();
            MovePinToDistanceForNewGame();
            ReInitUIForNewGame(startScreen);
            SetUpEventForNewGame();

            _gameModel.IsReadyForGameStart = value;
        };
        startScreen.NewGame();
    }

    private void BaseSetUpForNewGame()
    {
        SessionAndActivityManager.Instance.CloseAndDeleteCurrentActivities();
        _setupController.SetUp();
        // The distance lines are used only in closest to pin.
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin)
        {
            _distanceLineManager.SetUp();
            _distanceLineManager.Present();
        }
    }
    private void MovePinToDistanceForNewGame()
    {
        // Uses the controller linked to the setup controller, which the constructor set to this
        // instance.
        var distance = _setupController.ChallengesGameController.ChallengeOptions.GetYardsToPin();
        _setupController.ChallengesGameController.MovePinToDistance(distance);
        _setupController.ChallengesGameController.DoPillPreShot();
    }

    private void ReInitUIForNewGame(ChallengeOptions startScreen)
    {
        ChallengeLeaderboard.InitShow();
        RoundsAndTurnsView.ReInit(startScreen.GetNumberOfRounds());
        _setupController.SetUpLeaderboard();
    }

    private void SetUpEventForNewGame()
    {
        if (_gameModel.GamePlayersType == GAME_TYPE.EVENT)
        {
            // Event games are flagged as over as soon as they are set up.
            _gameModel.IsGameOver = true;
            _cGameManager.ChangeGameSubState(CGameManager.GAME_SUBSTATE.GAME_OVER);
        }
    }
}
