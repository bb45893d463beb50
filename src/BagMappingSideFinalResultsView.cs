/*
 * Fills the first results page from a BagMappingGameData. Init clears the previous drawing and has
 * the data recalculate. It then writes the gap figures, sets up one row per sorted club and draws
 * one cloned line per club that has a trajectory. The lines are kept by club setup, and the set of
 * toggled rows, fed through the callback that FillClubViews sets, decides which lines show. Init
 * runs Deinit first, because otherwise old lines stay on screen and re-adding the same setups to
 * the line map throws.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// First overview page of the bag-mapping results: the gap figures of the whole bag and a side
/// view of every club's average trajectory, carry or total as selected. Each club row toggles its
/// curve: with no row on, every club is drawn; otherwise only the clubs whose rows are on.
/// Clubs keep the colour of their position in the setup, as in the report.
/// </summary>
public class BagMappingSideFinalResultsView : MonoBehaviour
{
    /// <summary>
    /// Trajectories are in world metres; this turns them into yards.
    /// </summary>
    private const float MetersToYards = 1.09361f;

    [SerializeField] private Text _graphHeader;
    [SerializeField] private Text _intendedGapValue;
    [SerializeField] private Text _gapToleranceValue;
    [SerializeField] private Text _avgGapValue;
    [SerializeField] private Text _avgDispersionValue;
    [SerializeField] private Text _closestGapValue;
    [SerializeField] private Text _closestGapClubs;
    [SerializeField] private Text _farthestGapValue;
    [SerializeField] private Text _farthestGapClubs;
    [SerializeField] private BagMappingResultsClubView[] _clubViews;

    [SerializeField] private RectTransform _fullGraphTransform;
    [SerializeField] private RectTransform _graphTransform;
    [SerializeField] private UILineRenderer _trajectoryLine;
    [SerializeField] private Text[] _distanceAxisLabels;

    /// <summary>
    /// Holds only clones, keyed by their club setup, so Deinit never destroys the template
    /// _trajectoryLine.
    /// </summary>
    private readonly Dictionary<BagMappingPointSetup, UILineRenderer> _trajectoryLines = new Dictionary<BagMappingPointSetup, UILineRenderer>();
    /// <summary>
    /// Setups whose rows are toggled on; while it is empty, every line shows.
    /// </summary>
    private readonly HashSet<BagMappingPointSetup> _selectedPoints = new HashSet<BagMappingPointSetup>();

    public RectTransform GraphTransform => _fullGraphTransform;

    /// <summary>
    /// Redraws the page on every call.
    /// </summary>
    public void Init(BagMappingGameData gameData)
    {
        // Clearing comes first, so a call that returns early below leaves an empty graph rather
        // than the previous bag's curves.
        Deinit();
        gameData.Calculate();
        if (gameData.SortedPoints == null)
        {
            return;
        }

        FillGapInfo(gameData);
        FillClubViews(gameData);
        DrawTrajectories(gameData);
    }

    public void Deinit()
    {
        foreach (var line in _trajectoryLines.Values)
        {
            Destroy(line.gameObject);
        }
        _trajectoryLines.Clear();
        _selectedPoints.Clear();
    }

    private void FillGapInfo(BagMappingGameData gameData)
    {
        var units = UnitsConverter.CurrentDistanceUnitsShort;
        var isTotal = gameData.IsTotalSelected;
        _graphHeader.SetLocalizedTextFormat("BagMapping_GraphHeader",
            LocalizationManager.GetLocalizedString(isTotal ? "BagMapping_Total" : "BagMapping_Carry"));
        // Intended gap, tolerance and dispersion pass through the units converter; the average,
        // closest and farthest gaps below are printed as the data gives them.
        _intendedGapValue.text = string.Format("{0:F0} {1}", UnitsConverter.Instance.GetDistance(gameData.IntendedGap), units);
        _gapToleranceValue.text = string.Format("+/- {0:F0} {1}", UnitsConverter.Instance.GetDistance(gameData.GapTolerance), units);
        _avgGapValue.text = string.Format("{0:F1} {1}", isTotal ? gameData.AvgTotalGAP : gameData.AvgCarryGAP, units);
        _avgDispersionValue.text = string.Format("{0:F1} {1}",
            UnitsConverter.Instance.GetDistance(isTotal ? gameData.AvgTotalDispersion : gameData.AvgCarryDispersion), units);
        _closestGapValue.text = string.Format("{0:F1} {1}", gameData.ClosestGap.GapDistance, units);
        _closestGapClubs.text = GetGapClubs(gameData.ClosestGap);
        _farthestGapValue.text = string.Format("{0:F1} {1}", gameData.FarthestGap.GapDistance, units);
        _farthestGapClubs.text = GetGapClubs(gameData.FarthestGap);
    }

    private static string GetGapClubs(BagMappingGameData.ClubsGap gap)
    {
        return string.Format("({0} - {1})", Club.GetLocalizedClubName(gap.FirstClub), Club.GetLocalizedClubName(gap.SecondClub));
    }

    private void FillClubViews(BagMappingGameData gameData)
    {
        for (int i = 0; i < _clubViews.Length; i++)
        {
            // Rows beyond the number of sorted clubs lose their callback and are reset, so with a
            // shorter bag no stale row can still toggle a curve.
            if (i < gameData.SortedPoints.Count)
            {
                var point = gameData.SortedPoints[i];
                // The colour index is the club's position in Points, the setup order, and not its
                // sorted row, so the row matches its line; a club third in setup but first when
                // sorted still gets colour index 2.
                _clubViews[i].Setup(point, Club.GetClubColorByIndex(gameData.Points.IndexOf(point)), gameData.IsTotalSelected);
                _clubViews[i].OnToggled = OnClubToggled;
            }
            else
            {
                _clubViews[i].OnToggled = null;
                _clubViews[i].Reset();
            }
        }
    }

    /// <summary>
    /// The distance axis runs to the first multiple of five steps past the longest trajectory,
    /// with one label per step; heights use the same scale, so the curves keep their shape.
    /// </summary>
    private void DrawTrajectories(BagMappingGameData gameData)
    {
        // Trajectory points are world metres; in imperial mode they are scaled to yards so that
        // the axis labels read in the current unit.
        var unitsCoef = UnitsConverter.Instance.IsMetricsEnabled ? 1f : MetersToYards;
        var trajectories = gameData.SortedPoints
            .Select(p => new KeyValuePair<BagMappingPointSetup, IList<TFlightPoint>>(p, gameData.IsTotalSelected ? p.AvgTotalTrajectory : p.AvgCarryTrajectory))
            .Where(t => t.Value != null && t.Value.Count > 0)
            .ToList();

        // Longest downrange reach (z) of any drawn point, in display units. It is 0 with no
        // trajectories, which leaves the step at 5.
        var maxDistance = trajectories.Count == 0 ? 0f : trajectories.Max(t => t.Value.Max(p => p.location.z)) * unitsCoef;
        var step = 5;
        // The axis spans one more step than there are labels, and the last step ends unlabelled at
        // the edge. With 4 labels and a longest shot of 230, step 45 gives 225 < 230, so the step
        // becomes 50: labels 50 to 200 and the edge at 250.
        while (step * (_distanceAxisLabels.Length + 1) < maxDistance)
        {
            step += 5;
        }
        for (int i = 0; i < _distanceAxisLabels.Length; i++)
        {
            _distanceAxisLabels[i].text = (step * (i + 1)).ToString();
        }

        // Both axes share this scale: a 500-pixel graph with a 250-unit axis gives 2 pixels per
        // unit for distance (z) and height (y) alike.
        var pixelsPerUnit = _graphTransform.rect.width / (step * (_distanceAxisLabels.Length + 1));
        foreach (var trajectory in trajectories)
        {
            var line = Instantiate(_trajectoryLine.gameObject, _trajectoryLine.transform.parent).GetComponent<UILineRenderer>();
            line.Points = trajectory.Value
                .Select(p => new Vector2(p.location.z, p.location.y) * (unitsCoef * pixelsPerUnit))
                .ToArray();
            line.color = Club.GetClubColorByIndex(gameData.Points.IndexOf(trajectory.Key));
            line.gameObject.SetActive(true);
            // Dictionary.Add throws on a repeated key, so each setup may appear only once in
            // SortedPoints.
            _trajectoryLines.Add(trajectory.Key, line);
        }
    }

    private void OnClubToggled(bool isOn, BagMappingPointSetup point)
    {
        if (isOn)
        {
            _selectedPoints.Add(point);
        }
        else
        {
            _selectedPoints.Remove(point);
        }

        foreach (var line in _trajectoryLines)
        {
            // Turning one row on hides every other curve; turning it off again shows them all.
            line.Value.gameObject.SetActive(_selectedPoints.Count == 0 || _selectedPoints.Contains(line.Key));
        }
    }
}
