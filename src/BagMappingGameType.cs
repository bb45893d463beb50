/*
 * Holds the results of a bag mapping session and drives its game flow. BagMappingGameData keeps
 * the chosen point setups and lazily averages their per-point statistics. It also sorts the points
 * by carry or total distance and finds the closest and farthest adjacent gaps; every averaged
 * getter recalculates first whenever _isCalculated has been cleared. BagMappingGameType owns the
 * views and models for one session and runs the sequence: setup screen, SetupCompleted, then
 * per-shot polling through WatchShot. Each finished shot is stored on the active point, written to
 * the database for logged-in users, and after the last shot the results screen is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MelriTix;
using UnityEngine;

/// <summary>
/// Holds all relevant info for Bag Mapping game.
/// </summary>
public class BagMappingGameData
{
    /// <summary>
    /// False when there are no points, the first point has no shots, or that shot has no flight
    /// data; otherwise the handedness of the very first recorded shot decides it for the whole
    /// game.
    /// </summary>
    public bool IsLefty => Points.Count == 0 || Points[0].Shots.Count == 0 || Points[0].Shots[0].ShotFlightData == null ? false : Points[0].Shots[0].ShotFlightData.isLefty;

    /// <summary>
    /// Intended gap has a value, which was entered by the user, to help to calculate a range for one ball.
    /// </summary>
    public float IntendedGap { get; }

    /// <summary>
    /// Gap tolerance has a value, which was entered by the user, to help to calculate a range between all points.
    /// </summary>
    public float GapTolerance { get; }

    public event Action OnIsTotalChanged;

    /// <summary>
    /// Chooses whether sorting and the closest/farthest gap search use total or carry distance.
    /// </summary>
    private bool _isTotalSelected;
    public bool IsTotalSelected
    {
        get { return _isTotalSelected; }
        set
        {
            // Setting the same value again does nothing, so no recalculation and no event.
            if (value == _isTotalSelected) return;
            _isTotalSelected = value;
            // Clearing the flag first is needed because Calculate returns immediately while
            // _isCalculated is true; the event then fires with the averages, sorted list and gaps
            // already rebuilt.
            _isCalculated = false;
            Calculate();
            OnIsTotalChanged?.Invoke();
        }
    }

    public DateTime GameStartTime { get; private set; }

    /// <summary>
    /// Cleared by the constructor, UpdateSetup, Reset and a changed IsTotalSelected; while false,
    /// the averaged getters below call Calculate before returning.
    /// </summary>
    private bool _isCalculated;

    /* Final round variables */
    private float _avgCarryGAP;
    public float AvgCarryGAP
    {
        get
        {
            CheckCalculated();
            return _avgCarryGAP;
        }
    }

    private float _avgTotalGAP;
    public float AvgTotalGAP
    {
        get
        {
            CheckCalculated();
            return _avgTotalGAP;
        }
    }

    private float _avgTotalDispersion;
    public float AvgTotalDispersion
    {
        get
        {
            CheckCalculated();
            return _avgTotalDispersion;
        }
    }

    private float _avgCarryDispersion;
    public float AvgCarryDispersion
    {
        get
        {
            CheckCalculated();
            return _avgCarryDispersion;
        }
    }

    private float _avgOffline;
    public float AvgOffline
    {
        get
        {
            CheckCalculated();
            return _avgOffline;
        }
    }

    private float _avgTendency;
    private float _avgSideAngle;
    private string _avgTendencyString;
    /// <summary>
    /// Unlike the numeric averages, these two strings do not trigger Calculate, so they stay empty
    /// until something has run it.
    /// </summary>
    public string AvgTendencyString { get { return _avgTendencyString; } }
    private string _avgSideAngleString;
    public string AvgSideAngleString { get { return _avgSideAngleString; } }

    private IList<BagMappingPointSetup> _points;
    public IList<BagMappingPointSetup> Points
    {
        get
        {
            return _points;
        }
    }

    /// <summary>
    /// Filled only by Calculate via SortPoints; until then it is null.
    /// </summary>
    public IList<BagMappingPointSetup> SortedPoints
    {
        get
        {
            return _sortedPoints;
        }
    }
    private IList<BagMappingPointSetup> _sortedPoints;

    private ClubsGap _closestGap;
    private ClubsGap _farthestGap;
    public ClubsGap ClosestGap
    {
        get
        {
            // Falls back to an empty ClubsGap when no gap has been built yet, for example when
            // every calculation so far saw a single point.
            return _closestGap != null ? _closestGap : new ClubsGap();
        }
    }
    public ClubsGap FarthestGap
    {
        get
        {
            return _farthestGap != null ? _farthestGap : new ClubsGap();
        }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="points">Points chosen at the first screen.</param>
    public BagMappingGameData(IList<BagMappingPointSetup> points,
                             float intendedGap, float gapTolerance,
                             DateTime startTime)
    {
        _points = points;
        GameStartTime = startTime;
        IntendedGap = intendedGap;
        GapTolerance = gapTolerance;
        _isCalculated = false;
    }

    /// <summary>
    /// Only copies ClubInfo into the existing points, index by index, so pointSetups is expected to
    /// have at least as many entries as Points; shots already recorded stay in place.
    /// </summary>
    public void UpdateSetup(IList<BagMappingPointSetup> pointSetups)
    {
        if (_points == null)
            _points = pointSetups;
        else
        {
            for (int i = 0; i < _points.Count; i++)
            {
                _points[i].ClubInfo = pointSetups[i].ClubInfo;
            }
        }

        _isCalculated = false;
    }

    /// <summary>
    /// Calculates all rounds.
    /// </summary>
    public void Calculate()
    {
        // With null or empty points the method returns after the reset without setting
        // _isCalculated, so each later getter call runs it again and keeps getting zeros.
        if (_isCalculated) return;

        ResetLocalValues();

        if (_points == null || _points.Count == 0)
            return;

        // Sorting must come before CalculateGapValues, which walks _sortedPoints pair by pair.
        SortPoints();

        CalculateGapValues();

        // Summation order does not matter for the averages, so the unsorted list is used here.
        foreach (BagMappingPointSetup point in _points)
        {
            if (!point.IsCalculated)
                point.Calculate();
            // Gap sums are divided by Count - 1 below because n points form n - 1 adjacent pairs.
            // Example: three points whose GAPCarryNextPoint values are 20, 30 and 0 give (20 + 30
            // + 0) / 2 = 25.
            _avgCarryGAP += point.GAPCarryNextPoint;
            _avgTotalGAP += point.GAPTotalNextPoint;
            _avgTotalDispersion += point.TotalDispersion;
            _avgCarryDispersion += point.CarryDispersion;
            _avgTendency += point.AvgTendency;
            _avgOffline += point.AvgOffline;
            _avgSideAngle += point.AvgSideAngle;
        }

        // With one point there is no gap, so the gap averages are zero.
        _avgCarryGAP = _points.Count > 1 ? _avgCarryGAP / (_points.Count - 1) : 0;
        _avgTotalGAP = _points.Count > 1 ? _avgTotalGAP / (_points.Count - 1) : 0;
        // Per-point values are averaged over every point. Example: dispersions 4, 6 and 8 over
        // three points give 6.
        _avgTotalDispersion /= _points.Count;
        _avgCarryDispersion /= _points.Count;
        _avgOffline /= _points.Count;
        _avgTendency /= _points.Count;
        _avgSideAngle /= _points.Count;

        // Tendency and side angle are turned into text using the first shot's handedness.
        _avgTendencyString = BagMappingPointSetup.GetTendency(_avgTendency, IsLefty);
        _avgSideAngleString = BagMappingPointSetup.GetSideAngleString(_avgSideAngle, IsLefty);

        _isCalculated = true;
    }

    private void ResetLocalValues()
    {
        _avgCarryGAP = _avgTotalGAP = _avgTotalDispersion = _avgCarryDispersion
            = _avgOffline = _avgTendency = _avgSideAngle = 0;

        _avgTendencyString = _avgSideAngleString = string.Empty;
    }

    /// <summary>
    /// Unlike ResetLocalValues, this also clears every point's own data and restarts the game
    /// clock. The cached sorted list and gaps are left until the next Calculate.
    /// </summary>
    public void Reset()
    {
        ResetLocalValues();

        foreach (BagMappingPointSetup point in _points)
        {
            point.Reset();
        }

        GameStartTime = DateTime.Now.ToLocalTime();
        _isCalculated = false;
    }

    /// <summary>
    /// Checks if AvgDistances are calculated and if not - calculates them.
    /// </summary>
    private void CheckCalculated()
    {
        if (!_isCalculated)
            Calculate();
    }

    /// <summary>
    /// Sorts points so user will never be showed with which point is larger than the previous one in the list,
    /// that's also why we're not calculating gap on first point.
    /// </summary>
    private void SortPoints()
    {
        // OrderBy is a stable sort, so points with equal averages keep their original relative
        // order.
        if (_isTotalSelected)
        {
            _sortedPoints = _points.OrderBy(setup => setup.AvgTotal).ToList();
        }
        else
        {
            _sortedPoints = _points.OrderBy(setup => setup.AvgCarry).ToList<BagMappingPointSetup>();
        }
    }

    /// <summary>
    /// Calculates GAP distances for all points between on the sorted list.
    /// </summary>
    private void CalculateGapValues()
    {
        // A single point has no neighbour, so no gaps are set on it and _closestGap/_farthestGap
        // are not rebuilt.
        if (_points.Count == 1) return;

        // Sentinels make the first real gap replace both extremes; strict comparisons keep the
        // earliest pair when gaps tie.
        float minGap = float.MaxValue;
        string firstClubMinGap = "";
        string secondClubMinGap = "";
        float maxGap = float.MinValue;
        string firstClubMaxGap = "";
        string secondClubMaxGap = "";

        for (int i = 0; i < _sortedPoints.Count; i++)
        {
            // If it's a last point just pass null, otherwise pass next point.
            BagMappingPointSetup nextPoint = i == _sortedPoints.Count - 1 ? null : _sortedPoints[i + 1];

            // Every point gets next-point gap values, and the last one receives null.
            _sortedPoints[i].CalculateNextPointGAPValues(nextPoint);

            if (i > 0)
            {
                _sortedPoints[i].SetPrevPointGapValues(_sortedPoints[i - 1]);
                // Example with carry selected: if the second and third sorted points have
                // GAPCarryPrevPoint 20 and 30, the closest gap is 20 between the first and second
                // clubs. The farthest is 30 between the second and third.
                float gap = IsTotalSelected ? _sortedPoints[i].GAPTotalPrevPoint : _sortedPoints[i].GAPCarryPrevPoint;
                if (gap < minGap)
                {
                    minGap = gap;
                    firstClubMinGap = _sortedPoints[i - 1].ClubInfo.ClubName;
                    secondClubMinGap = _sortedPoints[i].ClubInfo.ClubName;
                }
                if (gap > maxGap)
                {
                    maxGap = gap;
                    firstClubMaxGap = _sortedPoints[i - 1].ClubInfo.ClubName;
                    secondClubMaxGap = _sortedPoints[i].ClubInfo.ClubName;
                }
            }
            else
            {
                // The shortest point gets null as its previous point and is excluded from the
                // min/max search.
                _sortedPoints[i].SetPrevPointGapValues(null);
            }
        }

        _closestGap = new ClubsGap(){FirstClub = firstClubMinGap, SecondClub = secondClubMinGap, GapDistance = minGap};
        _farthestGap = new ClubsGap(){FirstClub = firstClubMaxGap, SecondClub = secondClubMaxGap, GapDistance = maxGap};
    }

    /// <summary>
    /// Pair of club names with the gap between them; the parameterless constructor gives the empty
    /// value used as a fallback.
    /// </summary>
    public class ClubsGap
    {
        public string FirstClub;
        public string SecondClub;
        public float GapDistance;

        public ClubsGap()
        {
            FirstClub = "";
            SecondClub = "";
            GapDistance = 0;
        }
    }
}

