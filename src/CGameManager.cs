/*
 * Runs the game scene as a per-frame state machine. Init stores the shared models and controllers
 * and takes the game type from CGameSelectManager.GameSelected. Start then builds the objects for
 * that type and switches gameState to RUNNING, so Init must run before Start. Each Update while
 * RUNNING takes at most one step through GAME_SUBSTATE, polling a controller until it reports
 * done. The flags on _gameModel (IsReadyForGameStart, IsGameOver, IsShutDown, IsPlayAgain) drive
 * each transition, and the game types built here receive this manager so they can set the
 * sub-state themselves.
 */
using UnityEngine;

/// <summary>
/// Runs the game scene. At start it builds the game chosen in the menu (CGameSelectManager), then
/// every frame moves one shot through its steps: wait for the game to be set up, ready the next
/// turn, prepare the tee, wait for the shot, watch it, post it, and on game over wait for the
/// player's choice. Leaving the game tidies up and returns to the menu.
/// </summary>
public class CGameManager : MonoBehaviour
{
    /// <summary>
    /// Update works only in RUNNING. The state is STARTING from Init until Start, and SHUTDOWN once
    /// ShutDown has run; nothing here moves it out of SHUTDOWN.
    /// </summary>
    public enum GAMESTATE
    {
        STARTING,
        RUNNING,
        SHUTDOWN
    }

    /// <summary>
    /// Each sub-state's Update step waits until its controller returns true before moving on.
    /// POST_SHOT is the exception: it runs once and moves on in the same frame.
    /// </summary>
    public enum GAME_SUBSTATE
    {
        WAIT_FOR_START,
        SET_NEXT_TURN,
        PREPARE_TEE,
        TAKE_SHOT,
        WATCH_SHOT,
        POST_SHOT,
        GAME_OVER
    }

    /// <summary>
    /// Seconds the landed ball is watched, and the challenge winner screen shown.
    /// </summary>
    private const float WatchBallSeconds = 2f;
    /// <summary>
    /// Both durations go to each of the three challenge game types; the drill controller receives
    /// only WatchBallSeconds.
    /// </summary>
    private const float WinnerScreenSeconds = 2f;

    /// <summary>
    /// Assigned in the Inspector rather than in Init, and handed only to the practice game type.
    /// </summary>
    [SerializeField]
    private DispersionCirclesClubView _dispersionCirclesClubView;

    public GAMESTATE gameState;
    public GAME_SUBSTATE gameSubState;
    /// <summary>
    /// Set true only in ShutDown, after the game and balls are cleaned up and before the menu scene
    /// load starts.
    /// </summary>
    public bool shutdownComplete;

    private FlightsModel _flightsModel;
    private ClubModel _clubModel;
    private CSimulationManager _simulationManager;
    private GameTypeModel _gameTypeModel;
    private GameImprovementModel _gameImprovementModel;
    private ClubService _clubService;
    private BallService _ballService;
    private GameModel _gameModel;
    private BallModel _ballModel;
    private BallController _ballController;
    private GameController _gameController;
    private ActivityContoller _activityContoller;
    private ActivityModel _activityModel;
    private CBallFlightManager _ballFlightManager;
    private GrassModel _grassModel;
    private WeatherManager _weatherManager;
    private TimerModel _timerModel;
    private WatchController _watchController;
    private TeeModel _teeModel;
    private ChallengeGameModel _challengeGameModel;
    private ChallengesTurnModel _challengesTurnModel;
    private DelayedJobsController _delayedJobsController;
    private TurnController _turnController;
    private PracticeGameModel _practiceGameModel;
    private ShotController _shotController;
    private TracerManager _tracerManager;
    private TeeController _teeController;
    private SetupController _setupController;
    private GameUIHolder _gameUiHolder;
    private PinView _pinView;
    private ClubController _clubController;
    private DistanceLineManager _distanceLineManager;

