using System.Linq;
using UnityEngine;

/// <summary>
/// Free practice: shot after shot with any club, the practice area (greens or fairways) on
/// demand, and a dispersion figure for the club in hand, built from the session's shots with that
/// club (one ShotsDispersionData per used club, in the club model's used-club order).
/// </summary>
public class PracticeGameType
{
    private GameController _gameController;
    private BallController _ballController;
    private BallModel _ballModel;
    private GameModel _gameModel;
    private PracticeGameModel _practiceGameModel;
    private ClubModel _clubModel;
    private ClubService _clubService;
    private CSimulationManager _simulationManager;
    private FlightsModel _flightDataStorage;
    private TracerManager _tracerManager;
    private WatchController _watchController;
    private GameUIHolder _gameUiHolder;
    private DispersionCirclesClubView _dispersionView;

    public PracticeGameType(GameController gameController, BallController ballController, BallModel ballModel, GameModel gameModel,
                            PracticeGameModel practiceGameModel, ClubModel clubModel, ClubService clubService,
                            CSimulationManager simulationManager, FlightsModel flightDataStorage, TracerManager tracerManager,
                            WatchController watchController, TeeController teeController, SetupController setupController,
                            GameUIHolder gameUiHolder, PinView pinView, CGameManager cGameManager, GameTypeModel gameTypeModel,
                            GrassModel grassModel, DispersionCirclesClubView dispersionView)
    {
        _gameController = gameController;
        _ballController = ballController;
        _ballModel = ballModel;
        _gameModel = gameModel;
        _practiceGameModel = practiceGameModel;
        _clubModel = clubModel;
        _clubService = clubService;
        _simulationManager = simulationManager;
        _flightDataStorage = flightDataStorage;
        _tracerManager = tracerManager;
        _watchController = watchController;
        _gameUiHolder = gameUiHolder;
        _dispersionView = dispersionView;
        _watchController.WatchShotDelegate = WatchShot;

        // The range is open: yard markers out, no pin, green or rings.
        pinView.pinAndFlag.SetActive(false);
        pinView.theGreen.SetActive(false);
        pinView.targetRings.SetActive(false);
        pinView.yardMarkers.SetActive(true);
        pinView.SetToggleToMarkers();

        PracticeAreaController = new PracticeAreaController(cGameManager, flightDataStorage, gameTypeModel, gameModel, grassModel, gameUiHolder);
        PracticeAreaController.Setup();

        _gameController.AddReferenceToPracticeGameType(this);
        teeController.PracticeGameType = this;
        setupController.PracticeGameType = this;
        _gameUiHolder.UiDialsParent.SetActive(true);
        _gameUiHolder.NumericDisplays.SetPanels();
    }

    public IPracticeAreaController PracticeAreaController { get; }

    public PracticeAreaSettingsView PracticeAreaSettingsView => _gameUiHolder.PracticeAreaSettingsView;

    public bool PrepareTee()
    {
        if (_gameModel.IsReplay)
        {
            _gameController.CleanUpReplay();
        }

        _ballController.CreateNewBall();
        _tracerManager.ChangeTracerDisplay(_gameUiHolder.GameSettings.TracerAmount);
        _gameUiHolder.PanelFade.FadeIn();
        _gameUiHolder.UiClubSelect.SetActive(true);
        PracticeAreaController.BallReadyToHit();
        return true;
    }

    /// <summary>
    /// True on the frame the ball leaves the tee.
    /// </summary>
    public bool TakeShot()
    {
        if (!_simulationManager.ballLaunched)
        {
            return false;
        }

        _gameModel.IsReplayAvailable = false;
        _gameUiHolder.PanelFade.FadeOut();
        _gameUiHolder.UiClubSelect.SetActive(false);
        PracticeAreaController.BallStartedFlight();
        return true;
    }

    /// <summary>
    /// Once the ball stops, the practice area judges it; once the watch ends, a recorded shot goes
    /// into its club's dispersion and the practice area's statistics.
    /// </summary>
    public bool WatchShot()
    {
        if (_simulationManager.isSimulationComplete && !_practiceGameModel.IsHitResultDisplayed)
        {
            PracticeAreaController.BallEndedFlight(_ballModel.CurrentBall.transform);
            _practiceGameModel.IsHitResultDisplayed = true;
        }

        if (!_watchController.WatchShot())
        {
            return false;
        }

        if (!_gameModel.IsReplay && !_practiceGameModel.IsDispersionEllipseDrawed)
        {
            UpdateDispersionData();
            _practiceGameModel.IsDispersionEllipseDrawed = true;
            if (LoginManager.IsUserLoggedIn)
            {
                var shot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
                if (shot != null)
                {
                    PracticeAreaController.SaveShotData(shot);
                }
            }
        }
        return true;
    }

    public void ShutDownCleanUp()
    {
        PracticeAreaController.ShutDown();
        ResetDispersionCircles();
    }

    public void ResetDispersionCircles()
    {
        _practiceGameModel.DispersionData.Clear();
        UpdateDispersionValue();
    }

    public void OnDispersionDistanceSettingChanged()
    {
        UpdateDispersionValue();
    }

    public void OnShotWasDeleted(TFlightData flightData)
    {
        UpdateDispersionData();
    }

    /// <summary>
    /// Shows the club in hand's dispersion (total or carry, as set) while the dispersion circles
    /// are on and it has enough shots for one.
    /// </summary>
    public void UpdateDispersionValue()
    {
        var settings = _gameUiHolder.GameSettings;
        var club = _clubModel.CurrentClub;
        int index = _clubModel.UsedClubs.IndexOf(club);
        var data = index >= 0 && index < _practiceGameModel.DispersionData.Count ? _practiceGameModel.DispersionData[index] : null;
        bool isShown = settings.DispersionCirclesEnabled && data != null && data.IsDispersionAvailable;
        _dispersionView.Show(isShown);
        if (isShown)
        {
            float dispersion = settings.IsDispersionDistanceTotal ? data.ShotTotalDispersion : data.ShotCarryDispersion;
            _dispersionView.UpdateDispersionValue($"{UnitsConverter.Instance.GetDistance(dispersion):F1} {UnitsConverter.CurrentDistanceUnitsShort}", _clubService.GetClubColorIndex(club));
        }
    }

    /// <summary>
    /// Rebuilds every club's dispersion from the session's flights, so it always matches the
    /// shots still held and the clubs still in use.
    /// </summary>
    private void UpdateDispersionData()
    {
        var dispersionData = _practiceGameModel.DispersionData;
        dispersionData.Clear();
        foreach (var club in _clubModel.UsedClubs)
        {
            var data = new ShotsDispersionData();
            foreach (var flight in _flightDataStorage.RecentFlights.Where(flight => flight.ClubInfo.Equals(club)))
            {
                data.AddShot(flight);
            }
            dispersionData.Add(data);
        }
        UpdateDispersionValue();
    }
}
