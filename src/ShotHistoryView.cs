/*
 * Shows the shot history screen, either for the running game or for a saved activity, with table
 * and graph tabs and export. ShowHistory loads the shots, decides whether this is an event, and
 * groups the shots into SessionDataSort entries by club and swing type, or by player and club for
 * events. It then computes each group's dispersion, writes the header, and hands the same group
 * list to the graph and table views. Hide and new session clear that list and both views. The init
 * methods only wire the UI listeners, so one of them must run before the screen is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Controllers;
using Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-group dispersion state: the dispersion of every shot in the group, the dispersion of the
/// selected shots, and whether the average row is selected.
/// </summary>
public class HistoryDispersionData
{
    public ShotsDispersionData FullDispersionData;
    public ShotsDispersionData SelectedShotsDispData;
    public bool IsAvgSelected;
}

public class ShotHistoryView : UIScreen
{
    [SerializeField]
    private Text _historyHeaderLabel = default;
    [SerializeField]
    private Button _newSessionButton = default;
    [SerializeField]
    private Toggle _tableTabToggle = default, _graphTabToggle = default;
    [SerializeField]
    private Button _exportButton = default;
    [SerializeField]
    private ShotHistoryTableView _tableView = default;
    [SerializeField]
    private ShotHistoryGraphView _graphView = default;
    [SerializeField]
    private ShotsHistoryExportView _exportView = default;
    
    private string _activityType, _activityStartTime;
    private bool _isEvent;

    private HistoryActivityData _historyActivityData;
    
    private readonly List<SessionDataSort> _globalSortedData = new List<SessionDataSort>();
    
    private CGameManager _cGameManager;
    private FlightsModel _flightDataStorage;
    private GameTypeModel _gameTypeModel;
    private GameModel _gameModel;
    private GameUIHolder _gameUiHolder;
    private ShowHideSlideAnimationController _showHideSlideAnimationController;

    public void InitIngameHistory(CGameManager cGameManager, FlightsModel flightDataStorage, GameTypeModel gameTypeModel, GameModel gameModel, GameUIHolder gameUiHolder)
    {
        _cGameManager = cGameManager;
        _flightDataStorage = flightDataStorage;
        _gameTypeModel = gameTypeModel;
        _gameModel = gameModel;
        _gameUiHolder = gameUiHolder;

        // In-game init keeps the game models, which makes Show build history from the live flight
        // storage.
        InitInternal();
    }
    
    private void Awake()
    {
        _showHideSlideAnimationController = GetComponent<ShowHideSlideAnimationController>();
    }

    public void InitMainMenuHistory()
    {
        InitInternal();
    }

    private void InitInternal()
    {
        // Both tab toggles share one handler, which looks only at the table toggle's state.
        _tableTabToggle.onValueChanged.AddListener(OnTableTabToggled);
        _graphTabToggle.onValueChanged.AddListener(OnTableTabToggled);
        _exportButton.onClick.AddListener(OnExportClick);
        _newSessionButton.onClick.AddListener(OnNewSessionClick);
    }

    public override void Show()
    {
        // Only the in-game setup builds history here; the main menu path must call ShowHistory
        // with activity data itself.
        if (_cGameManager != null)
        {
            ShowIngameHistory();
        }
        _showHideSlideAnimationController.SlideFromRightShow(true, 0.5f);
    }

    public override void Hide()
    {
        ClearView();
        _showHideSlideAnimationController.SlideFromRightShow(false, 0.5f);
    }

    public void ShowIngameHistory()
    {
        ShowHistory();
    }

    public void ShowHistory(HistoryActivityData histActivityData = null)
    {
        ShowHideNewSessionButton();

        // At least one source of shots is required: saved activity data, or a game manager whose
        // flight storage can be read.
        if (histActivityData == null && _cGameManager == null)
        {
            throw new Exception("Trying to show history without any available shots data");
        }

        _historyActivityData = histActivityData;
        BuildHistory();
        ToggleTableTab();
    }

    private void BuildHistory()
    {
        // _isEvent has to be decided before SortData, because it chooses how the shots are
        // grouped.
        _isEvent = false;
        List<TFlightData> shotsData;
        
        if (_historyActivityData != null)
        {
            shotsData = _historyActivityData.ShotsData;
            
            Data.Activity mainActivity = DataEntry.GetInstance<Data.Activity>(_historyActivityData.MainActivityId);
            // A saved activity counts as an event only when its main activity has TypeId 102 and a
            // positive GameModeFlag.
            _isEvent = mainActivity != null && mainActivity.TypeId == 102 && mainActivity.GameModeFlag > 0;
        }
        else
        {
            shotsData = _flightDataStorage.GetFlights();

            // Live games count as events for the EVENT and MULTI_PLAYER player types.
            _isEvent = _cGameManager != null &&
                       ((_gameModel.GamePlayersType == GAME_TYPE.EVENT) ||
                       (_gameModel.GamePlayersType == GAME_TYPE.MULTI_PLAYER));
        }
        
        SortData(shotsData);
        CalcDispersion();
        
        // Saved activities use their own type and start time; live games use the current game type
        // and the current time.
        var gameType = GetGameTypeString(_historyActivityData?.ActivityType ?? _gameTypeModel.CurrentGameType);
        var startTime = _historyActivityData?.StartTime ?? DateTime.Now;
        
        UpdateHeader(gameType, startTime);
        
        _graphView.Init(_globalSortedData);
        _tableView.Init(_graphView, _globalSortedData, _gameUiHolder);
        // Export is only offered when at least one group exists.
        _exportButton.interactable = _globalSortedData.Count > 0;
    }

    private void ToggleTableTab()
    {
        // The graph toggle is cleared before the table toggle is set, so the shared handler's last
        // call sees the table tab on.
        _graphTabToggle.isOn = false;
        _tableTabToggle.isOn = true;
    }

    private void UpdateHeader(string gameType, DateTime startTime)
    {
        // The "g" format gives the short date and time in the current culture. It is uppercased
        // and kept for the export view.
        _activityStartTime = startTime.ToString("g", LocalizationManager.CurrentCultureInfo).ToUpper();
        _activityType = gameType;

        _historyHeaderLabel.text = $"{gameType}: {_activityStartTime}";
    }

    private string GetGameTypeString(GameTypeModel.GAME_RULES_TYPE gameType)
    {
        switch (gameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.Practice:
                return LocalizationManager.GetLocalizedString("ProfileHistory_Practice");
            
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                return LocalizationManager.GetLocalizedString("ProfileHistory_Challenges");
            
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                return LocalizationManager.GetLocalizedString("ProfileHistory_SkillsAssesments");

            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                return LocalizationManager.GetLocalizedString("ProfileHistory_BagMapping");
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                return LocalizationManager.GetLocalizedString("ProfileHistory_WedgeMatrix");
        }
        
        // Types without a case give an empty label, so the header then reads ": " followed by the
        // time.
        return string.Empty;
    }
    
    private void ShowHideNewSessionButton()
    {
        // The new session button appears only during a practice game whose manager has not
        // finished shutting down.
        _newSessionButton.gameObject.SetActive(
            _cGameManager != null && !_cGameManager.shutdownComplete &&
            _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Practice);
    }

    private void SortData(List<TFlightData> dataList)
    {
        _globalSortedData.Clear();
        
        // An empty list leaves no groups and skips the sort and the colour assignment.
        if (dataList.Count == 0)
        {
            return;
        }

        // The shots are sorted by ESN and given tracer colours first, so groups appear in the
        // order of their earliest shot, and each new group takes its colour from that shot.
        TFlightData.SortTFlightDataListByESN(ref dataList);
        
        Controllers.ApplicationDataManager.AssignTracerColorsToTFlightData(ref dataList);

        foreach (var flightData in dataList)
        {
            if (!_isEvent)
            {
                // Outside events, shots with the same club but a different swing length land in
                // separate groups.
                var swingType = (SwingTypes)flightData.swingLength;
                var data = _globalSortedData.FirstOrDefault(item => item.clubInfo.Equals(flightData.ClubInfo) && item.swingType == swingType);

                if (data == null)
                {
                    data = new SessionDataSort(flightData.ClubInfo, flightData.flightColor, swingType, "");
                    _globalSortedData.Add(data);
                }

                data.dataListTFlightData.Add(flightData);
            }
            else
            {
                var eventPlayer = flightData.eventPlayer;
                // In events, groups are keyed by player and club, and every group is marked as a
                // full swing.
                var data = _globalSortedData.FirstOrDefault(item => item.eventPlayer.Equals(eventPlayer) && item.clubInfo.Equals(flightData.ClubInfo));

                if (data == null)
                {
                    data = new SessionDataSort(flightData.ClubInfo, flightData.flightColor, SwingTypes.Full, eventPlayer);
                    _globalSortedData.Add(data);
                }

                data.dataListTFlightData.Add(flightData);
            }
        }

        foreach (var sessionDataSort in _globalSortedData)
        {
            // Each group is finally reordered by esnShotId. The lookup above is linear in the
            // number of groups for every shot.
            sessionDataSort.dataListTFlightData = sessionDataSort.dataListTFlightData.OrderBy(data => data.esnShotId).ToList();
        }
    }

    private void CalcDispersion()
    {
        foreach (var sessionDataSort in _globalSortedData)
        {
            // Each group gets a fresh dispersion object that accumulates all of its shots, so
            // rebuilding never adds shots on top of old totals.
            sessionDataSort.HistoryDispersionData.FullDispersionData = new ShotsDispersionData();
            
            foreach (TFlightData flightData in sessionDataSort.dataListTFlightData)
            {
                sessionDataSort.HistoryDispersionData.FullDispersionData.AddShot(flightData);
            }
        }
    }

    private void ClearView()
    {
        _globalSortedData.Clear();
        
        _tableView.ClearView();
        _graphView.ClearView();
    }

    public void OnTableTabToggled(bool isOn)
    {
        // The parameter is ignored. The table shows when its toggle is on, and otherwise the graph
        // shows.
        _tableView.gameObject.SetActive(_tableTabToggle.isOn);
        _graphView.gameObject.SetActive(!_tableTabToggle.isOn);
    }

    public void OnNewSessionClick()
    {
        ClearView();
        // The history is cleared before the game manager starts the new session. The button that
        // calls this is only visible when a manager exists.
        _cGameManager.NewSession();
    }

    public void OnExportClick()
    {
        // A logged-in user's nickname is uppercased; otherwise the localized unregistered label is
        // used.
        string playerName = LoginManager.IsUserLoggedIn ? LoginManager.CurrentUserData.NickName.ToUpper() : LocalizationManager.GetLocalizedString("Profile_Unregistered");
        
        _exportView.InitShow(_activityType, _activityStartTime, playerName, _globalSortedData);
        _exportView = ScreenController.Instance.ShowScreen<ShotsHistoryExportView>(false);
    }
}
