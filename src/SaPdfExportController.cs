/*
 * Fills the skills-assessment PDF page by page through one IGameExport. ExportSAGame first calls
 * CalculatePerformance, then builds one field dictionary per page with GetOverviewExportData and
 * GetTargetExportData and fills a template with each, then overlays the graphs, saves, and hands
 * the file to FinalizeExport. Both builders start from GetPageHeaderData, so every page carries
 * the same header and units fields and differs only in its page number. Row keys come from
 * formatting a template name with a row index, so their values must stay unique within one
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the skills-assessment PDF the way the bag-mapping and wedge-matrix reports are built:
/// page 1 is the overview template, then one details template per target, each filled with the
/// figures the results screen shows and overlaid with that screen's graph screenshot. Distances to
/// the pin are in feet unless metric units are on, as on the screen.
/// </summary>
public class SaPdfExportController : ExportController
{
    private const string OverviewTemplate = "Skills_Assessment_Export_OVERVIEW_Template.pdf";
    private const string DetailsTemplate = "Skills_Assessment_Export_DETAILS_Template.pdf";

    /// <summary>
    /// Form field names of the templates. Row fields end in the row index: targets on the
    /// overview, shots on a details page; the average row uses the index "Avg".
    /// </summary>
    private const string Header = "Header";
    private const string PageNumber = "PageNumber";
    private const string TargetInfo = "TargetInfo";
    private const string DistanceUnits = "DistanceUnits";
    private const string PinDistanceUnits = "PinDistanceUnits";
    private const string Accuracy = "Accuracy";
    private const string Dispersion = "Dispersion";
    private const string Tendency = "Tendency";
    private const string Handicap = "Handicap";
    private const string TargetNumberTemplate = "TargetNumber{0}";
    private const string TargetDistanceTemplate = "TargetDistance{0}";
    private const string ShotNumberTemplate = "ShotNumber{0}";
    private const string DistanceToPinTemplate = "DistanceToPin{0}";
    private const string GreenAccuracyTemplate = "GreenAccuracy{0}";
    private const string ShotDispersionTemplate = "ShotDispersion{0}";
    private const string LeftRightTemplate = "LeftRight{0}";
    private const string LongShortTemplate = "LongShort{0}";
    private const string HitTemplate = "Hit{0}";
    private const string MissTemplate = "Miss{0}";
    private const string HandicapTemplate = "Handicap{0}";
    private const string AvgRowIndex = "Avg";

    private const string HeaderTemplate = "SkillsAssessment_Header";
    /// <summary>
    /// Label for the pin-distance column when metric is off, since pin distances are then shown in
    /// feet while other distances keep the current unit.
    /// </summary>
    private const string FeetUnits = "ft";

    /// <summary>
    /// Place of the graph screenshot on every page, as fractions of the page: x, y, width, height.
    /// </summary>
    private static readonly float[] GraphImageSettings = { 0.05f, 0.1f, 0.45f, 0.75f };

    /// <summary>
    /// Every page, image and the final save of an export go through this single instance.
    /// </summary>
    private readonly IGameExport _service;

    public SaPdfExportController()
    {
        _service = new iTextSharpPdfService();
    }

    /// <summary>
    /// graphs[0] is the overview graph and graphs[i + 1] the graph of target i. The finished file
    /// is saved in the export folder and shown, then finishAction runs.
    /// </summary>
    public IEnumerator ExportSAGame(SAGameData gameData, Texture2D[] graphs, Action finishAction)
    {
        // The new GameObject is used only to run the service's coroutines and is destroyed once
        // the file is saved.
        var helper = new GameObject().AddComponent<CoroutinesTool>();
        // Must run before the builders, which read the averages and per-target figures it
        // produces.
        gameData.CalculatePerformance();
        // The overview counts as a page, so 5 targets give 6 pages and every footer reads "of 6".
        var pagesCount = gameData.Targets.Count + 1;

        // Each fill is awaited before the next starts, so the pages are produced in order:
        // overview, then targets by index.
        yield return helper.StartCoroutine(_service.AddAndFillTemplate(OverviewTemplate, GetOverviewExportData(gameData, pagesCount), true));
        for (int i = 0; i < gameData.Targets.Count; i++)
        {
            yield return helper.StartCoroutine(_service.AddAndFillTemplate(DetailsTemplate, GetTargetExportData(gameData, i, pagesCount), true));
        }

        // Stops at whichever runs out first: with 3 targets (4 pages) and only 2 graphs, pages 1
        // and 2 get images and pages 3 and 4 get none.
        for (int page = 1; page <= pagesCount && page <= graphs.Length; page++)
        {
            // Pages are 1-based while the graphs array is 0-based, hence page - 1; every page uses
            // the same rectangle.
            _service.AddImage(page, graphs[page - 1], GraphImageSettings[0], GraphImageSettings[1], GraphImageSettings[2], GraphImageSettings[3], 0f);
        }

        var fullPath = GenerateDocumentPath("SA", "pdf");
        _service.SaveFinalDocument(fullPath);
        // Destroyed with a one-second delay rather than at once.
        UnityEngine.Object.Destroy(helper.gameObject, 1f);
        FinalizeExport(fullPath);
        // A null finishAction is allowed and simply skipped.
        finishAction?.Invoke();
    }

    private Dictionary<string, string> GetOverviewExportData(SAGameData gameData, int pagesCount)
    {
        var dataDict = GetPageHeaderData(gameData, 1, pagesCount);
        // Read as a fraction and shown as a whole percent: 0.456 gives "46".
        dataDict.Add(Accuracy, Mathf.RoundToInt(gameData.AvgAccuracy * 100).ToString());
        dataDict.Add(Dispersion, UnitsConverter.Instance.GetDistance(gameData.AvgDispersion).ToString("F1"));
        dataDict.Add(Tendency, SkillAssessmentTargetSetup.GetTendency(gameData.AvgLeftRight, gameData.AvgShortLong));
        dataDict.Add(Handicap, SkillAssessmentTargetSetup.GetHandicapString(gameData.AvgHandicap));

        // Row keys use the 0-based target index, so target i fills fields such as
        // "TargetDistance0" for i = 0.
        for (int i = 0; i < gameData.Targets.Count; i++)
        {
            var target = gameData.Targets[i];
            var index = i.ToString();
            // The key stays 0-based but the printed number is 1-based: key "TargetNumber0" gets
            // the value "1".
            dataDict.Add(string.Format(TargetNumberTemplate, index), (i + 1).ToString());
            dataDict.Add(string.Format(TargetDistanceTemplate, index), UnitsConverter.Instance.GetDistance(target.Distance).ToString("F1"));
            // Goes through GetPinDistance, so this column is in feet or metric units, unlike the
            // target distance before it.
            dataDict.Add(string.Format(DistanceToPinTemplate, index), GetPinDistance(target.AvgDistanceToPin));
            dataDict.Add(string.Format(GreenAccuracyTemplate, index), string.Format("{0}%", Mathf.RoundToInt(target.GreenAccuracy * 100)));
            dataDict.Add(string.Format(ShotDispersionTemplate, index), UnitsConverter.Instance.GetDistance(target.Dispersion).ToString("F1"));
            dataDict.Add(string.Format(HandicapTemplate, index), SkillAssessmentTargetSetup.GetHandicapString(target.AvgHandicapValue));
            dataDict.Add(string.Format(LeftRightTemplate, index), GetSignedDistance(target.AvgLeftRight));
            dataDict.Add(string.Format(LongShortTemplate, index), GetSignedDistance(target.AvgShortLong));
        }

        // The average row takes "Avg" in place of an index, e.g. "TargetDistanceAvg", which cannot
        // collide with the numeric row keys that Dictionary.Add would reject as duplicates.
        dataDict.Add(string.Format(TargetDistanceTemplate, AvgRowIndex), UnitsConverter.Instance.GetDistance(gameData.AvgTargetDistance).ToString("F1"));
        dataDict.Add(string.Format(DistanceToPinTemplate, AvgRowIndex), GetPinDistance(gameData.AvgDistanceToPin));
        dataDict.Add(string.Format(GreenAccuracyTemplate, AvgRowIndex), string.Format("{0}%", Mathf.RoundToInt(gameData.AvgAccuracy * 100)));
        dataDict.Add(string.Format(ShotDispersionTemplate, AvgRowIndex), UnitsConverter.Instance.GetDistance(gameData.AvgDispersion).ToString("F1"));
        dataDict.Add(string.Format(HandicapTemplate, AvgRowIndex), SkillAssessmentTargetSetup.GetHandicapString(gameData.AvgHandicap));
        dataDict.Add(string.Format(LeftRightTemplate, AvgRowIndex), GetSignedDistance(gameData.AvgLeftRight));
        dataDict.Add(string.Format(LongShortTemplate, AvgRowIndex), GetSignedDistance(gameData.AvgShortLong));

        return dataDict;
    }

    private Dictionary<string, string> GetTargetExportData(SAGameData gameData, int targetIndex, int pagesCount)
    {
        var target = gameData.Targets[targetIndex];
        // The overview is page 1, so target 0 goes on page 2 and target i on page i + 2.
        var dataDict = GetPageHeaderData(gameData, targetIndex + 2, pagesCount);
        // Arguments are the 1-based target number, the target distance rounded to a whole number
        // in display units, the unit label and the localized club name.
        dataDict.Add(TargetInfo, string.Format(LocalizationManager.GetLocalizedString("SkillsAssessment_TargetClub"), targetIndex + 1,
            Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(target.Distance)), UnitsConverter.CurrentDistanceUnitsShort,
            Club.GetLocalizedClubName(target.ClubInfo.ClubName)));
        dataDict.Add(Accuracy, Mathf.RoundToInt(target.GreenAccuracy * 100).ToString());
        dataDict.Add(Dispersion, UnitsConverter.Instance.GetDistance(target.Dispersion).ToString("F1"));
        // A target with no shots gets an empty tendency rather than its tendency string.
        dataDict.Add(Tendency, target.Shots.Count == 0 ? "" : target.TendencyString);
        dataDict.Add(Handicap, SkillAssessmentTargetSetup.GetHandicapString(target.AvgHandicapValue));

        for (int i = 0; i < target.Shots.Count; i++)
        {
            var shot = target.Shots[i];
            var index = i.ToString();
            dataDict.Add(string.Format(ShotNumberTemplate, index), (i + 1).ToString());
            dataDict.Add(string.Format(DistanceToPinTemplate, index), GetPinDistance(shot.DistanceToPin));
            dataDict.Add(string.Format(LeftRightTemplate, index), GetSignedDistance(shot.LeftRightDistance));
            dataDict.Add(string.Format(LongShortTemplate, index), GetSignedDistance(shot.ShortLongDistance));
            // Hit and Miss are complementary flags per shot: a hit writes "1" and "0", a miss "0"
            // and "1".
            dataDict.Add(string.Format(HitTemplate, index), shot.IsHit ? "1" : "0");
            dataDict.Add(string.Format(MissTemplate, index), shot.IsHit ? "0" : "1");
            dataDict.Add(string.Format(HandicapTemplate, index), SkillAssessmentTargetSetup.GetHandicapString(shot.DynamicHandicap));
        }

        // A target with no shots gets no average row, so those template fields are left unfilled.
        if (target.Shots.Count > 0)
        {
            dataDict.Add(string.Format(DistanceToPinTemplate, AvgRowIndex), GetPinDistance(target.AvgDistanceToPin));
            dataDict.Add(string.Format(LeftRightTemplate, AvgRowIndex), GetSignedDistance(target.AvgLeftRight));
            dataDict.Add(string.Format(LongShortTemplate, AvgRowIndex), GetSignedDistance(target.AvgShortLong));
            // Unlike the per-shot rows, the average row holds counts of hits and misses.
            dataDict.Add(string.Format(HitTemplate, AvgRowIndex), target.Hits.ToString());
            dataDict.Add(string.Format(MissTemplate, AvgRowIndex), target.Misses.ToString());
            dataDict.Add(string.Format(HandicapTemplate, AvgRowIndex), SkillAssessmentTargetSetup.GetHandicapString(target.AvgHandicapValue));
        }

        return dataDict;
    }

    private Dictionary<string, string> GetPageHeaderData(SAGameData gameData, int pageNumber, int pagesCount)
    {
        // Header fields shared by every page: the game start date in the culture's long date
        // format, upper-cased, the page-of-count line, and both unit labels.
        return new Dictionary<string, string>
        {
            { Header, string.Format(LocalizationManager.GetLocalizedString(HeaderTemplate),
                gameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper()) },
            { PageNumber, string.Format(LocalizationManager.GetLocalizedString("SkillsAssessment_PageOf"), pageNumber, pagesCount) },
            { DistanceUnits, UnitsConverter.CurrentDistanceUnitsShort },
            { PinDistanceUnits, UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.CurrentDistanceUnitsShort : FeetUnits }
        };
    }

    /// <summary>
    /// Yards to the pin-distance units: metres when metric, else feet (1 yard = 3 feet).
    /// </summary>
    private static string GetPinDistance(float yards)
    {
        // Imperial: 4.2 yards becomes 12.6 ft; with metric on, the value goes through the
        // converter instead.
        var distance = UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.GetDistance(yards) : yards * 3f;
        return distance.ToString("F1");
    }

    /// <summary>
    /// Positive values get a "+", as on the results screen.
    /// </summary>
    private static string GetSignedDistance(float yards)
    {
        // The "+" is decided on the yard input, while a negative value keeps the minus sign
        // produced by the number formatting; zero gets no sign.
        return string.Format("{0}{1:F1}", yards > 0 ? "+" : "", UnitsConverter.Instance.GetDistance(yards));
    }
}