/// <summary>
/// Stuff specific for bag mapping.
/// </summary>
public class BagMappingGameType
{
    /// <summary>
    /// Field names written into the activity's AdditionalData JSON by StartGameplay.
    /// </summary>
    private const string IntendedGapDataKey = "IntendedGap";
    private const string GapToleranceDataKey = "GapTolerance";

    private BagMappingHudView _hudView;
    private BagMappingPointInfoView _pointInfoView;
    private BagMappingSetupView _bagMappingSetupView;
    private BagMappingNextPointPopupView _nextPointView;
    private BagMappingResultsView _resultsView;
    private BallModel _ballModel;
    private ActivityModel _activityModel;
    private BallService _ballService;
    private CBallFlightManager _flightManager;
    private WatchController _watchController;
    private TeeModel _teeModel;
    private GameModel _gameModel;
    private GameImprovementModel _gameImprovementModel;
    private GameTypeModel _gameTypeModel;
    private CSimulationManager _simulationManager;
    private FlightsModel _flightDataStorage;
    private GameUIHolder _gameUiHolder;
    private ClubController _clubController;
    private GameImprovementController _gameImprovementController;

    private BagMappingShotData _currentShotData;
    /// <summary>
    /// Keeps WatchShot from overwriting the carry position on later polls of the same shot; it is
    /// reset once the shot is stored or skipped in replay.
    /// </summary>
    private bool _carryPosWasSaved;
    private Vector2 _carryBallPos;

