/*
 * Routes game-wide actions (taking shots, replay, reset, exit, game over and shutdown) to the
 * handler for the current game-rules type, grouping Bullseye, ClosestToPin and LongDrive as
 * challenge modes, BagMapping, SkillsAssessment and WedgeMatrix as improvement modes, and Practice
 * on its own. The constructor receives the shared models and views and wires the pause-menu exit
 * and shot-removal callbacks to this controller. The per-mode handlers and challenge views arrive
 * later through the AddReferenceTo methods and must be set before any call that dispatches to
 * them. Flags on GameModel such as IsReplay, IsGameOver, IsNewGame, IsPlayAgain and
 * IsNewPlayerAdded carry state between these calls.
 */
using System;
using DalviRel.NewDesign;
using UnityEngine;

public class GameController
{
    private GameModel _gameModel;
    private GameTypeModel _gameTypeModel;
    private ActivityContoller _activityContoller;
    private FlightsModel _flightDataStorage;
    private BallService _ballService;
    private TracerManager _tracerManager;
    private CSimulationManager _simulationManager;
    private BallModel _ballModel;
    private BallController _ballController;
    private NumericDisplays _numericDisplays;
    private ClubService _clubService;
    private RoundsAndTurnsView _roundsAndTurnsView;
    private MiniScoreBoardManager _boardManager;
    private ChallengeLeaderboard _challengeLeaderboard;
    private ClubPopUpManager _clubPopUpManager;
    private TimerModel _timerModel;
    private GameExitPanelView _gameExitPanelView;
    private PauseMenu _pauseMenu;
    private ChallengeGameModel _challengeGameModel;
    private ChallengesTurnModel _challengesTurnModel;
    private IClubModel _clubModel;
    private ReplayDeleteView _replayDeleteView;
    private DistanceLineManager _distanceLineManager;
    private PracticeGameType _practiceGameType;
    private LongDriveGameType _longDriveGameType;
    private ClosestToPinGameType _closestToPinGameType;
    private GameImprovementController _gameImprovementController;
    private ChallengesGameController _challengesGameController;
    private TargetPracticeGameType _targetPracticeGameType;
    private GameSettings _gameSettings;
    private ClubDataView _clubDataView;

    public GameController(GameModel gameModel,
                          ActivityContoller activityContoller, 
                          FlightsModel flightDataStorage, 
                          BallService ballService, 
                          TracerManager tracerManager, 
                          CSimulationManager simulationManager, 
                          BallModel ballModel,
                          NumericDisplays numericDisplays,
                          ClubService clubService,
                          GameTypeModel gameTypeModel,
                          BallController ballController,
                          ClubPopUpManager clubPopUpManager,
                          TimerModel timerModel,
                          GameExitPanelView gameExitPanelView,
                          ChallengeGameModel challengeGameModel,
                          ChallengesTurnModel challengesTurnModel,
                          IClubModel clubModel,
                          ReplayDeleteView replayDeleteView,
                          DistanceLineManager distanceLineManager,
                          GameSettings gameSettings,
                          PauseMenu pauseMenu,
                          ClubDataView clubDataView)
    {
        _gameModel = gameModel;
        _activityContoller = activityContoller;
        _flightDataStorage = flightDataStorage;
        _ballModel = ballModel;
        _ballService = ballService;
        _simulationManager = simulationManager;
        _numericDisplays = numericDisplays;
        _tracerManager = tracerManager;
        _clubService = clubService;
        _gameTypeModel = gameTypeModel;
        _ballController = ballController;
        _clubPopUpManager = clubPopUpManager;
        _timerModel = timerModel;
        _gameExitPanelView = gameExitPanelView;
        _challengeGameModel = challengeGameModel;
        _challengesTurnModel = challengesTurnModel;
        _clubModel = clubModel;
        _replayDeleteView = replayDeleteView;
        _distanceLineManager = distanceLineManager;
        _gameSettings = gameSettings;
        _pauseMenu = pauseMenu;
        _clubDataView = clubDataView;

        // Registering here means exiting from the pause menu and removing a shot from the numeric
        // displays both run through this controller.
        _pauseMenu.OnGameExitRequestedCallback = RequestExitGame;
        _numericDisplays.OnRemovedShot = RemovedShot;
    }

