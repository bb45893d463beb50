/*
 * Builds a shots-history PDF through an IShotHistoryExport service as a coroutine. It prepares 16
 * column headers (title plus unit line), the section groups above them and the column indices
 * where sections start. It then waits for the service to create the document and opens one table.
 * For each session it adds a club header with dispersion text, one row per shot and an average
 * row, then closes the table, adds notes when present and closes the document. The header list,
 * GetShotRowData and GetAvgRowData must keep the same 16-column order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using iTextSharp.text;
using UnityEngine;

public static class ShotsHistoryPdfExportGenerator
{
    private const string HeaderLogoResourceName = "dalvirel-logo";
    private const bool IsClubDataEnabled = false;

    public static IEnumerator GenerateShotsHistoryPdf(IShotHistoryExport service, string pathToPdf, string activityType, string date, string username, string notes, List<SessionDataSort> sessionDataSort)
    {
        // Resources.Load returns null when no texture has that name, and the result is passed to
        // CreateDocument unchanged.
        var image = Resources.Load<Texture2D>(HeaderLogoResourceName);

        var shortUnits = UnitsConverter.CurrentDistanceUnitsShort;
        Func<string, string> localize = LocalizationManager.GetLocalizedString;
        // Each pair is a column title and the unit or hint shown under it; speed and distance
        // units follow the current unit setting.
        var headerValues = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>(localize("ProfileHistory_Shot"), "#"),
            new KeyValuePair<string, string>(localize("ProfileHistory_Hand"), localize("ProfileHistory_LeftRight")),

            new KeyValuePair<string, string>(localize("ProfileHistory_Ball"), UnitsConverter.CurrentSpeedUnits),
            new KeyValuePair<string, string>(localize("ProfileHistory_Launch"), localize("ProfileHistory_Deg")),
            new KeyValuePair<string, string>(localize("ProfileHistory_Back"), localize("ProfileHistory_Rpm")),
            new KeyValuePair<string, string>(localize("ProfileHistory_Side"), localize("ProfileHistory_Rpm")),
            new KeyValuePair<string, string>(localize("ProfileHistory_Side"), localize("ProfileHistory_Deg")),
            new KeyValuePair<string, string>(localize("ProfileHistory_Offline"), shortUnits),

            new KeyValuePair<string, string>(localize("ProfileHistory_Carry"), shortUnits),
            new KeyValuePair<string, string>(localize("ProfileHistory_Roll"), shortUnits),
            new KeyValuePair<string, string>(localize("ProfileHistory_Total"), shortUnits),
            new KeyValuePair<string, string>(localize("ProfileHistory_Flight"), localize("ProfileHistory_Sec")),
            new KeyValuePair<string, string>(localize("ProfileHistory_Descent"), localize("ProfileHistory_Deg")),
            new KeyValuePair<string, string>(localize("ProfileHistory_Height"), shortUnits),

            new KeyValuePair<string, string>(localize("ProfileHistory_Club"), UnitsConverter.CurrentSpeedUnits),
            new KeyValuePair<string, string>(localize("ProfileHistory_Pti"), localize("ProfileHistory_Score")),
        };

        // Column indices where the second, third and fourth sections begin: 0–1 shot, 2–6 ball,
        // 7–13 flight and 14–15 club, matching the counts below.
        var separators = new List<int> { 2, 7, 14 };

        // The counts 2 + 5 + 7 + 2 add up to the 16 header columns.
        var sectionsHeaders = new List<KeyValuePair<string, int>>
        {
            // (header, number of table columns under this header)
            new KeyValuePair<string, int>("", 2), // Shot group [2 = shot number and "hand"]
            new KeyValuePair<string, int>(localize("ProfileHistory_Ball"), 5), // Ball group [5]
            new KeyValuePair<string, int>(localize("ProfileHistory_Flight"), 7), // Ball/Flight group [7]
            new KeyValuePair<string, int>(localize("ProfileHistory_Club"), 2) // Club group [2]
        };

        // A static class cannot start coroutines, so a helper component hosts this one. Document
        // creation is awaited before the table is created.
        var helper = new GameObject().AddComponent<CoroutinesTool>();
        yield return helper.StartCoroutine(
            service.CreateDocument(pathToPdf, activityType, date, username, image));

        service.CreateTable(sectionsHeaders, headerValues, separators);

        foreach (var sessionDataEntry in sessionDataSort)
        {
            // Carry and total dispersion are converted to the current distance units and formatted
            // with the unit; when dispersion is not available the text is "--".
            var dispersionData = sessionDataEntry.HistoryDispersionData.FullDispersionData.IsDispersionAvailable 
                ? string.Format(localize("ProfileHistory_DispersionString"), UnitsConverter.Instance.GetDistance(sessionDataEntry.HistoryDispersionData.FullDispersionData.ShotCarryDispersion), UnitsConverter.Instance.GetDistance(sessionDataEntry.HistoryDispersionData.FullDispersionData.ShotTotalDispersion), shortUnits) 
                : "--";
            string clubNameAndBrand;
            string smallBrackets;
            // Without an event player, the label is the club name plus " | BRAND MODEL" in upper
            // case, plus the swing type text unless the swing is Full. With brand "abc" and no
            // model, the brand part is "ABC "; with neither, it is a single space, which the
            // whitespace check drops. With an event player, the label is the player name followed
            // by the club name in parentheses.
            if (string.IsNullOrEmpty(sessionDataEntry.eventPlayer))
            {
                clubNameAndBrand = Club.GetLocalizedClubName(sessionDataEntry.clubInfo.ClubName);
                var clubBrandAndModel = sessionDataEntry.clubInfo.ClubBrand?.ToUpper() + " " + sessionDataEntry.clubInfo.ClubModel?.ToUpper();
                clubNameAndBrand = string.IsNullOrWhiteSpace(clubBrandAndModel) ? clubNameAndBrand : clubNameAndBrand + " | " + clubBrandAndModel;
                smallBrackets = sessionDataEntry.swingType == SwingTypes.Full ? "" : sessionDataEntry.swingType.GetSwingTypeFullString();
            }
            else
            {
                clubNameAndBrand = sessionDataEntry.eventPlayer;
                smallBrackets = "(" + Club.GetLocalizedClubName(sessionDataEntry.clubInfo.ClubName) + ")";
            }

            // The space is always added, so the label for a Full swing ends in a trailing space.
            service.AddClubHeader(clubNameAndBrand + " " + smallBrackets, dispersionData);

            // Shots are numbered from 1. The fourth color is white for even indices and 90% gray
            // for odd ones, so shot 1 is white.
            for (int shotCounter = 0; shotCounter < sessionDataEntry.dataListTFlightData.Count; shotCounter++)
            {
                service.AddRow(GetShotRowData(shotCounter + 1, sessionDataEntry.dataListTFlightData[shotCounter]),
                    BaseColor.DarkGray, 0, shotCounter % 2 == 0 ? BaseColor.White : new BaseColor(0.9f, 0.9f, 0.9f), separators);
            }

            // The average row closes each session's shot rows and uses blue tones, with 1 where
            // the shot rows use 0.
            service.AddRow(GetAvgRowData(sessionDataEntry.dataListTFlightData), new BaseColor(0.04f, 0.714f, 1f), 1, new BaseColor(0.898f, 0.969f, 1f), separators);
        }

        service.CloseCurrentTable();

        // Notes are placed after the closed table and are skipped when null or empty.
        if (!string.IsNullOrEmpty(notes))
            service.AddNotes(notes);

        service.CloseDocument();
    }

    /// <summary>
    /// Cells follow the header order. Speeds and distances are converted to current units and
    /// rounded to whole numbers, except max height, which keeps one decimal. Total is built from
    /// the already rounded carry and roll, so it always equals the two cells shown: carry 100.4 and
    /// roll 10.4 give 100 + 10 = 110, not 111. Club speed and the last cell use clubHeadSpeed3p
    /// when it has a value. In that case the last cell is ball speed divided by it, so 150 over 100
    /// prints "1.50"; otherwise the stored smash factor is printed.
    /// </summary>
    private static List<string> GetShotRowData(int shotNumber, TFlightData flightData)
    {
        var shotData = new List<string>
        {
            shotNumber.ToString(),
            flightData.isLefty ? LocalizationManager.GetLocalizedString("ProfileHistory_L") : LocalizationManager.GetLocalizedString("ProfileHistory_R"),

            Mathf.RoundToInt(UnitsConverter.Instance.GetSpeed(flightData.totalSpeedMPH)).ToString(),
            flightData.launchAngle.ToString("F1"),
            Mathf.RoundToInt(flightData.backSpin).ToString(),
            Mathf.RoundToInt(flightData.sideSpin).ToString(),
            flightData.side.ToString("F1"),
            Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flightData.offline)).ToString(),

            Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flightData.carry)).ToString(),
            Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flightData.roll)).ToString(),
            (Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flightData.carry)) + Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(flightData.roll))).ToString(),
            flightData.travelTime.ToString("F1"),
            Mathf.RoundToInt(flightData.descentAngle).ToString(),
            UnitsConverter.Instance.GetDistance(flightData.maxHeight).ToString("F1"),

            Mathf.RoundToInt(UnitsConverter.Instance.GetSpeed(flightData.clubHeadSpeed3p ?? flightData.clubSpeed)).ToString(),
            (flightData.clubHeadSpeed3p.HasValue ? flightData.totalSpeedMPH / flightData.clubHeadSpeed3p.Value : flightData.smashFactor).ToString("F2")
        };

        return shotData;
    }

    /// <summary>
    /// The first cell is the localized average label and the hand cell stays blank. Unlike the shot
    /// rows, Total rounds the unrounded sum, so averages of 100.4 and 10.4 show 100, 10 and 111.
    /// Side angle is rounded to a whole number before being printed with one decimal, giving values
    /// such as "3.0", and height is printed with no decimals.
    /// </summary>
    private static List<string> GetAvgRowData(IList<TFlightData> shotList)
    {
        var avgShotData = AvgShotsData.Get(shotList);
        var avgData = new List<string>
        {
            LocalizationManager.GetLocalizedString("ProfileHistory_Avg"),
            "",
            Mathf.Round(avgShotData.ballSpdAvg).ToString(),
            avgShotData.launchAngleAvg.ToString("F1"),
            Mathf.Round(avgShotData.backSpinAvg).ToString(),
            Mathf.Round(avgShotData.sideSpinAvg).ToString(),
            Mathf.Round(avgShotData.sideAngleAvg).ToString("F1"),
            Mathf.Round(avgShotData.offlineAvg).ToString(),

            Mathf.Round(avgShotData.carryAvg).ToString(),
            Mathf.Round(avgShotData.rollAvg).ToString(),
            Mathf.Round(avgShotData.carryAvg + avgShotData.rollAvg).ToString(),
            avgShotData.flightAvg.ToString("F1"),
            Mathf.Round(avgShotData.descentAvg).ToString(),
            Mathf.Round(avgShotData.heightAvg).ToString(),
            
            Mathf.Round(avgShotData.clubSpdAvg).ToString(),
            avgShotData.ptiAvg.ToString("F2")
        };

        return avgData;
    }
}