    /// <summary>
    /// Registers WatchShot as the watch controller's delegate, prepares the point info panel
    /// hidden, and shows the HUD with its settings button bound to ShowSettings. It then opens the
    /// setup screen straight away.
    /// </summary>
    public BagMappingGameType(BallModel ballModel, BallService ballService, ActivityModel activityModel,
                              CBallFlightManager flightManager, WatchController watchController, TeeModel teeModel,
                              GameModel gameModel, GameImprovementModel gameImprovementModel,
                              GameTypeModel gameTypeModel, CSimulationManager simulationManager,
                              FlightsModel flightDataStorage, GameUIHolder gameUiHolder, ClubController clubController,
                              GameImprovementController gameImprovementController)
    {
        _gameImprovementController = gameImprovementController;
        _gameUiHolder = gameUiHolder;
        _ballModel = ballModel;
        _ballService = ballService;
        _activityModel = activityModel;
        _flightManager = flightManager;
        _teeModel = teeModel;
        _watchController = watchController;
        _watchController.WatchShotDelegate = WatchShot;
        _gameModel = gameModel;
        _gameImprovementModel = gameImprovementModel;
        _gameTypeModel = gameTypeModel;
        _simulationManager = simulationManager;
        _flightDataStorage = flightDataStorage;
        _clubController = clubController;

        _pointInfoView = ScreenController.Instance.ShowScreen<BagMappingPointInfoView>(false, ShowScreenMode.HUD);
        _pointInfoView.Init(_gameImprovementController.OnReplayShotButtonClick, _gameImprovementController.OnDeleteShotButtonClick);
        _pointInfoView.gameObject.SetActive(false);

        _hudView = ScreenController.Instance.ShowScreen<BagMappingHudView>(false, ShowScreenMode.HUD);
        _hudView.Init(ShowSettings);

        _simulationManager.SetBallTracerHasColor(true);

        ShowSettings();
    }

