/*
 * Shows the shot-history rows the user selects as trajectory curves on two graphs and as
 * dispersion ellipses. Init stores the sorted session groups and precomputes one average
 * trajectory per group, keyed by a club/swing/player string. Init has to run before any selection
 * arrives, because the selection handlers read those groups and the average lookup. Each selection
 * change from a row goes to the selected-shots list, then updates the matching group's dispersion
 * selection, then creates or toggles that row's pair of curve objects. DrawDispersionEllipses
 * rebuilds the ellipses from every group's selection state. ClearView destroys the curves and
 * empties the caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShotHistoryGraphView : MonoBehaviour, IShotHistoryGraphView
{
    [SerializeField]
    private SelectedShotsGraphView _selectedShotsView;
    [SerializeField]
    private GameObject _topGraphPrefab;
    [SerializeField]
    private GameObject _bottomGraphPrefab;
    [SerializeField]
    private EllipseImage _ellipseImage;

    [SerializeField]
    private CBallFlightManager _cBallFlightManager;

    [SerializeField]
    private Toggle _showDispersionToggle;

    /// <summary>
    /// Holds the list passed to Init by reference, so the selection code changes each group's
    /// HistoryDispersionData in place.
    /// </summary>
    private List<SessionDataSort> _globalSortedData;
    /// <summary>
    /// Keyed by GetClubKey. Dictionary.Add throws on a duplicate key, so two groups that produce
    /// the same key make Init fail.
    /// </summary>
    private readonly Dictionary<string, IList<TFlightPoint>> _averageTrajectories = new Dictionary<string, IList<TFlightPoint>>();
    /// <summary>
    /// A row's curve pair is hidden, not removed, when the row is deselected. Only ClearView
    /// destroys the pairs.
    /// </summary>
    private readonly Dictionary<ShotHistoryRowView, ShotCurvesInfo> _graphCurveObjs = new Dictionary<ShotHistoryRowView, ShotCurvesInfo>();

    private void OnEnable()
    {
        // Redraws each time the object is enabled. When the toggle is on, this reads
        // _globalSortedData, so Init must already have run.
        DrawDispersionEllipses();
    }

    public void Init(List<SessionDataSort> globalSortedData)
    {
        _globalSortedData = globalSortedData;

        //precalculate typical trajectories
        foreach (var data in globalSortedData)
        {
            // Reduces the group's shots to a single averaged trajectory, and only its
            // TotalTrajectory point list is kept.
            var averageTFlightTrajectory = GenerateTrajectoryService.CalculateAverageTrajectory(data.dataListTFlightData, 100);
            var trajectory = averageTFlightTrajectory.TotalTrajectory;
            // The key is built with the same helper AddShotCurves uses, so a selected average row
            // can find this trajectory.
            var clubKey = GetClubKey(data.clubInfo.UniqueId, data.swingType, data.eventPlayer);
            _averageTrajectories.Add(clubKey, trajectory);
        }

        // The selected-shots list reports highlight changes back here, and they are forwarded to
        // the curve pairs.
        _selectedShotsView.OnGraphShotSelectedAction = OnGraphShotSelected;
        // The toggle's value is ignored because DrawDispersionEllipses reads isOn itself.
        _showDispersionToggle.onValueChanged.AddListener(a => { DrawDispersionEllipses(); });
    }

    /// <summary>
    /// _globalSortedData is kept but the average cache is emptied. Init must run again before an
    /// average row is selected, or the lookup in AddShotCurves throws KeyNotFoundException.
    /// </summary>
    public void ClearView()
    {
        _selectedShotsView.ClearView();
        foreach (var shot in _graphCurveObjs.Values)
        {
            Destroy(shot.TopCurve);
            Destroy(shot.BottomCurve);
        }
        _graphCurveObjs.Clear();
        _averageTrajectories.Clear();
        _ellipseImage.gameObject.SetActive(false);
    }

    void IShotHistoryGraphView.OnShotSelected(bool isSelected, ShotHistoryRowView rowView)
    {
        AppLog.Log($"Shot History Graph View: Shot was {(isSelected ? "selected" : "unselected")}");
        _selectedShotsView.OnShotSelected(isSelected, rowView);

        AddShotDispersionData(isSelected, rowView);

        AddShotCurves(isSelected, rowView);
    }

    private void AddShotDispersionData(bool isAdd, ShotHistoryRowView rowView)
    {
        // Groups are matched as they were sorted: by club info and player for an event's groups,
        // by club info and swing type otherwise.
        var data = _globalSortedData.FirstOrDefault(item =>
            item.clubInfo.Equals(rowView.FlightData.ClubInfo) && (string.IsNullOrEmpty(item.eventPlayer)
                ? (int)item.swingType == rowView.FlightData.swingLength
                : item.eventPlayer == rowView.FlightData.eventPlayer));

        // If no group matches, nothing is recorded and the ellipses for this row stay unchanged.
        if (data == null)
        {
            return;
        }

        if (data.HistoryDispersionData.SelectedShotsDispData == null)
        {
            // The selected-shots container is created on the first selection in a group.
            data.HistoryDispersionData.SelectedShotsDispData = new ShotsDispersionData();
        }

        //all shots row value is contained without dispersion data
        if (rowView.IsAvg)
        {
            // The average row only sets a flag; when drawing, the flag makes the group use
            // FullDispersionData instead of its individual selections.
            data.HistoryDispersionData.IsAvgSelected = isAdd;
            return;
        }

        if (isAdd)
        {
            data.HistoryDispersionData.SelectedShotsDispData.AddShot(rowView.FlightData);
        }
        else
        {
            data.HistoryDispersionData.SelectedShotsDispData.RemoveShot(rowView.FlightData);
        }
    }

    public void DrawDispersionEllipses()
    {
        // With the toggle off, the ellipse image is hidden and no dispersion data is read.
        if (!_showDispersionToggle.isOn)
        {
            _ellipseImage.gameObject.SetActive(false);

            return;
        }

        //draw all selected shots ellipses
        //NOTE: 
        //all shots row value is contained with dispersion data of whole data, used distinct IsAvgSelected flag
        var dispDataList = _globalSortedData
            .Where(data =>
                data.HistoryDispersionData.IsAvgSelected ||
                (data.HistoryDispersionData.SelectedShotsDispData != null && data.HistoryDispersionData.SelectedShotsDispData.IsDispersionAvailable))
            .Select(data=>GetEllipseData(data.swatchColor, 
                data.HistoryDispersionData.IsAvgSelected ? data.HistoryDispersionData.FullDispersionData : data.HistoryDispersionData.SelectedShotsDispData));

        // Materialised once so that Any and DrawEllipses do not each re-run the query and
        // GetEllipseData.
        var ellipsesDataList = dispDataList.ToList();
        // Each group gives at most one ellipse, and IsAvgSelected wins over individual selections.
        // If no group qualifies, the image is hidden.
        if (!ellipsesDataList.Any())
        {
            _ellipseImage.gameObject.SetActive(false);

            return;
        }

        _ellipseImage.gameObject.SetActive(true);

        _ellipseImage.DrawEllipses(ellipsesDataList);
    }

    private void AddShotCurves(bool isAdd, ShotHistoryRowView rowView)
    {
        if (isAdd)
        {
            // The first selection of a row builds its curve pair; later selections only show it
            // again.
            if (!_graphCurveObjs.ContainsKey(rowView))
            {
                IList<TFlightPoint> trajectory;
                if (!rowView.IsAvg)
                {
                    var flightData = rowView.FlightData.GetFlightData();
                    trajectory = flightData;
                }
                else
                {
                    // An average row's swingLength is cast back to SwingTypes so the key matches
                    // the one built in Init.
                    var clubKey = GetClubKey(rowView.FlightData.ClubInfo.UniqueId, (SwingTypes)rowView.FlightData.swingLength, rowView.FlightData.eventPlayer);
                    trajectory = _averageTrajectories[clubKey];
                }

                // Clones the prefab under the prefab's own parent, so the clone is placed beside
                // the template.
                var topGraphObj = Instantiate(_topGraphPrefab, _topGraphPrefab.transform.parent);
                var topGraph = topGraphObj.GetComponent<GraphCurve>();
                // Both graphs get the same trajectory, the row's flight colour and identical
                // render arguments.
                topGraph.RenderLine(trajectory, rowView.FlightData.flightColor, false, 1, 1, true,
                    350);

                var bottomGraphObj = Instantiate(_bottomGraphPrefab, _bottomGraphPrefab.transform.parent);
                var bottomGraph = bottomGraphObj.GetComponent<GraphCurve>();
                bottomGraph.RenderLine(trajectory, rowView.FlightData.flightColor, false, 1, 1, true,
                    350);

                _graphCurveObjs.Add(rowView, new ShotCurvesInfo { TopCurve = topGraphObj, BottomCurve = bottomGraphObj});
            }
            else
            {
                // Reshows a pair that was hidden by an earlier deselection, which avoids
                // rebuilding it.
                _graphCurveObjs[rowView].SetActive(true);
            }
        }
        else
        {
            if (_graphCurveObjs.ContainsKey(rowView))
            {
                _graphCurveObjs[rowView].SetActive(false);
            }
            else
            {
                // Reached when a row that never created curves is deselected.
                AppLog.LogError("Trying to remove graph obj tha is not exist");
            }
        }
    }

    /// <summary>
    /// For Full swings the key is club plus player. For example, club "X" with player "P" gives
    /// "XP". Other swing types append a parenthesised swing string, with " SWING" added unless the
    /// swing type is the enum's default value.
    /// </summary>
    private string GetClubKey(string clubName, SwingTypes swingType, string eventPlayer)
    {
        // A null player is treated as empty, so it adds nothing to the key.
        var playerKey = string.IsNullOrEmpty(eventPlayer) ? "" : eventPlayer;

        return swingType == SwingTypes.Full
            ? $"{clubName}{playerKey}"
            : $"{clubName}{playerKey} ({swingType.GetSwingTypeString()}{(swingType != default(SwingTypes) ? " SWING" : "")})";
    }

    private void OnGraphShotSelected(bool selected, ShotHistoryRowView rowView)
    {
        // Rows without curves, such as rows filtered out of AddShotCurves, are ignored.
        if (_graphCurveObjs.ContainsKey(rowView))
        {
            _graphCurveObjs[rowView].Select(selected);
        }
    }

    /// <summary>
    /// Maps a dispersion ellipse into image space. The centre is shifted back by the ball offset,
    /// converted to display units, and scaled by Width/350. It is then moved down by half the width
    /// and rotated a quarter turn by mapping (x, y) to (y, -x). With Width 700 the scale is 2, so
    /// (10, 5) becomes (20, 10), then (20, -340), then (-340, -20).
    /// </summary>
    private EllipseData GetEllipseData(UnityEngine.Color clubColor, ShotsDispersionData dispData)
    {
        var ovalCenterOffset = 118.5399f; //ball offset from the 0, for ball position graph

        float scaleFactor = _ellipseImage.Width / 350f;
        var showTotalEllipse = true;

        var calculatedCenterPoint = (showTotalEllipse
                                         ? dispData.EllipseTotalCenterPoint
                                         : dispData.EllipseCarryCenterPoint)
                                    - new Vector2(UnitsConverter.Instance.ConvertToYards(ovalCenterOffset), 0);
        calculatedCenterPoint = new Vector2(
            UnitsConverter.Instance.GetDistance(calculatedCenterPoint.x),
            UnitsConverter.Instance.GetDistance(calculatedCenterPoint.y));

        calculatedCenterPoint = calculatedCenterPoint * scaleFactor - new Vector2(0f, _ellipseImage.Width * 0.5f);
        calculatedCenterPoint = new Vector2(calculatedCenterPoint.y, -calculatedCenterPoint.x);

        //half ellipse long axes
        float a = UnitsConverter.Instance.GetDistance(showTotalEllipse ? dispData.EllipseTotalAYards : dispData.EllipseCarryAYards) * scaleFactor;
        //half ellipse short axes
        float b = UnitsConverter.Instance.GetDistance(showTotalEllipse ? dispData.EllipseTotalBYards : dispData.EllipseCarryBYards) * scaleFactor;
        // The angle is mirrored into the rotated image frame. For example, an ellipse angle of 10
        // gives 260.
        float angle = (90f + 180f) - (showTotalEllipse ? dispData.EllipseTotalAngle : dispData.EllipseCarryAngle);

        var ellipseData = new EllipseData(a, b, angle, calculatedCenterPoint);

        // The alpha is truncated to a whole 0–255 step: (int)(255 × 0.2f) = 51, giving 51/255.
        ellipseData.SetEllipseColor(new UnityEngine.Color(clubColor.r, clubColor.g, clubColor.b, ((int)(255 * 0.2f)) / 255f));

        return ellipseData;
    }


    /// <summary>
    /// Holds one row's top-graph and bottom-graph curve objects, which are always shown, hidden and
    /// highlighted together.
    /// </summary>
    private class ShotCurvesInfo
    {
        public GameObject TopCurve;
        public GameObject BottomCurve;

        public void SetActive(bool active)
        {
            TopCurve.SetActive(active);
            BottomCurve.SetActive(active);
        }

        public void Select(bool select)
        {
            TopCurve.GetComponent<GraphCurve>().SetSelected(select);
            BottomCurve.GetComponent<GraphCurve>().SetSelected(select);
        }
    }
}
