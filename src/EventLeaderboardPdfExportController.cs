/*
 * Exports an event leaderboard as a PDF made of leaderboard pages filled from a template, followed
 * by a separately generated shots-history PDF appended to it. EventLeaderboardData carries the
 * activity, date, player count and ranked rows. ExportEventLeaderboard first groups the event's
 * flights into one SessionDataSort per player and club, then builds the leaderboard pages,
 * generates the shots-history file, adds it to the service's list, and saves and reveals the
 * result before calling finishAction. Grouping has to come before page building, because the total
 * page count there depends on the number of groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Read-only carrier of the leaderboard input; EventItems keeps the list reference it was given.
/// </summary>
public class EventLeaderboardData
{
    public string Activity { get; }
    public int ActivityId { get; }
    public string PointsName { get; }
    public DateTime DateTime { get; }
    public int PlayersCount { get; }
    public List<EventLeaderboardItem> EventItems { get; }

    public EventLeaderboardData(string activity, int activityId, string pointsName, DateTime dateTime, int playersCount, List<EventLeaderboardItem> eventItems)
    {
        Activity = activity;
        ActivityId = activityId;
        PointsName = pointsName;
        DateTime = dateTime;
        PlayersCount = playersCount;
        EventItems = eventItems;
    }   
}

public class EventLeaderboardPdfExportController : ExportController
{
    private const string ActivityField = "Activity";
    private const string DateField = "Date";
    private const string PlayersField = "Players";
    private const string PageField = "Page";
    private const string HeaderField = "Header";
    private const string RankHeaderField = "RankHeader";
    private const string PlayerNameHeaderField = "PlayerNameHeader";
    private const string DistanceHeaderField = "DistanceHeader";
    private const string RankFieldTemplate = "Rank.{0}";
    private const string PlayerNameFieldTemplate = "PlayerName.{0}";
    private const string DistanceFieldTemplate = "Distance.{0}";
    /// <summary>
    /// Leaderboard rows per page, and the number of player/club groups per shots-history page,
    /// which is used only to compute the total page count.
    /// </summary>
    private const int RowsOnPage = 23;
    private const int ShotHistorysOnPage = 7; 

    private readonly IGameExport _service;
    private readonly IShotHistoryExport _shotsHistoryService;

    private FlightsModel _flightDataStorage;
    /// <summary>
    /// One entry per player and club pair, filled by BuildHistory and read both by the page count
    /// and by the shots-history generator.
    /// </summary>
    private readonly List<SessionDataSort> _globalSortedData = new List<SessionDataSort>();

    public EventLeaderboardPdfExportController(FlightsModel flightDataStorage)
    {
        _flightDataStorage = flightDataStorage;
        _service = new iTextSharpPdfService();
        // The explicit cast requires the service to implement IShotHistoryExport as well, and
        // throws InvalidCastException otherwise. Both fields refer to the same object, so the page
        // offset set through one reaches the other.
        _shotsHistoryService = (IShotHistoryExport)_service;
    }

    public void SaveFinalDocument()
    {
        var path = GenerateDocumentPath("EventLeaderboard", "pdf");
        _service.SaveFinalDocument(path);
        FinalizeExport(path);
    }

    public IEnumerator ExportEventLeaderboard(EventLeaderboardData eventLeaderboardData, Action finishAction)
    {
        var behaviour = new GameObject().AddComponent<CoroutinesTool>();
        // Fills _globalSortedData, which GetEventLeaderboardExportData and the shots-history
        // generator both read.
        BuildHistory(eventLeaderboardData);

        var pagesData = GetEventLeaderboardExportData(eventLeaderboardData);
        foreach (var dataDict in pagesData)
        {
            yield return behaviour.StartCoroutine(_service.AddAndFillTemplate("EventLeaderboard_Export_Template.pdf", dataDict, true));
        }
        
        var shotsHistoryPath = GenerateDocumentPath("ShotsHistory", "pdf");
        // A logged-out user gets the localized unregistered label; a logged-in user with a null
        // NickName gets an empty string.
        var nickname = !LoginManager.IsUserLoggedIn
            ? LocalizationManager.GetLocalizedString("Profile_Unregistered")
            : LoginManager.CurrentUserData.NickName ?? "";
        yield return behaviour.StartCoroutine(ShotsHistoryPdfExportGenerator.GenerateShotsHistoryPdf(_shotsHistoryService, shotsHistoryPath, eventLeaderboardData.Activity,
                string.Format("{0:G}", eventLeaderboardData.DateTime), nickname, "", _globalSortedData));
        // The shots-history file is queued to be merged before the save, so SaveFinalDocument here
        // also writes and reveals the final file.
        _service.AddPdfToList(shotsHistoryPath);
        SaveFinalDocument();
        UnityEngine.Object.Destroy(behaviour.gameObject, 1f);
        if (finishAction != null) { finishAction(); }
    }

    private void BuildHistory(EventLeaderboardData eventLeaderboardData)
    {
        List<TFlightData> flightDataList;
        // Flights come from the in-memory model when one was supplied, and otherwise from the
        // database history for ActivityId.
        if (_flightDataStorage != null)
        {
            flightDataList = _flightDataStorage.GetFlights();

        }
        else
        {
            flightDataList = DatabaseManager.GetHistoryShotsAsFlightData(eventLeaderboardData.ActivityId).ToList();
        }

        // Sorting by ESN and assigning tracer colors before grouping keeps flights in ESN order
        // within each group. Each group takes the color of the first flight that creates it.
        TFlightData.SortTFlightDataListByESN(ref flightDataList);
        Controllers.ApplicationDataManager.AssignTracerColorsToTFlightData(ref flightDataList);
        foreach (var flightData in flightDataList)
        {
            var eventPlayer = flightData.eventPlayer;
            // A linear search matches on both the event player and the club, so one player with
            // three clubs forms three groups.
            var sessionData = _globalSortedData.FirstOrDefault(data => data.eventPlayer.Equals(eventPlayer) && data.clubInfo.Equals(flightData.ClubInfo));
            if (sessionData == null)
            {
                sessionData = new SessionDataSort(flightData.ClubInfo, flightData.flightColor, SwingTypes.Full, eventPlayer);
                _globalSortedData.Add(sessionData);
            }
            sessionData.dataListTFlightData.Add(flightData);
        }
        CalcDispersion();
    }

    /// <summary>
    /// Each group gets a fresh ShotsDispersionData, replacing any earlier one, filled from every
    /// flight in that group.
    /// </summary>
    private void CalcDispersion()
    {
        foreach (var sessionData in _globalSortedData)
        {
            sessionData.HistoryDispersionData.FullDispersionData = new ShotsDispersionData();
            foreach (var tFlightData in sessionData.dataListTFlightData)
            {
                sessionData.HistoryDispersionData.FullDispersionData.AddShot(tFlightData);
            }
        }
    }

    private List<Dictionary<string, string>> GetEventLeaderboardExportData(EventLeaderboardData eventLeaderboardData)
    {
        var pageList = new List<Dictionary<string, string>>();
        // For example, 50 rows give ceil(50/23) = 3 leaderboard pages and 15 groups give
        // ceil(15/7) = 3 shot pages, so pages read "x of 6". Zero rows give no leaderboard page.
        var totalPagesByLeaderboard = Mathf.CeilToInt((float)eventLeaderboardData.EventItems.Count / RowsOnPage);
        var totalPagesByShots = Mathf.CeilToInt((float)_globalSortedData.Count / ShotHistorysOnPage);
        
        // Tells the shots-history export that its pages start after the leaderboard pages.
        _shotsHistoryService.SetOffsetStartPage(totalPagesByLeaderboard);

        for (var i = 1; i <= totalPagesByLeaderboard; i++)
        {
            var dataDict = new Dictionary<string, string>();

            dataDict.Add(ActivityField, LocalizationManager.GetLocalizedString("ProfileHistory_Activity") + " " + eventLeaderboardData.Activity);
            dataDict.Add(DateField, LocalizationManager.GetLocalizedString("ProfileHistory_Date2") + " " + string.Format("{0:G}", eventLeaderboardData.DateTime));
            dataDict.Add(PlayersField, LocalizationManager.GetLocalizedString("ChallengeEvent_Players") + ": " + eventLeaderboardData.PlayersCount);
            dataDict.Add(PageField, string.Format(LocalizationManager.GetLocalizedString("SkillsAssessment_PageOf"), i, totalPagesByLeaderboard + totalPagesByShots));
            dataDict.Add(HeaderField, LocalizationManager.GetLocalizedString("ChallengeEvent_EvLeaderboard"));
            dataDict.Add(RankHeaderField, LocalizationManager.GetLocalizedString("ChallengesMisc_Rank"));
            dataDict.Add(PlayerNameHeaderField, LocalizationManager.GetLocalizedString("ChallengesMisc_PlayerName"));
            dataDict.Add(DistanceHeaderField, eventLeaderboardData.PointsName);
            // The unformatted template string itself is used as a key here and receives the
            // localized pin-distance label.
            dataDict.Add(DistanceFieldTemplate, LocalizationManager.GetLocalizedString("ChallengesMisc_PinDistance"));

            // j walks the global item index (page 2 covers items 23 to 45), while pageIndex
            // restarts at 0 as the row slot on each page.
            var pageIndex = 0;
            for (var j = (i - 1) * RowsOnPage; j < (i - 1) * RowsOnPage + RowsOnPage; j++)
            {
                // Ends the last, partial page early once the items run out.
                if (j > eventLeaderboardData.EventItems.Count - 1)
                {
                    break;
                }

                dataDict.Add(string.Format(RankFieldTemplate, pageIndex), eventLeaderboardData.EventItems[j].Rank);
                dataDict.Add(string.Format(PlayerNameFieldTemplate, pageIndex), eventLeaderboardData.EventItems[j].PlayerName.ToUpper());
                dataDict.Add(string.Format(DistanceFieldTemplate, pageIndex), eventLeaderboardData.EventItems[j].PinDistance);
                pageIndex++;
            }

            pageList.Add(dataDict);
        }
        return pageList;
    }
}
