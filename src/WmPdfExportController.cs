/*
 * Produces a wedge-matrix PDF from PDF templates through one iTextSharp-backed service that also
 * serves as the shots-history exporter. ExportGameData fills the overview template from a
 * key-to-text dictionary and draws the distance bars that GetFinalExportData collected into
 * _graphBars. It then fills one details template per club, writes a separate shots-history PDF and
 * adds it to the service's list, and SaveFinalDocument writes the combined result afterwards.
 * Dictionary keys are built from the constant name patterns and must match the field names in the
 * templates. Clubs are taken in the same sorted order for the overview and for the detail pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using iTextSharp.text;
using UnityEngine;

public class WmPdfExportController : ExportController
{
    private const string Header = "Header";
    private const string DistanceGraphHeader = "DistanceGraphHeader";
    /// <summary>
    /// The pattern constants are filled with indices. The table cell key takes the swing index
    /// first and the club index second, so swing 2 of club 1 is "Cell21".
    /// </summary>
    private const string ClubNameTemplate = "ClubName{0}";
    private const string SwingLengthTemplate = "SwingLength{0}";
    private const string TableCellTemplate = "Cell{0}{1}";
    private const string AxisValueTemplate = "Axis{0}";
    private const string DistanceUnits = "DistanceUnits";

    private const string HeaderTemplate = "WedgeMatrix_Header";

    private const string ClubHeader = "ClubHeader";
    private const string SwingHeader = "SwingHeader";

    private const string PitchHeader = "PitchHeader";
    private const string FullHeader = "FullHeader";

    private const string PageHeader = "PageHeader";
    private const string ClubName = "ClubName";

    private const string AvgDistanceTitleTemplate = "AverageDistanceTitle{0}";
    private const string AvgDistanceTemplate = "AvgDistance{0}";

    private const string OfflineTendencyTitle = "OfflineTendencyTitle";
    private const string OfflineTendencyTemplate = "OfflineTendency{0}";

    private const string ShotDispersionTitle = "ShotDispersionTitle";
    private const string ShotDispersionTemplate = "ShotDispersion{0}";

    /// <summary>
    /// Both fields refer to the same service object; the cast throws InvalidCastException if that
    /// object does not implement IShotHistoryExport.
    /// </summary>
    private readonly IGameExport Service;
    private readonly IShotHistoryExport _shotsHistoryService;
    /// <summary>
    /// Filled by GetFinalExportData and read by DrawRectangles, so the overview data must be built
    /// before the bars are drawn.
    /// </summary>
    private readonly List<GraphBarInfo> _graphBars = new List<GraphBarInfo>();

    public WmPdfExportController()
    {
        Service = new iTextSharpPdfService();
        _shotsHistoryService = (IShotHistoryExport)Service;
    }

    /// <summary>
    /// Writes whatever the service has collected, so it follows a finished ExportGameData.
    /// </summary>
    public void SaveFinalDocument()
    {
        string fullPath = GenerateDocumentPath("WM", "pdf");
        Service.SaveFinalDocument(fullPath);
        FinalizeExport(fullPath);
    }

    public IEnumerator ExportGameData(WedgeMatrixGameData gameData, bool isTotal)
    {
        var helper = new GameObject().AddComponent<CoroutinesTool>();

        var finalExportData = GetFinalExportData(gameData, isTotal);
        // Each template fill is awaited before the next one starts, keeping the pages in order:
        // the overview first, then one details page per club.
        yield return helper.StartCoroutine(Service.AddAndFillTemplate("Wedge_Matrix_Export_OVERVIEW_Template.pdf", finalExportData, false));
        Service.DrawRectangles(_graphBars);

        var targetsExportData = GetTargetsExportData(gameData, isTotal);
        foreach (var dictionary in targetsExportData)
        {
            yield return helper.StartCoroutine(Service.AddAndFillTemplate("Wedge_Matrix_Export_DETAILS_Template.pdf", dictionary, true));
        }

        var shotsHistoryPath = GenerateDocumentPath("ShotsHistory", "pdf");
        // Logged-in users show their nickname, or an empty string if it is null; everyone else
        // shows the localized unregistered label.
        var userName = LoginManager.IsUserLoggedIn ? LoginManager.CurrentUserData.NickName ?? "" : LocalizationManager.GetLocalizedString("Profile_Unregistered");
        var shots = GetShotsHistoryData(gameData);
        yield return helper.StartCoroutine(ShotsHistoryPdfExportGenerator.GenerateShotsHistoryPdf(_shotsHistoryService, shotsHistoryPath, LocalizationManager.GetLocalizedString("WedgeMatrix_WedgeMatrix"),
            gameData.GameStartTime.ToString("g", LocalizationManager.CurrentCultureInfo).ToUpper(), userName, "", shots));

        // The shots-history file is written to its own path first and only then added to the
        // service's list of PDFs.
        Service.AddPdfToList(shotsHistoryPath);

        // The helper object is destroyed one second later, not at once.
        UnityEngine.Object.Destroy(helper.gameObject, 1f);
    }

    public void ExportPageImage(Texture2D image, int page, Action finishAction)
    {
        // Places the image on the given page using fixed fractional position and size arguments;
        // clearing the parameter only drops this method's own reference.
        Service.AddImage(page, image, 0.5883f, 0.113f, 0.3f, 0.8f, 0f);

        image = null;
        finishAction?.Invoke();
    }

    /// <summary>
    /// Makes one session for each club and swing type that has shots, with an empty event player,
    /// so the generator labels it by club name. Swing types are walked by casting the indices 0 to
    /// count minus one. Each session gets a fresh dispersion record that holds every one of its
    /// shots.
    /// </summary>
    private List<SessionDataSort> GetShotsHistoryData(WedgeMatrixGameData gameData)
    {
        var shots = new List<SessionDataSort>();
        foreach (var point in gameData.Points)
        {
            for (int i = 0; i < Enum.GetValues(typeof(SwingTypes)).Length; i++)
            {
                var swingShots = point.GetShots((SwingTypes)i);
                if (swingShots.Count == 0)
                    continue;
                var newSession = new SessionDataSort(point.ClubInfo, swingShots[0].flightColor, (SwingTypes)i, "")
                {
                    dataListTFlightData = swingShots
                };
                newSession.HistoryDispersionData.FullDispersionData = new ShotsDispersionData();
                foreach (TFlightData shot in swingShots)
                {
                    newSession.HistoryDispersionData.FullDispersionData.AddShot(shot);
                }
                shots.Add(newSession);
            }
        }

        return shots;
    }

    private Dictionary<string, string> GetFinalExportData(WedgeMatrixGameData gameData, bool isTotal)
    {
        var finalExportData = new Dictionary<string, string>();
        string unit = UnitsConverter.CurrentDistanceUnitsShort;
        finalExportData.Add(Header, string.Format(LocalizationManager.GetLocalizedString(HeaderTemplate), gameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper()));
        finalExportData.Add(DistanceGraphHeader, string.Format(LocalizationManager.GetLocalizedString("WedgeMatrix_DistanceAxis"), unit));

        finalExportData.Add(ClubHeader, LocalizationManager.GetLocalizedString("WedgeMatrix_Club"));
        finalExportData.Add(SwingHeader, LocalizationManager.GetLocalizedString("WedgeMatrix_Swing"));
        finalExportData.Add(DistanceUnits, unit);

        finalExportData.Add(string.Format(SwingLengthTemplate, 0), SwingTypes.OneQuarter.GetSwingTypeString());
        finalExportData.Add(string.Format(SwingLengthTemplate, 1), SwingTypes.Half.GetSwingTypeString());
        finalExportData.Add(string.Format(SwingLengthTemplate, 2), SwingTypes.ThreeQuarters.GetSwingTypeString());
        finalExportData.Add(string.Format(SwingLengthTemplate, 3), SwingTypes.Full.GetSwingTypeString());

        // The axis step starts at 5 and grows by 5 until 13 steps reach the largest average
        // distance. For 142, steps of 5 and 10 give 65 and 130, which fall short, so the step
        // becomes 15 and the scale top is 195. Twelve labels are written, 15 through 180, and the
        // thirteenth step is the top used to scale the bars.
        var maxShot = gameData.Points.Max(setup => setup.MaxAvgDistance(isTotal));
        var maxDistanceTemplate = 5;
        while (maxDistanceTemplate * 13 < maxShot)
            maxDistanceTemplate += 5;

        var axisValueMaxDistance = maxDistanceTemplate * 13;
        for (int i = 0; i < 12; i++)
            finalExportData.Add(string.Format(AxisValueTemplate, i), (maxDistanceTemplate * (i + 1)).ToString());

        // Bar fill for each swing type, with RGB components in the 0 to 1 range.
        var swingTypeColors = new Dictionary<SwingTypes, BaseColor>
        {
            { SwingTypes.OneQuarter, new BaseColor(0.86328125f, 0.2734375f, 0.72265625f) },
            { SwingTypes.Half, new BaseColor(0.6484375f, 0.98046875f, 0.2421875f) },
            { SwingTypes.ThreeQuarters, new BaseColor(0.140625f, 0.72265625f, 0.98828125f) },
            { SwingTypes.Full, new BaseColor(0.9921875f, 0.94921875f, 0.20703125f) }
        };

        // Cleared so that bars from an earlier export are not drawn again.
        _graphBars.Clear();

        var sortedPoints = gameData.GetSortedPoints(isTotal);
        for (int i = 0; i < sortedPoints.Count; i++)
        {
            finalExportData.Add(string.Format(ClubNameTemplate, i), Club.GetLocalizedClubName(sortedPoints[i].ClubInfo.ClubName));

            for (int j = 0; j < Enum.GetValues(typeof(SwingTypes)).Length; j++)
            {
                var avgData = sortedPoints[i].GetAvgData((SwingTypes)j);
                // Total mode adds roll to carry; the table cell shows the distance rounded to a
                // whole number.
                var distance = isTotal ? avgData.carryAvg + avgData.rollAvg : avgData.carryAvg;
                finalExportData.Add(string.Format(TableCellTemplate, j, i), Mathf.Round(distance).ToString("F0"));

                // Bars use fixed template coordinates. Each club has a 60-unit slot starting at
                // 513 and each swing bar is 7 wide, side by side, so club 1, swing 2 starts at 513
                // + 60 + 14 = 587. Height scales the distance against the axis top onto 356 units
                // above a base at 92; 97.5 on a 195 scale gives 178.
                var barx = 513 + 60 * i + 7 * j;
                var barHeight = (distance / axisValueMaxDistance) * 356f;

                const float barYOrigin = 92f;
                const float segmentWidth = 7f;
                var graphBar = new GraphBarInfo(barx, barYOrigin, barx + segmentWidth, barYOrigin + barHeight, swingTypeColors[(SwingTypes)j]);
                _graphBars.Add(graphBar);
            }
        }

        return finalExportData;
    }

    /// <summary>
    /// Builds one dictionary per club for the details template, in the same sorted order as the
    /// overview.
    /// </summary>
    private List<Dictionary<string, string>> GetTargetsExportData(WedgeMatrixGameData gameData, bool isTotal)
    {
        var targetsExportData = new List<Dictionary<string, string>>();

        var sortedPoints = gameData.GetSortedPoints(isTotal);
        for (int clubIndex = 0; clubIndex < sortedPoints.Count; clubIndex++)
        {
            var clubData = sortedPoints[clubIndex];
            // The page header is formatted with the 1-based club position, the club count and the
            // club name, as in club 2 of 5.
            var clubDataExport = new Dictionary<string, string>
            {
                { PageHeader, string.Format(LocalizationManager.GetLocalizedString("WedgeMatrix_Club3"), clubIndex + 1, sortedPoints.Count, Club.GetLocalizedClubName(clubData.ClubInfo.ClubName)) },
                { ClubName, Club.GetLocalizedClubName(clubData.ClubInfo.ClubName) },
                { DistanceUnits, UnitsConverter.CurrentDistanceUnitsShort },
                { PitchHeader, LocalizationManager.GetLocalizedString("WedgeMatrix_Pitch") },
                { FullHeader, LocalizationManager.GetLocalizedString("WedgeMatrix_Full") },

                { OfflineTendencyTitle, LocalizationManager.GetLocalizedString("WedgeMatrix_OfflineTendency") },
                { ShotDispersionTitle, LocalizationManager.GetLocalizedString("WedgeMatrix_ShotDispersion") }
            };

            for (int swingIndex = 0; swingIndex < Enum.GetValues(typeof(SwingTypes)).Length; swingIndex++)
            {
                var swing = (SwingTypes) swingIndex;
                var swingShots = clubData.GetShots(swing);
                var avgData = AvgShotsData.Get(swingShots);
                var shotDispersion = new ShotsDispersionData();
                foreach (TFlightData shot in swingShots)
                {
                    shotDispersion.AddShot(shot);
                }

                // Keys carry the swing's numeric value, giving one set per swing type; the
                // distance title names total or carry according to isTotal.
                clubDataExport.Add(string.Format(AvgDistanceTitleTemplate, (int)swing), string.Format(LocalizationManager.GetLocalizedString("WedgeMatrix_AverageDistance"), isTotal ? LocalizationManager.GetLocalizedString("WedgeMatrix_Total") : LocalizationManager.GetLocalizedString("WedgeMatrix_Carry")));
                clubDataExport.Add(string.Format(AvgDistanceTemplate, (int)swing), Mathf.Round(isTotal ? avgData.carryAvg + avgData.rollAvg : avgData.carryAvg).ToString("F0"));
                clubDataExport.Add(string.Format(OfflineTendencyTemplate, (int)swing), Mathf.Round(avgData.offlineAvg).ToString("F0"));
                // Dispersion uses the total or carry value according to isTotal and shows "--"
                // when it is not available.
                clubDataExport.Add(string.Format(ShotDispersionTemplate, (int)swing), shotDispersion.IsDispersionAvailable ? Mathf.RoundToInt(isTotal ? shotDispersion.ShotTotalDispersion : shotDispersion.ShotCarryDispersion).ToString() : "--");
            }

            targetsExportData.Add(clubDataExport);
        }

        return targetsExportData;
    }
}

/// <summary>
/// A bar rectangle given by its lower-left (llx, lly) and upper-right (urx, ury) corners plus a
/// fill color; every field is readonly and set once by the constructor.
/// </summary>
public struct GraphBarInfo
{
    public readonly float llx;
    public readonly float lly;
    public readonly float urx;
    public readonly float ury;
    public readonly BaseColor color;

    public GraphBarInfo(float llx, float lly, float urx, float ury, BaseColor color)
    {
        this.llx = llx;
        this.lly = lly;
        this.urx = urx;
        this.ury = ury;
        this.color = color;
    }
}