    private BagMappingPointSetup NextPointInList
    {
        get
        {
            if (_gameImprovementModel.BagMappingGameData.Points == null || _gameImprovementModel.BagMappingGameData.Points.Count == 0)
                return null;
            // Indexes the entry after the current zero-based point, so it is meant for use while
            // another point follows.
            return _gameImprovementModel.BagMappingGameData.Points[_gameImprovementModel.CurrentPoint + 1];
        }
    }

    public void ShotStarted()
    {
        // Locks the current target in the setup view once a shot has begun, so its setup cannot
        // change mid-point.
        _bagMappingSetupView.BlockTarget(_gameImprovementModel.CurrentPoint, true);
        _pointInfoView.ShowButtons(false);
    }

    /// <summary>
    /// Starts new subActivity.
    /// </summary>
    public void StartGameplay()
    {
        _pointInfoView.gameObject.SetActive(true);

        _gameImprovementController.OnDeleteShot += OnDeleteShot;

        if (LoginManager.IsUserLoggedIn)
        {
            JSONObject additionalData = new JSONObject();
            // "F0" rounds to a whole number, e.g. 12.6 is written as "13".
            additionalData.AddField(IntendedGapDataKey, _gameImprovementModel.BagMappingGameData.IntendedGap.ToString("F0"));
            additionalData.AddField(GapToleranceDataKey, _gameImprovementModel.BagMappingGameData.GapTolerance.ToString("F0"));
            // Every double quote in the JSON text is stored as \" in AdditionalData.
            _activityModel.Activity.AdditionalData = additionalData.ToString().Replace("\"", "\\\"");
            _activityModel.Activity.IsDirty = true;
            DatabaseManager.InsertOrUpdate(_activityModel.Activity);
        }
    }