    public void Init(FlightsModel flightsModel, ClubModel clubModel, CSimulationManager simulationManager, GameTypeModel gameTypeModel,
                     GameImprovementModel gameImprovementModel, ClubService clubService, BallService ballService, GameModel gameModel,
                     BallModel ballModel, BallController ballController, GameController gameController, ActivityContoller activityContoller,
                     ActivityModel activityModel, GameService gameService, CBallFlightManager ballFlightManager, GrassModel grassModel,
                     WeatherManager weatherManager, TimerModel timerModel, CameraModel cameraModel, WatchController watchController,
                     TeeModel teeModel, ChallengeGameModel challengeGameModel, ChallengesTurnModel challengesTurnModel,
                     GolfFieldService golfFieldService, DelayedJobsController delayedJobsController, TurnController turnController,
                     PracticeGameModel practiceGameModel, ShotController shotController, TracerManager tracerManager,
                     TeeController teeController, SetupController setupController, GameUIHolder gameUiHolder, PinView pinView,
                     ClubController clubController, DistanceLineManager distanceLineManager)
    {
        _flightsModel = flightsModel;
        _clubModel = clubModel;
        _simulationManager = simulationManager;
        _gameTypeModel = gameTypeModel;
        _gameImprovementModel = gameImprovementModel;
        _clubService = clubService;
        _ballService = ballService;
        _gameModel = gameModel;
        _ballModel = ballModel;
        _ballController = ballController;
        _gameController = gameController;
        _activityContoller = activityContoller;
        _activityModel = activityModel;
        _ballFlightManager = ballFlightManager;
        _grassModel = grassModel;
        _weatherManager = weatherManager;
        _timerModel = timerModel;
        _watchController = watchController;
        _teeModel = teeModel;
        _challengeGameModel = challengeGameModel;
        _challengesTurnModel = challengesTurnModel;
        _delayedJobsController = delayedJobsController;
        _turnController = turnController;
        _practiceGameModel = practiceGameModel;
        _shotController = shotController;
        _tracerManager = tracerManager;
        _teeController = teeController;
        _setupController = setupController;
        _gameUiHolder = gameUiHolder;
        _pinView = pinView;
        _clubController = clubController;
        _distanceLineManager = distanceLineManager;

        // Set before the views are initialised, as they lay themselves out for the game type.
        _gameTypeModel.CurrentGameType = CGameSelectManager.GameSelected;
        // Until Start runs, Update sees STARTING and does nothing, so no step runs before the game
        // type objects exist.
        gameState = GAMESTATE.STARTING;
        gameSubState = GAME_SUBSTATE.WAIT_FOR_START;
    }

    /// <summary>
    /// The aggregate that ranks cumulative challenge scores: a player's shots are summed.
    /// </summary>
    public static DatabaseManager.QueryAggregateFunc ConvertGameTypeToQueryAggregateFunc(GameTypeModel.GAME_RULES_TYPE gameRulesType)
    {
        // LongDrive, ClosestToPin and Bullseye give SUM_OF_GROUP. Every other rule type falls to
        // the default, including Practice and the three drills, and gives MAX_OF_GROUP.
        switch (gameRulesType)
        {
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                return DatabaseManager.QueryAggregateFunc.SUM_OF_GROUP;
            default:
                return DatabaseManager.QueryAggregateFunc.MAX_OF_GROUP;
        }
    }

    /// <summary>
    /// No transition is checked here. The new value takes effect on the next Update, which switches
    /// on gameSubState every frame.
    /// </summary>
    public void ChangeGameSubState(GAME_SUBSTATE subState)
    {
        gameSubState = subState;
    }

    /// <summary>
    /// A new practice session: the shots so far are cleared and a new activity begins.
    /// </summary>
    public void NewSession()
    {
        // The following Update in SET_NEXT_TURN tests IsGameOver before it sets up a turn, so the
        // reset has to clear that flag for play to go on.
        _gameController.ResetGame();
        ChangeGameSubState(GAME_SUBSTATE.SET_NEXT_TURN);
    }

    /// <summary>
    /// Replays the shot selected in the dials.
    /// </summary>
    internal void ReplaySelectedShot()
    {
        // SelectedShot counts from 1 and GetFlightData takes an index, hence the minus one; shot 3
        // reads index 2. The flight is read in any sub-state, but a replay only starts while the
        // game waits for a shot, never during a flight or after game over.
        var flight = _flightsModel.GetFlightData(_gameUiHolder.NumericDisplays.SelectedShot - 1);
        if (flight != null && gameSubState == GAME_SUBSTATE.TAKE_SHOT)
        {
            _gameController.DoReplay(flight);
        }
    }

    /// <summary>
    /// Deletes the shot selected in the dials.
    /// </summary>
    internal void DeleteSelectedShot()
    {
        // Same one-based to index conversion and TAKE_SHOT guard as in ReplaySelectedShot; here
        // the flight goes to the flight manager to be deleted.
        var flight = _flightsModel.GetFlightData(_gameUiHolder.NumericDisplays.SelectedShot - 1);
        if (flight != null && gameSubState == GAME_SUBSTATE.TAKE_SHOT)
        {
            _ballFlightManager.DeleteShot(flight);
        }
    }

