/*
 * Runs a practice area with two modes, practice greens and fairways, each handled by its own
 * sub-controller built in Setup. Setup must run before any other member, because the views and
 * sub-controllers stay null until then. Most queries go to the greens controller when it is on and
 * otherwise to the fairways controller. Applying settings (only while a shot is awaited) opens a
 * new sub-activity and subscribes to shot deletion, and for fairways or a fixed greens distance
 * also to club changes. Saved shots add their activities to a list whose last entry drives the HUD
 * statistics, and ShutDown reverses the subscriptions and closes the open sub-activity.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using Shot = Data.Shot;

public class PracticeAreaController : IPracticeAreaController
{
    /// <summary>
    /// Localization keys for the nine field names, used by GetFieldName: Med1..Med3 map to the 4..6
    /// keys and Hard1..Hard3 to the 7..9 keys.
    /// </summary>
    public const string Easy1FieldName = "PracticeGreens_1Easy";
    public const string Easy2FieldName = "PracticeGreens_2Easy";
    public const string Easy3FieldName = "PracticeGreens_3Easy";
    public const string Med4FieldName = "PracticeGreens_4Medium";
    public const string Med5FieldName = "PracticeGreens_5Medium";
    public const string Med6FieldName = "PracticeGreens_6Medium";
    public const string Hard7FieldName = "PracticeGreens_7Hard";
    public const string Hard8FieldName = "PracticeGreens_8Hard";
    public const string Hard9FieldName = "PracticeGreens_9Hard";

    private PracticeAreaSettingsView _practiceAreaSettingsView;
    private PracticeAreaHudView _hudView;
    private ClubPopUpManager _clubPopUpManager;

    private PracticeGreensController _practiceGreensController;
    private FairwaysController _fairwaysController;
    
    /// <summary>
    /// Statistics shown on the HUD, rebuilt by UpdateGeneralPerfomance; null until the first
    /// rebuild.
    /// </summary>
    private PerformanceData _generalPerfomance;
    private CGameManager _cGameManager;
    private FlightsModel _flightDataStorage;
    private GameTypeModel _gameTypeModel;
    private GameModel _gameModel;
    private GrassModel _grassModel;
    private GameUIHolder _gameUiHolder;
    
    /// <summary>
    /// Sub-activity opened by CreateSubActivity; null while none is open, including for signed-out
    /// users, which makes CloseSubActivity do nothing.
    /// </summary>
    private Activity _subActivity;
    /// <summary>
    /// Distinct activities of saved shots, in order of first appearance; the last entry feeds the
    /// HUD statistics and the whole list feeds GetPerfomanceList.
    /// </summary>
    private readonly List<Activity> _activitiesList = new List<Activity>();

    public PracticeAreaController(CGameManager cGameManager, FlightsModel flightDataStorage, GameTypeModel gameTypeModel,
        GameModel gameModel, GrassModel grassModel, GameUIHolder gameUiHolder)
    {
        _gameModel = gameModel;
        _cGameManager = cGameManager;
        _flightDataStorage = flightDataStorage;
        _gameTypeModel = gameTypeModel;
        _grassModel = grassModel;
        _gameUiHolder = gameUiHolder;
    }
    
    /// <summary>
    /// Backing delegates for the explicitly implemented interface events, raised after a
    /// sub-activity is created or closed.
    /// </summary>
    private event Action _onNewSubActivityStartedEvent;

    event Action IPracticeAreaController.OnNewSubActivityStartedEvent
    {
        add => _onNewSubActivityStartedEvent += value;
        remove => _onNewSubActivityStartedEvent -= value;
    }

    private event Action _onSubActivityFinishedEvent;

    event Action IPracticeAreaController.OnSubActivityFinishedEvent
    {
        add => _onSubActivityFinishedEvent += value;
        remove => _onSubActivityFinishedEvent -= value;
    }
    
    /// <summary>
    /// Most recently added activity, or null while the list is empty.
    /// </summary>
    private Activity lastActivity => _activitiesList.Count > 0 ? _activitiesList[_activitiesList.Count - 1] : null;

    /// <summary>
    /// FieldType and Distance fall back to the fairways controller whenever greens is off, even
    /// when fairways is off too.
    /// </summary>
    PracticeAreaFieldType IPracticeAreaController.FieldType => _practiceGreensController.IsTurnedOn
        ? _practiceGreensController.FieldType
        : _fairwaysController.FieldType;

    float IPracticeAreaController.Distance => _practiceGreensController.IsTurnedOn
        ? _practiceGreensController.Distance
        : _fairwaysController.Distance;

    /// <summary>
    /// In the Practice game type the HUD starts in its short state; the sub-controllers are created
    /// after the views and receive this controller through their own Setup.
    /// </summary>
    void IPracticeAreaController.Setup()
    {
        _hudView = _gameUiHolder.PracticeAreaHudView;
        
        _practiceAreaSettingsView = _gameUiHolder.PracticeAreaSettingsView;
        _practiceAreaSettingsView.Setup(this, _gameUiHolder);
        
        _clubPopUpManager = _gameUiHolder.ClubPopUpManager;
        
        _hudView.Setup(_gameUiHolder);
        if (CGameSelectManager.GameSelected == GameTypeModel.GAME_RULES_TYPE.Practice)
        {
            _hudView.ShowLite();
        }
        
        _practiceGreensController = new PracticeGreensController(_cGameManager, _flightDataStorage, _gameModel,
            _grassModel, _gameUiHolder);

        _practiceGreensController.Setup(this);

        _fairwaysController = new FairwaysController(_cGameManager, _gameModel, _gameUiHolder);

        _fairwaysController.Setup(this);
    }

    /// <summary>
    /// Only the greens mode is told about ready-to-hit and flight start; fairways reacts only when
    /// a flight ends.
    /// </summary>
    void IPracticeAreaController.BallReadyToHit()
    {
        if (_practiceGreensController.IsTurnedOn)
        {
            _practiceGreensController.BallReadyToHit();
        }
    }

    void IPracticeAreaController.BallStartedFlight()
    {
        if (_practiceGreensController.IsTurnedOn)
        {
            _practiceGreensController.BallStartedFlight();
        }
    }

    /// <summary>
    /// Greens takes precedence, and the early return keeps fairways from also handling the same
    /// landing.
    /// </summary>
    void IPracticeAreaController.BallEndedFlight(Transform ballTrans)
    {
        if (_practiceGreensController.IsTurnedOn)
        {
            _practiceGreensController.BallEndedFlight(ballTrans);
            return;
        }

        if (_fairwaysController.IsTurnedOn)
        {
            _fairwaysController.BallEndedFlight(ballTrans);
        }
    }

    /// <summary>
    /// Signed-out users get nothing, not even a HUD refresh. With a mode on, the shot's activity is
    /// added once (consecutive shots of one activity share it) and statistics are rebuilt; the HUD
    /// then shows whatever statistics are current.
    /// </summary>
    void IPracticeAreaController.SaveShotData(Shot shotdata)
    {
		if (!LoginManager.IsUserLoggedIn)
        {
            return;
        }

        if (_practiceGreensController.IsTurnedOn || _fairwaysController.IsTurnedOn)
        {
            if (!_activitiesList.Contains(shotdata.Activity))
            {
                _activitiesList.Add(shotdata.Activity);
            }
            
            UpdateGeneralPerfomance();
        }

        _hudView.UpdateStatistics(_generalPerfomance);
    }

    void IPracticeAreaController.UpdateTargetInfo(PracticeAreaFieldType fieldType, float distance)
    {
        _hudView.UpdateTargetInfo(GetFieldName(fieldType), distance);
    }

    bool IPracticeAreaController.IsTurnedOn => _practiceGreensController.IsTurnedOn || _fairwaysController.IsTurnedOn;

    bool IPracticeAreaController.IsPracticeGreensTurnedOn => _practiceGreensController.IsTurnedOn;
    bool IPracticeAreaController.IsFairwaysTurnedOn => _fairwaysController.IsTurnedOn;

    /// <summary>
    /// Colors the settings button active only when a mode is on; otherwise leaves it unchanged.
    /// </summary>
    void IPracticeAreaController.OnHideSettings()
    {
        if (_practiceGreensController.IsTurnedOn || _fairwaysController.IsTurnedOn)
        {
            _hudView.ChangeButtonColorToActive();
            return;
        }
    }

    /// <summary>
    /// Nothing changes unless the game is RUNNING in the TAKE_SHOT substate and the greens
    /// controller accepts the settings. The club-change handler is removed and re-added only when
    /// ExtensionsMethods.NearEquals, called with 4, finds min and max distance near-equal; then
    /// each club change closes the sub-activity and opens a new one.
    /// </summary>
    void IPracticeAreaController.ApplyPracticeGreensSettings(PracticeGreenSettings settings)
    {
        if (_cGameManager.gameState != CGameManager.GAMESTATE.RUNNING ||
            _cGameManager.gameSubState != CGameManager.GAME_SUBSTATE.TAKE_SHOT) return;

        if (!_practiceGreensController.ApplySettings(settings)) return;

        _clubPopUpManager.OnClubWasChanged -= OnSettingsWasChanged;
        
        _hudView.SetHeader("Practice_PracticeGreens");

        // Removed before being added, so repeated applies keep a single subscription to the
        // shot-deleted event.
        SessionAndActivityManager.Instance.OnShotWasDeleted -= UpdateGeneralPerfomance;
        SessionAndActivityManager.Instance.OnShotWasDeleted += UpdateGeneralPerfomance;

        if (ExtensionsMethods.NearEquals(settings.MinDistance, settings.MaxDistance, 4))
        {
            _clubPopUpManager.OnClubWasChanged += OnSettingsWasChanged;
        }
        
        // Closes any open sub-activity and opens one for the new settings.
        OnSettingsWasChanged();
    }

    /// <summary>
    /// Same gating as for greens, but fairways always re-subscribes to club changes.
    /// </summary>
    void IPracticeAreaController.ApplyFairwaysSettings(FairwaysSettings settings)
    {
        if (_cGameManager.gameState != CGameManager.GAMESTATE.RUNNING ||
            _cGameManager.gameSubState != CGameManager.GAME_SUBSTATE.TAKE_SHOT) return;

        if (!_fairwaysController.ApplySettings(settings)) return;

        _clubPopUpManager.OnClubWasChanged -= OnSettingsWasChanged;
        
        _hudView.SetHeader("Practice_Fairways");

        SessionAndActivityManager.Instance.OnShotWasDeleted -= UpdateGeneralPerfomance;
        SessionAndActivityManager.Instance.OnShotWasDeleted += UpdateGeneralPerfomance;
        _clubPopUpManager.OnClubWasChanged += OnSettingsWasChanged;
        
        OnSettingsWasChanged();
    }

    /// <summary>
    /// One performance entry per recorded activity, built by PraciceAreaTools.
    /// </summary>
    List<PerformanceData> IPracticeAreaController.GetPerfomanceList() => 
        PraciceAreaTools.GetPerformanceDatas(_activitiesList);

    /// <summary>
    /// Handlers are removed first, so later shot deletions or club changes no longer rebuild
    /// statistics or restart sub-activities; active modes then shut down and the open sub-activity
    /// is closed, raising the finished event.
    /// </summary>
    void IPracticeAreaController.ShutDown()
    {
        SessionAndActivityManager.Instance.OnShotWasDeleted -= UpdateGeneralPerfomance;
        _clubPopUpManager.OnClubWasChanged -= OnSettingsWasChanged;

        _hudView.ShowLite();

        if (_practiceGreensController.IsTurnedOn)
        {
            _practiceGreensController.ShutDown();
        }

        if (_fairwaysController.IsTurnedOn)
        {
            _fairwaysController.ShutDown();
        }
        
        CloseSubActivity();
    }

    /// <summary>
    /// With no activity, no shots, or only deleted shots, the result is an empty PerformanceData
    /// holding just the current field type and range. In fairways mode min and max are both its
    /// single distance, so a distance of 150 gives 150..150.
    /// </summary>
    private void UpdateGeneralPerfomance()
    {
        var fieldType = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.FieldType
            : _fairwaysController.FieldType;

        var minDistance = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.MinDistance
            : _fairwaysController.Distance;

        var maxDistance = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.MaxDistance
            : _fairwaysController.Distance;

        if (lastActivity == null || lastActivity.Shots.Length == 0)
        {
            _generalPerfomance = new PerformanceData
            {
                MinDistance = minDistance, MaxDistance = maxDistance, FieldType = fieldType
            };
        }
        else
        {
            var shots = PraciceAreaTools.WithoutDeletedShots(lastActivity.Shots);

            if (shots.Count == 0)
            {
                _generalPerfomance = new PerformanceData
                {
                    MinDistance = minDistance, MaxDistance = maxDistance, FieldType = fieldType
                };
            }
            else
            {
                // Field type and additional data come from the shots' own activity, not from the
                // current modes, so statistics match the settings the shots were taken under.
                _generalPerfomance = PraciceAreaTools.GetPerformance(
                    shots, ((PracticeAreaFieldType) shots[0].Activity.SubTypeId).ToIndex(), shots[0].Activity.AdditionalData);
            }
        }

        _hudView.UpdateStatistics(_generalPerfomance);

        Debug.Log("GENERAL PERFOMANCE: " + _generalPerfomance);
    }

    /// <summary>
    /// Signed-out users get no sub-activity and no started event. TypeId is fixed at 101 and
    /// SubTypeId is the field type as an int; fairways supplies one distance for the target,
    /// minimum and maximum.
    /// </summary>
    private void CreateSubActivity(PracticeAreaGameType gameType)
    {
		if (!LoginManager.IsUserLoggedIn)
        {
            return;
        }

        _subActivity = SessionAndActivityManager.Instance.CreateSubActivity(_gameTypeModel);
        _subActivity.TypeId = 101;
        _subActivity.SubTypeId = (int) (_practiceGreensController.IsTurnedOn
            ? _practiceGreensController.FieldType
            : _fairwaysController.FieldType);
        _subActivity.DistanceToTarget = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.Distance
            : _fairwaysController.Distance;
        _subActivity.MinTargetDistance = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.MinDistance
            : _fairwaysController.Distance;
        _subActivity.MaxTargetDistance = _practiceGreensController.IsTurnedOn
            ? _practiceGreensController.MaxDistance
            : _fairwaysController.Distance;

        // AdditionalData holds JSON with the game type name, with each double quote turned into
        // backslash plus quote.
        JSONObject jsonData = new JSONObject();
        jsonData.AddField("GameType", gameType.ToString());

        _subActivity.AdditionalData = jsonData.ToString().Replace("\"", "\\\"");

        _onNewSubActivityStartedEvent?.Invoke();

        AppLog.Log($"Added new {gameType} activity. ID = {_subActivity.Id}");
    }

    /// <summary>
    /// Does nothing when no sub-activity is open; otherwise closes it in the manager, clears the
    /// field and only then raises the finished event.
    /// </summary>
    private void CloseSubActivity()
    {
        if (_subActivity == null) return;

        SessionAndActivityManager.Instance.CloseSubActivity();
		AppLog.Log($"Closed {_subActivity.AdditionalData} activity. ID = {_subActivity.Id}");
        _subActivity = null;

        _onSubActivityFinishedEvent?.Invoke();
    }

    /// <summary>
    /// Values outside the nine listed cases return a fixed, non-localized text.
    /// </summary>
    private static string GetFieldName(PracticeAreaFieldType targetGreenField) =>
        targetGreenField switch
        {
            PracticeAreaFieldType.Easy1 => LocalizationManager.GetLocalizedString(Easy1FieldName),
            PracticeAreaFieldType.Easy2 => LocalizationManager.GetLocalizedString(Easy2FieldName),
            PracticeAreaFieldType.Easy3 => LocalizationManager.GetLocalizedString(Easy3FieldName),
            PracticeAreaFieldType.Med1 => LocalizationManager.GetLocalizedString(Med4FieldName),
            PracticeAreaFieldType.Med2 => LocalizationManager.GetLocalizedString(Med5FieldName),
            PracticeAreaFieldType.Med3 => LocalizationManager.GetLocalizedString(Med6FieldName),
            PracticeAreaFieldType.Hard1 => LocalizationManager.GetLocalizedString(Hard7FieldName),
            PracticeAreaFieldType.Hard2 => LocalizationManager.GetLocalizedString(Hard8FieldName),
            PracticeAreaFieldType.Hard3 => LocalizationManager.GetLocalizedString(Hard9FieldName),
            _ => "No such field"
        };

    /// <summary>
    /// Runs for new settings and for club changes: the old sub-activity is closed, the HUD is reset
    /// to extended with dashes, and a new sub-activity is typed by whichever mode is on.
    /// </summary>
    private void OnSettingsWasChanged()
    {
        CloseSubActivity();
        
        _hudView.ShowExtended();
        
        var gameType = _practiceGreensController.IsTurnedOn
            ? PracticeAreaGameType.PracticeGreens
            : PracticeAreaGameType.Fairways;

        CreateSubActivity(gameType);
    }
}