    /// <summary>
    /// Checks if current shot is done and ready to show hit results.
    /// </summary>
    /// <returns>True is ready.</returns>
    public bool WatchShot()
    {
        // The carry position is captured on the first poll after landing, before the ball rolls
        // on; ShotDone later pairs it with the resting position.
        if (_simulationManager.ballHasLanded && !_carryPosWasSaved)
        {
            _carryBallPos = _ballService.GetRelativeBallPos(_ballModel.CurrentBall.transform.position);
            _carryPosWasSaved = true;
        }
        return BaseWatchShot();
    }

    public bool BaseWatchShot()
    {
        // If simulation is completed, but hit result wasn't displayed yet, do some calculations.
        if (_simulationManager.isSimulationComplete && !_gameImprovementModel.IsHitResultDisplayed)
        {
            ShotDone(_ballModel.CurrentBall.transform.position);
            _gameImprovementModel.IsHitResultDisplayed = true;
        }

        if (_watchController.WatchShot())
        {
            // The shot is stored only once the watch controller reports the shot finished, using
            // the _currentShotData built by ShotDone.
            AddShotToCurrentTarget(_ballModel.CurrentBall.transform.position);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called when ball has stopped moving.
    /// Creates ball shot model with latest flight data, flight parameters error values and ball position.
    /// </summary>
    /// <param name="ballPosition">Position of a ball on a field in Unity coordinates.</param>
    public void ShotDone(Vector3 ballPosition)
    {
        Vector2 totalBallPosition = _ballService.GetRelativeBallPos(ballPosition);
        _currentShotData = new BagMappingShotData(_flightDataStorage.GetMostRecentFlight(), totalBallPosition,
                                        _carryBallPos);
        _gameImprovementController.ShowBallHitResult();
    }

    /// <summary>
    /// Adds shot to current target in target additional data in DB and updates UI.
    /// </summary>
    /// <param name="ballPosition">Position of a ball on a field in Unity coordinates.</param>
    public void AddShotToCurrentTarget(Vector3 ballPosition)
    {
        // Replays never add a shot; only the carry flag and buttons are restored so the next real
        // shot works normally.
        if (_gameModel.IsReplay)
        {
            _carryPosWasSaved = false;
            _pointInfoView.ShowButtons(true);
            return;
        }

        AddShotDataToShotList(_currentShotData);

        if (LoginManager.IsUserLoggedIn)
        {
            // The positions are added onto the most recent shot row of the current activity, so
            // this relies on that row being the one for this shot.
            Data.Shot dbShot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();

            dbShot.CarryPosX = _currentShotData.CarryBallPosition.x;
            dbShot.CarryPosY = _currentShotData.CarryBallPosition.y;
            dbShot.TotalPosX = _currentShotData.TotalBallPosition.x;
            dbShot.TotalPosY = _currentShotData.TotalBallPosition.y;
            dbShot.IsDirty = true;
            DatabaseManager.InsertOrUpdate(dbShot);
        }

        UpdateTargetInfoPanel();

        if (_gameImprovementModel.IsGameCompleted)
        {
            ShowFinalResult();
        }
        else
        {
            // Replay/delete buttons stay visible only while the point can take more shots, e.g.
            // with 5 shots per point they show after shots 1 to 4.
            _pointInfoView.ShowButtons(_gameImprovementModel.BagMappingActivePoint.Shots.Count < _gameImprovementModel.MaxShotsPerPoint);
        }
    }

    private void AddShotDataToShotList(BagMappingShotData shotData)
    {
        _gameImprovementModel.BagMappingActivePoint.AddShot(shotData);
        // Re-arms carry capture for the next shot.
        _carryPosWasSaved = false;
    }

    public IList<BagMappingPointSetup> PointSetups { get { return _gameImprovementModel.BagMappingGameData?.Points; } }

    /// <summary>
    /// Callback when the first screen popup is completed.
    /// </summary>
    /// <param name="maxShotsPerPoint">How many shots were chosen to be shot per point.</param>
    /// <param name="maxBestShotsSelected">How many best shots were selected per point.</param>
    public void SetupCompleted(int maxShotsPerPoint, int maxBestShotsSelected, float intendedGap, float gapTolerance, bool isLefty, List<BagMappingPointSetup> pointSetups)
    {
        _gameImprovementModel.MaxBestShotsSelected = maxBestShotsSelected;
        _gameImprovementModel.MaxShotsPerPoint = maxShotsPerPoint;
        _gameImprovementModel.BagMappingGameData = new BagMappingGameData(pointSetups, intendedGap, gapTolerance, DateTime.Now.ToLocalTime());

        _bagMappingSetupView.gameObject.SetActive(false);

        // Handedness from the setup is applied only when the membership grants the golfer
        // orientation setting.
        if (MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_GolferOrientation))
        {
            _gameUiHolder.GameSettings.UpdateHandnessValue(isLefty);
        }

        _gameImprovementModel.SetupCompleted = true;
        _gameModel.IsReadyForGameStart = _gameImprovementModel.SetupCompleted;

        _simulationManager.IsLocked = false;

        _gameImprovementController.StartGameplay();
    }

    /// <summary>
    /// Applies club changes made mid-game without touching recorded shots, then refreshes the panel
    /// and the selected club.
    /// </summary>
    public void SetupUpdated(List<BagMappingPointSetup> pointSetups, bool isLefty)
    {
        _gameImprovementModel.BagMappingGameData.UpdateSetup(pointSetups);

        if (MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_GolferOrientation))
        {
            _gameUiHolder.GameSettings.UpdateHandnessValue(isLefty);
        }

        UpdateTargetInfoPanel();
        _clubController.SetClub();

        _bagMappingSetupView.gameObject.SetActive(false);
    }

