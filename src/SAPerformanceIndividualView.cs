/*
 * Shows one target's results: labels for club, distance, accuracy, dispersion, tendency and
 * handicap, a per-shot table with an average row, and a graph centered on the pin. Init or
 * OnEnable calls UpdateView, which first destroys the previous shot points and hides the rows,
 * then fills the labels and the table, and finally draws the graph. Positions are yards converted
 * to pixels by a scale that is recomputed on each draw. Grid lines are drawn only on the first
 * draw and are kept afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SAPerformanceIndividualView : MonoBehaviour {
    /// <summary>
    /// The graph's height spans this many yards, e.g. a 400-pixel-high graph gives 4 pixels per
    /// yard.
    /// </summary>
    private const int FieldWidth = 100;

    [SerializeField] private Text _targetInfoLabel;
    [SerializeField] private Text _graphDistanceLabel;
    [SerializeField] private Text _greenAccuracyLabel;
    [SerializeField] private Text _shotDispersionLabel;
    [SerializeField] private Text _shotDispersionUnits;
    [SerializeField] private Text _tendencyLabel;
    [SerializeField] private Text _handicapLabel;
    [SerializeField] private SAPerformanceShotView[] _shotInfos;
    [SerializeField] private SAPerformanceShotView _averageShotInfo;

    [SerializeField] private RectTransform _graphTransform;
    [SerializeField] private EllipseImage _dispersionEllipse;
    [SerializeField] private Image _greenTarget;
    [SerializeField] private Image _shotPoint;
    [SerializeField] private Image _tendencyPoint;
    [SerializeField] private GameObject _vGridLinePrefab;
    [SerializeField] private GameObject _hGridLinePrefab;

    private float yardsToPixelsCoef;
    /// <summary>
    /// Grid lines are never added to _objectForClear, so they survive redraws and are created only
    /// once.
    /// </summary>
    private bool _gridAlreadyDrawn;

    private SkillAssessmentTargetSetup _targetSetup;
    private int _targetNumber;
    
    /// <summary>
    /// Shot points created by DrawShots, destroyed on the next UpdateView.
    /// </summary>
    private readonly List<GameObject> _objectForClear = new List<GameObject>();

    private Vector2 _leftShortPoint;
    private Vector2 _rightLongPoint;
    /// <summary>
    /// DrawGraph resets this to zero, so the pin sits at the graph center and shot offsets in yards
    /// map straight to pixels.
    /// </summary>
    private Vector2 _centerPoint;

    public RectTransform GraphTransform {
        get { return _graphTransform; }
    }

    /// <summary>
    /// Before Init has run, _targetSetup is null and this shows the blank state.
    /// </summary>
    private void OnEnable() {
        UpdateView();
    }

    public void Init(SkillAssessmentTargetSetup setup, int targetNumber) {
        _targetSetup = setup;
        _targetNumber = targetNumber;
        UpdateView();
    }

    private void UpdateView() {
        ClearObjects();

        // Without a setup every label is blanked and the graph items are hidden; the rows were
        // already hidden by ClearObjects.
        if (_targetSetup == null) {
            _graphDistanceLabel.text = "";
            _targetInfoLabel.text = "";
            _greenAccuracyLabel.text = "";
            _shotDispersionLabel.text = "";
            _tendencyLabel.text = "";
            _handicapLabel.text = "";
            _greenTarget.gameObject.SetActive(false);
            _averageShotInfo.gameObject.SetActive(false);
            _dispersionEllipse.gameObject.SetActive(false);
            _tendencyPoint.gameObject.SetActive(false);
            return;
        }
        
        _graphDistanceLabel.text = string.Format("{0} {1}", Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(_targetSetup.Distance)), UnitsConverter.CurrentDistanceUnitsLong);

        var setup = _targetSetup;
        _targetInfoLabel.SetLocalizedTextFormat("SkillsAssessment_TargetClub", _targetNumber, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(setup.Distance)), UnitsConverter.CurrentDistanceUnitsShort, Club.GetLocalizedClubName(setup.ClubInfo.ClubName));
        // The accuracy fraction becomes a whole percent, e.g. 0.667 shows "67".
        _greenAccuracyLabel.text = Mathf.RoundToInt(setup.GreenAccuracy * 100).ToString();

        _tendencyLabel.text = setup.Shots.Count == 0 ? "" : setup.TendencyString;

        _handicapLabel.text = SkillAssessmentTargetSetup.GetHandicapString(setup.AvgHandicapValue);

        // The table and the graph both read the target's averages and shot list as they stand now.
        FillShotsTable();
        DrawGraph();
        
        _shotDispersionLabel.text = UnitsConverter.Instance.GetDistance(setup.Dispersion).ToString("F1");
        _shotDispersionUnits.text = UnitsConverter.CurrentDistanceUnitsShort;
    }

    private void FillShotsTable() {
        // With no shots the average row stays hidden, since ClearObjects turned it off.
        if (_targetSetup.Shots.Count == 0) {
            return;
        }

        // _shotInfos must have at least as many rows as there are shots.
        for (int i = 0; i < _targetSetup.Shots.Count; i++) {
            FillShotItem(_shotInfos[i], _targetSetup.Shots[i], i);
        }
        
        // A plus sign is added only to positive values; negatives carry their own minus and zero
        // has no sign, e.g. 2.34 shows "+2.3".
        var leftSign = _targetSetup.AvgLeftRight > 0 ? "+" : "";
        var longSign = _targetSetup.AvgShortLong > 0 ? "+" : "";
            
        // Distance to pin is shown in feet when metric is off, while the left-right and short-long
        // columns go through GetDistance.
        _averageShotInfo.DistanceToPin.text = UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.GetDistance(_targetSetup.AvgDistanceToPin).ToString("F1") : ConvertYardsToFeet(_targetSetup.AvgDistanceToPin).ToString("F1");
        _averageShotInfo.LeftRight.text = string.Format("{0}{1:F1}", leftSign, UnitsConverter.Instance.GetDistance(_targetSetup.AvgLeftRight));
        _averageShotInfo.LongShort.text = string.Format("{0}{1:F1}", longSign, UnitsConverter.Instance.GetDistance(_targetSetup.AvgShortLong));
        _averageShotInfo.Hit.text = _targetSetup.Hits.ToString();
        _averageShotInfo.Miss.text = _targetSetup.Misses.ToString();
        if (_averageShotInfo.DynamicHandicap != null) {
            _averageShotInfo.DynamicHandicap.text = SkillAssessmentTargetSetup.GetHandicapString(_targetSetup.AvgHandicapValue);
        }
        _averageShotInfo.gameObject.SetActive(true);
    }

    private void FillShotItem(SAPerformanceShotView shotView, SkillAssessmentShotData shotData, int i) {
        var leftSign = shotData.LeftRightDistance > 0 ? "+" : "";
        var longSign = shotData.ShortLongDistance > 0 ? "+" : "";

        shotView.ShotNumber.text = (i + 1).ToString();
        shotView.DistanceToPin.text = UnitsConverter.Instance.IsMetricsEnabled? UnitsConverter.Instance.GetDistance(shotData.DistanceToPin).ToString("F1"): ConvertYardsToFeet(shotData.DistanceToPin).ToString("F1");
        shotView.LeftRight.text = string.Format("{0}{1:F1}", leftSign, UnitsConverter.Instance.GetDistance(shotData.LeftRightDistance));
        shotView.LongShort.text = string.Format("{0}{1:F1}", longSign, UnitsConverter.Instance.GetDistance(shotData.ShortLongDistance));
        // Each shot counts as exactly one hit or one miss.
        shotView.Hit.text = shotData.IsHit ? "1" : "0";
        shotView.Miss.text = shotData.IsHit ? "0" : "1";
        if (shotView.DynamicHandicap != null) {
            shotView.SetDynamicHandicap(SkillAssessmentTargetSetup.GetHandicapString(shotData.DynamicHandicap));
        }
        shotView.gameObject.SetActive(true);
    }

    private void ClearObjects() {
        foreach (var go in _objectForClear) {
            Destroy(go);
        }

        _objectForClear.Clear();
        
        foreach (var shotInfo in _shotInfos) {
            shotInfo.gameObject.SetActive(false);
        }
        
        _averageShotInfo.gameObject.SetActive(false);
    }

    private void DrawGraph() {
        // Example: a graph height of 400 gives a coef of 4, so 15 yards is 60 pixels.
        yardsToPixelsCoef = _graphTransform.rect.height / FieldWidth;
        _centerPoint = Vector2.zero;
        
        DrawGraphGrid();
        DrawGreenTarget();
        DrawTendencyPoint();
        DrawShots();
        DrawDispersionEllipse();
    }

    private void DrawGraphGrid() {
        if (_gridAlreadyDrawn) {
            return;
        }
        
        // Vertical lines sit at ±15 and ±30 yards and horizontal lines at ±15, ±30 and ±45 yards,
        // all inside the ±50-yard height.
        for (int i = 1; i <= 2; i++) {
            var leftLine = Instantiate(_vGridLinePrefab, _vGridLinePrefab.transform.parent);
            leftLine.SetActive(true);
            var posX = -15f * yardsToPixelsCoef * i;
            leftLine.transform.localPosition = new Vector3(posX, 0);
            
            var rightLine = Instantiate(_vGridLinePrefab, _vGridLinePrefab.transform.parent);
            rightLine.SetActive(true);
            posX = 15f * yardsToPixelsCoef * i;
            rightLine.transform.localPosition = new Vector3(posX, 0);
        }

        for (int i = 1; i <= 3; i++) {
            var topLine = Instantiate(_hGridLinePrefab, _hGridLinePrefab.transform.parent);
            topLine.SetActive(true);
            var posY = 15f * yardsToPixelsCoef * i;
            topLine.transform.localPosition = new Vector3(0, posY);
            
            var bottomLine = Instantiate(_hGridLinePrefab, _hGridLinePrefab.transform.parent);
            bottomLine.SetActive(true);
            posY = -15f * yardsToPixelsCoef * i;
            bottomLine.transform.localPosition = new Vector3(0, posY);
        }

        _gridAlreadyDrawn = true;
    }
    
    private void DrawGreenTarget() {
        _greenTarget.transform.localPosition = new Vector3(-_centerPoint.x * yardsToPixelsCoef, -_centerPoint.y * yardsToPixelsCoef);
        // The green is 30 yards across, enlarged by 10%, e.g. 30 × 4 × 1.1 = 132 pixels at a coef
        // of 4.
        _greenTarget.rectTransform.sizeDelta = new Vector2(30 * yardsToPixelsCoef * 1.1f, 30 * yardsToPixelsCoef * 1.1f);
        _greenTarget.gameObject.SetActive(true);
    }

    private void DrawTendencyPoint() {
        if (_targetSetup.Shots.Count == 0) {
            _tendencyPoint.gameObject.SetActive(false);
            return;
        }
        
        // Example: an average of 3 yards left-right and -5 yards short-long at a coef of 4 gives
        // (12, -20).
        var pos = new Vector3((_targetSetup.AvgLeftRight - _centerPoint.x) * yardsToPixelsCoef, (_targetSetup.AvgShortLong - _centerPoint.y) * yardsToPixelsCoef);
        // A tendency outside the graph is hidden rather than clamped to the edge.
        if (!IsPointInGraphArea(pos)) {
            _tendencyPoint.gameObject.SetActive(false);
            return;
        }
        
        _tendencyPoint.transform.localPosition = pos; 
        _tendencyPoint.gameObject.SetActive(true);
    }

    private void DrawShots() {
        foreach (var shot in _targetSetup.Shots) {
            var shotPos = new Vector3((shot.LeftRightDistance - _centerPoint.x) * yardsToPixelsCoef, (shot.ShortLongDistance - _centerPoint.y) * yardsToPixelsCoef);
            // Shots outside the graph are left out, so the graph can show fewer points than the
            // table has rows.
            if (!IsPointInGraphArea(shotPos)) {
                continue;
            }

            var point = Instantiate(_shotPoint.gameObject, _shotPoint.transform.parent);
            point.transform.localPosition = shotPos;
            point.SetActive(true);
            if (shot.IsHit) {
                // Hits are tinted orange; misses keep the prefab's color.
                point.GetComponent<Image>().color = new Color(255 / 255f, 164 / 255f, 0/255f, 1f);
            }
            _objectForClear.Add(point);
        }
    }

    /// <summary>
    /// The point is measured from the graph center, e.g. a 300-pixel-wide graph accepts |x| up to
    /// 150.
    /// </summary>
    private bool IsPointInGraphArea(Vector3 point) {
        return Mathf.Abs(point.x) <= _graphTransform.rect.width / 2f &&
               Mathf.Abs(point.y) <= _graphTransform.rect.height / 2f;
    }

    private void DrawDispersionEllipse() {
        // At least three shots are needed to draw a dispersion ellipse.
        if (_targetSetup.Shots.Count < 3) {
            _dispersionEllipse.gameObject.SetActive(false);
            return;
        }
        
        // The ellipse's axes and center come from the target in yards and are scaled to pixels;
        // the angle is passed on unchanged.
        var ellipseData = new EllipseData(_targetSetup.EllipseAYards * yardsToPixelsCoef, _targetSetup.EllipseBYards * yardsToPixelsCoef, _targetSetup.EllipseAngle, _targetSetup.EllipseCenterPoint * yardsToPixelsCoef);
        ellipseData.SetEllipseColor(new Color(38 / 255f, 125 / 255f, 250 / 255f, 80 / 255f));

        _dispersionEllipse.DrawEllipse(ellipseData);
        _dispersionEllipse.gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses 3 feet per yard, e.g. 2.5 yards shows as 7.5.
    /// </summary>
    private float ConvertYardsToFeet(float yards) {
        float multiplier = 3f;
        return yards * multiplier;
    }
}
