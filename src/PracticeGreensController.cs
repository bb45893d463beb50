/*
 * Runs the practice-greens game mode: it picks target distances, places the green target through
 * the views and records hit or miss for each shot. Setup must run first, since it takes every view
 * from GameUIHolder. ApplySettings then turns the mode on, puts down the first target and switches
 * the ground to green, and ShutDown undoes this and restores the saved ground type. The ball
 * events pick a new random distance before each live shot. During replay they rebuild the target
 * at the replayed shot's distance and bring the live distance back afterwards. Hit results come
 * back through ITargetHitResultReceiver and are written to the last flight and the database shot.
 */
using System;
using UnityEngine;

public struct PracticeGreenSettings
{
    public PracticeAreaFieldType FieldType;
    public float MinDistance;
    public float MaxDistance;
    public bool IsRandomizerActive;

    /// <summary>
    /// Distances are compared with NearEquals, not exact float equality.
    /// </summary>
    public static bool operator ==(PracticeGreenSettings left, PracticeGreenSettings right) { return left.FieldType == right.FieldType && left.IsRandomizerActive == right.IsRandomizerActive && left.MinDistance.NearEquals(right.MinDistance) && left.MaxDistance.NearEquals(right.MaxDistance); }
    public static bool operator !=(PracticeGreenSettings left, PracticeGreenSettings right) { return !(left == right); }
}

public class PracticeGreensController : ITargetHitResultReceiver
{
    public PracticeAreaFieldType FieldType { get { return _settings.FieldType; } }
    /// <summary>
    /// Current live target distance. SetupTargetDistance does not change it, so replayed distances
    /// never overwrite it.
    /// </summary>
    public float Distance { get; private set; }
    public float MinDistance { get { return _settings.MinDistance; } }
    public float MaxDistance { get { return _settings.MaxDistance; } }

    private PracticeGreensSettingsView _targetPracticeSettingsView;
    private OfflinePanelTargetView _offlinePanelTargetView;
    private GreenTargetView _greenTargetView;
    private HitMissView _hitMissView;
    private DistanceToTargetView _distanceToTargetView;
    private GolfFieldFairwaysView _golfFieldFairways;

    private PracticeGreenSettings _settings;
    /// <summary>
    /// The ground type in use before the mode forced green, restored on ShutDown.
    /// </summary>
    private GrassModel.GrassType _savedGroundConditionSetting;
    private IPracticeAreaController _mainController;
    /// <summary>
    /// Set while a replayed shot's target is shown, so the next BallReadyToHit restores the live
    /// distance instead of drawing a new one.
    /// </summary>
    private bool _isReplay;

    private CGameManager _cGameManager;
    private FlightsModel _flightDataStorage;
    private GameModel _gameModel;
    private GrassModel _grassModel;
    private GameUIHolder _gameUiHolder;

    public const string GameModeName = "Practice_PracticeGreens";

    public PracticeGreensController(CGameManager cGameManager, FlightsModel flightDataStorage, GameModel gameModel, GrassModel grassModel, GameUIHolder gameUiHolder)
    {
        _gameModel = gameModel;
        _cGameManager = cGameManager;
        _flightDataStorage = flightDataStorage;
        _grassModel = grassModel;
        _gameUiHolder = gameUiHolder;
    }

    public void Setup(IPracticeAreaController mainController)
    {
        _mainController = mainController;
        _greenTargetView = _gameUiHolder.GreenTargetView;
        _offlinePanelTargetView = _gameUiHolder.OfflinePanelTargetView;
        _hitMissView = _gameUiHolder.HitMissView;
        _distanceToTargetView = _gameUiHolder.DistanceToTargetView;
        _golfFieldFairways = _gameUiHolder.FairwaysFieldView;

        _targetPracticeSettingsView = _gameUiHolder.PracticeGreensSettingsView;
        _targetPracticeSettingsView.Setup(mainController);

        // The mode stays off until ApplySettings accepts settings.
        IsTurnedOn = false;
    }

