/*
 * Fills the second results page from a BagMappingGameData. Init clears the old drawing,
 * recalculates, and stores the data and a pixel scale taken from the graph height. It then writes
 * the tendency figures, sets up the club rows and places one cloned marker per club with shots.
 * The order of the drawn clubs fixes each club's ellipse slot. UpdateVisibility runs after drawing
 * and after every toggle, and shows markers and ellipses for the toggled clubs, or for all clubs
 * when none is toggled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Second overview page of the bag-mapping results: the direction tendencies of the whole bag and
/// an overhead view with every club's average landing point and dispersion ellipse (clubs with at
/// least three shots), carry or total as selected. The graph spans MaxDistance from the bottom
/// edge, with the target line in the middle. Club rows filter the clubs as on the side view.
/// </summary>
public class BagMappingTopFinalResultsView : MonoBehaviour
{
    /// <summary>
    /// Distance that fills the graph height; a 700-pixel graph gives _yardsToPixelsKoef = 700 / 350
    /// = 2 pixels per unit.
    /// </summary>
    private const int MaxDistance = 350;
    /// <summary>
    /// Same value as the x of CBallFlightManager.TeePosition; GetEllipseData converts it to yards.
    /// </summary>
    private const float BallStartingPositionX = 118.5399f;

    [SerializeField] private Text _sideAngleTendencyValue;
    [SerializeField] private Text _shotShapeTendencyValue;
    [SerializeField] private Text _offlineTendencyValue;
    [SerializeField] private Text _avgDispersionValue;
    [SerializeField] private BagMappingResultsClubView[] _clubViews;

    [SerializeField] private RectTransform _fullGraphTransform;
    [SerializeField] private RectTransform _graphTransform;
    [SerializeField] private EllipseImage _dispersionEllipse;
    [SerializeField] private Image _avgPoint;

    /// <summary>
    /// Clubs with markers, in drawing order. A club's index here is its ellipse slot, which can
    /// differ from its row index when clubs without shots are skipped.
    /// </summary>
    private readonly List<BagMappingPointSetup> _drawnPoints = new List<BagMappingPointSetup>();
    private readonly Dictionary<BagMappingPointSetup, GameObject> _avgPoints = new Dictionary<BagMappingPointSetup, GameObject>();
    private readonly HashSet<BagMappingPointSetup> _selectedPoints = new HashSet<BagMappingPointSetup>();

    /// <summary>
    /// Kept between Init and Deinit because the toggle callback and the ellipse code read it later;
    /// it is null after Deinit or after an early return in Init.
    /// </summary>
    private BagMappingGameData _gameData;
    private float _yardsToPixelsKoef;

    public RectTransform GraphTransform => _fullGraphTransform;

    /// <summary>
    /// Redraws the page on every call.
    /// </summary>
    public void Init(BagMappingGameData gameData)
    {
        Deinit();
        gameData.Calculate();
        if (gameData.SortedPoints == null)
        {
            return;
        }

        _gameData = gameData;
        _yardsToPixelsKoef = _graphTransform.rect.height / MaxDistance;
        FillTendencyInfo();
        FillClubViews();
        DrawPoints();
    }

    public void Deinit()
    {
        foreach (var point in _avgPoints.Values)
        {
            Destroy(point);
        }
        _avgPoints.Clear();
        _drawnPoints.Clear();
        _selectedPoints.Clear();
        _dispersionEllipse.Clear();
        _gameData = null;
    }

    private void FillTendencyInfo()
    {
        var units = UnitsConverter.CurrentDistanceUnitsShort;
        _sideAngleTendencyValue.text = _gameData.AvgSideAngleString;
        _shotShapeTendencyValue.text = _gameData.AvgTendencyString;
        _offlineTendencyValue.text = string.Format("{0:F0} {1}, {2}", UnitsConverter.Instance.GetDistance(_gameData.AvgOffline), units,
            BagMappingPointSetup.GetOfflineString(_gameData.AvgOffline));
        _avgDispersionValue.text = string.Format("{0:F1} {1}", UnitsConverter.Instance.GetDistance(
            _gameData.IsTotalSelected ? _gameData.AvgTotalDispersion : _gameData.AvgCarryDispersion), units);
    }

    private void FillClubViews()
    {
        for (int i = 0; i < _clubViews.Length; i++)
        {
            if (i < _gameData.SortedPoints.Count)
            {
                var point = _gameData.SortedPoints[i];
                _clubViews[i].Setup(point, Club.GetClubColorByIndex(_gameData.Points.IndexOf(point)), _gameData.IsTotalSelected);
                _clubViews[i].OnToggled = OnClubToggled;
            }
            else
            {
                _clubViews[i].OnToggled = null;
                _clubViews[i].Reset();
            }
        }
    }

    private void DrawPoints()
    {
        foreach (var point in _gameData.SortedPoints)
        {
            // A club with no shots gets no marker and no ellipse slot.
            if (point.Shots.Count == 0)
            {
                continue;
            }

            var avgPoint = Instantiate(_avgPoint.gameObject, _avgPoint.transform.parent);
            var avgDistance = _gameData.IsTotalSelected ? point.AvgTotal : point.AvgCarry;
            // Average offline through the units converter and average carry or total, both times
            // the same scale; 10 and 150 at 2 pixels per unit give (20, 300).
            avgPoint.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(UnitsConverter.Instance.GetDistance(point.AvgOffline), avgDistance) * _yardsToPixelsKoef;
            avgPoint.GetComponent<Image>().color = GetClubColor(point);
            _avgPoints.Add(point, avgPoint);
            _drawnPoints.Add(point);
        }

        UpdateVisibility();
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

        UpdateVisibility();
    }

    /// <summary>
    /// Each drawn club keeps its own ellipse slot, so hiding one leaves the others in place.
    /// </summary>
    private void UpdateVisibility()
    {
        // Every drawn club is visited on each pass, so a slot hidden earlier is drawn again once
        // its club shows.
        for (int i = 0; i < _drawnPoints.Count; i++)
        {
            var point = _drawnPoints[i];
            var isVisible = _selectedPoints.Count == 0 || _selectedPoints.Contains(point);
            _avgPoints[point].SetActive(isVisible);
            // A visible club with fewer than three shots keeps only its marker, and its slot stays
            // hidden.
            if (isVisible && point.Shots.Count >= 3)
            {
                // Passes the slot index and the club's position in Points, the same index the
                // colours use.
                _dispersionEllipse.DrawEllipseWithIndex(i, _gameData.Points.IndexOf(point), GetEllipseData(point));
            }
            else
            {
                _dispersionEllipse.HideEllipseWithIndex(i);
            }
        }
        _dispersionEllipse.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same geometry as the single-club chart, with the centre measured from the graph middle.
    /// </summary>
    private EllipseData GetEllipseData(BagMappingPointSetup point)
    {
        var isTotal = _gameData.IsTotalSelected;
        var ellipseCenter = isTotal ? point.TotalEllipseCenterPoint : point.CarryEllipseCenterPoint;
        // Adds the ellipse's own offset and moves x from the world tee line to the target line: x
        // becomes centre.x + ellipse.x − tee x in yards, and y becomes centre.y + ellipse.y.
        var centerPoint = (isTotal ? point.TotalCenterPoint : point.CarryCenterPoint)
            - new Vector2(UnitsConverter.Instance.ConvertToYards(BallStartingPositionX) - ellipseCenter.x, -ellipseCenter.y);
        centerPoint = new Vector2(UnitsConverter.Instance.GetDistance(centerPoint.x), UnitsConverter.Instance.GetDistance(centerPoint.y));
        // Distances count from the bottom edge, as for the markers, but the centre is measured
        // from the graph middle; y 150 at 2 pixels per unit on a 700-pixel graph gives 300 − 350 =
        // −50.
        centerPoint = centerPoint * _yardsToPixelsKoef - new Vector2(0f, _graphTransform.rect.height * 0.5f);

        // The semi-axes get the same units conversion and scale as the centre, so each ellipse
        // lines up with its marker.
        var a = UnitsConverter.Instance.GetDistance(isTotal ? point.TotalEllipseAYards : point.CarryEllipseAYards) * _yardsToPixelsKoef;
        var b = UnitsConverter.Instance.GetDistance(isTotal ? point.TotalEllipseBYards : point.CarryEllipseBYards) * _yardsToPixelsKoef;
        var ellipseData = new EllipseData(a, b, isTotal ? point.TotalEllipseAngle : point.CarryEllipseAngle, centerPoint);
        var color = GetClubColor(point);
        // Translucent, so overlapping ellipses stay readable.
        ellipseData.SetEllipseColor(new Color(color.r, color.g, color.b, 0.2f));
        return ellipseData;
    }

    private Color GetClubColor(BagMappingPointSetup point)
    {
        return Club.GetClubColorByIndex(_gameData.Points.IndexOf(point));
    }
}
