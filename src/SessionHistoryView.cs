/*
 * Drives a paged history screen with practice, challenge and game-improvement tabs. Show slides
 * the screen in and waits, one frame at a time, while synchronization is Unknown or between
 * CreateTables and InsertData. It then selects the practice tab. Turning a tab on clears the rows
 * and calls OpenHistoryFor, which requests the user's activities asynchronously and fills the
 * table once the latest request has finished. Pages are zero-based steps of the row count.
 * FillTable loads shots lazily and drops activities that have no shots or no clubs. Row buttons
 * are wired in Awake; the SA, BM and WM handlers need the callbacks set through the
 * Set...ButtonListener methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class SessionHistoryView : UIScreen
{
    private const string PracticeHeader = "ProfileHistory_PracticeArea";
    private const string ChallengesHeader = "ProfileHistory_Leaderboard";
    private const string GameImprovementsHeader = "ProfileHistory_SkillsPerfomance";
    /// <summary>
    /// Delay in milliseconds for Task.Delay, used before and after a page change so the loader is
    /// visible.
    /// </summary>
    private readonly int _loaderDelay = 100;

    [SerializeField]
    private Text _rightHeader;

    [SerializeField]
    private Text _pageLabel;

    [SerializeField]
    private Button _prevPageButton;
    
    [SerializeField]
    private Button _nextPageButton;
    
    [SerializeField]
    private Button _backScreenButton;
    
    [SerializeField]
    private SessionHistoryItem[] _historyItems;
    
    [SerializeField]
    private Toggle _practiceToggle;
    
    [SerializeField]
    private Toggle _challengesToggle;

    [SerializeField]
    private Toggle _gameImprovementToggle;

    [SerializeField]
    private GameObject _loader;

    [SerializeField]
    [Header("Performance Views")]
    private PerformanceView _paPerformance;

    [SerializeField]
    private SkillAssessmentPerformanceView _saPerformance;

    [SerializeField]
    private BagMappingResultsView _bmResults;

    [SerializeField]
    private WedgeMatrixResultsView _wmResults;

    private int _totalPages;
    private int _currentPage;
    private DatabaseManager.QueryType _currentActivityType;
    private List<HistoryActivityData> _historyActivities;
    private ChallengeLeaderboard _challengeLeaderboard;
    
    private Action<HistoryActivityData> _activityItemClick;
    private Func<WedgeMatrixResultsView> _wmButtonCallback;
    private Func<SkillAssessmentPerformanceView> _saButtonCallback;
    private Func<BagMappingResultsView> _bmButtonCallback;

    private GameImprovementModel _gameImprovementModel;

    private ShowHideSlideAnimationController _showHideSlideAnimationController;
    private Coroutine _dataLoadingCoroutine;

    private bool _asyncOpInProgress;
    private int _historyRequestId;

    /// <summary>
    /// Each row's callbacks are assigned rather than added to, so every row reports only to this
    /// screen's handlers.
    /// </summary>
    private void Awake()
    {
        _showHideSlideAnimationController = GetComponent<ShowHideSlideAnimationController>();

        foreach (var sessionHistoryItem in _historyItems)
        {
            sessionHistoryItem.OnActivityItemClick = ActivityItemClick;
            sessionHistoryItem.OnPGButtonClick = OnPgButtonClick;
            sessionHistoryItem.OnChallengeButtonClick = OnChallengeButtonClick;
            sessionHistoryItem.OnBMButtonClick = OnBmButtonClick;
            sessionHistoryItem.OnSAButtonClick = OnSaButtonClick;
            sessionHistoryItem.OnWmButtonClick = OnWmButtonClick;
        }
    }

    public void SetBMButtonListener(Func<BagMappingResultsView> action)
    {
        _bmButtonCallback = action;
    }

    public void SetSAButtonListener(Func<SkillAssessmentPerformanceView> action)
    {
        _saButtonCallback = action;
    }

    public void SetWMButtonListener(Func<WedgeMatrixResultsView> action)
    {
        _wmButtonCallback = action;
    }

    public override void Show()
    {
        _showHideSlideAnimationController.SlideFromRightShow(true, 0.5f);
        _dataLoadingCoroutine = StartCoroutine(ShowLoaderDuringSync());
    }

    private IEnumerator ShowLoaderDuringSync()
    {
        // While synchronization is in its early or table-writing states, the loader stays on and
        // the rows stay cleared each frame. History is read only after this loop ends.
        while (SynchronizationManager.State == SynchronizationManager.SynchronizationState.Unknown || 
            (SynchronizationManager.State >= SynchronizationManager.SynchronizationState.CreateTables && SynchronizationManager.State <= SynchronizationManager.SynchronizationState.InsertData))
        {
            if (!_loader.activeSelf)
            {
                _loader.SetActive(true);
            }

            ClearTable();
            yield return null;
        }

        OnOpenView();
    }

    public override void Hide()
    {
        // Stopping the coroutine keeps OnOpenView from running after the screen has been hidden
        // during a sync wait.
        if (_dataLoadingCoroutine != null)
        {
            StopCoroutine(_dataLoadingCoroutine);
        }

        _loader.SetActive(false);
        _showHideSlideAnimationController.SlideFromRightShow(false, 0.5f);
    }

    private void OnOpenView()
    {
        // If practice is already on, setting isOn again would not change the toggle, so the
        // practice load is called directly. Otherwise the toggles are switched and the load is
        // left to their value-change handling.
        if (!_practiceToggle.isOn)
        {
            _gameImprovementToggle.isOn = false;
            _challengesToggle.isOn = false;
            _practiceToggle.isOn = true;
        }
        else
        {
            OnPracticeTabToggle(true);
        }
    }

    public void OnPracticeTabToggle(bool toggledOn)
    {
        // The off event is ignored, so only the tab being turned on triggers a load.
        if (toggledOn)
        {
            ClearTable();
            _rightHeader.SetLocalizedText(PracticeHeader);
            OpenHistoryFor(DatabaseManager.QueryType.Practices);
        }
    }

    public void OnChallengesTabToggle(bool toggledOn)
    {
        if (toggledOn)
        {
            ClearTable();
            _rightHeader.SetLocalizedText(ChallengesHeader);
            OpenHistoryFor(DatabaseManager.QueryType.Challenges);
        }
    }

    public void OnGameImprovementsTabToggle(bool toggledOn)
    {
        if (toggledOn)
        {
            ClearTable();
            _rightHeader.SetLocalizedText(GameImprovementsHeader);
            OpenHistoryFor(DatabaseManager.QueryType.GameImprovements);
        }
    }

    /// <summary>
    /// The page is decremented with no bounds check here. The button's interactable state, set by
    /// UpdateNavigationButtonsVisiblity, keeps the page in range.
    /// </summary>
    public async void OnPrevPageButtonClick()
    {
        _loader.SetActive(true);

        await Task.Delay(_loaderDelay);

        _currentPage--;
        UpdateNavigationButtonsVisiblity();
        UpdatePagesLabel();
        FillTable();
        
        await Task.Delay(_loaderDelay);

        _loader.SetActive(false);
    }

    public async void OnNextPageButtonClick()
    {
        _loader.SetActive(true);

        await Task.Delay(_loaderDelay);

        _currentPage++;
        UpdateNavigationButtonsVisiblity();
        UpdatePagesLabel();
        FillTable();

        await Task.Delay(_loaderDelay);

        _loader.SetActive(false);
    }

    /// <summary>
    /// _totalPages holds the last zero-based page index, so Next is enabled until the current page
    /// reaches it.
    /// </summary>
    private void UpdateNavigationButtonsVisiblity()
    {
        _prevPageButton.interactable = (_currentPage >= 1);
        _nextPageButton.interactable = (_currentPage < _totalPages);
    }

    private void ClearTable()
    {
        foreach (var row in _historyItems)
        {
            row.gameObject.SetActive(false);
        }
    }

    private void OpenHistoryFor(DatabaseManager.QueryType type)
    {
        _currentActivityType = type;

        if (LoginManager.IsUserLoggedIn)
        {
            // Each request gets a new id. Results, errors and the fill callback of any older
            // request are ignored, so switching tabs quickly cannot show a stale list.
            var requestId = ++_historyRequestId;
            _asyncOpInProgress = true;

            // The callback stores the list of the latest request and clears the flag. Paging and
            // filling run in WaitForAsyncOperation's callback once the flag is false.
            DatabaseManager.GetHistoryActivityDataByUserAsync(LoginManager.CurrentUserData.DalviRelId, _currentActivityType, historyData =>
            {
                if (requestId != _historyRequestId)
                {
                    return;
                }

                _historyActivities = historyData.ToList();
                _asyncOpInProgress = false;
            },
            exception =>
            {
                // A failed latest request leaves an empty list and clears the flag, so the waiting
                // coroutine resumes and shows an empty table. The exception is logged in every
                // case.
                if (requestId == _historyRequestId)
                {
                    _historyActivities = new List<HistoryActivityData>();
                    _asyncOpInProgress = false;
                }

                AppLog.LogException(exception);
            });

            StartCoroutine(WaitForAsyncOperation(() =>
            {
                if (requestId != _historyRequestId)
                {
                    return;
                }

                CalculateTotalPages(_historyActivities.Count);

                if (_historyActivities.Count == 0)
                {
                    ClearTable();
                    return;
                }

                FillTable();
            }));
        }
        else
        {
            // With no logged-in user, the table stays cleared by the tab handler and the label
            // reads page 1 of 1.
            CalculateTotalPages(0);
        }
    }

    private void FillTable()
    {
        for (int i = 0; i < _historyItems.Length; i++)
        {
            // With 8 rows, row 3 on page 2 maps to activity 2 * 8 + 3 = 19. Rows past the end of
            // the list are hidden.
            var index = _currentPage * _historyItems.Length + i;
            if (index >= _historyActivities.Count)
            {
                _historyItems[i].gameObject.SetActive(false);
                continue;
            }

            var dataEntry = _historyActivities[index];
            
            // Shots are read from the database only once per activity and cached on the entry. A
            // trajectory is generated for each non-null shot.
            if (dataEntry.ShotsData == null)
            {
                dataEntry.ShotsData = DatabaseManager.GetHistoryShotsAsFlightData(dataEntry.MainActivityId).ToList();

                foreach (var shot in dataEntry.ShotsData)
                {
                    if (shot != null)
                    {
                        shot.trajectory = GenerateTrajectoryService.GenerateTrajectory(shot);
                    }
                }
            }
            
            // An activity without shots or clubs is removed from the list. Later entries shift
            // left by one, and i-- refills the same row with the next entry.
            if (dataEntry.ShotsData.Count == 0 || dataEntry.ClubsUsed.Length == 0)
            {
                _historyActivities.RemoveAt(index);
                i--;
                continue;
            }

            var shotsCount = 0;
            if (dataEntry.ShotsData != null && dataEntry.ShotsData.Count > 0)
            {
                shotsCount = dataEntry.ShotsData.Count;
            }
            else
            {
                AppLog.LogError("Error! While fill History row data, Master activity shots <= 0");
            }

            _historyItems[i].gameObject.SetActive(true);
            _historyItems[i].UpdateItem(dataEntry, shotsCount);

            switch (_currentActivityType)
            {
                case DatabaseManager.QueryType.Practices:
                {
                    // Practice icon flags stay false unless the activity has sub-activities. Only
                    // then are the practice area game types queried.
                    var queryExistSubActivity = DatabaseManager.QueryExistsSubActivity(dataEntry.MainActivityId);
                    var pgAvailable = false;
                    var fairwayAvailable = false;

                    if (queryExistSubActivity)
                    {
                        DatabaseManager.CheckPracticeAreaGameTypes(dataEntry.MainActivityId, out pgAvailable, out fairwayAvailable);
                    }

                    _historyItems[i].SetPGAvailable(pgAvailable, fairwayAvailable);
                    break;
                }

                case DatabaseManager.QueryType.Challenges:
                    {
                        // A challenge icon is disabled when its activity has no leaderboard.
                        var queryExistSubActivity = DatabaseManager.DoesChallengeHaveLeaderboard(dataEntry.MainActivityId);
                        var gameModeFlag = DatabaseManager.GetActivityGameModeFlag(dataEntry.MainActivityId);
                        _historyItems[i].SetChallengeIcon(dataEntry.ActivityType, !queryExistSubActivity, gameModeFlag);
                        break;
                    }
                case DatabaseManager.QueryType.GameImprovements:
                    {
                        // Game-improvement icons are never disabled.
                        _historyItems[i].SetGameImprovementIcon(dataEntry.ActivityType, false);
                        break;
                    }
            }
        }
    }

    private void CalculateTotalPages(int activityCount)
    {
        _currentPage = 0;
        // Gives the last zero-based page index. With 8 rows, 17 activities give 16 / 8 = 2, so
        // pages 0 to 2. 16 activities give 15 / 8 = 1, and 0 activities give 0. The page also
        // resets to the first one.
        _totalPages = (Math.Max(0, activityCount - 1) / _historyItems.Length);
        UpdatePagesLabel();
        UpdateNavigationButtonsVisiblity();
    }

    private void UpdatePagesLabel()
    {
        // The label shows one-based numbers, so index 0 of last index 2 reads 1 of 3.
        _pageLabel.SetLocalizedTextFormat("ProfileHistory_PageOf", _currentPage + 1, _totalPages + 1);
    }

    /// <summary>
    /// Checks the flag once per frame with the loader on, then runs the callback and hides the
    /// loader. The flag is shared, so any request that finishes can release a waiting coroutine.
    /// </summary>
    private IEnumerator WaitForAsyncOperation(Action callback)
    {
        _loader.SetActive(true);

        while(_asyncOpInProgress)
        {
            yield return null;
        }

        callback?.Invoke();

        _loader.SetActive(false);
    }

    public void SetActivityItemClickCallback(Action<HistoryActivityData> action)
    {
        _activityItemClick = action;
    }

    private void ActivityItemClick(HistoryActivityData historyActivityData)
    {
        // Invoked without a null check, so SetActivityItemClickCallback must be called before a
        // row is clicked.
        _activityItemClick(historyActivityData);
    }

    private void OnPgButtonClick(int activityId, DateTime activityStart)
    {
        // Pushes the performance screen and maps each PracticeAreaFieldType integer value to its
        // ToIndex result for the performance query. The date is shown as weekday, short month and
        // day in the current culture.
        _paPerformance = ScreenController.Instance.ShowScreen<PerformanceView>(false, ShowScreenMode.Push);

        var pressDictionary = new Dictionary<int, int>();
        foreach (PracticeAreaFieldType type in Enum.GetValues(typeof(PracticeAreaFieldType)))
        {
            pressDictionary.Add((int)type, type.ToIndex());
        }

        _paPerformance.UpdatePerformance(DatabaseManager.GetPracticeAreaPerformanceForParentActivity(activityId, pressDictionary).ToList()
                                    , activityStart.ToString("dddd, MMM dd", LocalizationManager.CurrentCultureInfo));
    }

    private void OnChallengeButtonClick(int activityId, GameTypeModel.GAME_RULES_TYPE gameRulesType)
    {
        // The leaderboard is initialised with InitShow, then Init with the shared game type model,
        // before loading this activity's board.
        _challengeLeaderboard = ScreenController.Instance.ShowScreen<ChallengeLeaderboard>(false, ShowScreenMode.Push);
        _challengeLeaderboard.InitShow();
        _challengeLeaderboard.Init(null, Controllers.GameTypeModel, null);
        _challengeLeaderboard.ShowLeaderboardFor(activityId, gameRulesType);
    }

    private void OnSaButtonClick(int activityId, DateTime activityStart)
    {
        var saGameData = DatabaseManager.GetHistorySkillAssessments(activityId, activityStart);
        // The callback is called on every click to get the target view, which is then initialised
        // with the loaded assessment data.
        _saButtonCallback().Init(saGameData);
    }

    private void OnBmButtonClick(int activityId, DateTime activityStart)
    {
        var bmGameData = DatabaseManager.GetHistoryBagMapping(activityId, activityStart);
        _bmButtonCallback().Init(bmGameData, _gameImprovementModel, null);
    }

    private void OnWmButtonClick(int activityId, DateTime activityStart)
    {
        var wmGameData = DatabaseManager.GetHistoryWedgeMatrix(activityId, activityStart);
        _wmButtonCallback().Init(wmGameData);
    }
}