    public void BallReadyToHit()
    {
        // After a replay, the target is rebuilt at the unchanged live Distance rather than a new
        // random one.
        if (_isReplay)
        {
            SetupTargetDistance(Distance);
            _isReplay = false;
        }
        else
        {
            SetupNextTargetDistance();
        }

        _hitMissView.HideAll();
        // The distance label appears only when min and max differ (the randomizer range), shown as
        // a whole number in display units.
        _distanceToTargetView.Show(MinDistance != MaxDistance, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(Distance)));
    }

    public void BallStartedFlight()
    {
        if (_gameModel.IsReplay)
        {
            // SelectedShot is 1-based, so it is shifted to index the flight list.
            TFlightData data = _flightDataStorage.GetFlights()[_gameUiHolder.NumericDisplays.SelectedShot - 1];
            SetupTargetDistance(data.targetDistance);
            _isReplay = true;
        }

        // The distance label is hidden while the ball is in flight.
        _distanceToTargetView.Show(false, 0);
    }

    public void BallEndedFlight(Transform ballTrans)
    {
        // While the mode is off, landing balls are not judged.
        if (IsTurnedOn)
        {
            _greenTargetView.CheckBall(ballTrans);
        }
    }

    public bool IsTurnedOn { get; private set; }

    public void ShutDown()
    {
        IsTurnedOn = false;
        // Resets to default settings, so the next ApplySettings counts as a change unless it
        // passes exactly the default values.
        _settings = new PracticeGreenSettings();

        _greenTargetView.RemoveTarget();
        _offlinePanelTargetView.RemoveTarget();
        _golfFieldFairways.ShowRoughGameField(false);
        _gameUiHolder.GameSettings.SetGroundConditionSuperSoft(false, _savedGroundConditionSetting);
        _distanceToTargetView.Show(false, 0);
    }

    public bool ApplySettings(PracticeGreenSettings settings)
    {
        AppLog.Log("Target practice, applied settings, field: " + settings.FieldType.ToString() + " distance: " + settings.MinDistance.ToString());
        // Equal settings return false with no side effects apart from the log line.
        if (_settings == settings)
        {
            return false;
        }

        IsTurnedOn = true;
        // The settings are stored before the next distance is chosen, because the random range is
        // read from _settings.
        _settings = settings;

        _hitMissView.HideAll();
        SetupNextTargetDistance();

        _golfFieldFairways.ShowRoughGameField(true);
        _distanceToTargetView.Show(MinDistance != MaxDistance, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(Distance)));

        // The current ground type is saved only when it is not already green, so applying settings
        // twice does not overwrite the saved type with green.
        if (_grassModel.CurrentGrassType != GrassModel.GrassType.GRASS_TYPE_GREEN)
        {
            _savedGroundConditionSetting = _grassModel.CurrentGrassType;
        }

        _gameUiHolder.GameSettings.SetGroundConditionSuperSoft(true, GrassModel.GrassType.GRASS_TYPE_GREEN);

        return true;
    }

    #region ITargetHitResultReceiver
    /// <summary>
    /// Called by the target view after CheckBall.
    /// </summary>
    void ITargetHitResultReceiver.SetBallHitResult(bool shotResult)
    {
        AppLog.Log($"Target practice shot result: {shotResult}");

        if (shotResult)
        {
            _hitMissView.ShowHit();
        }
        else
        {
            _hitMissView.ShowMiss();
        }

        // Replayed shots only show hit or miss and are not saved again.
        if (!_gameModel.IsReplay)
        {
            // Stores the distance on the flight, which BallStartedFlight reads back during replay.
            _flightDataStorage.GetMostRecentFlight().targetDistance = Distance;

            var databaseShot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
            databaseShot.ChallengeScoreDetail = shotResult ? (int)PracticeShotResult.Hit : (int)PracticeShotResult.Miss;
            databaseShot.TargetDistance = Distance;
            // The shot is marked dirty before it is saved through the main controller and updated
            // in the database.
            databaseShot.IsDirty = true;
            _mainController.SaveShotData(databaseShot);
            DatabaseManager.Update<Data.Shot>(databaseShot);
        }
    }
    #endregion

    /// <summary>
    /// Gives each field's base size converted by UnitsConverter for x and y, with depth always 1.
    /// Unlisted values return Vector3.one.
    /// </summary>
    public static Vector3 GetFieldSize(PracticeAreaFieldType greenField)
    {
        switch (greenField)
        {
            case PracticeAreaFieldType.Easy1: return new Vector3(UnitsConverter.Instance.GetDistance(50f), UnitsConverter.Instance.GetDistance(50f), 1f);
            case PracticeAreaFieldType.Easy2: return new Vector3(UnitsConverter.Instance.GetDistance(60f), UnitsConverter.Instance.GetDistance(60f), 1f);
            case PracticeAreaFieldType.Easy3: return new Vector3(UnitsConverter.Instance.GetDistance(70f), UnitsConverter.Instance.GetDistance(70f), 1f);
            case PracticeAreaFieldType.Med1: return new Vector3(UnitsConverter.Instance.GetDistance(35f), UnitsConverter.Instance.GetDistance(35f), 1f);
            case PracticeAreaFieldType.Med2: return new Vector3(UnitsConverter.Instance.GetDistance(45f), UnitsConverter.Instance.GetDistance(45f), 1f);
            case PracticeAreaFieldType.Med3: return new Vector3(UnitsConverter.Instance.GetDistance(35f), UnitsConverter.Instance.GetDistance(35f), 1f);
            case PracticeAreaFieldType.Hard1: return new Vector3(UnitsConverter.Instance.GetDistance(20f), UnitsConverter.Instance.GetDistance(20f), 1f);
            case PracticeAreaFieldType.Hard2: return new Vector3(UnitsConverter.Instance.GetDistance(20f), UnitsConverter.Instance.GetDistance(20f), 1f);
            case PracticeAreaFieldType.Hard3: return new Vector3(UnitsConverter.Instance.GetDistance(15f), UnitsConverter.Instance.GetDistance(15f), 1f);
            default: return Vector3.one;
        }
    }

    private void SetupNextTargetDistance()
    {
        Distance = GetRandomTargetDistance();
        SetupTargetDistance(Distance);
    }

    /// <summary>
    /// Each view's old target is removed before the new one is created, so only one target is shown
    /// at a time.
    /// </summary>
    private void SetupTargetDistance(float distance)
    {
        _greenTargetView.RemoveTarget();
        _greenTargetView.CreateTarget(_settings.FieldType, distance, this);

        _offlinePanelTargetView.RemoveTarget();
        _offlinePanelTargetView.CreateTarget(_settings.FieldType, distance);

        _mainController.UpdateTargetInfo(_settings.FieldType, distance);
    }

    /// <summary>
    /// Unity's float Random.Range includes both ends, so equal min and max always return that
    /// distance.
    /// </summary>
    private float GetRandomTargetDistance() { return UnityEngine.Random.Range(_settings.MinDistance, _settings.MaxDistance); }
}
