/*
 * Fills the results panel for one mapped club: text summaries, a per-shot table and a graph of
 * shot landing points, the average point and a dispersion ellipse, where isTotal chooses total or
 * carry values throughout. Init stores the point setup and gap settings, redraws through
 * UpdateView and only then calls the done callback. UpdateView first destroys whatever the last
 * draw created, then fills labels and the table, then draws the graph. Inside DrawGraph the grid
 * must run first, because it sets _graphYLow, _graphYHigh and _yardsToPixelsKoef, which every
 * later positioning step reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagMappingIndividualResultsView : MonoBehaviour
{
    [SerializeField] 
    private Text _pointInfoLabel;
    [SerializeField]
    private Text _clubNameLabel;
    [SerializeField]
    private Text _clubDetailedNameLabel;
    [SerializeField]
    private Image _clubIcon;

    [SerializeField]
    private Text _avgDistanceValue;
    [SerializeField]
    private Text _avgDistanceUnits;
    [SerializeField]
    private Text _avgDistanceHeader;

    [SerializeField]
    private Text _shotDispersionValue;
    [SerializeField]
    private Text _shotDispersionUnits;

    [SerializeField]
    private Text _offlineTendencyValue;
    [SerializeField]
    private Text _offlineTendencyUnits;
    [SerializeField]
    private Image _offlineTendencyImageLeft;
    [SerializeField]
    private Image _offlineTendencyImageRight;

    [SerializeField]
    private Text _shotShapeTendencyLabel;
    [SerializeField]
    private Image _shotShapeTendencyImageLeft;
    [SerializeField]
    private Image _shotShapeTendencyImageRight;

    [SerializeField]
    private Text _gapToNextClubValue;
    [SerializeField]
    private Text _gapToNextClubUnits;
    [SerializeField]
    private Image _gapToNextClubImageOk;
    [SerializeField]
    private Image _gapToNextClubImageWarn;

    [SerializeField]
    private Text _gapToPrevClubValue;
    [SerializeField]
    private Text _gapToPrevClubUnits;
    [SerializeField]
    private Image _gapToPrevClubImageOk;
    [SerializeField]
    private Image _gapToPrevClubImageWarn;

    /// <summary>
    /// Row i shows shot i, so this array needs an entry for each shot in the point setup.
    /// </summary>
    [SerializeField]
    private BagMappingResultsShotView[] _shotInfos;
    [SerializeField]
    private BagMappingResultsShotView _averageShotInfo;
    [SerializeField]
    private Text _shotTableDistanceHeader;

    [SerializeField]
    private RectTransform _fullGraphTransform;
    [SerializeField] 
    private RectTransform _graphTransform;
    [SerializeField] 
    private EllipseImage _dispersionEllipse;
    [SerializeField] 
    private Image _shotPoint;
    [SerializeField] 
    private Image _tendencyPoint;
    [SerializeField] 
    private Text _graphDistanceMarker;
    [SerializeField]
    private CoordinateAxisTextureUGUI _axisTexture;

    /// <summary>
    /// Exposes the outer graph rect; scaling and bounds checks use the inner _graphTransform
    /// instead.
    /// </summary>
    public RectTransform GraphTransform => _fullGraphTransform;

    /// <summary>
    /// Distance markers and shot points cloned while drawing; ClearObjects destroys them at the
    /// start of the next UpdateView.
    /// </summary>
    private readonly List<GameObject> _objectForClear = new List<GameObject>();
    /// <summary>
    /// Pixels per distance unit, set in DrawGraphGrid from the vertical range; horizontal offsets
    /// and ellipse axes use it too, so both axes share one scale.
    /// </summary>
    private float _yardsToPixelsKoef;

    private BagMappingPointSetup _pointSetup;
    private int _pointNumber;
    private int _maxPoints;
    private float _intendedGap;
    private float _gapTolerance;
    /// <summary>
    /// Visible distance range in current units; after CorrectHighAndLowValues it is at least 40
    /// wide and never below 0.
    /// </summary>
    private int _graphYLow;
    private int _graphYHigh;

    /// <summary>
    /// Converted with ConvertToYards and subtracted from ball x positions and the ellipse centre,
    /// so lateral positions are measured from this x.
    /// </summary>
    private const float BallStartingPositionX = 118.5399f;
    /// <summary>
    /// Margin added beyond the farthest shot, and the multiple that the first grid line is aligned
    /// to.
    /// </summary>
    private const int MinStep = 5;

    /// <summary>
    /// The view is fully drawn before viewIsDoneAction runs; that delegate is invoked directly, so
    /// it must not be null.
    /// </summary>
    public void Init(BagMappingPointSetup setup, int pointNumber, int maxPoints,
        bool isTotal, float intendedGap, float gapTolerance, 
        Action viewIsDoneAction)
    {
        _pointSetup = setup;
        _pointNumber = pointNumber;
        _maxPoints = maxPoints;
        _intendedGap = intendedGap;
        _gapTolerance = gapTolerance;

        UpdateView(isTotal);
        viewIsDoneAction();
    }

    /// <summary>
    /// Releases the axis texture created by DrawTexture.
    /// </summary>
    public void Deinit()
    {
        _axisTexture.CleanUp();
    }

    private void UpdateView(bool isTotal)
    {
        // Clearing first stops markers and shot points piling up across redraws, and hides table
        // rows left over from a point with more shots.
        ClearObjects();
        FillUIData(isTotal);
        FillShotsTable(isTotal);
        DrawGraph(isTotal);
    }

    private void ClearObjects()
    {
        foreach (var go in _objectForClear)
        {
            Destroy(go);
        }
        _objectForClear.Clear();

        foreach (var info in _shotInfos)
        {
            info.gameObject.SetActive(false);
        }

        _averageShotInfo.gameObject.SetActive(false);
    }

    private void FillUIData(bool isTotal)
    {
        FillClubInfo();
        FillAvgDistanceInfo(isTotal);
        FillShotDispersionInfo(isTotal);
        FillOfflineTendencyInfo();
        FillShotShapeTendencyInfo();
        FillNextGapInfo(isTotal);
        FillPrevGapInfo(isTotal);
    }

    private void FillClubInfo()
    {
        _pointInfoLabel.SetLocalizedTextFormat("BagMapping_ClubOf", _pointNumber.ToString(), _maxPoints.ToString(),
            Club.GetLocalizedClubName(_pointSetup.ClubInfo.ClubName));
        _clubNameLabel.text = Club.GetLocalizedClubName(_pointSetup.ClubInfo.ClubName);
        // The brand label is hidden when the brand is blank, though its text is still assigned.
        _clubDetailedNameLabel.gameObject.SetActive(!string.IsNullOrWhiteSpace(_pointSetup.ClubInfo.ClubBrand));
        _clubDetailedNameLabel.text = _pointSetup.ClubInfo.GetLimitedBrandModelString(20);
        _clubIcon.sprite = Resources.Load<Sprite>("_Textures/clubs/" +
                                                  Club.GetClubHighresSpriteName(_pointSetup.ClubInfo.ClubName));
    }

    private void FillAvgDistanceInfo(bool isTotal)
    {
        // The stored average is rounded to a whole number for display.
        _avgDistanceValue.text = Mathf.RoundToInt(isTotal ? _pointSetup.AvgTotal : _pointSetup.AvgCarry).ToString();
        _avgDistanceUnits.text = UnitsConverter.CurrentDistanceUnitsLong;
        _avgDistanceHeader.SetLocalizedTextFormat("BagMapping_Avg",
            isTotal ? LocalizationManager.GetLocalizedString("BagMapping_Total") : LocalizationManager.GetLocalizedString("BagMapping_Carry"));
    }

    private void FillShotDispersionInfo(bool isTotal)
    {
        _shotDispersionValue.text =
            Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(
                isTotal ? _pointSetup.TotalDispersion : _pointSetup.CarryDispersion)).ToString();
        _shotDispersionUnits.text = UnitsConverter.CurrentDistanceUnitsLong;
    }

    private void FillOfflineTendencyInfo()
    {
        // Shown with one decimal; a negative value shows the left arrow, zero or positive the
        // right one.
        _offlineTendencyValue.text = UnitsConverter.Instance.GetDistance(_pointSetup.AvgOffline).ToString("F1");
        _offlineTendencyUnits.text = UnitsConverter.CurrentDistanceUnitsShort;
        _offlineTendencyImageLeft.gameObject.SetActive(_pointSetup.AvgOffline < 0);
        _offlineTendencyImageRight.gameObject.SetActive(_pointSetup.AvgOffline >= 0);
    }

    private void FillShotShapeTendencyInfo()
    {
        _shotShapeTendencyLabel.text = _pointSetup.TendencyString;
        // Same sign rule as offline: negative shows the left image, zero or positive the right.
        _shotShapeTendencyImageLeft.gameObject.SetActive(_pointSetup.AvgTendency < 0);
        _shotShapeTendencyImageRight.gameObject.SetActive(_pointSetup.AvgTendency >= 0);
    }

    private void FillNextGapInfo(bool isTotal)
    {
        var nextGap = isTotal ? _pointSetup.GAPTotalNextPoint : _pointSetup.GAPCarryNextPoint;

        // Without a next point, the value shows the localized N/A text, the units are blank and
        // both status icons stay hidden whatever IsGapOk returns.
        _gapToNextClubValue.text = _pointSetup.HasNextPoint ? nextGap.ToString("F1") : LocalizationManager.GetLocalizedString("Practice_NA");
        _gapToNextClubUnits.text = _pointSetup.HasNextPoint ? UnitsConverter.CurrentDistanceUnitsShort : "";

        var isOk = IsGapOk(nextGap);
        _gapToNextClubImageOk.gameObject.SetActive(_pointSetup.HasNextPoint && isOk);
        _gapToNextClubImageWarn.gameObject.SetActive(_pointSetup.HasNextPoint && !isOk);
    }

    /// <summary>
    /// The intended gap and tolerance are converted to current units, then the gap must lie in the
    /// inclusive band gap ± tolerance; with 10 and 3 the band is 7 to 13, so 13.0 passes and 13.1
    /// warns. gapValue is compared as given.
    /// </summary>
    private bool IsGapOk(float gapValue)
    {
        var gapInCurrentUnits = UnitsConverter.Instance.GetDistance(_intendedGap);
        var toleranceInCurrentUnits = UnitsConverter.Instance.GetDistance(_gapTolerance);

        return gapInCurrentUnits + toleranceInCurrentUnits >= gapValue && gapValue >= gapInCurrentUnits - toleranceInCurrentUnits;
    }

    private void FillPrevGapInfo(bool isTotal)
    {
        var prevGap = isTotal ? _pointSetup.GAPTotalPrevPoint : _pointSetup.GAPCarryPrevPoint;

        // Mirrors FillNextGapInfo for the previous club.
        _gapToPrevClubValue.text = _pointSetup.HasPrevPoint ? prevGap.ToString("F1") : LocalizationManager.GetLocalizedString("Practice_NA");
        _gapToPrevClubUnits.text = _pointSetup.HasPrevPoint ? UnitsConverter.CurrentDistanceUnitsShort : "";

        var isOk = IsGapOk(prevGap);
        _gapToPrevClubImageOk.gameObject.SetActive(_pointSetup.HasPrevPoint && isOk);
        _gapToPrevClubImageWarn.gameObject.SetActive(_pointSetup.HasPrevPoint && !isOk);
    }

    private void FillShotsTable(bool isTotal)
    {
        // The header is set even when there are no shots; the rows and the average row then stay
        // hidden by ClearObjects.
        _shotTableDistanceHeader.SetLocalizedText(isTotal ? "BagMapping_Total" : "BagMapping_Carry");
        if (_pointSetup.Shots.Count == 0)
        {
            return;
        }

        for (int i = 0; i < _pointSetup.Shots.Count; ++i)
        {
            var shotSetup = _pointSetup.Shots[i];
            var shotView = _shotInfos[i];

            shotView.ShotNumber.text = (i + 1).ToString();
            var carryValue = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(shotSetup.ShotFlightData.carry));
            var rollValue = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(shotSetup.ShotFlightData.roll));
            // Carry and roll are rounded separately before adding, so carry 100.4 and roll 10.4
            // show 110, not the 111 that rounding 110.8 would give.
            shotView.Distance.text = (isTotal ? carryValue + rollValue : carryValue).ToString();

            shotView.Offline.text = UnitsConverter.Instance.GetDistance(shotSetup.ShotFlightData.offline).ToString("F1");
            shotView.Shape.text = shotSetup.GetTendency();
            shotView.gameObject.SetActive(true);
        }

        // The average row reuses the stored averages and leaves its ShotNumber text untouched.
        _averageShotInfo.Distance.text = isTotal ?
            Mathf.RoundToInt(_pointSetup.AvgTotal).ToString()
            : Mathf.RoundToInt(_pointSetup.AvgCarry).ToString();
        _averageShotInfo.Offline.text = UnitsConverter.Instance.GetDistance(_pointSetup.AvgOffline).ToString("F1");
        _averageShotInfo.Shape.text = _pointSetup.TendencyString;
        _averageShotInfo.gameObject.SetActive(true);
    }

    private void DrawGraph(bool isTotal)
    {
        DrawGraphGrid(isTotal);
        DrawAvgPoint(isTotal);
        DrawShots(isTotal);
        DrawDispersionEllipse(isTotal);
    }

    /// <summary>
    /// Example: a 400 px tall graph over a 60 to 100 range gives 10 px per unit. The range must be
    /// known before the scale, and the scale before the marker positions in CalculateAxisList.
    /// </summary>
    private void DrawGraphGrid(bool isTotal)
    {
        CalculateLowAndHighPoints(isTotal);
        _yardsToPixelsKoef = _graphTransform.rect.height / (_graphYHigh - _graphYLow);
        var axes = CalculateAxisList();

        var textureSizeDelta = _graphTransform.rect;
        // The grid texture is sized to the inner graph rect, truncated to whole pixels.
        _axisTexture.DrawTexture((int)textureSizeDelta.width, (int)textureSizeDelta.height,
            _graphYLow, _graphYHigh, axes.ToArray(),
            CoordinateAxisTextureUGUI.AxisDirection.Vertical, new Color(0.95f, 0.95f, 0.95f), 2);
    }

    /// <summary>
    /// Half the span is the larger distance from the centre to the shortest or longest shot, plus
    /// MinStep. Example: centre 150, shortest 140, longest 165 gives max(10, 15) + 5 = 20, so the
    /// range is 130 to 170. Only the centre goes through GetDistance here; the shortest and longest
    /// values are used as stored.
    /// </summary>
    private void CalculateLowAndHighPoints(bool isTotal)
    {
        var shortestShot = isTotal
            ? _pointSetup.ShortestShotTotal
            : _pointSetup.ShortestShotCarry;
        var longestShot = isTotal
            ? _pointSetup.LongestShotTotal
            : _pointSetup.LongestShotCarry;
        var centerPoint = isTotal
            ? _pointSetup.TotalCenterPoint
            : _pointSetup.CarryCenterPoint;

        var centerDistance = UnitsConverter.Instance.GetDistance(centerPoint.y);
        var distanceToShortest = Mathf.Abs(centerDistance - shortestShot);
        var maxDistance = Mathf.Max(Mathf.Abs(centerDistance - longestShot), distanceToShortest) + MinStep;

        // The int casts truncate, and low is clamped at 0 before widening.
        var minLow = Mathf.Max((int)(centerDistance - maxDistance), 0);
        var maxHigh = (int)(centerDistance + maxDistance);
        CorrectHighAndLowValues(ref minLow, ref maxHigh);
        _graphYLow = minLow;
        _graphYHigh = maxHigh;
    }

    /// <summary>
    /// The first grid line is the first multiple of 5 strictly above low: 130 or 132 both give 135.
    /// Lines then advance by CalculateStep while below high. Each line also clones a label placed
    /// at x 10 and y (value − low) × scale + 10.
    /// </summary>
    private List<int> CalculateAxisList()
    {
        var axisStep = CalculateStep();
        var axes = new List<int>();
        var lowIter = _graphYLow / MinStep * MinStep + MinStep;
        while (lowIter < _graphYHigh)
        {
            axes.Add(lowIter);

            GameObject go = Instantiate(_graphDistanceMarker.gameObject, _graphDistanceMarker.transform.parent);
            go.GetComponent<Text>().text = lowIter.ToString();
            go.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, lowIter * _yardsToPixelsKoef - _graphYLow * _yardsToPixelsKoef + 10);
            _objectForClear.Add(go);
            go.SetActive(true);

            lowIter += axisStep;
        }

        return axes;
    }

    /// <summary>
    /// Aims for about eight intervals, rounded to a multiple of 5: a range of 40 gives 5, and 120
    /// gives 15 → 3 → 15. The zero guard keeps the step positive so the loop in CalculateAxisList
    /// ends.
    /// </summary>
    private int CalculateStep()
    {
        var distance = Mathf.RoundToInt((_graphYHigh - _graphYLow) / 8.0f);
        distance = Mathf.RoundToInt(distance / 5.0f) * 5;
        if (distance == 0)
        {
            distance = 5;
        }

        return distance;
    }

    /// <summary>
    /// Widens by 5 on each side until the span reaches 40; once low is pinned at 0 only high grows.
    /// Example: 2 to 22 becomes 0–27, 0–32, 0–37, then 0–42.
    /// </summary>
    private void CorrectHighAndLowValues(ref int low, ref int high)
    {
        while (high - low < 40)
        {
            high = high + 5;
            low = low - 5;
            if (low < 0)
            {
                low = 0;
            }
        }
    }

    /// <summary>
    /// With no shots, or when the scaled average falls outside the graph, the tendency marker is
    /// hidden. Otherwise x is the converted average offline, and y is the average distance minus
    /// low, both multiplied by the scale.
    /// </summary>
    private void DrawAvgPoint(bool isTotal)
    {
        if (_pointSetup.Shots.Count == 0)
        {
            _tendencyPoint.gameObject.SetActive(false);
            return;
        }

        var avgDistance = isTotal ? _pointSetup.AvgTotal : _pointSetup.AvgCarry;
        var offline = UnitsConverter.Instance.GetDistance(_pointSetup.AvgOffline);
        var pointPositionOnMap = new Vector2(offline, avgDistance);
        var posVector3 = new Vector3(pointPositionOnMap.x, pointPositionOnMap.y - _graphYLow);
        posVector3 *= _yardsToPixelsKoef;

        if (!IsPointInGraphArea(posVector3))
        {
            _tendencyPoint.gameObject.SetActive(false);
            return;
        }

        _tendencyPoint.transform.GetComponent<RectTransform>().anchoredPosition = posVector3;
        _tendencyPoint.gameObject.SetActive(true);
    }

    /// <summary>
    /// x is checked against half the width on either side, y against the full height.
    /// </summary>
    private bool IsPointInGraphArea(Vector3 point)
    {
        return Mathf.Abs(point.x) <= _graphTransform.rect.width / 2.0f && Mathf.Abs(point.y) <= _graphTransform.rect.height;
    }

    /// <summary>
    /// Each position is shifted by the converted start x, turned into current units, moved down by
    /// low and scaled. Points outside the graph are skipped, and each clone goes on the clear list.
    /// </summary>
    private void DrawShots(bool isTotal)
    {
        foreach (var shotData in _pointSetup.Shots)
        {
            var shotPoint = isTotal ? shotData.TotalBallPosition : shotData.CarryBallPosition;
            var shotPointValueNormalized = shotPoint - new Vector2(
                                               UnitsConverter.Instance.ConvertToYards(BallStartingPositionX), 0);
            shotPointValueNormalized = new Vector2(
                UnitsConverter.Instance.GetDistance(shotPointValueNormalized.x),
                UnitsConverter.Instance.GetDistance(shotPointValueNormalized.y) - _graphYLow);
            shotPointValueNormalized *= _yardsToPixelsKoef;
            if (!IsPointInGraphArea(shotPointValueNormalized))
            {
                continue;
            }

            var pointObj = Instantiate(_shotPoint.gameObject, _shotPoint.transform.parent);
            pointObj.transform.GetComponent<RectTransform>().anchoredPosition = shotPointValueNormalized;
            pointObj.SetActive(true);
            _objectForClear.Add(pointObj);
        }
    }

    private void DrawDispersionEllipse(bool isTotal)
    {
        // At least three shots are needed before the ellipse is drawn; with fewer it is hidden.
        if (_pointSetup.Shots.Count < 3)
        {
            _dispersionEllipse.gameObject.SetActive(false);
            return;
        }

        _dispersionEllipse.DrawEllipse(GetEllipseData(isTotal));
        _dispersionEllipse.gameObject.SetActive(true);
    }

    private EllipseData GetEllipseData(bool isTotal)
    {
        if (_pointSetup.Shots.Count < 3)
        {
            // Zero-sized ellipse for fewer than three shots, matching the guard in
            // DrawDispersionEllipse.
            return new EllipseData(0, 0, 0, Vector2.zero);
        }

        return new EllipseData(GetEllipseA(isTotal), GetEllipseB(isTotal), GetEllipseAngle(isTotal),
            GetCenterPoint(isTotal));
    }

    /// <summary>
    /// The semi-axis is converted to current units, then to pixels with the graph scale;
    /// GetEllipseB does the same for the other axis.
    /// </summary>
    private float GetEllipseA(bool isTotal)
    {
        return (isTotal
            ? UnitsConverter.Instance.GetDistance(_pointSetup.TotalEllipseAYards)
            : UnitsConverter.Instance.GetDistance(_pointSetup.CarryEllipseAYards)) * _yardsToPixelsKoef;
    }

    private float GetEllipseB(bool isTotal)
    {
        return (isTotal
            ? UnitsConverter.Instance.GetDistance(_pointSetup.TotalEllipseBYards)
            : UnitsConverter.Instance.GetDistance(_pointSetup.CarryEllipseBYards)) * _yardsToPixelsKoef;
    }

    private float GetEllipseAngle(bool isTotal)
    {
        return isTotal
            ? _pointSetup.TotalEllipseAngle
            : _pointSetup.CarryEllipseAngle;
    }

    /// <summary>
    /// Starts from the overall centre and shifts x by the ellipse centre minus the converted start
    /// x, and y by the ellipse centre y. It then converts to current units, subtracts low and
    /// scales. Finally it subtracts half the graph height, so this y is measured from the graph's
    /// vertical middle, not from the low edge like shot points.
    /// </summary>
    private Vector2 GetCenterPoint(bool isTotal)
    {
        var ellipseCenter = isTotal
            ? _pointSetup.TotalEllipseCenterPoint
            : _pointSetup.CarryEllipseCenterPoint;

        var centerPoint = isTotal
            ? _pointSetup.TotalCenterPoint
            : _pointSetup.CarryCenterPoint;
        centerPoint -= new Vector2(
            UnitsConverter.Instance.ConvertToYards(BallStartingPositionX) - ellipseCenter.x, -ellipseCenter.y);

        centerPoint = new Vector2(UnitsConverter.Instance.GetDistance(centerPoint.x), UnitsConverter.Instance.GetDistance(centerPoint.y) - _graphYLow);
        centerPoint = centerPoint * _yardsToPixelsKoef - new Vector2(0, _graphTransform.rect.height * 0.5f);

        return centerPoint;
    }
}