    /// <summary>
    /// Everything in the scene has been initialised by now, so the game types can use it.
    /// </summary>
    private void Start()
    {
        // Building the game objects before gameState becomes RUNNING means the first Update in
        // WAIT_FOR_START already finds them.
        CreateGameType();
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Practice)
        {
            // Practice has no set-up screen to wait for.
            _gameModel.IsReadyForGameStart = true;
        }
        // From this point Update drives the sub-states, beginning at WAIT_FOR_START as Init set.
        gameState = GAMESTATE.RUNNING;
    }

    private void CreateGameType()
    {
        // A rule type with no case here builds no game objects, yet Update still runs the
        // sub-states for it.
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.Practice:
                // The object is not assigned here; its constructor receives this manager and the
                // controllers it works with.
                new PracticeGameType(_gameController, _ballController, _ballModel, _gameModel, _practiceGameModel, _clubModel, _clubService,
                    _simulationManager, _flightsModel, _tracerManager, _watchController, _teeController, _setupController, _gameUiHolder,
                    _pinView, this, _gameTypeModel, _grassModel, _dispersionCirclesClubView);
                break;
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                CreateChallenge();
                break;
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                CreateGameImprovement();
                break;
        }
    }

    /// <summary>
    /// Only the chosen challenge is built, as each one takes over the watch step.
    /// </summary>
    private void CreateChallenge()
    {
        // The shared challenge controller is made first because each challenge game type takes it
        // in its constructor. NextPlayerPopUp.Create() is called on every challenge start.
        var challenges = new ChallengesGameController(_gameModel, _ballController, _gameController, _activityModel, _activityContoller,
            _timerModel, _teeModel, _challengeGameModel, _challengesTurnModel, _shotController, _gameTypeModel, _simulationManager,
            _flightsModel, _tracerManager, _teeController, _setupController, _gameUiHolder, _pinView, NextPlayerPopUp.Create(),
            _gameUiHolder.GameExitPanel, this, _distanceLineManager);
        ClosestToPinGameType closestToPin = null;
        LongDriveGameType longDrive = null;
        TargetPracticeGameType targetPractice = null;
        // Only Bullseye reaches the default among the challenge types, so it gets a
        // TargetPracticeGameType.
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
                closestToPin = new ClosestToPinGameType(WatchBallSeconds, WinnerScreenSeconds, _ballModel, _gameModel, _gameController,
                    _timerModel, _watchController, _challengeGameModel, _challengesTurnModel, _simulationManager, _tracerManager,
                    _teeController, _setupController, _gameUiHolder, _pinView, challenges, _distanceLineManager, this);
                break;
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
                longDrive = new LongDriveGameType(WatchBallSeconds, WinnerScreenSeconds, _ballModel, _gameModel, _gameController,
                    _timerModel, _watchController, _challengeGameModel, _challengesTurnModel, _simulationManager, _flightsModel,
                    _tracerManager, _teeController, _setupController, _gameUiHolder, _pinView, challenges, this);
                break;
            default:
                targetPractice = new TargetPracticeGameType(WatchBallSeconds, WinnerScreenSeconds, _ballModel, _gameModel, _gameController,
                    _timerModel, _watchController, _challengeGameModel, _challengesTurnModel, _simulationManager, _tracerManager,
                    _teeController, _setupController, _gameUiHolder, _pinView, challenges, this);
                break;
        }
        // Exactly one of the three arguments is non-null; the other two stay null.
        challenges.Init(closestToPin, longDrive, targetPractice);
    }

    /// <summary>
    /// Only the chosen drill is built; it opens its set-up screen itself.
    /// </summary>
    private void CreateGameImprovement()
    {
        // The shared drill controller is made first, because each drill type takes it as its last
        // constructor argument.
        var improvement = new GameImprovementController(WatchBallSeconds, _ballModel, _ballController, _gameController, _activityModel,
            _activityContoller, _ballFlightManager, _weatherManager, _timerModel, _watchController, _delayedJobsController, _gameModel,
            _gameImprovementModel, _simulationManager, _flightsModel, _tracerManager, _teeController, _gameUiHolder, _pinView,
            _gameTypeModel, _clubController);
        BagMappingGameType bagMapping = null;
        WedgeMatrixGameType wedgeMatrix = null;
        SkillsAssessmentGameType skillsAssessment = null;
        // SkillsAssessment is the only drill type that reaches the default.
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                bagMapping = new BagMappingGameType(_ballModel, _ballService, _activityModel, _ballFlightManager, _watchController, _teeModel,
                    _gameModel, _gameImprovementModel, _gameTypeModel, _simulationManager, _flightsModel, _gameUiHolder, _clubController,
                    improvement);
                break;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                wedgeMatrix = new WedgeMatrixGameType(_activityModel, _activityContoller, _ballFlightManager, _gameModel, _gameImprovementModel,
                    _gameTypeModel, _simulationManager, _flightsModel, _tracerManager, _gameUiHolder, _clubController, improvement);
                break;
            default:
                skillsAssessment = new SkillsAssessmentGameType(_ballService, _gameModel, _gameImprovementModel, _gameTypeModel,
                    _simulationManager, _flightsModel, _pinView, improvement);
                break;
        }
        // As with challenges, the controller receives the one built drill type and two nulls.
        improvement.Init(bagMapping, wedgeMatrix, skillsAssessment);
    }

    private void Update()
    {
        if (gameState != GAMESTATE.RUNNING)
        {
            return;
        }

        // Shutdown is checked before the sub-state switch, so the game can be left from any step,
        // even mid-shot.
        if (_gameModel.IsShutDown)
        {
            ShutDown();
            return;
        }

        switch (gameSubState)
        {
            case GAME_SUBSTATE.WAIT_FOR_START:
                // For practice, Start has already set this flag, so the first running frame goes
                // on. Other types stay here until the flag becomes true.
                if (_gameModel.IsReadyForGameStart)
                {
                    // SetUp runs once, on the frame the game leaves WAIT_FOR_START.
                    _setupController.SetUp();
                    ChangeGameSubState(GAME_SUBSTATE.SET_NEXT_TURN);
                }
                break;
            case GAME_SUBSTATE.SET_NEXT_TURN:
                // Game over is tested before readiness. When IsReadyForGameStart is false and the
                // game is not over, this step just waits.
                if (_gameModel.IsGameOver)
                {
                    ChangeGameSubState(GAME_SUBSTATE.GAME_OVER);
                }
                else if (_gameModel.IsReadyForGameStart)
                {
                    // One turn is set per pass through this state; PREPARE_TEE follows.
                    _turnController.SetNextTurn();
                    ChangeGameSubState(GAME_SUBSTATE.PREPARE_TEE);
                }
                break;
            case GAME_SUBSTATE.PREPARE_TEE:
                // MoveTee is polled every frame until it returns true. Only then does PrepareTee
                // run, once, and a false result ends the game instead of taking a shot.
                if (_teeController.MoveTee())
                {
                    ChangeGameSubState(_teeController.PrepareTee() ? GAME_SUBSTATE.TAKE_SHOT : GAME_SUBSTATE.GAME_OVER);
                }
                break;
            case GAME_SUBSTATE.TAKE_SHOT:
                // Polled every frame until it returns true, which then hands over to watching the
                // shot.
                if (_gameController.TakeShot())
                {
                    ChangeGameSubState(GAME_SUBSTATE.WATCH_SHOT);
                }
                break;
            case GAME_SUBSTATE.WATCH_SHOT:
                // Called every frame until it returns true, when the shot has been watched to its
                // end.
                if (_watchController.WatchShotDelegate())
                {
                    ChangeGameSubState(GAME_SUBSTATE.POST_SHOT);
                }
                break;
            case GAME_SUBSTATE.POST_SHOT:
                // PostShot runs exactly once per shot. IsGameOver is read straight after, in the
                // same frame, to pick the next step.
                _shotController.PostShot();
                ChangeGameSubState(_gameModel.IsGameOver ? GAME_SUBSTATE.GAME_OVER : GAME_SUBSTATE.SET_NEXT_TURN);
                break;
            case GAME_SUBSTATE.GAME_OVER:
                // Polled until it returns true. After that, if IsPlayAgain is false and IsGameOver
                // stays true, the next SET_NEXT_TURN step leads straight back here.
                if (_gameController.GameOver())
                {
                    // Repeating a challenge starts it over with the same players.
                    if (_gameModel.IsPlayAgain)
                    {
                        _gameController.ResetGame();
                    }
                    ChangeGameSubState(GAME_SUBSTATE.SET_NEXT_TURN);
                }
                break;
        }
    }

    /// <summary>
    /// Cleans up the game and its activity, clears the balls and goes back to the main menu.
    /// </summary>
    private void ShutDown()
    {
        // Set first so that Update returns at its top check from the next frame on, and ShutDown
        // runs only once.
        gameState = GAMESTATE.SHUTDOWN;
        _gameController.ShutDownCleanUp();
        _ballController.ClearAllBalls();
        shutdownComplete = true;
        MonoSingleton<UIData>.Singleton.ClearAll();
        // The scene load is the last step, after the UIData singleton has been cleared.
        AsyncSceneLoadingView.LoadScene(LoadLvls.MainMenuLevelName, 3f);
    }
}
