/*
 * Builds the whole CSV text in memory, writes it once to a path from the export base class, and
 * then passes that path to FinalizeExport. Export drives the run. It writes the header lines, then
 * the column titles from GetHeaderRow, then, for each SessionDataSort entry, one row per shot and
 * one average row, each prefixed with the group label. Every row goes through AppendLine, which
 * runs each field through Escape before joining them. The header, shot and average arrays must
 * therefore keep the same column order to line up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Writes the shot history as a CSV file in the export folder: the activity, date, player and notes
/// on their own lines, then one table with the columns of the PDF export, preceded by a club
/// column. Each group's shots are followed by its average row.
/// </summary>
public class ShotsHistoryCsvExport : ExportController
{
    /// <summary>
    /// Escape checks for this same character, so a field that contains it is quoted whatever the
    /// separator is set to.
    /// </summary>
    private const char Separator = ',';

    public void Export(string activityType, string date, string username, string notes, List<SessionDataSort> sessionDataSort)
    {
        var csv = new StringBuilder();
        AppendLine(csv, activityType);
        AppendLine(csv, date);
        AppendLine(csv, username);
        // Null or empty notes add no line at all, so the table starts one line earlier.
        if (!string.IsNullOrEmpty(notes))
        {
            AppendLine(csv, notes);
        }
        // This bare line break separates the header lines from the table. It doesn't go through
        // AppendLine, so it holds no fields.
        csv.AppendLine();

        AppendLine(csv, GetHeaderRow());
        foreach (var sessionDataEntry in sessionDataSort)
        {
            var groupLabel = GetGroupLabel(sessionDataEntry);
            var shots = sessionDataEntry.dataListTFlightData;
            for (int i = 0; i < shots.Count; i++)
            {
                // Shots are numbered from 1 again in each group (i + 1). The label is put first so
                // that each row's first column falls under the Club title.
                AppendLine(csv, new[] { groupLabel }.Concat(GetShotRowData(i + 1, shots[i])).ToArray());
            }
            // Every group ends with its average row, even when its shot list is empty and no shot
            // rows were written.
            AppendLine(csv, new[] { groupLabel }.Concat(GetAvgRowData(shots)).ToArray());
        }

        var fullPath = GenerateDocumentPath("ShotsHistory", "csv");
        // The whole text is written in one call, replacing any file at that path, and only after
        // that is the path handed to FinalizeExport.
        File.WriteAllText(fullPath, csv.ToString(), Encoding.UTF8);
        FinalizeExport(fullPath);
    }

    /// <summary>
    /// Each title carries its unit in brackets, e.g. "Carry (yds)".
    /// </summary>
    private static string[] GetHeaderRow()
    {
        // Units are read at export time, so the titles match the conversions that GetShotRowData
        // makes through the same converter during the same export.
        var shortUnits = UnitsConverter.CurrentDistanceUnitsShort;
        var speedUnits = UnitsConverter.CurrentSpeedUnits;
        var deg = Localize("ProfileHistory_Deg");
        var rpm = Localize("ProfileHistory_Rpm");
        // There are seventeen titles: the club column plus the sixteen fields that GetShotRowData
        // and GetAvgRowData return, in the same order. The Side title appears twice, once in rpm
        // and once in degrees.
        return new[]
        {
            Localize("ProfileHistory_Club"),
            Title(Localize("ProfileHistory_Shot"), "#"),
            Title(Localize("ProfileHistory_Hand"), Localize("ProfileHistory_LeftRight")),
            Title(Localize("ProfileHistory_Ball"), speedUnits),
            Title(Localize("ProfileHistory_Launch"), deg),
            Title(Localize("ProfileHistory_Back"), rpm),
            Title(Localize("ProfileHistory_Side"), rpm),
            Title(Localize("ProfileHistory_Side"), deg),
            Title(Localize("ProfileHistory_Offline"), shortUnits),
            Title(Localize("ProfileHistory_Carry"), shortUnits),
            Title(Localize("ProfileHistory_Roll"), shortUnits),
            Title(Localize("ProfileHistory_Total"), shortUnits),
            Title(Localize("ProfileHistory_Flight"), Localize("ProfileHistory_Sec")),
            Title(Localize("ProfileHistory_Descent"), deg),
            Title(Localize("ProfileHistory_Height"), shortUnits),
            Title(Localize("ProfileHistory_Club"), speedUnits),
            Title(Localize("ProfileHistory_Pti"), Localize("ProfileHistory_Score"))
        };
    }

    /// <summary>
    /// Same label as the PDF group header: club name with brand and model and the swing length, or
    /// for an event the player's name with the club in brackets.
    /// </summary>
    private static string GetGroupLabel(SessionDataSort sessionDataEntry)
    {
        var clubName = Club.GetLocalizedClubName(sessionDataEntry.clubInfo.ClubName);
        if (!string.IsNullOrEmpty(sessionDataEntry.eventPlayer))
        {
            // Event entries use the player name with the club in brackets, and they skip brand,
            // model and swing type.
            return sessionDataEntry.eventPlayer + " (" + clubName + ")";
        }

        // With ?. a missing brand or model adds nothing. With both missing the result is a single
        // space, which IsNullOrWhiteSpace rejects. Brand "abc" with a null model gives "ABC ", so
        // the label becomes the club name + " | ABC ".
        var brandAndModel = sessionDataEntry.clubInfo.ClubBrand?.ToUpper() + " " + sessionDataEntry.clubInfo.ClubModel?.ToUpper();
        var label = string.IsNullOrWhiteSpace(brandAndModel) ? clubName : clubName + " | " + brandAndModel;
        // A full swing adds nothing. Any other swing type appends its full name after a space.
        return sessionDataEntry.swingType == SwingTypes.Full ? label : label + " " + sessionDataEntry.swingType.GetSwingTypeFullString();
    }

    private static IEnumerable<string> GetShotRowData(int shotNumber, TFlightData flightData)
    {
        var units = UnitsConverter.Instance;
        // Carry and roll are converted and rounded separately, and the total is their sum, so the
        // row always adds up. For example, 150.4 and 10.4 give 150, 10 and 160, not a rounded
        // 160.8 = 161.
        var carry = Mathf.RoundToInt(units.GetDistance(flightData.carry));
        var roll = Mathf.RoundToInt(units.GetDistance(flightData.roll));
        // A club head speed in clubHeadSpeed3p, when present, replaces clubSpeed in the club speed
        // column. It also drives the last column as ball speed divided by it, so 120 / 80 gives
        // "1.50". Without it, the stored smashFactor is printed.
        return new[]
        {
            shotNumber.ToString(),
            flightData.isLefty ? Localize("ProfileHistory_L") : Localize("ProfileHistory_R"),
            Mathf.RoundToInt(units.GetSpeed(flightData.totalSpeedMPH)).ToString(),
            flightData.launchAngle.ToString("F1"),
            Mathf.RoundToInt(flightData.backSpin).ToString(),
            Mathf.RoundToInt(flightData.sideSpin).ToString(),
            flightData.side.ToString("F1"),
            Mathf.RoundToInt(units.GetDistance(flightData.offline)).ToString(),
            carry.ToString(),
            roll.ToString(),
            (carry + roll).ToString(),
            flightData.travelTime.ToString("F1"),
            Mathf.RoundToInt(flightData.descentAngle).ToString(),
            units.GetDistance(flightData.maxHeight).ToString("F1"),
            Mathf.RoundToInt(units.GetSpeed(flightData.clubHeadSpeed3p ?? flightData.clubSpeed)).ToString(),
            (flightData.clubHeadSpeed3p.HasValue ? flightData.totalSpeedMPH / flightData.clubHeadSpeed3p.Value : flightData.smashFactor).ToString("F2")
        };
    }

    private static IEnumerable<string> GetAvgRowData(IList<TFlightData> shots)
    {
        var avg = AvgShotsData.Get(shots);
        // The Avg label fills the shot-number column and the hand column is left empty. The total
        // here is rounded from the summed carry and roll averages, not summed after rounding as in
        // shot rows.
        return new[]
        {
            Localize("ProfileHistory_Avg"),
            "",
            Mathf.Round(avg.ballSpdAvg).ToString(),
            avg.launchAngleAvg.ToString("F1"),
            Mathf.Round(avg.backSpinAvg).ToString(),
            Mathf.Round(avg.sideSpinAvg).ToString(),
            avg.sideAngleAvg.ToString("F1"),
            Mathf.Round(avg.offlineAvg).ToString(),
            Mathf.Round(avg.carryAvg).ToString(),
            Mathf.Round(avg.rollAvg).ToString(),
            Mathf.Round(avg.carryAvg + avg.rollAvg).ToString(),
            avg.flightAvg.ToString("F1"),
            Mathf.Round(avg.descentAvg).ToString(),
            avg.heightAvg.ToString("F1"),
            Mathf.Round(avg.clubSpdAvg).ToString(),
            avg.ptiAvg.ToString("F2")
        };
    }

    private static string Title(string title, string units)
    {
        return title + " (" + units + ")";
    }

    private static string Localize(string key)
    {
        return LocalizationManager.GetLocalizedString(key);
    }

    private static void AppendLine(StringBuilder csv, params string[] fields)
    {
        // Fields go through Escape before joining, so a null in the params array comes out as an
        // empty field.
        csv.AppendLine(string.Join(Separator.ToString(), fields.Select(Escape)));
    }

    /// <summary>
    /// A field holding the separator, a quote or a line break is quoted, with its quotes doubled.
    /// </summary>
    private static string Escape(string field)
    {
        if (field == null)
        {
            return string.Empty;
        }

        // Fields without the separator, a quote, CR or LF are written unchanged. Numbers formatted
        // with ToString under a culture whose decimal mark is a comma hold the separator, so they
        // reach the quoting branch.
        if (field.IndexOfAny(new[] { Separator, '"', '\r', '\n' }) < 0)
        {
            return field;
        }

        // A field such as a"b,c is written as "a""b,c".
        return "\"" + field.Replace("\"", "\"\"") + "\"";
    }
}
