/*
 * Drives the challenge results screen for single-player, multiplayer and event games, both for a
 * game that is still live and for a past activity loaded from DatabaseManager. SetUp picks a
 * nested CurrentGameState for the GAME_TYPE, and that state object calls back into this screen's
 * private members through a static Leaderboard reference. On the live path, callers run SetUp,
 * then PopulateLeaderboard (which ranks the score card before rows are filled), then
 * ShowEndLeaderboard. On the history path, ShowLeaderboardFor rebuilds a CGameScoreCard from
 * stored scores and reuses the same SetUp and population methods. The shared state is _scoreCard
 * and the cloned row lists _shotItemsList, _rankItemsList and _headerRankItem, which are destroyed
 * and rebuilt between uses.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Data;
using DoozyUI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeLeaderboard : UIScreen
{
    /// <summary>
    /// Localization key for the single-player header. SetMainHeaderSP appends the converted pin
    /// distance to it when that distance is positive.
    /// </summary>
    private const string HeaderSP = "ChallengesMisc_FinalResults";
    private const string TotalHeader = "TOTAL";
    /// <summary>
    /// Maximum number of rows asked of the top-score queries, both in CreateTopEightList and in the
    /// history view.
    /// </summary>
    private const int TopEntriesMaxCount = 8;
    /// <summary>
    /// Top offset set on _recordsPanel.offsetMax while multiplayer rows are shown.
    /// ShowEndLeaderboardMP puts it back to 0 when the winner text appears above the records.
    /// </summary>
    private const int RecordsTopAnchorMP = 185;
    
    /// <summary>
    /// True only when this object and every parent in the hierarchy are active.
    /// </summary>
    public bool IsActive
    {
        get { return gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// Raised by OnStartEventPlayer with the name, the initials, the left-handed flag, false, a
    /// null User, default(Color) and the email or null. It is invoked without a null check, so it
    /// must be assigned before the start button can be clicked.
    /// </summary>
    public Action<string, string, bool, bool, User, Color, string>
        OnStartedEventPlayerCallback;

    /// <summary>
    /// Invoked by OnClose once the game is over. It has no null check, so it must be set by then.
    /// </summary>
    public Action OnCloseButtonClickedCallback;

    [SerializeField] private Animator _animator;
    [SerializeField] private ShotItemView _shotItemMaster;
    [SerializeField] private RankItemView _rankItemMaster;
    [SerializeField] private Text _mainHeaderSPTxt;
    [SerializeField] private Text _scoringModeHeader;
    [SerializeField] private GameObject _panelSP;
    [SerializeField] private GameObject _panelMP;
    [SerializeField] private GameObject _panelEvent;
    [SerializeField] private Text _winnerPlayerTxt;
    [SerializeField] private RectTransform _recordsPanel;
    [SerializeField, Header("Event Mode")] private Text _eventHeader;

    [SerializeField] private Text _eventCountPlayersText;
    
    [SerializeField] private InputField _eventPlayerNameInput;
    [SerializeField] private InputField _eventPlayerEmailInput;
    [SerializeField] private CustomSwitch _eventPlayerHandness;
    [SerializeField] private Button _startNewEventPlayer;

    /// <summary>
    /// Rows for the PDF export. DoPopulateLeaderboardEvent rebuilds them, and they hold the same
    /// rank, name and formatted score strings shown on screen.
    /// </summary>
    private List<EventLeaderboardItem> _eventLeaderboardItems = new List<EventLeaderboardItem>();
    [SerializeField] private RankItemView _eventScrollItemView;
    [SerializeField] private GameObject _blockingPanel;
    [SerializeField] private GameObject _emailError;
    [SerializeField] private Text _eventDistanceHeaderText;

    [SerializeField, Header("Export Event")]
    private Button _exportButton;

    /// <summary>
    /// Starts as single player until SetUp replaces it through Create. The state methods use the
    /// static Leaderboard that only Create assigns, so SetUp has to run before they are used.
    /// </summary>
    private CurrentGameState _currentGameState = new SingleplayerGame();
    private GameTypeModel.GAME_RULES_TYPE _rulesType = GameTypeModel.GAME_RULES_TYPE.ClosestToPin;
    private string _eventName;
    /// <summary>
    /// Set by ShowLeaderboardFor and passed into the exported event data.
    /// </summary>
    private int _historyActivityId;
    /// <summary>
    /// Copied from enableEmail by EventGame.SetUp. When true, OnStartEventPlayer refuses to
    /// continue without a valid email.
    /// </summary>
    private bool _emailIsUsed;
    /// <summary>
    /// Number of per-round shot rows InitShots creates.
    /// </summary>
    private int _roundsNumber;
    /// <summary>
    /// Number of multiplayer rank rows. The history callers pass 1 for the single-player view, 0
    /// for events and the player count for multiplayer.
    /// </summary>
    private int _dataEntries;
    private ChallengeScoringModes _scoringMode;
    private List<ShotItemView> _shotItemsList;
    private List<RankItemView> _rankItemsList;
    /// <summary>
    /// Null until CreateTopEightList runs. DisplayScreen uses that null to load the list lazily.
    /// </summary>
    private List<ScoreListObject> _topEightScoresList;
    /// <summary>
    /// Reference score for best-shot marking and for highlighting the current player's entry in the
    /// top list.
    /// </summary>
    private float _bestScore;
    /// <summary>
    /// In the history view this holds the activity's start time, the reference moment
    /// IsCurrentPlayerBestShot compares against.
    /// </summary>
    private DateTime _bestShotDate;
    private IList<float> _scoreList;
    private CGameScoreCard _scoreCard;
    private RankItemView _headerRankItem;
    /// <summary>
    /// Static models shared by every instance. Init assigns them, and CreateTopEightList and
    /// OnClose read them.
    /// </summary>
    private static FlightsModel _flightDataStorage;
    private static GameTypeModel _gameTypeModel;
    private static GameModel _gameModel;

    /// <summary>
    /// Wires the event-mode inputs and the export button once, when the object first starts.
    /// </summary>
    private void Start()
    {
        _startNewEventPlayer.onClick.AddListener(OnStartEventPlayer);
        _eventPlayerNameInput.onValueChanged.AddListener(OnEventPlayerNameChanged);
        _eventPlayerEmailInput.onValueChanged.AddListener(OnEventPlayerEmailChange);
        _exportButton.onClick.AddListener(ExportEventLeaderboard);
    }

    /// <summary>
    /// Stores the shared models. It also sets the handedness switch to 1, which OnStartEventPlayer
    /// reads as right-handed because left-handed means a value of 0.5 or less.
    /// </summary>
    public void Init(FlightsModel flightDataStorage, GameTypeModel gameTypeModel, GameModel gameModel)
    {
        _flightDataStorage = flightDataStorage;
        _gameTypeModel = gameTypeModel;
        _gameModel = gameModel;
        _eventPlayerHandness.value = 1;
    }

    /// <summary>
    /// Destroys every cloned shot row, rank row and the header row, so the next SetUp starts from
    /// empty lists. The lists themselves are kept and cleared rather than nulled.
    /// </summary>
    public void InitShow()
    {
        if (_rankItemsList != null && _rankItemsList.Any())
        {
            foreach (var item in _rankItemsList)
            {
                Destroy(item.gameObject);
            }

            _rankItemsList.Clear();
        }

        if (_shotItemsList != null && _shotItemsList.Any())
        {
            foreach (var item in _shotItemsList)
            {
                Destroy(item.gameObject);
            }

            _shotItemsList.Clear();
        }

        if (_headerRankItem != null)
        {
            Destroy(_headerRankItem.gameObject);
            _headerRankItem = null;
        }
    }

    /// <summary>
    /// Only activates the object. Unlike DisplayScreen(true), it does not go through
    /// ScreenController or refresh the top list.
    /// </summary>
    public override void Show()
    {
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Disables the button until the export coroutine's completion callback enables it again, which
    /// stops repeat exports while one is running. The title joins the event name, the localized
    /// challenge type and the localized challenge word, and the player count comes from
    /// _scoreCard.RankedPlayers. The rows come from _eventLeaderboardItems, so
    /// DoPopulateLeaderboardEvent must have filled them first.
    /// </summary>
    private void ExportEventLeaderboard()
    {
        _exportButton.interactable = false;
        var challengeName = _eventName + " " + GetChallengeNameByType() + " " + LocalizationManager.GetLocalizedString("ChallengeCTP_Challenge");
        var column = LocalizationManager.GetLocalizedString(GetCurrentChallengeColumnName());
        var data = new EventLeaderboardData(challengeName, _historyActivityId, column, DateTime.Now, _scoreCard.RankedPlayers.Count, _eventLeaderboardItems);
        StartCoroutine(new EventLeaderboardPdfExportController(_flightDataStorage).ExportEventLeaderboard(data, () => _exportButton.interactable = true));
    }

    /// <summary>
    /// The state is created first so that SetupGameTypePanels and the state's own SetUp see the new
    /// GAME_TYPE. The fields are assigned before _currentGameState.SetUp because the state reads
    /// _scoringMode, _roundsNumber, _dataEntries and _scoreCard while it builds rows.
    /// </summary>
    public void SetUp(int entries, int rounds, float distanceToPin,
        GameTypeModel.GAME_RULES_TYPE rulesType, CGameScoreCard scoreCard, ChallengeScoringModes scoringMode,
        GAME_TYPE gameType, string eventName = "", bool enableEmail = false)
    {
        _currentGameState = CurrentGameState.Create(gameType, this);
        _roundsNumber = rounds;
        _dataEntries = entries;
        _scoringMode = scoringMode;
        _rulesType = rulesType;
        _scoreCard = scoreCard;
        _eventName = eventName;
        _scoringModeHeader.SetLocalizedTextFormat("ChallengesMisc_ScoringMode", GetFormattedScoringMode(scoringMode));

        SetupGameTypePanels();
        _currentGameState.SetUp(distanceToPin, eventName, enableEmail);
    }

    /// <summary>
    /// Returns the localized challenge name for the three handled rule types, and an empty string
    /// for any other.
    /// </summary>
    private string GetChallengeNameByType()
    {
        switch (_rulesType)
        {
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
                return LocalizationManager.GetLocalizedString("ChallengeCTP_Closest");
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
                return LocalizationManager.GetLocalizedString("ChallengeCTP_LongDrive");
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                return LocalizationManager.GetLocalizedString("ChallengeCTP_Target");
        }

        return string.Empty;
    }
    
    /// <summary>
    /// Returns a localization key, not text. ExportEventLeaderboard localizes it, and
    /// EventGame.SetUp passes it to SetLocalizedText.
    /// </summary>
    private string GetCurrentChallengeColumnName()
    {
        switch (_scoreCard.pointsType)
        {
            case CGameScoreCard.POINTS_TYPE.YARDS:
                return "ChallengesMisc_Distance";
            case CGameScoreCard.POINTS_TYPE.INCHES:
                return "ChallengesMisc_PinDistance";
            case CGameScoreCard.POINTS_TYPE.POINTS:
                return "ChallengesMisc_Points";
        }

        return string.Empty;
    }

    /// <summary>
    /// Exactly one of the three panels ends up active for the three known game types.
    /// </summary>
    private void SetupGameTypePanels()
    {
        _panelSP.SetActive(_currentGameState.GameType == GAME_TYPE.SINGLE_PLAYER);
        _panelMP.SetActive(_currentGameState.GameType == GAME_TYPE.MULTI_PLAYER);
        _panelEvent.SetActive(_currentGameState.GameType == GAME_TYPE.EVENT);
    }

    /// <summary>
    /// The state builds the final view first. DisplayScreen(true) then shows the screen, and in
    /// single player it fills the top list again.
    /// </summary>
    public void ShowEndLeaderboard()
    {
        _currentGameState.ShowEndLeaderboard();
        DisplayScreen(true);
    }

    private string GetFormattedScoringMode(ChallengeScoringModes scoringMode)
    {
        return scoringMode == ChallengeScoringModes.Cumulative
            ? LocalizationManager.GetLocalizedString("ChallengeCTP_Cumulative")
            : LocalizationManager.GetLocalizedString("ChallengeCTP_TopScore");
    }

    /// <summary>
    /// Walks every existing rank row, not just the top-list count. A row whose index is past the
    /// list, or whose highScore is negative, is reset and stays empty. Points-type scores go to the
    /// points column and inches or yards go to the pin-distance column.
    /// </summary>
    private void SetTopEightInGame(CGameScoreCard.POINTS_TYPE pointsType)
    {
        for (var i = 0; i < _rankItemsList.Count; i++)
        {
            _rankItemsList[i].SetRank(i + 1);

            if (i >= _topEightScoresList.Count || _topEightScoresList[i].highScore < 0)
            {
                _rankItemsList[i].Reset();
            }
            else
            {
                // Month, day and year joined with slashes and no zero padding.
                _rankItemsList[i].SetDate(_topEightScoresList[i].date.Month + "/" + _topEightScoresList[i].date.Day + "/" + _topEightScoresList[i].date.Year);

                // The distance column stays empty when the stored distanceToPin is 0 or less.
                // Otherwise it is converted to the current units and rounded to whole numbers by
                // F0.
                var formattedDistance = _topEightScoresList[i].distanceToPin > 0
                    ? $"{UnitsConverter.Instance.GetDistance(_topEightScoresList[i].distanceToPin):F0} {UnitsConverter.CurrentDistanceUnitsShort}"
                    : "";

                _rankItemsList[i].SetDistance(formattedDistance);

                var formattedScore = CGameScoreCard.GetFormattedScoreWithUnits(_topEightScoresList[i].highScore, pointsType);

                if (pointsType == CGameScoreCard.POINTS_TYPE.POINTS)
                {
                    _rankItemsList[i].SetPoints(formattedScore);
                }
                else
                {
                    _rankItemsList[i].SetPinDistance(formattedScore);
                }
                _rankItemsList[i].gameObject.SetActive(true);

                // Highlighted only when the entry matches _bestScore and was recorded within 10
                // seconds of the score card's CurrentDate.
                _rankItemsList[i].HighlightAsBest(IsCurrentPlayerBestShot(_topEightScoresList[i].highScore,
                    _bestScore, _scoreCard.CurrentDate, _topEightScoresList[i].date));
            }
        }
        
    }

    /// <summary>
    /// Adds rows until there is one per stored top score, but never removes rows, so extra rows
    /// from an earlier view are reset instead. Every score goes to the points column here, whatever
    /// the type. The stored date string goes through DateTime.Parse, which throws FormatException
    /// on text it cannot parse.
    /// </summary>
    private void SetTopEightInHistory(ChallengeTopScore[] topScores, CGameScoreCard.POINTS_TYPE pointsType)
    {
        var dataCount = topScores.Length;

        if (_rankItemsList.Count < dataCount)
        {
            var itemsCountToCreate = dataCount - _rankItemsList.Count;
            for (var i = 0; i < itemsCountToCreate; i++)
            {
                var item = _rankItemMaster.CloneItself();
                item.Init(false, _scoreCard, _currentGameState.GameType);
                _rankItemsList.Add(item);
            }
        }
        
        for (var i = 0; i < _rankItemsList.Count; i++)
        {
            _rankItemsList[i].SetRank(i + 1);

            if (i >= topScores.Length)
            {
                _rankItemsList[i].Reset();
            }
            else
            {
                var formattedDistance = topScores[i].DistanceToPin > 0
                    ? $"{UnitsConverter.Instance.GetDistance(topScores[i].DistanceToPin):F0} {UnitsConverter.CurrentDistanceUnitsShort}"
                    : "";

                _rankItemsList[i].SetDistance(formattedDistance);
                _rankItemsList[i].SetDate(topScores[i].Date);
                _rankItemsList[i].SetPoints(CGameScoreCard.GetFormattedScoreWithUnits(topScores[i].Score, pointsType));
                _rankItemsList[i].gameObject.SetActive(true);

                _rankItemsList[i].HighlightAsBest(IsCurrentPlayerBestShot(topScores[i].Score,
                    _bestScore, _bestShotDate, System.DateTime.Parse(topScores[i].Date)));
            }
        }
        
    }

    /// <summary>
    /// Both conditions must hold: a NearEquals match on the score and a gap of under 10 seconds in
    /// either direction. For example, a top entry saved 4 s after currentDate is highlighted, and
    /// one saved 12 s after is not.
    /// </summary>
    private bool IsCurrentPlayerBestShot(float score, float bestScore, DateTime currentDate, DateTime date)
    {
        var spanInSeconds = Math.Abs((currentDate - date).TotalSeconds);
        var isCloseInTime =  spanInSeconds < 10;
        return bestScore.NearEquals(score) & isCloseInTime;
    }

    /// <summary>
    /// Returns before the state reset when no rank rows were ever created, so shot rows and event
    /// panels are left untouched in that case.
    /// </summary>
    public void ResetUI()
    {
        if (_rankItemsList == null)
        {
            return;
        }
        
        foreach (var item in _rankItemsList)
        {
            item.Reset();
            item.gameObject.SetActive(false);
        }

        _currentGameState.ResetUI();
    }

    /// <summary>
    /// In single player, showing the screen loads the top list from the database if it is still
    /// null, then redraws it. IsHistory is always cleared here. ShowLeaderboardFor is where it can
    /// be set.
    /// </summary>
    public void DisplayScreen(bool display)
    {
        DisplayScreenInternal(display);

        if (display)
        {
            ScreenController.Instance.ShowScreen<ChallengeLeaderboard>();
        }

        if (display && _currentGameState.GameType == GAME_TYPE.SINGLE_PLAYER)
        {
            if (_topEightScoresList == null)
            {
                CreateTopEightList();    
            }

            _currentGameState.ShowTopEight();
        }

        _animator.SetBool("IsHistory", false);
    }

    /// <summary>
    /// Ranking has to come first so that RankedPlayers is in final order before the state fills
    /// rows from it.
    /// </summary>
    public void PopulateLeaderboard(int entriesToDisplay, bool sortDescending, CGameScoreCard.POINTS_TYPE pointsType)
    {
        _scoreCard.CreateFinalResultsByScore(sortDescending, pointsType, _scoringMode);
        _currentGameState.PopulateLeaderboard(entriesToDisplay);
    }

    /// <summary>
    /// Dispatches on the activity's stored game-mode flag. A flag outside the three handled values
    /// loads nothing, but IsHistory is still set from whatever state is current.
    /// </summary>
    public void ShowLeaderboardFor(int activityId, GameTypeModel.GAME_RULES_TYPE gameRulesType)
    {
        var pointsType = GetPointsType(gameRulesType);
        _historyActivityId = activityId;

        switch ((GameModeFlags) DatabaseManager.GetActivityGameModeFlag(activityId))
        {
            case GameModeFlags.Event:
                ShowLeaderboardForEvent(activityId, gameRulesType, pointsType);
                break;
            case GameModeFlags.Regular:
                ShowLeaderboardForCommon(activityId, gameRulesType, pointsType);
                break;
            case GameModeFlags.MPChallenge:
                ShowLeaderboardForMP(activityId, gameRulesType, pointsType);
                break;
        }

        _animator.SetBool("IsHistory", _currentGameState.GameType == GAME_TYPE.EVENT);
    }

    /// <summary>
    /// Rebuilds a single-player view for a past activity. The query aggregates with the rule-type
    /// function in Cumulative mode and with MAX_OF_GROUP otherwise, and its last argument is true
    /// only for ClosestToPin. SetUp must run before UpdateShots and MarkBestScore, because
    /// InitShots creates the shot rows they write into.
    /// </summary>
    private void ShowLeaderboardForCommon(int activityId, GameTypeModel.GAME_RULES_TYPE gameRulesType,
        CGameScoreCard.POINTS_TYPE pointsType)
    {
        var history = DatabaseManager.GetChallengeHistory(activityId, Activity.GetChallengesSubTypeForGameRulesType(gameRulesType));
        var entries = history.AllShotScores.Count;
        _bestScore = history.GetBestScore(Activity.GetChallengesSubTypeForGameRulesType(gameRulesType));
        _bestShotDate = DateTime.Parse(history.ChallengeStartTime);
        var topScores = DatabaseManager.GetChallengeTopScores(Activity.GetChallengesSubTypeForGameRulesType(gameRulesType), TopEntriesMaxCount,
            history.ScoringMode == ChallengeScoringModes.Cumulative ? 
                CGameManager.ConvertGameTypeToQueryAggregateFunc(gameRulesType) : DatabaseManager.QueryAggregateFunc.MAX_OF_GROUP, 
            history.ScoringMode, gameRulesType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin);

        // Entries with a score of 0 or less are dropped, so they never take a ranking row.
        topScores = topScores.Where(score => score.Score > 0).ToArray();

        _scoreCard = new CGameScoreCard();
        // A single placeholder player, because the history view only shows one player's shots.
        _scoreCard.SetUp(entries, new List<PLAYER> { new PLAYER(1, "", "1", false, false) }, pointsType, history.DistanceToPin);
        SetUp(1, entries, history.DistanceToPin, gameRulesType, _scoreCard, history.ScoringMode, GAME_TYPE.SINGLE_PLAYER);
        UpdateShots(history.AllShotScores, history.DistanceToPin, _bestScore, pointsType);
        MarkBestScore(pointsType, _bestScore, history.AllShotScores);
        SetTopEightInHistory(topScores, pointsType);
    }

    /// <summary>
    /// Builds the score card from stored per-player scores. The round count comes from the first
    /// player's list, so an empty PlayersData makes First() throw InvalidOperationException. Player
    /// ids follow the enumeration order of PlayersData.Values, the same order used to build the
    /// players list. Sorting is descending for every rule type except ClosestToPin, where a smaller
    /// distance ranks higher.
    /// </summary>
    private void ShowLeaderboardForEvent(int activityId, GameTypeModel.GAME_RULES_TYPE gameRulesType,
        CGameScoreCard.POINTS_TYPE pointsType)
    {
        var history = DatabaseManager.GetChallengeEventHistory(activityId, Activity.GetChallengesSubTypeForGameRulesType(gameRulesType));
        _scoreCard = new CGameScoreCard();
        
        var roundsCount = history.PlayersData.Values.First().Item2.Count;
        var players = history.PlayersData.Values.Select(t => t.Item1).ToList();
        
        _scoreCard.SetUp(roundsCount, players, pointsType, history.DistanceToPin);
        SetUp(0, roundsCount, history.DistanceToPin, gameRulesType, _scoreCard, history.ScoringMode, GAME_TYPE.EVENT, history.EventName);
        // Keeps the new-player controls locked while a past event is being viewed.
        DisableEventControls(true);
        
        var playerId = 0;
        foreach (var playerData in history.PlayersData.Values)
        {
            var scores = playerData.Item2;
            for (var i = 0; i < scores.Count; i++)
            {
                _scoreCard.AddTrackSheetScore(i, playerId, scores[i]);
            }

            playerId++;
        }

        _scoreCard.CreateFinalResultsByScore(gameRulesType != GameTypeModel.GAME_RULES_TYPE.ClosestToPin, pointsType,
            history.ScoringMode);
        DoPopulateLeaderboardEvent();
    }

    /// <summary>
    /// Same reconstruction as the event history, but with one rank row per stored player. It
    /// finishes by drawing the final multiplayer view directly instead of going through
    /// PopulateLeaderboard.
    /// </summary>
    private void ShowLeaderboardForMP(int activityId, GameTypeModel.GAME_RULES_TYPE gameRulesType,
        CGameScoreCard.POINTS_TYPE pointsType)
    {
        var history = DatabaseManager.GetChallengeEventHistory(activityId, Activity.GetChallengesSubTypeForGameRulesType(gameRulesType));
        _scoreCard = new CGameScoreCard();
        
        var roundsCount = history.PlayersData.Values.First().Item2.Count;
        var players = history.PlayersData.Values.Select(t => t.Item1).ToList();
        
        _scoreCard.SetUp(roundsCount, players, pointsType, history.DistanceToPin);
        SetUp(players.Count, roundsCount, history.DistanceToPin, gameRulesType, _scoreCard, history.ScoringMode, GAME_TYPE.MULTI_PLAYER, history.EventName);

        var playerId = 0;
        foreach (var playerData in history.PlayersData.Values)
        {
            var scores = playerData.Item2;
            for (var i = 0; i < scores.Count; i++)
            {
                _scoreCard.AddTrackSheetScore(i, playerId, scores[i]);
            }

            playerId++;
        }

        _scoreCard.CreateFinalResultsByScore(gameRulesType != GameTypeModel.GAME_RULES_TYPE.ClosestToPin, pointsType,
            history.ScoringMode);
        
        _currentGameState.ShowEndLeaderboard();
    }

    /// <summary>
    /// ClosestToPin maps to INCHES and Bullseye maps to POINTS. Every other rule type, LongDrive
    /// included, falls back to YARDS.
    /// </summary>
    private CGameScoreCard.POINTS_TYPE GetPointsType(GameTypeModel.GAME_RULES_TYPE rulesType)
    {
        switch (rulesType)
        {
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
                return CGameScoreCard.POINTS_TYPE.INCHES;
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                return CGameScoreCard.POINTS_TYPE.POINTS;
            default:
                return CGameScoreCard.POINTS_TYPE.YARDS;
        }
    }

    private void DisplayScreenInternal(bool show)
    {
        gameObject.SetActive(show);
    }

    /// <summary>
    /// Creates one blank shot row per round, plus a trailing total row in Cumulative mode. For
    /// example, 5 rounds in cumulative mode give 6 items, and UpdateShots writes the total into the
    /// sixth.
    /// </summary>
    private void InitShots(ChallengeScoringModes scoringMode)
    {
        if (_shotItemsList == null)
        {
            _shotItemsList = new List<ShotItemView>();
        }
        else
        {
            foreach (var item in _shotItemsList)
            {
                Destroy(item.gameObject);
            }
            _shotItemsList.Clear();
        }

        for (var i = 0; i < _roundsNumber; i++)
        {
            var item = _shotItemMaster.CloneItself();
            item.SetShotNumber(i + 1);
            item.SetScore("", CGameScoreCard.POINTS_TYPE.INCHES);
            _shotItemsList.Add(item);
        }

        if (scoringMode == ChallengeScoringModes.Cumulative)
        {
            var item = _shotItemMaster.CloneItself();
            item.SetShotNumber(-1, true);
            _shotItemsList.Add(item);
        }
    }

    /// <summary>
    /// Only SingleplayerGame.SetUp calls this, so the loop stops after its first clone and leaves a
    /// single header row. Ranking rows are added later by ShowTopEight or SetTopEightInHistory when
    /// their list is longer than _rankItemsList.
    /// </summary>
    private void InitRankItems()
    {
        InitRanks();

        for (var i = 0; i < _dataEntries + 1; i++)
        {
            var item = _rankItemMaster.CloneItself();
            _headerRankItem = item;
            if (i == 0)
            {
                item.Init(true, _scoreCard, _currentGameState.GameType); //header in case of sp
                if (_currentGameState.GameType == GAME_TYPE.SINGLE_PLAYER)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Takes player 0's per-round scores and best score, fills the shot rows, then reloads the top
    /// list from the database.
    /// </summary>
    private void DoPopulateLeaderboardSP()
    {
        _scoreList = _scoreCard.GetTrackSheetScores(0);
        _bestScore = _scoreCard.GetHighestScoreByPlayer(0, _scoringMode);
        UpdateShots(_scoreList, _scoreCard.DistanceToPin, _bestScore, _scoreCard.pointsType);
        CreateTopEightList();
    }
    
    /// <summary>
    /// The last query argument is true for every rule type except ClosestToPin. The aggregate
    /// follows the same Cumulative / MAX_OF_GROUP choice as the history query.
    /// </summary>
    private void CreateTopEightList()
    {
        _topEightScoresList = new List<ScoreListObject>();
        
        _topEightScoresList = DatabaseManager.GetTopScores(Activity.GetChallengesSubTypeForGameRulesType(_gameTypeModel.CurrentGameType), TopEntriesMaxCount,
            _scoringMode == ChallengeScoringModes.Cumulative 
                ? CGameManager.ConvertGameTypeToQueryAggregateFunc(_gameTypeModel.CurrentGameType) : DatabaseManager.QueryAggregateFunc.MAX_OF_GROUP, 
            _scoringMode, _gameTypeModel.CurrentGameType != GameTypeModel.GAME_RULES_TYPE.ClosestToPin);
    }

    /// <summary>
    /// The rows filled are bounded by both _dataEntries and the number of rank rows. It indexes
    /// RankedPlayers up to that bound, so it expects at least that many ranked players. A negative
    /// score counts as no score, and that row keeps only its rank number.
    /// </summary>
    private void DoPopulateLeaderboardMP(int entriesToDisplay)
    {
        var thePlayers = _scoreCard.RankedPlayers;
        for (var i = 0; i < _dataEntries; i++)
        {
            if (i >= _rankItemsList.Count)
            {
                break;
            }

            var score = _scoreCard.GetHighestScoreByPlayer(thePlayers[i].Index, _scoringMode);
            _rankItemsList[i].SetRank(i + 1);

            if (score < 0)
            {
                _rankItemsList[i].Reset();
                continue;
            }

            _rankItemsList[i].SetPlayerName(thePlayers[i].Name);
            var formattedScore = CGameScoreCard.GetFormattedScoreWithUnits(score, _scoreCard.pointsType);
            _rankItemsList[i].SetPinDistance(formattedScore);
            _rankItemsList[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes the counter, rebuilds one row per ranked player and mirrors each row into
    /// _eventLeaderboardItems for export. The export button is enabled only when at least one
    /// player is listed.
    /// </summary>
    private void DoPopulateLeaderboardEvent()
    {
        UpdateEventPanels();
        InitRankItemsEvent();
        var thePlayers = _scoreCard.RankedPlayers;
        _eventLeaderboardItems.Clear();
        for (var i = 0; i < thePlayers.Count; i++)
        {
            _rankItemsList[i].SetRank(i + 1);
            _rankItemsList[i].SetPlayerName(thePlayers[i].Name);
            var formattedScore = CGameScoreCard.GetFormattedScoreWithUnits(_scoreCard.GetHighestScoreByPlayer(thePlayers[i].Index, _scoringMode), _scoreCard.pointsType);
            _rankItemsList[i].SetPinDistance(formattedScore);
            _rankItemsList[i].gameObject.SetActive(true);
            
            _eventLeaderboardItems.Add(new EventLeaderboardItem((i + 1).ToString(), thePlayers[i].Name,
                formattedScore));
        }

        _exportButton.interactable = _eventLeaderboardItems.Count > 0;
    }

    /// <summary>
    /// Appends the converted distance, rounded by F0, with the short unit name. A distance of 0 or
    /// less shows the bare header.
    /// </summary>
    private void SetMainHeaderSP(float distanceToPin)
    {
        _mainHeaderSPTxt.text = distanceToPin > 0
            ? $"{LocalizationManager.GetLocalizedString(HeaderSP)} - {UnitsConverter.Instance.GetDistance(distanceToPin):F0} {UnitsConverter.CurrentDistanceUnitsShort}"
            : LocalizationManager.GetLocalizedString(HeaderSP);
    }

    /// <summary>
    /// Writes score i into shot row i, so _shotItemsList must have at least scores.Count items. The
    /// last written round gets the right divider.
    /// </summary>
    private void UpdateShots(IList<float> scores, float distanceToPin, float bestScore, CGameScoreCard.POINTS_TYPE scoreType)
    {
        for (var i = 0; i < scores.Count; i++)
        {
            if (i >= scores.Count)
            {
                break;
            }

            _shotItemsList[i].SetScore(CGameScoreCard.GetFormattedScore(scores[i], scoreType), scoreType);

            if (i == scores.Count - 1)
            {
                _shotItemsList[i].EnableRightDivider();
            }
        }

        // For POINTS scoring or Cumulative mode, the last shot row is overwritten with bestScore,
        // passed with the extra true flag. In Cumulative mode that last row is the total row
        // InitShots added.
        if (scoreType == CGameScoreCard.POINTS_TYPE.POINTS || _scoringMode == ChallengeScoringModes.Cumulative)
        {
            _shotItemsList[_shotItemsList.Count - 1].SetScore(CGameScoreCard.GetFormattedScore(bestScore, scoreType), scoreType, true);
            _shotItemsList[_shotItemsList.Count - 1].EnableRightDivider();
        }
    }

    /// <summary>
    /// Live-game marking, used only in top-score mode with a non-points score and only after the
    /// game is over. It uses exact Equals, so every shot equal to _bestScore is marked. It indexes
    /// _scoreList by shot row, so _scoreList needs at least as many entries as there are shot rows.
    /// </summary>
    private void MarkBestScore()
    {
        for (var i = 0; i < _shotItemsList.Count; i++)
        {
            if (_scoringMode != ChallengeScoringModes.Cumulative 
                && _scoreCard.pointsType != CGameScoreCard.POINTS_TYPE.POINTS
                && _scoreList[i].Equals(_bestScore) && _gameModel.IsGameOver)
            {
                _shotItemsList[i].MarkBestShot(true);
            }
            else
            {
                _shotItemsList[i].MarkBestShot(false);
            }
        }
    }
    
    /// <summary>
    /// History variant of the marking. It takes the scores and points type as arguments and has no
    /// game-over condition.
    /// </summary>
    private void MarkBestScore(CGameScoreCard.POINTS_TYPE pointsType, float bestScore, List<float> scores)
    {
        for (var i = 0; i < _shotItemsList.Count; i++)
        {
            if (_scoringMode != ChallengeScoringModes.Cumulative 
                && pointsType != CGameScoreCard.POINTS_TYPE.POINTS
                && scores[i].Equals(bestScore))
            {
                _shotItemsList[i].MarkBestShot(true);
            }
            else
            {
                _shotItemsList[i].MarkBestShot(false);
            }
        }
    }

    /// <summary>
    /// Once the game is over, closing is handed to OnCloseButtonClickedCallback and false is
    /// returned. Otherwise it returns true.
    /// </summary>
    public override bool OnClose()
    {
        if (_gameModel != null && _gameModel.IsGameOver)
        {
            OnCloseButtonClickedCallback.Invoke();
            return false;
        }
            
        return true;
    }

    /// <summary>
    /// Hides the winner text and pushes the records panel down. Rows are created only when none
    /// exist, so a multiplayer ResetUI repopulates the existing rows rather than recreating them.
    /// </summary>
    private void SetUpMpPanels()
    {
        _winnerPlayerTxt.gameObject.SetActive(false);
        _recordsPanel.offsetMax = new Vector2(0, RecordsTopAnchorMP);
        if (_rankItemsList == null || _rankItemsList.Count == 0)
        {
            InitRankItemsMP(_dataEntries);
        }

        DoPopulateLeaderboardMP(_dataEntries);
    }

    /// <summary>
    /// Shows the player count, then reruns the name check so the start button reflects the current
    /// name against the updated player list.
    /// </summary>
    private void UpdateEventPanels()
    {
        _eventCountPlayersText.text = _scoreCard.RankedPlayers.Count.ToString();
        OnEventPlayerNameChanged(_eventPlayerNameInput.text);
    }

    /// <summary>
    /// InitRanks empties the list first, so one row is cloned from _eventScrollItemView for each
    /// ranked player.
    /// </summary>
    private void InitRankItemsEvent()
    {
        InitRanks();
        var thePlayers = _scoreCard.RankedPlayers;

        for (var i = 0; i < thePlayers.Count; i++)
        {
            if (i + 1 <= _rankItemsList.Count) continue;
            var item = _eventScrollItemView.CloneItself();
            item.Init(false, _scoreCard, _currentGameState.GameType);
            _rankItemsList.Add(item);
        }
    }

    /// <summary>
    /// Runs entries + 1 times. The first pass creates the header, which is kept out of
    /// _rankItemsList, and each later pass adds one row. For example, 4 entries give 1 header and 4
    /// rows.
    /// </summary>
    private void InitRankItemsMP(int entries)
    {
        InitRanks();

        for (var i = 0; i < entries + 1; i++)
        {
            if (i == 0)
            {
                _headerRankItem = _rankItemMaster.CloneItself();
                _headerRankItem.Init(true, _scoreCard, _currentGameState.GameType);
            }
            else
            {
                var item = _rankItemMaster.CloneItself();
                item.Init(false, _scoreCard, _currentGameState.GameType);
                _rankItemsList.Add(item);
            }
        }
    }

    /// <summary>
    /// Destroys existing rows and the header, or creates the list on first use. _headerRankItem
    /// still points at the destroyed object, so callers assign a new header afterwards.
    /// </summary>
    private void InitRanks()
    {
        if (_rankItemsList == null)
        {
            _rankItemsList = new List<RankItemView>();
        }
        else if (_rankItemsList != null && _rankItemsList.Count > 0)
        {
            foreach (var item in _rankItemsList)
            {
                if (item.gameObject != null)
                    Destroy(item.gameObject);
            }

            _rankItemsList.Clear();
        }

        if (_headerRankItem != null && _headerRankItem.gameObject != null) Destroy(_headerRankItem.gameObject);
    }

    /// <summary>
    /// Fills the final multiplayer rows and the winner line. A player whose score exactly equals
    /// the top-ranked player's score gets the T1 label, and when the second row ties, the first row
    /// is relabelled too and a draw is announced. For example, scores 30, 30, 25 show T1, T1, 3
    /// with the draw text.
    /// </summary>
    private void ShowEndLeaderboardMP()
    {
        var thePlayers = _scoreCard.RankedPlayers;
        var overall1st = _scoreCard.GetHighestScoreByPlayer(thePlayers[0].Index, _scoringMode);
        var hasDraw = false;
        for (var i = 0; i < _dataEntries; i++)
        {
            if (i >= _rankItemsList.Count)
            {
                break;
            }

            var score = _scoreCard.GetHighestScoreByPlayer(thePlayers[i].Index, _scoringMode);

            // A negative score is treated as no score, so the row shows only its rank.
            if (score < 0)
            {
                _rankItemsList[i].SetRank(i + 1);
                _rankItemsList[i].Reset();
                continue;
            }

            _rankItemsList[i].SetPlayerName(thePlayers[i].Name);
            var formattedScore = CGameScoreCard.GetFormattedScoreWithUnits(score, _scoreCard.pointsType);

            if (score == overall1st && i > 0)
            {
                if (i == 1)
                {
                    _rankItemsList[0].SetRank("ChallengesMisc_T1");
                    hasDraw = true;
                }

                _rankItemsList[i].SetRank("ChallengesMisc_T1");
            }
            else
            {
                _rankItemsList[i].SetRank(i + 1);
            }

            _rankItemsList[i].SetPinDistance(formattedScore);
            _rankItemsList[i].gameObject.SetActive(true);
        }

        if (hasDraw)
        {
            _winnerPlayerTxt.SetLocalizedText("BagMapping_Draw");
        }
        else
        {
            // Lets try and get the winner from our player list
            var winner = _scoreCard.RankedPlayers[0].Name.ToUpper();
            _winnerPlayerTxt.SetLocalizedTextFormat("ChallengesMisc_Winner", winner);
        }

        _winnerPlayerTxt.gameObject.SetActive(true);
        // Removes the offset SetUpMpPanels added, now that the winner text is visible.
        _recordsPanel.offsetMax = new Vector2(0, 0);
    }

    /// <summary>
    /// The id is a position in thePlayers, not a player Index. The player's Index is looked up from
    /// that entry.
    /// </summary>
    private string GetScoreByPlayerIndex(IList<PLAYER> thePlayers, int id)
    {
        return CGameScoreCard.GetFormattedScoreWithUnits(
            _scoreCard.GetHighestScoreByPlayer(thePlayers[id].Index, _scoringMode), _scoreCard.pointsType);
    }

    /// <summary>
    /// The start button is enabled only when no ranked player has exactly this name (a
    /// case-sensitive match) and Validator accepts it.
    /// </summary>
    private void OnEventPlayerNameChanged(string pName)
    {
        var alreadyExist = _scoreCard.RankedPlayers.Any(p => p.Name == pName);
        _startNewEventPlayer.interactable = !alreadyExist && Validator.IsNameValid(pName);
    }

    /// <summary>
    /// Hides the email error as soon as the email is edited.
    /// </summary>
    private void OnEventPlayerEmailChange(string email)
    {
        _emailError.SetActive(false);
    }

    /// <summary>
    /// When email is required, a blank or invalid address shows the error and returns before any
    /// input is cleared. The texts are read before ResetInputField clears them, and an empty email
    /// is passed on as null.
    /// </summary>
    private void OnStartEventPlayer()
    {

        if (_emailIsUsed)
        {
            var email = _eventPlayerEmailInput.text;
            if (string.IsNullOrEmpty(email.Trim()) || !Validator.EmailIsValid(email))
            {
                _emailError.SetActive(true);
                return;
            }
        }


        var pName = _eventPlayerNameInput.text;
        var eventEmail = string.IsNullOrEmpty(_eventPlayerEmailInput.text) ? null : _eventPlayerEmailInput.text;
        _eventPlayerNameInput.GetComponent<InputFieldFocusModifier>().ResetInputField();
        _eventPlayerEmailInput.GetComponent<InputFieldFocusModifier>().ResetInputField();
        // The switch counts as left-handed at 0.5 or below.
        var isLefty = _eventPlayerHandness.value <= 0.5f;
        // Initials come from the first letters of the first two space-separated words, for example
        // "Ann Lee Roe" gives "AL". A single word uses its first and last characters, for example
        // "Sam" gives "Sm".
        var nameParts = pName.Split(' ');
        string initials;
        if (nameParts.Length > 1)
        {
            initials = nameParts[0].Substring(0, 1) + nameParts[1].Substring(0, 1);
        }
        else
        {
            initials = pName.Substring(0, 1) + pName.Substring(pName.Length - 1, 1);
        }

        // The controls stay locked until EventGame.ShowEndLeaderboard unlocks them for the next
        // player.
        DisableEventControls(true);
        OnStartedEventPlayerCallback.Invoke(pName, initials, isLefty, false, null, default(Color), eventEmail);
    }

    /// <summary>
    /// Also shows or hides the blocking panel together with the input states.
    /// </summary>
    private void DisableEventControls(bool disable)
    {
        _eventPlayerNameInput.interactable = !disable;
        _eventPlayerEmailInput.interactable = !disable;
        _eventPlayerHandness.interactable = !disable;
        _startNewEventPlayer.interactable = !disable;

        _blockingPanel.SetActive(disable);
    }

    #region GameType State

    /// <summary>
    /// Per-mode behaviour. Leaderboard is static and shared by every state instance, and each call
    /// to Create overwrites it with the screen passed in.
    /// </summary>
    private abstract class CurrentGameState
    {
        protected static ChallengeLeaderboard Leaderboard;
        
        public abstract GAME_TYPE GameType { get; }
        public abstract void SetUp(float distanceToPin, string eventName,  bool enableEmail);
        public abstract void ShowTopEight();
        public abstract void ShowEndLeaderboard();
        public abstract void PopulateLeaderboard(int entriesToDisplay);
        public abstract void ResetUI();

        /// <summary>
        /// An unhandled GAME_TYPE throws ArgumentException.
        /// </summary>
        public static CurrentGameState Create(GAME_TYPE gameType, ChallengeLeaderboard leaderboard)
        {
            Leaderboard = leaderboard;
            switch (gameType)
            {
                case GAME_TYPE.SINGLE_PLAYER:
                    return new SingleplayerGame();
                case GAME_TYPE.MULTI_PLAYER:
                    return new MultiplayerGame();
                case GAME_TYPE.EVENT:
                    return new EventGame();
                default:
                    throw new ArgumentException($"{gameType} not found");
            }
        }
    }

    private class SingleplayerGame : CurrentGameState
    {
        public override GAME_TYPE GameType
        {
            get { return GAME_TYPE.SINGLE_PLAYER; }
        }

        /// <summary>
        /// Creates the shot rows and the header row, and sets the header text with the distance.
        /// </summary>
        public override void SetUp(float distanceToPin, string eventName, bool enableEmail)
        {
            Leaderboard.InitShots(Leaderboard._scoringMode);
            Leaderboard.InitRankItems();
            Leaderboard.SetMainHeaderSP(distanceToPin);
        }

        /// <summary>
        /// Redraws the top list first, then marks the best shot in the shot rows.
        /// </summary>
        public override void ShowEndLeaderboard()
        {
            ShowTopEight();
            Leaderboard.MarkBestScore();
        }

        /// <summary>
        /// _topEightScoresList must be non-null here. DoPopulateLeaderboardSP or DisplayScreen
        /// creates it. Rows are added until they cover the list, and both branches then fill them
        /// the same way.
        /// </summary>
        public override void ShowTopEight()
        {
            var dataCount = Leaderboard._topEightScoresList.Count;

            if (Leaderboard._rankItemsList.Count < dataCount)
            {
                var itemsCountToCreate = dataCount - Leaderboard._rankItemsList.Count;
                for (var i = 0; i < itemsCountToCreate; i++)
                {
                    var item = Leaderboard._rankItemMaster.CloneItself();
                    item.Init(false, Leaderboard._scoreCard, GameType);
                    Leaderboard._rankItemsList.Add(item);
                }
                Leaderboard.SetTopEightInGame(Leaderboard._scoreCard.pointsType);
            }
            else
            {
                Leaderboard.SetTopEightInGame(Leaderboard._scoreCard.pointsType);
            }
        }

        public override void PopulateLeaderboard(int entriesToDisplay)
        {
            Leaderboard.DoPopulateLeaderboardSP();
        }

        /// <summary>
        /// Clears shot scores only. The outer ResetUI already resets the rank rows.
        /// </summary>
        public override void ResetUI()
        {
            foreach (var item in Leaderboard._shotItemsList)
            {
                item.Reset();
            }
        }
    }

    /// <summary>
    /// Setup and reset both go through SetUpMpPanels. There is no top-score list in this mode, so
    /// ShowTopEight does nothing.
    /// </summary>
    private class MultiplayerGame : CurrentGameState
    {
        public override GAME_TYPE GameType
        {
            get { return GAME_TYPE.MULTI_PLAYER; }
        }

        public override void SetUp(float distanceToPin, string eventName,  bool enableEmail)
        {
            Leaderboard.SetUpMpPanels();
        }

        public override void ShowEndLeaderboard()
        {
            Leaderboard.ShowEndLeaderboardMP();
        }

        public override void PopulateLeaderboard(int entriesToDisplay)
        {
            Leaderboard.DoPopulateLeaderboardMP(entriesToDisplay);
        }

        public override void ResetUI()
        {
            Leaderboard.SetUpMpPanels();
        }

        public override void ShowTopEight()
        {
            
        }
    }

    private class EventGame : CurrentGameState
    {
        public override GAME_TYPE GameType
        {
            get { return GAME_TYPE.EVENT; }
        }

        /// <summary>
        /// The header uses the event name, or the localized default event word when the name is
        /// empty, followed by the challenge type. The email field and the email requirement follow
        /// enableEmail.
        /// </summary>
        public override void SetUp(float distanceToPin, string eventName, bool enableEmail)
        {
            Leaderboard._eventHeader.SetLocalizedTextFormat("ChallengeEvent_Header", string.IsNullOrEmpty(eventName) ? LocalizationManager.GetLocalizedString("ChallengeEvent_Event") : eventName, Leaderboard.GetChallengeNameByType());
            Leaderboard._eventDistanceHeaderText.SetLocalizedText(Leaderboard.GetCurrentChallengeColumnName());
            Leaderboard._eventPlayerEmailInput.gameObject.SetActive(enableEmail);
            Leaderboard._emailIsUsed = enableEmail;
            Leaderboard.UpdateEventPanels();
        }

        /// <summary>
        /// Runs after each event player finishes. It unlocks the new-player controls and refreshes
        /// the count and the name check.
        /// </summary>
        public override void ShowEndLeaderboard()
        {
            Leaderboard.DisableEventControls(false);
            Leaderboard.UpdateEventPanels();
        }

        public override void PopulateLeaderboard(int entriesToDisplay)
        {
            // Rebuilds every event row and the export items from the ranked score card.
            Leaderboard.DoPopulateLeaderboardEvent();
        }

        public override void ResetUI()
        {
            Leaderboard.UpdateEventPanels();
        }

        public override void ShowTopEight()
        {
            
        }
    }

    #endregion
}