    /// <summary>
    /// Needed before a challenge-mode reset or a new-player reset, which use this view without a
    /// null check; only ShutDownCleanUp tolerates it being unset.
    /// </summary>
    public void AddReferenceToRoundsAndTurnsView(RoundsAndTurnsView roundsAndTurnsView)
    {
        this._roundsAndTurnsView = roundsAndTurnsView;
    }
    
    /// <summary>
    /// Used by both challenge reset paths to blank the mini scoreboard rows.
    /// </summary>
    public void AddReferenceToMiniScoreBoardManager(MiniScoreBoardManager boardManager)
    {
        this._boardManager = boardManager;
    }
    
    /// <summary>
    /// Also hooks the leaderboard: starting an event player calls AddNewPlayer, and its close
    /// button calls RequestExitGame.
    /// </summary>
    public void AddReferenceToChallengeLeaderboard(ChallengeLeaderboard challengeLeaderboard)
    {
        this._challengeLeaderboard = challengeLeaderboard;
        this._challengeLeaderboard.OnStartedEventPlayerCallback = AddNewPlayer;
        this._challengeLeaderboard.OnCloseButtonClickedCallback = RequestExitGame;
    }

    /// <summary>
    /// The per-mode handlers set below are called without null checks whenever the current game
    /// type dispatches to them.
    /// </summary>
    public void AddReferenceToPracticeGameType(PracticeGameType practiceGameType)
    {
        this._practiceGameType = practiceGameType;
    }
    
    public void AddReferenceToLongDriveGameType(LongDriveGameType longDriveGameType)
    {
        this._longDriveGameType = longDriveGameType;
    }
    
    public void AddReferenceToClosestToPinGameType(ClosestToPinGameType closestToPinGameType)
    {
        this._closestToPinGameType = closestToPinGameType;
    }
    
    public void AddReferenceToGameImprovementBehaviour(GameImprovementController gameImprovementController)
    {
        this._gameImprovementController = gameImprovementController;
    }
    
    public void AddReferenceToChallengeGameBehaviour(ChallengesGameController challengesGameController)
    {
        this._challengesGameController = challengesGameController;
    }
    
    public void AddReferenceToTargetPracticeGameType(TargetPracticeGameType targetPracticeGameType)
    {
        this._targetPracticeGameType = targetPracticeGameType;
    }

    public void ResetGameOver()
    {
        _gameModel.IsGameOver = false;
    }

    /// <summary>
    /// Besides setting the flag, this marks the current activities and shots as ready to be
    /// synchronized.
    /// </summary>
    public void SetGameOver()
    {
        _gameModel.IsGameOver = true;
        _activityContoller.SetActivitiesAndShotsReadyToBeSynchronized();
    }

    /// <summary>
    /// Undoes DoReplay and depends on it having set ReplayBall and OriginalBall. It clears the
    /// replay flag in both the game model and flight storage, removes and destroys the replay ball,
    /// shows the original ball again and restores the dials.
    /// </summary>
    public void CleanUpReplay()
    {
        _gameModel.IsReplay = false;
        _flightDataStorage.UpdateIsReplayValue(_gameModel.IsReplay);
        _ballService.RemovePrevBall(_ballModel.ReplayBall);
        _simulationManager.DestroyBall(_ballModel.ReplayBall);
        _ballModel.OriginalBall.gameObject.SetActive(true);
        _numericDisplays.ResetDialsAfterReplay();
    }