    public void RedoPoint()
    {
        // Clears the current point's shots and unlocks its target before the controller restarts
        // the point and the popup is closed.
        PointSetups[_gameImprovementModel.CurrentPoint].Reset();
        _bagMappingSetupView.BlockTarget(_gameImprovementModel.CurrentPoint, false);
        _gameImprovementController.RedoPoint();
        ScreenController.Instance.Back();
    }

    private void OnDeleteShot()
    {
        // A CurrentShot of 1 means the point has no stored shot left (OnFlightWasDeleted sets it
        // to shot count plus one), so its target can be edited again.
        if (_gameImprovementModel.CurrentShot == 1)
        {
            _bagMappingSetupView.BlockTarget(_gameImprovementModel.CurrentPoint, false);
        }
    }

    /// <summary>
    /// Opens bag mapping settings.
    /// </summary>
    public void ShowSettings()
    {
        // ClearHistory opens the setup screen as a fresh stack; its two callbacks choose between
        // starting a game and updating one in progress.
        _bagMappingSetupView = ScreenController.Instance.ShowScreen<BagMappingSetupView>(true, ShowScreenMode.ClearHistory);
        _bagMappingSetupView.Init(GetSavedSetup(), _gameImprovementModel, _gameTypeModel);
        _bagMappingSetupView.OnSetupCompleted = SetupCompleted;
        _bagMappingSetupView.OnSetupUpdated = SetupUpdated;
    }

