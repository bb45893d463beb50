/*
 * Builds a multi-page bag-mapping PDF by filling PDF templates with field-name to text
 * dictionaries and handing them to an iTextSharp-backed IGameExport service, which keeps the
 * growing document between calls. ExportGameData runs as a coroutine: it calls gameData.Calculate,
 * adds the overall side page (page 1) and the overall top page (page 2), and replaces each one's
 * club image fields with colored dots right after that page is added. It then appends one
 * individual page per sorted club. ExportPageImage places a captured image on a given page, and
 * SaveFinalDocument writes the accumulated document to a timestamped path and reveals it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BmPdfExportController : ExportController
{
    private const string PageNumber = "PageNumber";
    private const string Header = "Header";
    private const string ClubHeader = "ClubHeader";
    private const string ClubName = "ClubName";

    private const string GraphHeader = "GraphHeader";

    private const string AvgDistanceHeader = "AvgDistanceHeader";
    private const string AvgDistanceValue = "AvgDistanceValue";
    private const string OfflineTendencyValue = "OfflineTendencyValue";
    private const string ShotDispersionValue = "ShotDispersionValue";
    private const string ShotShapeTendency = "ShotShapeTendency";
    private const string GapNextClubValue = "GapNextClubValue";
    private const string DistanceUnitsNextGap = "DistanceUnitsNextGap";
    private const string GapPrevClubValue = "GapPrevClubValue";
    private const string DistanceUnitsPrevGap = "DistanceUnitsPrevGap";
    private const string DistanceUnits = "DistanceUnits";
    private const string TableDistanceUnits = "TableDistanceUnits";
    /// <summary>
    /// Filled as table index, row, column; for example table 1, row 3, column 4 gives
    /// "Table1Cell34".
    /// </summary>
    private const string TableCellTemplate = "Table{0}Cell{1}{2}";

    private const string IntendedGap = "IntendedGap";
    private const string GapTolerance = "GapTolerance";
    private const string AvgClubGapValue = "AvgClubGapValue";
    private const string AvgShotDispersionValue = "AvgShotDispersionValue";
    private const string ClosestGapValue = "ClosestGapValue";
    private const string FarthestGapValue = "FarthestGapValue";
    private const string ClosestGapClubs = "ClosestGapClubs";
    private const string FarthestGapClubs = "FarthestGapClubs";
    /// <summary>
    /// Indexed from 0 to MaxClubsCount - 1 in sorted club order on both overall pages.
    /// </summary>
    private const string ClubNameTemplate = "Club{0}Name";
    private const string ClubDistanceTemplate = "Club{0}Distance";
    private const string ClubImageTemplate = "Club{0}Image";

    private const string SideAngleTendency = "SideAngleTendency";
    private const string OfflineTendency = "OfflineTendency";

    private const string ShotDispersionHeader = "ShotDispersionHeader";
    private const string OfflineTendencyHeader = "OfflineTendencyHeader";
    private const string ShotShapeTendencyHeader = "ShotShapeTendencyHeader";
    private const string GapToNextClubHeader = "GapToNextClubHeader";
    private const string GapFromPreviousClubHeader = "GapFromPreviousClubHeader";
    private const string ShotTableHeader = "ShotTableHeader";
    private const string CarryTableHeader = "CarryTableHeader";
    private const string RollTableHeader = "RollTableHeader";
    private const string TotalTableHeader = "TotalTableHeader";
    private const string OfflineTableHeader = "OfflineTableHeader";
    private const string ShapeTableHeader = "ShapeTableHeader";

    private const string OverallResultsHeader = "OverallResultsHeader";
    private const string SideViewParamsHeader = "SideViewParamsHeader";
    private const string IntendedGapHeader = "IntendedGapHeader";
    private const string GapToleranceHeader = "GapToleranceHeader";
    private const string AvgClubGapHeader = "AvgClubGapHeader";
    private const string ClosestGapHeader = "ClosestGapHeader";
    private const string FarthestGapHeader = "FarthestGapHeader";

    private const string OverheadViewParametersHeader = "OverheadViewParametersHeader";
    private const string SideAngleTendencyHeader = "SideAngleTendencyHeader";

    private const string HeaderTemplate = "BagMapping_Header";
    private const string ClubHeaderTemplate = "BagMapping_ClubOf";
    /// <summary>
    /// Produces "(first - second)" from the localized names of the two clubs that bound a gap.
    /// </summary>
    private const string GapClubsTemplate = "({0} - {1})";
    /// <summary>
    /// Converted average offline distance with no decimals, the short unit label, then the
    /// direction text from BagMappingPointSetup.GetOfflineString.
    /// </summary>
    private const string OfflineTendencyTemplate = "{0:F0} {1}, {2}";

    /// <summary>
    /// The averages row of each individual shot table is always written at row 10, whatever the
    /// number of shot rows above it.
    /// </summary>
    private const int AvgTableRowIndex = 10;
    /// <summary>
    /// The overall pages have this many club slots; slots past the number of sorted clubs get the
    /// "Practice_NA" name.
    /// </summary>
    private const int MaxClubsCount = 13;

    private const string PathToClubDots = "_Textures/";

    private readonly IGameExport _service;
    /// <summary>
    /// Dot textures are loaded from Resources under PathToClubDots. A club's dot is chosen by its
    /// position in gameData.Points, wrapped modulo the six names.
    /// </summary>
    private readonly List<string> _clubDotNames = new List<string>
    {
        "white-dot", "orange-dot", "green-dot", "blue-dot", "yellow-dot", "magenta-dot"
    };
    /// <summary>
    /// Each entry's five numbers go positionally into IGameExport.AddImage. Entry k serves page k +
    /// 1, and later pages reuse the last entry.
    /// </summary>
    private readonly List<float[]> _pageImagesSettings = new List<float[]>
    {
        new float[] {0, 0, 1f, 0.578f, 0},
        new float[] {0, 0, 0.466f, 0.9f, 0},
        new float[] {0, 0.08f, 0.53f, 0.78f, 3}
    };

    public BmPdfExportController()
    {
        // One service instance holds the whole document, so every page and image added here lands
        // in the same file.
        _service = new iTextSharpPdfService();
    }

    public void SaveFinalDocument()
    {
        // The file name has the form Export_BM_<date>_<time>.pdf and is placed under the Export
        // folder; FinalizeExport then opens the folder with this file selected.
        var path = GenerateDocumentPath("BM", "pdf");
        _service.SaveFinalDocument(path);
        FinalizeExport(path);
    }

    public IEnumerator ExportGameData(BagMappingGameData gameData)
    {
        // This class is not a MonoBehaviour, so a throwaway GameObject with a CoroutinesTool hosts
        // the nested template coroutines. It is destroyed one second after the last page.
        var behaviour = new GameObject().AddComponent<CoroutinesTool>();
        // Runs before any page data is read from gameData.
        gameData.Calculate();
        //side view
        var frontDataDict = GetSideFinalScreenExportData(gameData, 1);
        // The dot fill follows the yield so that page 1 exists when its Club{i}Image fields are
        // replaced.
        yield return behaviour.StartCoroutine(_service.AddAndFillTemplate("Bag Mapping_Export_Overall_side_Template.pdf", frontDataDict, false));
        FillClubDots(1, gameData);

        var topDataDict = GetTopFinalScreenExportData(gameData);
        yield return behaviour.StartCoroutine(_service.AddAndFillTemplate("Bag Mapping_Export_Overall_top_Template.pdf", topDataDict, false));
        FillClubDots(2, gameData);

        // Individual pages are appended in SortedPoints order, so they become pages 3 onward,
        // matching the page numbers written by GetTargetsExportData.
        var targetsData = GetTargetsExportData(gameData);
        foreach (var dataDict in targetsData)
        {
            yield return behaviour.StartCoroutine(_service.AddAndFillTemplate("Bag Mapping_Export_Individual_Template.pdf", dataDict, true));
        }
        UnityEngine.Object.Destroy(behaviour.gameObject, 1f);
    }

    public void ExportPageImage(Texture2D image, int page, Action finishAction)
    {
        // page is 1-based: pages 1 to 3 use their own entry, and page 5, for example, falls back
        // to the third entry. The bounds check assumes page is at least 1.
        var settings = page <= _pageImagesSettings.Count ? _pageImagesSettings[page - 1] : _pageImagesSettings[_pageImagesSettings.Count - 1];
        _service.AddImage(page, image, settings[0], settings[1], settings[2], settings[3], settings[4]);
        // This only clears the local parameter; the caller's texture reference is unaffected.
        image = null;
        // finishAction may be null and is invoked synchronously once AddImage returns.
        if (finishAction != null) { finishAction(); }
    }

    /// <summary>
    /// Builds the field map shared by both overall pages, and GetTopFinalScreenExportData extends
    /// it. The page total is Points.Count + 2, for two overall pages plus one per club; with 8
    /// clubs, page 1 reads as 1 of 10.
    /// </summary>
    private Dictionary<string, string> GetSideFinalScreenExportData(BagMappingGameData gameData, int pageNumber)
    {
        var dataDict = new Dictionary<string, string>();
        // The session start date is formatted in long date form ("D") for the current localization
        // culture and uppercased before being inserted into the header template.
        dataDict.Add(Header, string.Format(LocalizationManager.GetLocalizedString(HeaderTemplate),
            gameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper()));
        dataDict.Add(PageNumber, string.Format(LocalizationManager.GetLocalizedString("BagMapping_PageOf"), pageNumber, gameData.Points.Count + 2));

        // Intended gap and tolerance go through UnitsConverter.GetDistance and are printed with no
        // decimals, followed by the short unit label.
        dataDict.Add(IntendedGap, string.Format("{0:F0} {1}", (UnitsConverter.Instance.GetDistance(gameData.IntendedGap)), UnitsConverter.CurrentDistanceUnitsShort));
        dataDict.Add(GapTolerance, string.Format("+/- {0:F0} {1}", UnitsConverter.Instance.GetDistance(gameData.GapTolerance), UnitsConverter.CurrentDistanceUnitsShort));

        dataDict.Add(DistanceUnits, UnitsConverter.CurrentDistanceUnitsShort);

        // The Total/Carry switch picks which averages appear. The gap is formatted as stored with
        // one decimal, while the dispersion on the next line is converted through GetDistance
        // first.
        dataDict.Add(AvgClubGapValue, gameData.IsTotalSelected ? gameData.AvgTotalGAP.ToString("F1") : gameData.AvgCarryGAP.ToString("F1"));
        dataDict.Add(AvgShotDispersionValue, gameData.IsTotalSelected ? UnitsConverter.Instance.GetDistance(gameData.AvgTotalDispersion).ToString("F1") : UnitsConverter.Instance.GetDistance(gameData.AvgCarryDispersion).ToString("F1"));

        // The closest and farthest gaps each show their distance with one decimal plus the pair of
        // clubs bounding it.
        dataDict.Add(ClosestGapValue, gameData.ClosestGap.GapDistance.ToString("F1"));
        dataDict.Add(ClosestGapClubs, string.Format(GapClubsTemplate, Club.GetLocalizedClubName(gameData.ClosestGap.FirstClub),
            Club.GetLocalizedClubName(gameData.ClosestGap.SecondClub)));

        dataDict.Add(FarthestGapValue, gameData.FarthestGap.GapDistance.ToString("F1"));
        dataDict.Add(FarthestGapClubs, string.Format(GapClubsTemplate, Club.GetLocalizedClubName(gameData.FarthestGap.FirstClub),
            Club.GetLocalizedClubName(gameData.FarthestGap.SecondClub)));


        // The same localized graph header template gets either the "Total" or the "Carry" word,
        // depending on IsTotalSelected.
        dataDict.Add(GraphHeader, string.Format(LocalizationManager.GetLocalizedString("BagMapping_GraphHeader"),
            gameData.IsTotalSelected ? LocalizationManager.GetLocalizedString("BagMapping_Total") : LocalizationManager.GetLocalizedString("BagMapping_Carry")));
        dataDict.Add(OverallResultsHeader, LocalizationManager.GetLocalizedString("BagMapping_OverallResults"));
        dataDict.Add(SideViewParamsHeader, LocalizationManager.GetLocalizedString("BagMapping_SideParameters"));
        dataDict.Add(IntendedGapHeader, LocalizationManager.GetLocalizedString("BagMapping_Gap"));
        dataDict.Add(GapToleranceHeader, LocalizationManager.GetLocalizedString("BagMapping_GapTolerance"));
        dataDict.Add(AvgClubGapHeader, LocalizationManager.GetLocalizedString("BagMapping_AvgGap"));
        dataDict.Add(ShotDispersionHeader, LocalizationManager.GetLocalizedString("BagMapping_AvgDispersion"));
        dataDict.Add(ClosestGapHeader, LocalizationManager.GetLocalizedString("BagMapping_ClosestGap"));
        dataDict.Add(FarthestGapHeader, LocalizationManager.GetLocalizedString("BagMapping_FarthestGap"));

        // Exactly 13 name slots are written. Clubs beyond the thirteenth are not shown, and empty
        // slots get an NA name but no distance key.
        for (var i = 0; i < MaxClubsCount; i++)
        {
            if (i < gameData.SortedPoints.Count)
            {
                var point = gameData.SortedPoints[i];
                dataDict.Add(string.Format(ClubNameTemplate, i), Club.GetLocalizedClubName(point.ClubInfo.ClubName));
                // The selected average is printed with no decimals and no GetDistance call.
                dataDict.Add(string.Format(ClubDistanceTemplate, i), string.Format("{0:F0} {1}",
                    gameData.IsTotalSelected ? point.AvgTotal : point.AvgCarry, UnitsConverter.CurrentDistanceUnitsShort));
                
            }
            else
            {
                dataDict.Add(string.Format(ClubNameTemplate, i) , LocalizationManager.GetLocalizedString("Practice_NA"));
            }
        }

        return dataDict;
    }

    private Dictionary<string, string> GetTopFinalScreenExportData(BagMappingGameData gameData)
    {
        // Reuses the side map with page number 2, so every side field is also present on the top
        // page.
        var dataDict = GetSideFinalScreenExportData(gameData, 2);
        dataDict.Add(SideAngleTendency, gameData.AvgSideAngleString);
        dataDict.Add(ShotShapeTendency, gameData.AvgTendencyString);
        dataDict.Add(OfflineTendency, string.Format(OfflineTendencyTemplate,
            UnitsConverter.Instance.GetDistance(gameData.AvgOffline), UnitsConverter.CurrentDistanceUnitsShort,
            BagMappingPointSetup.GetOfflineString(gameData.AvgOffline)));

        // The indexer is used because this key already exists from the side map; Dictionary.Add
        // would throw ArgumentException on a duplicate key.
        dataDict[OverallResultsHeader] = LocalizationManager.GetLocalizedString("BagMapping_OverallResultsTop");
        dataDict.Add(OverheadViewParametersHeader, LocalizationManager.GetLocalizedString("BagMapping_TopViewParameters"));
        dataDict.Add(SideAngleTendencyHeader, LocalizationManager.GetLocalizedString("BagMapping_SideAngleTendency"));
        dataDict.Add(ShotShapeTendencyHeader, LocalizationManager.GetLocalizedString("BagMapping_ShotShapeTendency"));
        dataDict.Add(OfflineTendencyHeader, LocalizationManager.GetLocalizedString("BagMapping_OfflineTendency"));

        return dataDict;
    }

    /// <summary>
    /// Dot images are matched to the Club{i}Image fields in sorted order, but each color comes from
    /// the club's original index in Points, so a club keeps its color however the sort reorders it.
    /// Example: a club at Points index 7 passes the check below (8 &gt; 6) and becomes 7 % 6 = 1,
    /// giving "orange-dot".
    /// </summary>
    private void FillClubDots(int pageIndex, BagMappingGameData gameData)
    {
        var fieldNames = new List<string>();
        var texture = new List<Texture2D>();
        for (var i = 0; i < gameData.SortedPoints.Count; i++)
        {
            var tmpIndex = gameData.Points.IndexOf(gameData.SortedPoints[i]);
            // Equivalent to tmpIndex >= 6; indices 0 to 5 map directly.
            if (tmpIndex + 1 > _clubDotNames.Count)
            {
                tmpIndex %= _clubDotNames.Count;
            }
            texture.Add(Resources.Load<Texture2D>(PathToClubDots + _clubDotNames[tmpIndex]));
            fieldNames.Add(string.Format(ClubImageTemplate, i));
        }
        // All of the page's image fields are replaced in one call, using the parallel name and
        // texture arrays.
        _service.ReplaceTextFieldByImage(pageIndex, fieldNames.ToArray(), texture.ToArray(), true);
    }

    /// <summary>
    /// Builds one dictionary per sorted club, each of which becomes one individual page.
    /// </summary>
    private List<Dictionary<string, string>> GetTargetsExportData(BagMappingGameData gameData)
    {
        var dataList = new List<Dictionary<string, string>>();
        for (var i = 0; i < gameData.SortedPoints.Count; i++)
        {
            var dataDict = new Dictionary<string, string>();
            var point = gameData.SortedPoints[i];
            dataDict.Add(Header, string.Format(LocalizationManager.GetLocalizedString(HeaderTemplate),
                gameData.GameStartTime.ToString("D", LocalizationManager.CurrentCultureInfo).ToUpper()));
            // Two overall pages come first, so the club at sorted position i is page i + 3. With 8
            // clubs, i = 2 reads as page 5 of 10.
            dataDict.Add(PageNumber, string.Format(LocalizationManager.GetLocalizedString("BagMapping_PageOf"), i + 3, gameData.Points.Count + 2));
            dataDict.Add(ClubHeader, string.Format(LocalizationManager.GetLocalizedString(ClubHeaderTemplate),
                i + 1, gameData.SortedPoints.Count, Club.GetLocalizedClubName(point.ClubInfo.ClubName)));

            dataDict.Add(GraphHeader, string.Format(LocalizationManager.GetLocalizedString("BagMapping_GraphHeader"),
                gameData.IsTotalSelected ? LocalizationManager.GetLocalizedString("BagMapping_Total") : LocalizationManager.GetLocalizedString("BagMapping_Carry")));

            dataDict.Add(ClubName, Club.GetLocalizedClubName(point.ClubInfo.ClubName));

            dataDict.Add(DistanceUnits, UnitsConverter.CurrentDistanceUnitsShort);
            dataDict.Add(AvgDistanceHeader, string.Format(LocalizationManager.GetLocalizedString("BagMapping_Avg"),
               gameData.IsTotalSelected ? LocalizationManager.GetLocalizedString("BagMapping_Total") : LocalizationManager.GetLocalizedString("BagMapping_Carry")));
            dataDict.Add(ShotDispersionHeader, LocalizationManager.GetLocalizedString("BagMapping_AvgDispersion"));
            dataDict.Add(OfflineTendencyHeader, LocalizationManager.GetLocalizedString("BagMapping_OfflineTendency"));
            dataDict.Add(ShotShapeTendencyHeader, LocalizationManager.GetLocalizedString("BagMapping_ShotShapeTendency"));
            dataDict.Add(GapToNextClubHeader, LocalizationManager.GetLocalizedString("BagMapping_GapNextClub"));
            dataDict.Add(GapFromPreviousClubHeader, LocalizationManager.GetLocalizedString("BagMapping_GapFromPrevious"));

            dataDict.Add(ShotTableHeader, LocalizationManager.GetLocalizedString("BagMapping_Shot"));
            dataDict.Add(CarryTableHeader, LocalizationManager.GetLocalizedString("BagMapping_Carry"));
            dataDict.Add(RollTableHeader, LocalizationManager.GetLocalizedString("ProfileHistory_Roll"));
            dataDict.Add(TotalTableHeader, LocalizationManager.GetLocalizedString("BagMapping_Total"));
            dataDict.Add(OfflineTableHeader, LocalizationManager.GetLocalizedString("BagMapping_Offline"));
            dataDict.Add(ShapeTableHeader, LocalizationManager.GetLocalizedString("BagMapping_Shape"));

            // Mathf.RoundToInt rounds halves to the even integer, so 152.5 prints as 152.
            dataDict.Add(AvgDistanceValue, Mathf.RoundToInt(gameData.IsTotalSelected ? point.AvgTotal : point.AvgCarry).ToString());
            dataDict.Add(ShotDispersionValue, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(gameData.IsTotalSelected ? point.TotalDispersion : point.CarryDispersion)).ToString());
            dataDict.Add(OfflineTendencyValue, UnitsConverter.Instance.GetDistance(point.AvgOffline).ToString("F1"));
            dataDict.Add(ShotShapeTendency, point.TendencyString);
            // The gap is read before the HasNextPoint check but printed only when a neighbouring
            // club exists. Otherwise NA is shown and the unit field is left empty, so no unit
            // label stands alone.
            var gapNext = gameData.IsTotalSelected ? point.GAPTotalNextPoint : point.GAPCarryNextPoint;
            if (point.HasNextPoint)
            {
                dataDict.Add(GapNextClubValue, gapNext.ToString("F1"));
                dataDict.Add(DistanceUnitsNextGap, UnitsConverter.CurrentDistanceUnitsShort);
            }
            else
            {
                dataDict.Add(GapNextClubValue, LocalizationManager.GetLocalizedString("Practice_NA"));
                dataDict.Add(DistanceUnitsNextGap, "");
            }
            var gapPrev = gameData.IsTotalSelected ? point.GAPTotalPrevPoint : point.GAPCarryPrevPoint;
            if (point.HasPrevPoint)
            {
                dataDict.Add(GapPrevClubValue, gapPrev.ToString("F1"));
                dataDict.Add(DistanceUnitsPrevGap, UnitsConverter.CurrentDistanceUnitsShort);
            }
            else
            {
                dataDict.Add(GapPrevClubValue, LocalizationManager.GetLocalizedString("Practice_NA"));
                dataDict.Add(DistanceUnitsPrevGap, "");
            }
            // The unit label is wrapped in parentheses for the table header.
            dataDict.Add(TableDistanceUnits, "(" + UnitsConverter.CurrentDistanceUnitsShort + ")");
            // Each shot fills row j with: 0 the 1-based shot number, 1 carry, 2 roll, 3 total, 4
            // offline, 5 shape.
            for (var j = 0; j < point.Shots.Count; j++)
            {
                dataDict.Add(string.Format(TableCellTemplate, 1, j, 0), (j + 1).ToString());
                // Carry and roll are converted and rounded separately, and the total column adds
                // the rounded values. For example, 150.4 and 10.4 give 150 + 10 = 160, although
                // their raw sum 160.8 would round to 161.
                var carry = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(point.Shots[j].ShotFlightData.carry));
                var roll = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(point.Shots[j].ShotFlightData.roll));
                dataDict.Add(string.Format(TableCellTemplate, 1, j, 1), carry.ToString());
                dataDict.Add(string.Format(TableCellTemplate, 1, j, 2), roll.ToString());
                dataDict.Add(string.Format(TableCellTemplate, 1, j, 3), (carry + roll).ToString());
                dataDict.Add(string.Format(TableCellTemplate, 1, j, 4), UnitsConverter.Instance.GetDistance(point.Shots[j].ShotFlightData.offline).ToString("F1"));
                dataDict.Add(string.Format(TableCellTemplate, 1, j, 5), point.Shots[j].GetTendency());
            }
            // The averages label sits in column 0 of the fixed row AvgTableRowIndex.
            dataDict.Add(string.Format(TableCellTemplate, 1, AvgTableRowIndex, 0), LocalizationManager.GetLocalizedString("ProfileHistory_Avg"));
            // Averages row carry, roll and total are already in the current distance units.
            dataDict.Add(string.Format(TableCellTemplate, 1, AvgTableRowIndex, 1), Mathf.RoundToInt(point.AvgCarry).ToString());
            dataDict.Add(string.Format(TableCellTemplate, 1, AvgTableRowIndex, 2), Mathf.RoundToInt(point.AvgRoll).ToString());
            dataDict.Add(string.Format(TableCellTemplate, 1, AvgTableRowIndex, 3), Mathf.RoundToInt(point.AvgTotal).ToString());
            // The offline average is converted and shown with one decimal, matching the per-shot
            // offline column.
            dataDict.Add(string.Format(TableCellTemplate, 1, AvgTableRowIndex, 4), UnitsConverter.Instance.GetDistance(point.AvgOffline).ToString("F1"));
            dataDict.Add(string.Format(TableCellTemplate, 1, AvgTableRowIndex, 5), point.TendencyString);

            dataList.Add(dataDict);
        }
        return dataList;
    }
}
