/*
 * Builds the game scene's object graph by hand in Awake. Plain models are created first, services
 * that wrap them next, then controllers, and last the scene components and views get their
 * dependencies through Init calls. The order matters because each stage passes objects made
 * earlier into constructors or Init calls, and moving a stage ahead would hand those calls null
 * references. Serialized fields supply the scene components, while models, services and
 * controllers are created here and held privately. The game type model, game model and ui holder
 * are passed into many of these objects, so they are the state most of the scene shares, and
 * Controllers.Init also publishes several objects statically.
 */
using UnityEngine;

public class GameSceneCompositionRoot : MonoBehaviour
{
	[SerializeField]
	private GameSettings _gameSettings;

	[SerializeField]
	private NumericDisplays _numericDisplays;

	[SerializeField]
	private ShotHistoryView _shotHistoryView;

	[SerializeField]
	private ClubDataView _clubDataView;

	[SerializeField]
	private PauseMenu _pauseMenu;

	[SerializeField]
	private PanelFade _panelFade;

	[SerializeField]
	private ReplayDeleteView _replayDeleteView;

	[SerializeField]
	private NumericDisplayStatic _numericDisplayStatic;

	[SerializeField]
	private ShotHistoryTableView _shotHistoryTableView;

	[SerializeField]
	private GameExitPanelView _gameExitPanelView;

	[SerializeField]
	private LeaderboardMenuView _leaderboardMenuView;

	[SerializeField]
	private PreAndPostShotPillView _postShotPillView;

	[SerializeField]
	private GameUIHolder _uiHolder;

	[SerializeField]
	private CGameManager _cGameManager;

	[SerializeField]
	private ClubPopUpManager _clubPopUpManager;

	[SerializeField]
	private TracerManager _tracerManager;

	[SerializeField]
	private CSimulationManager _cSimulationManager;

	[SerializeField]
	private CBallFlightManager _cBallFlightManager;

	[SerializeField]
	private WeatherManager _weatherManager;

	[SerializeField]
	private GreensDetectService _greensDetectService;

	[SerializeField]
	private PinView _pinView;

	[SerializeField]
	private CGolfCamera _cGolfCameraManager;

	[SerializeField]
	private DistanceLineManager _distanceLineManager;

	[SerializeField]
	private DelayedJobsController _delayedJobsController;

	/// <summary>
	/// Objects from here down are created in code, not assigned in the scene.
	/// </summary>
	private BallController _ballController;

	private GameController _gameController;

	private ActivityContoller _activityContoller;

	private WatchController _watchController;

	private TurnController _turnContoller;

	private ShotController _shotController;

	private TeeController _teeController;

	private SetupController _setupController;

	private ClubController _clubController;

	private FlightsController _flightsController;

	private FlightsModel _flightsModel;

	private ClubModel _clubModel;

	private GameTypeModel _gameTypeModel;

	private GameImprovementModel _gameImprovementModel;

	private GameModel _gameModel;

	private BallModel _ballModel;

	private ActivityModel _activityModel;

	private SimulationModel _simulationModel;

	private GrassModel _grassModel;

	private TimerModel _timerModel;

	private CameraModel _cameraModel;

	private TeeModel _teeModel;

	private ChallengeGameModel _challengeGameModel;

	private ChallengesTurnModel _challengesTurnModel;

	private DelayedJobsModel _delayedJobsModel;

	private PracticeGameModel _practiceGameModel;

	private ClubService _clubService;

	private BallService _ballService;

	private GameService _gameService;

	private GrassService _grassService;

	private CameraService _cameraService;

	private GolfFieldService _golfFieldService;

	private WatchmeFile _watchmeFile;

	/// <summary>
	/// Wiring in Awake gives components their dependencies before their own Start methods run.
	/// </summary>
	private void Awake()
	{
		InitModels();
		InitServices();
		InitControllers();
		InitViews();
	}

	/// <summary>
	/// Models take no dependencies except GameImprovementModel, which needs the game type model, so
	/// that model is created before it.
	/// </summary>
	private void InitModels()
	{
		_gameModel = new GameModel();
		_clubModel = new ClubModel();
		_gameTypeModel = new GameTypeModel();
		_flightsModel = new FlightsModel();
		_gameImprovementModel = new GameImprovementModel(_gameTypeModel);
		_ballModel = new BallModel();
		_activityModel = new ActivityModel();
		_simulationModel = new SimulationModel();
		_grassModel = new GrassModel();
		_timerModel = new TimerModel();
		_cameraModel = new CameraModel();
		_teeModel = new TeeModel();
		_challengeGameModel = new ChallengeGameModel();
		_challengesTurnModel = new ChallengesTurnModel();
		_delayedJobsModel = new DelayedJobsModel();
		_practiceGameModel = new PracticeGameModel();
	}

	/// <summary>
	/// Services combine the models made above; GrassService takes the serialized greens detection
	/// component alongside the grass model.
	/// </summary>
	private void InitServices()
	{
		_clubService = new ClubService(_gameTypeModel, _clubModel, _gameImprovementModel);
		_ballService = new BallService(_ballModel, _gameModel);
		_gameService = new GameService(_gameModel, _gameTypeModel, _challengesTurnModel);
		_grassService = new GrassService(_greensDetectService, _grassModel);
		_cameraService = new CameraService(_cameraModel, _timerModel, _gameTypeModel);
		_golfFieldService = new GolfFieldService();
	}