    private BagMappingSetupPreset GetSavedSetup()
    {
        // Logged-in users start from their last used game settings; others get the default preset.
        if (LoginManager.IsUserLoggedIn)
            return LoginManager.CurrentUserData.Settings.BMSettings.LastGameSettings;
        else
            return BagMappingSetupPreset.GetDefault();
    }

    /// <summary>
    /// Updates panel with info about current and total shots, current club.
    /// </summary>
    public void UpdateTargetInfoPanel()
    {
        // CurrentPoint is zero-based, so the first point is shown as 1.
        _pointInfoView.UpdateInfo(_gameImprovementModel.CurrentPoint + 1, PointSetups.Count,
                                 _gameImprovementModel.CurrentShot, _gameImprovementModel.MaxShotsPerPoint, _gameImprovementModel.BagMappingActivePoint.ClubInfo.ClubName);
    }

    private void ShowFinalResult()
    {
        _pointInfoView.ShowButtons(false);
        // The last point is trimmed to its best shots before results are built from the game data.
        CleanupPrevPoint();
        SerializeGameToXml();
        ScreenController.Instance.ForceHideAll();
        _resultsView = ScreenController.Instance.ShowScreen<BagMappingResultsView>(true, ShowScreenMode.ClearHistory);
        _resultsView.Init(_gameImprovementModel.BagMappingGameData, _gameImprovementModel, () => _gameImprovementController.ShowExitPopup());
        SlideInAndOutPanel.HideAll();
    }

    public void ShowNextTargetPopup()
    {
        ScreenController.Instance.ForceHideAll();
        _nextPointView = ScreenController.Instance.ShowScreen<BagMappingNextPointPopupView>(true, ShowScreenMode.ClearHistory);
        // The popup's three buttons map to moving on, redoing the whole point, or redoing only the
        // last shot.
        _nextPointView.Init(NextPointInList.ClubInfo.ClubName, _gameImprovementModel.NextPointNumber, PointSetups.Count,
                            () => _gameImprovementController.NextPoint(), () => RedoPoint(), () => _gameImprovementController.RedoShot());
        _pointInfoView.ShowButtons(false);
    }

    private void SerializeGameToXml()
    {
    }

    public void StartSubActivity()
    {
        // Sub-activities exist only for logged-in users; if creation returns null, the type fields
        // are left unset.
        if (LoginManager.IsUserLoggedIn)
        {
            _gameImprovementModel.SubActivity = SessionAndActivityManager.Instance.CreateSubActivity(_gameTypeModel);
            if (_gameImprovementModel.SubActivity == null) return;
            _gameImprovementModel.SubActivity.TypeId = (int)TypesDB.GameType.GameImprovement;
            _gameImprovementModel.SubActivity.SubTypeId = (int)TypesDB.ActivitySubType.BagMapping;
            AppLog.Log("Added new Bag Mapping subactivity. ID = " + _gameImprovementModel.SubActivity.Id.ToString());
        }
    }

    public void FinishSubActivity()
    {
        if (_gameImprovementModel.SubActivity == null) return;
        SessionAndActivityManager.Instance.CloseSubActivity();
        // The Id is logged before the reference is cleared.
        AppLog.Log("Closed Bag Mapping subactivity. ID = " + _gameImprovementModel.SubActivity.Id.ToString());
        _gameImprovementModel.SubActivity = null;
    }

