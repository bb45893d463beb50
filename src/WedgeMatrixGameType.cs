/*
 * Runs one wedge matrix session. It opens the HUD, point info and setup screens, sizes the wedge
 * matrix green, and moves the player through points and, within each point, through its list of
 * swing types. Progress lives in the shared GameImprovementModel: CurrentPoint and CurrentShot
 * index the stage, WedgeMatrixGameData holds the points, and WedgeMatrixActivePoint is the point
 * being played. SetupCompleted stores the chosen points and asks the controller to begin. Shots
 * then arrive through AddShotToCurrentTarget, and NextPoint advances from the popup until the
 * model reports completion and results appear. Logged-in users get one sub-activity per stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DalviRel;
using MelriTix;
using UnityEngine;
using DG.Tweening;

public class WedgeMatrixGameType
{
    /// <summary>
    /// JSON field name under which the current swing type is stored in each sub-activity's
    /// additional data.
    /// </summary>
    public const string SwingTypeKey = "WMSwingType";
    /// <summary>
    /// Green size in yards, converted to meters in the constructor: 80 yd becomes 73.152 m and 200
    /// yd becomes 182.88 m.
    /// </summary>
    private const float WMGreenWidth = 80f;
    private const float WMGreenLength = 200f;
    private const float MetersPerYard = 0.9144f;

    private readonly WedgeMatrixHudView _hudView;
    private WedgeMatrixPointInfoView _pointInfoView;
    private WedgeMatrixSetupView _setupView;
    private WedgeMatrixNextPointPopupView _nextPointView;
    private WedgeMatrixResultsView _resultsView;
    private GolfFieldFairwaysView _golfFieldFairwaysView;

    private ActivityModel _activityModel;
    private CBallFlightManager _cBallFlightManager;
    private ActivityContoller _activityContoller;
    private GameModel _gameModel;
    private GameImprovementModel _gameImprovementModel;
    private GameTypeModel _gameTypeModel;
    private CSimulationManager _simulationManager;
    private FlightsModel _flightDataStorage;
    private TracerManager _tracerManager;
    private GameUIHolder _gameUiHolder;
    private ClubController _clubController;

    private GameImprovementController _gameImprovementController;

    /// <summary>
    /// Remembered from setup so RepeatGame can rebuild the same preset.
    /// </summary>
    private bool _isTotal = false;

    /// <summary>
    /// Stores dependencies, then shows the HUD in its short state with its settings buttons wired
    /// to ShowSettings. The point info view is created but hidden until StartGameplay, and the
    /// setup screen opens at the end.
    /// </summary>
    public WedgeMatrixGameType(ActivityModel activityModel, ActivityContoller activityContoller, CBallFlightManager cBallFlightManager, GameModel gameModel, GameImprovementModel gameImprovementModel,
        GameTypeModel gameTypeModel, CSimulationManager simulationManager, FlightsModel flightDataStorage, TracerManager tracerManager, GameUIHolder gameUiHolder, ClubController clubController, GameImprovementController gameImprovementController)
    {
        _gameImprovementController = gameImprovementController;

        _activityModel = activityModel;
        _activityContoller = activityContoller;
        _cBallFlightManager = cBallFlightManager;
        _gameModel = gameModel;
        _gameImprovementModel = gameImprovementModel;
        _gameTypeModel = gameTypeModel;
        _flightDataStorage = flightDataStorage;
        _tracerManager = tracerManager;
        _simulationManager = simulationManager;
        _gameUiHolder = gameUiHolder;
        _clubController = clubController;
        _hudView = ScreenController.Instance.ShowScreen<WedgeMatrixHudView>(false, ShowScreenMode.HUD);
        _hudView.Init(ShowSettings);
        _golfFieldFairwaysView = _gameUiHolder.FairwaysFieldView;
        _golfFieldFairwaysView.ShowWedgeMatrix(true);
        _golfFieldFairwaysView.SetWedgeMatrixParams(WMGreenWidth * MetersPerYard, WMGreenLength * MetersPerYard);
        _simulationManager.SetBallTracerHasColor(true);
        _pointInfoView = ScreenController.Instance.ShowScreen<WedgeMatrixPointInfoView>(false, ShowScreenMode.HUD);
        _pointInfoView.Init(_gameImprovementController.OnReplayShotButtonClick, _gameImprovementController.OnDeleteShotButtonClick);
        _pointInfoView.gameObject.SetActive(false);
        ShowSettings();
    }

    /// <summary>
    /// Before the first point (CurrentPoint below zero), returns the first point. After the active
    /// point's last swing, returns the following point. Otherwise returns the current point,
    /// because its next swing is still to play. Returns null when there are no points.
    /// </summary>
    private WedgeMatrixPointSetup NextPointInList
    {
        get
        {
            if (_gameImprovementModel.WedgeMatrixGameData.Points == null || _gameImprovementModel.WedgeMatrixGameData.Points.Count == 0)
            {
                return null;
            }
            if (_gameImprovementModel.CurrentPoint < 0)
            {
                return _gameImprovementModel.WedgeMatrixGameData.Points[0];
            }

            
            if (_gameImprovementModel.WedgeMatrixActivePoint.IsLastSwing)
            {
                return _gameImprovementModel.WedgeMatrixGameData.Points[_gameImprovementModel.CurrentPoint + 1];
            }

            return _gameImprovementModel.WedgeMatrixGameData.Points[_gameImprovementModel.CurrentPoint];
        }
    }

    /// <summary>
    /// At the very start, returns the first point's current swing. After the active point's last
    /// swing, returns the first entry of the active point's swing list as the next stage's swing.
    /// Otherwise returns the next swing of the point from NextPointInList.
    /// </summary>
    private SwingTypes NextSwingType
    {
        get
        {
            if (_gameImprovementModel.CurrentPoint < 0 && _gameImprovementModel.CurrentShot < 0)
            {
                return _gameImprovementModel.WedgeMatrixGameData.Points[0].CurrentSwing;
            }
            if (_gameImprovementModel.WedgeMatrixActivePoint.IsLastSwing)
            {
                return _gameImprovementModel.WedgeMatrixActivePoint.SwingTypeList[0];
            }

            return NextPointInList.NextSwing;
        }
    }
    
    /// <summary>
    /// Locks the current point in the setup screen and hides the point info buttons while a shot is
    /// in flight.
    /// </summary>
    public void ShotStarted()
    {
        _setupView.BlockTarget(_gameImprovementModel.CurrentPoint, true);
        _pointInfoView.ShowButtons(false);
    }

    public void StartGameplay()
    {
        _pointInfoView.gameObject.SetActive(true);
        _flightDataStorage.ClearAllData();
        if (LoginManager.IsUserLoggedIn)
        {
            if (_activityModel.Activity == null)
            {
                _activityContoller.StartActivity();
            }
        }
        // Both indices are set to -1 before the popup opens, so NextPointInList and NextSwingType
        // take their start-of-game branches.
        _gameImprovementModel.CurrentPoint = -1;
        _gameImprovementModel.CurrentShot = -1;
        // Removing before adding keeps a single handler when StartGameplay runs again.
        _flightDataStorage.OnFlightWasDeleted -= OnFlightWasDeleted;
        _flightDataStorage.OnFlightWasDeleted += OnFlightWasDeleted;
        ShowNextTargetPopup();
        _nextPointView.ShowButtons(false, false, true);

        // After the popup has read the indices, CurrentShot becomes 1 while CurrentPoint stays -1.
        // NextPoint then advances to point 0.
        _gameImprovementModel.CurrentPoint = -1;
        _gameImprovementModel.CurrentShot = 1;

        // Removed again in ExitGame.
        _gameImprovementController.OnDeleteShot += OnDeleteShot;
    }

    public void ShotDone(Vector3 ballPosition)
    {
        _gameImprovementController.ShowBallHitResult();
    }

    public void AddShotToCurrentTarget(Vector3 ballPosition)
    {
        // A replayed shot only brings the buttons back and records nothing.
        if (_gameModel.IsReplay)
        {
            _pointInfoView.ShowButtons(true);
            return;
        }

        var flight = _flightDataStorage.GetMostRecentFlight();

        // Tags the flight with the integer value of the current swing type before it is stored on
        // the active point.
        flight.swingLength = (int)_gameImprovementModel.WedgeMatrixActivePoint.CurrentSwing;
        _gameImprovementModel.WedgeMatrixActivePoint.AddShot(flight);
        if (LoginManager.IsUserLoggedIn)
        {
            // For logged-in users, the same swing value is written to the activity's last stored
            // shot, which is marked dirty and saved.
            var databaseShot = SessionAndActivityManager.Instance.GetLastShotFromCurrentActivity();
            databaseShot.SwingLength = (int)_gameImprovementModel.WedgeMatrixActivePoint.CurrentSwing;
            databaseShot.IsDirty = true;
            DatabaseManager.InsertOrUpdate(databaseShot);
        }

        UpdateHUDPanel();
        UpdateTargetInfoPanel();
        // Buttons stay shown only while shots remain: with 5 shots per point, they stay hidden
        // after the fifth shot.
        if (_gameImprovementModel.IsGameCompleted)
        {
            ShowFinalResult();
        }
        else
        {
            _pointInfoView.ShowButtons(_gameImprovementModel.WedgeMatrixActivePoint.ShotsCount < _gameImprovementModel.MaxShotsPerPoint);
        }
    }

    public IList<WedgeMatrixPointSetup> PointSetups
    {
        get
        {
            return _gameImprovementModel.WedgeMatrixGameData?.Points;
        }
    }

    /// <summary>
    /// Replaces the game data with a new WedgeMatrixGameData stamped with the current local time.
    /// Handedness is applied only when the membership feature allows it. The total-distance choice
    /// and a super soft green ground are applied, the model is marked ready, the simulation is
    /// unlocked and the controller is asked to start gameplay.
    /// </summary>
    public void SetupCompleted(int maxShotsPerPoint, int maxBestShotsSelected, bool isLefty, bool isTotal, List<WedgeMatrixPointSetup> pointSetups)
    {
        _gameImprovementModel.MaxBestShotsSelected = maxBestShotsSelected;
        _gameImprovementModel.MaxShotsPerPoint = maxShotsPerPoint;

        _isTotal = isTotal;
        _gameImprovementModel.WedgeMatrixGameData = new WedgeMatrixGameData(pointSetups, DateTime.Now.ToLocalTime());
        _setupView.gameObject.SetActive(false);
        _hudView.ShowExtended();
        if (MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_GolferOrientation))
        {
            _gameUiHolder.GameSettings.UpdateHandnessValue(isLefty);
        }
        _gameUiHolder.GameSettings.SetDistanceToTotal(isTotal);
        _gameUiHolder.GameSettings.SetGroundConditionSuperSoft(true, GrassModel.GrassType.GRASS_TYPE_GREEN);
        _gameImprovementModel.SetupCompleted = true;
        _gameModel.IsReadyForGameStart = _gameImprovementModel.SetupCompleted;
        _simulationManager.IsLocked = false;
        _gameImprovementController.StartGameplay();
    }

    /// <summary>
    /// Mid-game change: only clubs change through UpdateSetup, plus settings. The panels index
    /// points by CurrentPoint, so it must already be a valid index.
    /// </summary>
    public void SetupUpdated(List<WedgeMatrixPointSetup> pointSetups, bool isLefty, bool isTotal)
    {
        _gameImprovementModel.WedgeMatrixGameData.UpdateSetup(pointSetups);

        if (MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_GolferOrientation))
        {
            _gameUiHolder.GameSettings.UpdateHandnessValue(isLefty);
        }
        _gameUiHolder.GameSettings.SetDistanceToTotal(isTotal);
        UpdateTargetInfoPanel();
        _clubController.SetClub();
        UpdateHUDPanel();
        _setupView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Trims the finished stage to its best shots and closes its sub-activity before any index
    /// moves. Then it advances: from -1 or after a point's last swing to the next point, otherwise
    /// to the next swing of the same point. StartSubActivity runs after the move so it records the
    /// new stage's swing.
    /// </summary>
    public void NextPoint()
    {
        CleanupPrevPoint();
        FinishSubActivity();
        // Removes up to one point's worth of tracers from the finished stage.
        _tracerManager.DestroyLastAmount(_gameImprovementModel.MaxShotsPerPoint);
        _flightDataStorage.ClearAllData();
        _gameUiHolder.ReplayDeleteView.SetButtonsVisiblity(false, false);
        _gameUiHolder.NumericDisplays.NewSession();
        if (_gameImprovementModel.CurrentPoint == -1 || _gameImprovementModel.WedgeMatrixActivePoint.IsLastSwing)
        {
            _gameImprovementModel.CurrentPoint++;
        }
        else
        {
            _gameImprovementModel.WedgeMatrixActivePoint.SetNextSwing();
        }
        _gameImprovementModel.CurrentShot = 1;
        StartSubActivity();
        _simulationManager.IsLocked = false;
        UpdateTargetInfoPanel();
        _clubController.SetClub();
        UpdateHUDPanel();
        _gameImprovementModel.IsReadyForShot = true;
        ScreenController.Instance.Back();
    }

    /// <summary>
    /// Clears every shot on the current point, unlocks it in setup and lets the controller restart
    /// it.
    /// </summary>
    public void RedoPoint()
    {
        PointSetups[_gameImprovementModel.CurrentPoint].Reset();
        _setupView.BlockTarget(_gameImprovementModel.CurrentPoint, false);
        _gameImprovementController.RedoPoint();
        ScreenController.Instance.Back();
    }

    private void OnDeleteShot()
    {
        // CurrentShot of 1 means the stage has no recorded shot left, so the point can be edited
        // in setup again.
        if(_gameImprovementModel.CurrentShot == 1)
        {
            _setupView.BlockTarget(_gameImprovementModel.CurrentPoint, false);
        }
    }

    public void ShowSettings()
    {
        // ClearHistory mode makes the setup screen the only entry in screen history.
        _setupView = ScreenController.Instance.ShowScreen<WedgeMatrixSetupView>(true, ShowScreenMode.ClearHistory);
        _setupView.Init(GetSavedSetup(), _gameImprovementModel, _gameTypeModel, SetupUpdated, SetupCompleted);
    }
    
    private WedgeMatrixSetupPreset GetSavedSetup()
    {
        // Logged-in users get their last saved settings. Everyone else gets the default preset.
        if (LoginManager.IsUserLoggedIn)
        {
            return LoginManager.CurrentUserData.Settings.WMSettings.LastGameSettings;
        }
        return WedgeMatrixSetupPreset.GetDefault();
    }

    /// <summary>
    /// Shows a one-based point number, so CurrentPoint 0 reads as point 1 of N. It needs
    /// CurrentPoint to be a valid index.
    /// </summary>
    public void UpdateHUDPanel()
    {
        _hudView.UpdatePanel(_gameImprovementModel.CurrentPoint + 1, _gameImprovementModel.WedgeMatrixGameData.Points.Count, _gameImprovementModel.WedgeMatrixGameData.Points[_gameImprovementModel.CurrentPoint].CurrentSwing);
    }

    public void UpdateTargetInfoPanel()
    {
        _pointInfoView.UpdateInfo(_gameImprovementModel.CurrentPoint + 1, PointSetups.Count, PointSetups[_gameImprovementModel.CurrentPoint].CurrentSwing, PointSetups[_gameImprovementModel.CurrentPoint].CurrentSwingNumber, PointSetups[_gameImprovementModel.CurrentPoint].SwingTypeList.Count, _gameImprovementModel.CurrentShot, _gameImprovementModel.MaxShotsPerPoint, _gameImprovementModel.WedgeMatrixActivePoint.ClubInfo.ClubName);
    }

    private void ShowFinalResult()
    {
        _pointInfoView.ShowButtons(false);

        // Trims the last stage to its best shots before the results screen reads the model.
        CleanupPrevPoint();
        SerializeGameToXml();

        _resultsView = ScreenController.Instance.ShowScreen<WedgeMatrixResultsView>(true, ShowScreenMode.ClearHistory);
        // The results screen's exit action asks the controller to leave the game.
        _resultsView.Init(_gameImprovementModel, () =>
        {
            _gameImprovementController.RequestExitGame();
        });

        SlideInAndOutPanel.HideAll();
    }

   public void ShowNextTargetPopup()
    {
        _nextPointView = ScreenController.Instance.ShowScreen<WedgeMatrixNextPointPopupView>(true, ShowScreenMode.ClearHistory);
        // Passes NextPoint, RedoPoint and the controller's RedoShot as the popup's actions.
        _nextPointView.Init(NextPointInList, _gameImprovementModel.NextPointNumber, PointSetups.Count,  NextSwingType, NextPoint, RedoPoint, _gameImprovementController.RedoShot);
        _pointInfoView.ShowButtons(false);
    }

    public void StartSubActivity()
    {
        // Sub-activities are only created for logged-in users. A null result leaves the stage
        // without one.
        if (LoginManager.IsUserLoggedIn)
        {
            _gameImprovementModel.SubActivity = SessionAndActivityManager.Instance.CreateSubActivity(_gameTypeModel);
            if (_gameImprovementModel.SubActivity == null)
            {
                return;
            }

            _gameImprovementModel.SubActivity.TypeId = 103;
            _gameImprovementModel.SubActivity.SubTypeId = 203;

            JSONObject json = new JSONObject();
            json.AddField(SwingTypeKey, _gameImprovementModel.WedgeMatrixActivePoint.CurrentSwing.ToString());
            // Quotes in the JSON text are escaped with backslashes, so {"WMSwingType":"X"} is
            // stored as {\"WMSwingType\":\"X\"}. The swing is written by its enum name.
            _gameImprovementModel.SubActivity.AdditionalData = json.ToString().Replace("\"", "\\\"");

            AppLog.Log("Added new Wedge Matrix subactivity. ID = " + _gameImprovementModel.SubActivity.Id.ToString());
        }
    }

    public void FinishSubActivity()
    {
        // Does nothing when no sub-activity is open. Clearing the reference afterwards makes
        // repeat calls harmless.
        if (_gameImprovementModel.SubActivity == null)
        {
            return;
        }
        SessionAndActivityManager.Instance.CloseSubActivity();
        AppLog.Log("Closed Wedge Matrix subactivity. ID = " + _gameImprovementModel.SubActivity.Id.ToString());
        _gameImprovementModel.SubActivity = null;
    }

    public void CleanupPrevPoint()
    {
        if (_gameImprovementModel.WedgeMatrixActivePoint != null)
        {
            // Deletes the shot chosen by GetRemotenessShot, one at a time, until only
            // MaxBestShotsSelected remain. With 5 shots and 3 kept, it deletes two. The loop ends
            // only if each DeleteFlight lowers ShotsCount on the active point.
            while (_gameImprovementModel.WedgeMatrixActivePoint.ShotsCount > _gameImprovementModel.MaxBestShotsSelected)
            {
                TFlightData toDletShot = _gameImprovementModel.WedgeMatrixActivePoint.GetRemotenessShot();
                _cBallFlightManager.DeleteFlight(toDletShot);
            }
        }
    }

    public void ExitGame()
    {
        // Unsubscribes both handlers added in StartGameplay, then closes whichever setup or
        // results screen is open.
        _gameImprovementController.OnDeleteShot -= OnDeleteShot;
        _flightDataStorage.OnFlightWasDeleted -= OnFlightWasDeleted;
        if (_setupView != null)
        {
            _setupView.Deinit();
            ScreenController.Instance.Back();
        }
        if (_resultsView != null)
        {
            ScreenController.Instance.Back();
        }
    }

    public void NewGame()
    {
        if (_setupView != null)
        {
            _setupView.Deinit();
        }

        if (_setupView != null)
        {
            _setupView.Reinit();
        }
        ScreenController.Instance.Back();
        // Drops the game data so the next setup builds fresh points.
        _gameImprovementModel.WedgeMatrixGameData = null;
        _pointInfoView.ShowButtons(false);
    }

    public void RepeatGame()
    {
        // Needs existing game data, since the preset is built from the current points.
        if (_setupView == null || _gameImprovementModel.WedgeMatrixGameData.Points == null)
        {
            return;
        }

        // Rebuilds the finished game's choices as a preset. Clubs are listed per point by unique
        // id, and the swing list is copied from the first point only.
        WedgeMatrixSetupPreset setup = new WedgeMatrixSetupPreset()
        {
            PresetName = "CurrentSetup",
            ShotsPerPoint = _gameImprovementModel.MaxShotsPerPoint,
            BestShotsSelected = _gameImprovementModel.MaxBestShotsSelected,
            IsTotal = _isTotal,
            IsLefty = _gameUiHolder.GameSettings.IsHandnessLefty,
            Clubs = PointSetups.Select((pointSetup) => pointSetup.ClubInfo.UniqueId).ToList(),
            SwingTypeList = new List<SwingTypes>(PointSetups[0].SwingTypeList)
        };

        // Clears shots on every point and restarts the game clock before setup reopens with the
        // preset.
        _gameImprovementModel.WedgeMatrixGameData.Reset();

        if (_setupView != null)
        {
            _setupView.Deinit();
            ScreenController.Instance.Back();
            _setupView.Init(setup, _gameImprovementModel, _gameTypeModel, SetupUpdated, SetupCompleted);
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
        // Keeps the shot counter one past the remaining shots: with 3 shots, deleting one leaves 2
        // and sets CurrentShot to 3.
        _gameImprovementModel.WedgeMatrixActivePoint.RemoveShot(flightData);
        _gameImprovementModel.CurrentShot = _gameImprovementModel.WedgeMatrixActivePoint.ShotsCount + 1;

        UpdateTargetInfoPanel();
        UpdateHUDPanel();
    }

    private void SerializeGameToXml()
    {
    }
}