    /// <summary>
    /// Mode-specific cleanup runs first for the challenge views, LongDrive and Practice. The shared
    /// teardown then finishes the activity, clears all flight data, notifies game settings and
    /// calls LoginManager.UpdateUser.
    /// </summary>
    public void ShutDownCleanUp()
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            if (_roundsAndTurnsView != null)
            {
                _roundsAndTurnsView.Destroy();
            }
        }
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            _longDriveGameType.ShutDownCleanUp();
        }
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Practice)
        {
            _practiceGameType.ShutDownCleanUp();
        }
        
        Debug.Log("Start ShutDown");
        Debug.Log("Shutting down system");
        _activityContoller.FinishActivity();
        _flightDataStorage.ClearAllData();
        _gameSettings.OnGameShutDown();

        LoginManager.UpdateUser();
        Debug.Log("End ShutDown");

        // ClosestToPin cleanup is the only mode step that runs after the shared teardown.
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin)
        {
            _closestToPinGameType.ShutDownCleanUp();
        }
    }

    /// <summary>
    /// Flights whose data is not valid are ignored. For a valid flight, the ball it belongs to is
    /// hidden, and the current ball is renamed and used as the replay ball with a tracer material
    /// picked by the club's color index. The simulation then replays the flight.
    /// </summary>
    public void DoReplay(TFlightData data)
    {
        if (data.isValid)
        {
            _gameModel.IsReplay = true;
            _flightDataStorage.UpdateIsReplayValue(_gameModel.IsReplay);
            _ballModel.OriginalBall = data.ballTransform.GetComponent<CBall>();
            _ballModel.OriginalBall.gameObject.SetActive(false);
            
            _ballModel.ReplayBall = _ballModel.CurrentBall;
            _ballModel.ReplayBall.name = "Prop_Ball::Replay";

            var id = _clubService.GetClubColorIndex(data.ClubInfo);
            _ballModel.ReplayBall.SetNewTracerMaterial(Controllers.ApplicationDataManager.GetTracerMaterialByIndex(id));
            
            _simulationManager.ReplayShot(data);
            _numericDisplays.ResetDials();
        }
    }

    /// <summary>
    /// Challenge modes return true on play again, new game or an added player, resetting the event
    /// UI first in the added-player case; otherwise they show the end leaderboard and return false.
    /// Improvement modes return true only once a new game was requested, clearing balls and
    /// resetting the request and game-over flags. Any other mode returns true at once.
    /// </summary>
    public bool GameOver()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
            {
                if (_gameModel.IsPlayAgain || _gameModel.IsNewGame)
                {
                    return true;
                }

                if (_gameModel.IsNewPlayerAdded)
                {
                    ResetEventGameForNewPlayer();
                    return true;
                }

                // Skipped while the exit panel or the leaderboard is already showing, so repeated
                // calls don't reopen the end screen.
                if (!_gameExitPanelView.IsActive && !_challengeLeaderboard.IsActive)
                {
                    SlideInAndOutPanel.HideAll();
                    _challengeLeaderboard.ShowEndLeaderboard();
                    Security.SecurityWrapperService.Instance.DisarmBox();
                }

                return false;
            }
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
            {
                if (_gameModel.IsNewGameRequested)
                {
                    _ballController.ClearAllBalls();
                    _gameModel.IsNewGameRequested = false;
                    ResetGameOver();
                    return true;
                }

                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Clears the rounds view, columns 1 and 2 of the first three mini scoreboard rows, the
    /// leaderboard screen, the game-over flag and the timers, and sets the club pop-up to the
    /// undefined club. Unlike ChallengeResetGame, it leaves the scorecard, turn model, best shots
    /// and flight data untouched.
    /// </summary>
    private void ResetEventGameForNewPlayer()
    {
        _roundsAndTurnsView.Reset();
        _roundsAndTurnsView.gameObject.SetActive(false);

        for (int i = 0; i < 3; i++)
        {
            _boardManager.UpdateDataRow(i, 1, "");
            _boardManager.UpdateDataRow(i, 2, "");
        }
        _challengeLeaderboard.DisplayScreen(false);
        
        ResetGameOver();

        _timerModel.KtWatchBall.Reset();
        _timerModel.KtWatchWinnerScreen.Reset();
        _timerModel.KtWatchNextUp.Reset();

        _gameModel.IsNewGame = false;
        _gameModel.IsPlayAgain = false;
        _clubPopUpManager.SetClub(Club.UndefinedClubInfo);
    }

    /// <summary>
    /// The new player's index is the current count, so with two players it gets index 2 and is the
    /// last entry read back below. Only challenge modes add the player to the scorecard and turn
    /// model and raise IsNewPlayerAdded, which GameOver checks.
    /// </summary>
    public void AddNewPlayer(string username, string shortName, bool isLefty, bool isGuest, 
        Data.User playerUser = null, Color playerColor = new Color(), string eventEmail = null)
    {
        _gameModel.AddPlayerToGame(_gameModel.Players.Count, username, shortName, isLefty, isGuest, playerUser, playerColor, eventEmail);
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye 
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            _challengeGameModel.ScoreCard.AddNewPlayer(_gameModel.Players[_gameModel.Players.Count - 1]);
            _challengesTurnModel.AddNewPlayer();
            _gameModel.IsNewPlayerAdded = true;
        }
    }

    /// <summary>
    /// With exactly one player, CurrentPlayer is used as the index directly; with more it is
    /// shifted down by one, so CurrentPlayer 2 of three selects Players[1]. Returns null when there
    /// are no players.
    /// </summary>
    public PLAYER GetCurrentPlayer()
    {
        if (_gameModel.Players != null && _gameModel.Players.Count > 0)
        {
            if (_gameModel.Players.Count == 1)
            {
                return _gameModel.Players[_challengesTurnModel.CurrentPlayer];
            }
            return _gameModel.Players[_challengesTurnModel.CurrentPlayer - 1];
        }

        return null;
    }

    /// <summary>
    /// ClosestToPin also hides the distance line. Practice closes the practice-area settings if the
    /// area is turned on, resets, and then resets the dispersion circles. Every other mode takes
    /// the default reset.
    /// </summary>
    public void ResetGame()
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin)
        {
            ChallengeResetGame();
            _distanceLineManager.Hide();
        }
        else if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye)
        {
            ChallengeResetGame();
        }
        else if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Practice)
        {
            if (_practiceGameType.PracticeAreaController.IsTurnedOn)
                _practiceGameType.PracticeAreaSettingsView.BackButtonClick();
            DefaultResetGame();
            _practiceGameType.ResetDispersionCircles();
        }
        else
        {
            DefaultResetGame();
        }
    }

    /// <summary>
    /// Challenge modes let the challenge controller handle exit and set the exit panel buttons,
    /// with the second button enabled only outside event games. Improvement modes delegate to the
    /// improvement controller, and any other mode just raises IsShutDown.
    /// </summary>
    public void RequestExitGame()
    {
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            _challengesGameController.RequestExitGame();
            _gameExitPanelView.SetButtonsState(true, _gameModel.GamePlayersType != GAME_TYPE.EVENT, true);
        }
        else if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment
                 || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix
                 || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.BagMapping)
        {
            _gameImprovementController.RequestExitGame();
        }
        else
        {
            _gameModel.IsShutDown = true;
        }
    }

    /// <summary>
    /// DefaultTakeShot runs first for every mode, but its result is not what gets returned. The
    /// mode handler's answer is returned instead, or false for a mode with no handler.
    /// </summary>
    public bool TakeShot()
    {
        DefaultTakeShot();
        
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin)
        {
            return _closestToPinGameType.TakeShot();
        }
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye)
        {
            return _targetPracticeGameType.TakeShot();
        }
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Practice)
        {
            return _practiceGameType.TakeShot();
        }
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            DefaultTakeShot();
            return _challengesGameController.TakeShot();
        }
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix 
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.BagMapping)
        {
            return _gameImprovementController.TakeShot();
        }

        return false;
    }
    
    /// <summary>
    /// Returns true once the simulation reports a launched ball.
    /// </summary>
    private bool DefaultTakeShot()
    {
        if (_simulationManager.ballLaunched)
        {
            // The latest flight is marked as having complete club data, and the club data view is
            // refreshed, only when neither ClubData3pSettings flag is active.
            if (!ClubData3pSettings.IsIgorsActive && !ClubData3pSettings.IsSkyProActive)
            {
                var flight = _flightDataStorage.GetMostRecentFlight();
                if (flight != null )
                {
                    flight.IsClubDataComplete = true;
                }
                _clubDataView.UpdateClubData();
            }
            
            // The launched shot's club is recorded as used, and the replay and delete buttons are
            // hidden.
            _clubModel.AddToUsedClubs(_clubModel.CurrentClub);
            _replayDeleteView.SetButtonsVisiblity(false, false);
            return true;
        }
        
        // Before launch, practice and challenge modes show the replay button when the latest
        // flight is valid and replay is available; the delete button additionally needs Practice.
        // For example, a valid Bullseye flight with replay available shows replay and keeps delete
        // hidden.
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Practice
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive)
        {
            var flight = _flightDataStorage.GetMostRecentFlight();
            var isReplayEnabled = flight != null && flight.isValid && _gameModel.IsReplayAvailable;
            var isReplayButtonEnabled = isReplayEnabled;
            var isDeleteButtonEnabled = isReplayEnabled;
            isDeleteButtonEnabled = isDeleteButtonEnabled && _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Practice;

            _replayDeleteView.SetButtonsVisiblity(isReplayButtonEnabled, isDeleteButtonEnabled);
        }
        return false;
    }

    /// <summary>
    /// Lets the club model re-evaluate used clubs against the shot history that remains after a
    /// removal.
    /// </summary>
    private void RemovedShot()
    {
        _clubModel.CheckClubsAfterShotRemoval(_numericDisplays.GetShotsHistory());
    }

    /// <summary>
    /// Shared by all reset paths. The activity is finished before a new one is started, so the new
    /// session gets its own activity, and balls are cleared last.
    /// </summary>
    private void DefaultResetGame()
    {
        _clubModel.Reset();
        _flightDataStorage.ClearAllData();
        _tracerManager.DeleteAllTracers();
        _numericDisplays.NewSession();
        _replayDeleteView.SetButtonsVisiblity(false, false);
        _clubPopUpManager.Reset();
        _activityContoller.FinishActivity();
        _activityContoller.StartActivity();
        ResetGameOver();
        _timerModel.KtWatchBall.Reset();
        _timerModel.KtWatchWinnerScreen.Reset();
        _timerModel.KtWatchNextUp.Reset();
        _gameModel.IsNewGame = false;
        _gameModel.IsPlayAgain = false;
        _ballController.ClearAllBalls();
    }

    /// <summary>
    /// Resets the challenge UI, scorecard, turns and best shots, then runs the default reset.
    /// </summary>
    private void ChallengeResetGame()
    {
        _roundsAndTurnsView.Reset();
        _roundsAndTurnsView.gameObject.SetActive(false);

        for (int i = 0; i < 3; i++)
        {
            _boardManager.UpdateDataRow(i, 1, "");
            _boardManager.UpdateDataRow(i, 2, "");
        }
        _challengeLeaderboard.DisplayScreen(false);
        
        _challengeGameModel.ScoreCard.ResetLeaderboard();
        _challengeLeaderboard.ResetUI();
        _challengesTurnModel.Reset();
        _challengeGameModel.BestShotsScore.Clear();

        // DefaultResetGame resets the club model and the club pop-up, so the current club is saved
        // first and put back into the pop-up afterwards.
        var clubInfo = _clubModel.CurrentClub;
        
        DefaultResetGame();
        
        _clubPopUpManager.SetClub(clubInfo);
    }
}