    /// <summary>
    /// Deletes some last shots from last target so count of shots doesn't exceed "Best shots selected" value.
    /// </summary>
    public void CleanupPrevPoint()
    {
        if (_gameImprovementModel.BagMappingActivePoint == null) return;
        while(_gameImprovementModel.BagMappingActivePoint.Shots.Count > _gameImprovementModel.MaxBestShotsSelected)
        {
            BagMappingShotData worstShot = _gameImprovementModel.BagMappingActivePoint.GetRemotenessShot();
            _flightManager.DeleteFlight(worstShot.ShotFlightData);
        }
    }

    public void ExitGame()
    {
        // Unsubscribes the handler added in StartGameplay so a later game does not run it twice.
        _gameImprovementController.OnDeleteShot -= OnDeleteShot;

        if (_bagMappingSetupView != null)
        {
            _bagMappingSetupView.Deinit();
            // One Back per open screen, for the setup view and then the results view.
            ScreenController.Instance.Back();
        }

        if(_resultsView != null)
        {
            ScreenController.Instance.Back();
        }
    }

    public void NewGame()
    {
        if (_resultsView != null)
        {
            ScreenController.Instance.Back();
            _resultsView.HideViewWhenStartedNewGame();
        }
        if (_bagMappingSetupView != null)
            _bagMappingSetupView.Reinit();

        _resultsView = null;
        // Dropping the game data means the next SetupCompleted builds a new BagMappingGameData.
        _gameImprovementModel.BagMappingGameData = null;
        _pointInfoView.ShowButtons(false);
    }

    public void RepeatGame()
    {
        if (_bagMappingSetupView == null || _gameImprovementModel.BagMappingGameData.Points == null) return;

        if (_resultsView != null)
        {
            ScreenController.Instance.Back();
            _resultsView.HideViewWhenStartedNewGame();
        }

        // Captures the finished game's settings and club order as a preset, so the setup screen
        // reopens with the same configuration.
        BagMappingSetupPreset setup = new BagMappingSetupPreset()
        {
            PresetName = "CurrentSetup",
            ShotsPerPoint = _gameImprovementModel.MaxShotsPerPoint,
            BestShotsSelected = _gameImprovementModel.MaxBestShotsSelected,
            IntendedGap = _gameImprovementModel.BagMappingGameData.IntendedGap,
            GapTolerance = _gameImprovementModel.BagMappingGameData.GapTolerance,
            IsLefty = _gameUiHolder.GameSettings.IsHandnessLefty,
            Clubs = PointSetups.Select(pointSetup => pointSetup.ClubInfo.UniqueId).ToList()
        };

        // Clears shots and averages while keeping the points and their clubs.
        _gameImprovementModel.BagMappingGameData.Reset();

        if (_bagMappingSetupView != null)
        {
            _bagMappingSetupView.Deinit();
            ScreenController.Instance.Back();
            _bagMappingSetupView.Init(setup, _gameImprovementModel, _gameTypeModel);
        }
        if (_resultsView != null)
        {
            ScreenController.Instance.Back();
        }
        _pointInfoView.ShowButtons(false);
    }

    public void OnFlightWasDeleted(TFlightData flightData)
    {
        _pointInfoView.ShowButtons(false);
        // Shots are matched to the deleted flight by esnShotId; an unmatched flight leaves the
        // shots unchanged.
        var deletedShot = _gameImprovementModel.BagMappingActivePoint.Shots.FirstOrDefault(shot => shot.ShotFlightData.esnShotId == flightData.esnShotId);
        if (deletedShot != null)
        {
            _gameImprovementModel.BagMappingActivePoint.RemoveShot(deletedShot);
        }
        // Next shot number follows from what remains, e.g. deleting one of 3 shots leaves 2, so
        // CurrentShot becomes 3.
        _gameImprovementModel.CurrentShot = _gameImprovementModel.BagMappingActivePoint.Shots.Count + 1;
        UpdateTargetInfoPanel();
    }
}