	private void InitControllers()
	{
		// WatchmeFile is created here but initialised only after the ball flight and weather
		// managers exist.
		_watchmeFile = new WatchmeFile();
		_activityContoller = new ActivityContoller(_activityModel, _gameTypeModel);
		_teeController = new TeeController(_gameTypeModel, _gameImprovementModel);
		_clubController = new ClubController(_gameTypeModel, _uiHolder, _gameImprovementModel);
		_ballController = new BallController(_ballModel, _cSimulationManager, _cGolfCameraManager, _ballService, _tracerManager);
		_turnContoller = new TurnController(_gameTypeModel, _gameModel, _challengeGameModel, _challengesTurnModel, _ballModel, _ballService, _cGolfCameraManager, _cSimulationManager);
		_watchController = new WatchController(_cGolfCameraManager, _cameraModel, _gameTypeModel, _ballModel, _panelFade, _timerModel, _leaderboardMenuView, _distanceLineManager, _gameModel, _clubDataView, _cSimulationManager, _flightsModel, _ballService, _teeModel);
		// GameController needs the activity and ball controllers built above, and the shot and
		// flights controllers below take GameController, so these constructor calls must keep this
		// order.
		_gameController = new GameController(_gameModel, _activityContoller, _flightsModel, _ballService, _tracerManager, _cSimulationManager, _ballModel, _numericDisplays, _clubService, _gameTypeModel, _ballController, _clubPopUpManager, _timerModel, _gameExitPanelView, _challengeGameModel, _challengesTurnModel, _clubModel, _replayDeleteView, _distanceLineManager, _gameSettings, _pauseMenu, _clubDataView);
		_shotController = new ShotController(_gameTypeModel, _gameModel, _practiceGameModel, _activityContoller, _gameController, _challengesTurnModel, _timerModel, _flightsModel, _panelFade, _postShotPillView, _gameImprovementModel);
		_setupController = new SetupController(_gameModel, _gameSettings, _activityModel, _activityContoller, _clubPopUpManager, _challengesTurnModel, _gameTypeModel, _flightsModel, _challengeGameModel, _postShotPillView, _grassModel, _uiHolder.UiDialsParent);
		_flightsController = new FlightsController(_flightsModel, _clubModel, _gameController);
		// The game manager takes most of the models, services and controllers, so it is
		// initialised once every plain controller exists.
		_cGameManager.Init(_flightsModel, _clubModel, _cSimulationManager, _gameTypeModel, _gameImprovementModel, _clubService, _ballService, _gameModel, _ballModel, _ballController, _gameController, _activityContoller, _activityModel, _gameService, _cBallFlightManager, _grassModel, _weatherManager, _timerModel, _cameraModel, _watchController, _teeModel, _challengeGameModel, _challengesTurnModel, _golfFieldService, _delayedJobsController, _turnContoller, _practiceGameModel, _shotController, _tracerManager, _teeController, _setupController, _uiHolder, _pinView, _clubController, _distanceLineManager);
		_cBallFlightManager.Init(_numericDisplays, _replayDeleteView, _flightsModel, _ballService, _clubDataView, _shotHistoryTableView, _grassModel, _grassService, _weatherManager);
		_watchmeFile.Init(_cBallFlightManager, _weatherManager);
		_clubPopUpManager.Init(_cGameManager, _clubModel, _gameTypeModel, _clubService, _gameModel, _uiHolder);
		_tracerManager.Init(_cGameManager, _cSimulationManager, _gameModel, _uiHolder);
		_pinView.Init(_uiHolder);
		_cSimulationManager.Init(_flightsModel, _clubModel, _gameSettings, _cBallFlightManager, _clubService, _gameModel, _simulationModel, _grassModel, _weatherManager, _golfFieldService, _uiHolder);
		_cGolfCameraManager.Init(_flightsModel);
		_greensDetectService.Init(_cGameManager, _gameTypeModel, _uiHolder);
		_weatherManager.Init(_cBallFlightManager);
		_delayedJobsController.Init(_delayedJobsModel, _gameTypeModel);
		// Publishes the game manager, game type model, club service and ui holder statically, and
		// creates or re-initialises the shared ApplicationDataManager.
		Controllers.Init(_cGameManager, _gameTypeModel, _clubService, _uiHolder);
		ShotsEmulatorController.Init(_cSimulationManager);
	}

	/// <summary>
	/// Views come last because they take managers and controllers wired above, for example the
	/// flights controller.
	/// </summary>
	private void InitViews()
	{
		_gameSettings.Init(_gameTypeModel, _gameModel, _grassModel, _weatherManager, _cameraService, _uiHolder);
		_numericDisplayStatic.Init(_cGameManager, _flightsModel, _cBallFlightManager, _gameModel, _uiHolder, _gameTypeModel, _flightsController);
		_numericDisplays.Init(_cGameManager, _flightsModel, _cBallFlightManager, _gameTypeModel, _gameModel, _uiHolder, _flightsController);
		_shotHistoryView.InitIngameHistory(_cGameManager, _flightsModel, _gameTypeModel, _gameModel, _uiHolder);
		_panelFade.Init(_uiHolder);
		_replayDeleteView.Init(_cGameManager);
		_clubDataView.Init(_gameTypeModel, _uiHolder, _flightsModel, _clubModel, _gameModel);
	}
}
