/*
 * Draws the whole-game summary: one green per target placed by its distance on a vertical scale, a
 * tendency point linked to each green by a line, dispersion ellipses, a table row per target, an
 * average row and overall labels. Init stores the game data and calls UpdateView, which clears
 * objects from the previous draw, makes the game data compute its averages, then builds each
 * target's graph, ellipse data and row. Objects created per draw are tracked in _objectsForClear
 * and destroyed on the next draw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SAPerformanceOverview : MonoBehaviour {
    /// <summary>
    /// The graph's height spans this many yards, e.g. a 700-pixel-high graph gives 2 pixels per
    /// yard.
    /// </summary>
    private const int MaxDistance = 350;

    [SerializeField] private Text _accuracyLabel;
    [SerializeField] private Text _dispersionLabel;
    [SerializeField] private Text _dispersionUnits;
    [SerializeField] private Text _tendencyLabel;
    [SerializeField] private Text _handicapLabel;
    [SerializeField] private SAFinalScreenTargetTableRow[] _shotInfos;
    [SerializeField] private SAFinalScreenTargetTableRow _averageShotInfo;

    [SerializeField] private RectTransform _graphTransform;
    /// <summary>
    /// Exposed to callers, while the scale is taken from _graphTransform.
    /// </summary>
    [SerializeField] private RectTransform _fullGraphTransform;
    [SerializeField] private EllipseImage _dispersionEllipse;
    [SerializeField] private Image _greenTarget;
    [SerializeField] private Image _tendencyPoint;
    [SerializeField] private Image _tendencyConnectLine;
    
    private float yardsToPixelsCoef;

    private readonly List<GameObject> _objectsForClear = new List<GameObject>();
    private SAGameData _gameData;

    public RectTransform GraphTransform {
        get { return _fullGraphTransform; }
    }

    public void Init(SAGameData gameData) {
        // Passing the data that is already shown does nothing; Deinit clears it so the same data
        // can be drawn again.
        if (gameData.Targets == null || gameData.Equals(_gameData)) {
            return;
        }
        
        // Example: a graph height of 700 gives a coef of 2, so a 150-yard target sits at 300
        // pixels.
        yardsToPixelsCoef = _graphTransform.rect.height / MaxDistance;
        _gameData = gameData;

        UpdateView();
    }

    public void Deinit() {
        _gameData = null;
    }

    private void UpdateView() {
        ClearView();
        // With no targets only the labels are blanked; ClearView has already hidden the rows and
        // cleared the ellipses.
        if (_gameData.Targets == null || _gameData.Targets.Count == 0) {
            _accuracyLabel.text = "";
            _dispersionLabel.text = "";
            _tendencyLabel.text = "";
            _handicapLabel.text = "";
            return;
        }
        
        // This runs before the per-target reads, and it makes each target compute its own
        // statistics if needed.
        _gameData.CalculatePerformance();

        var ellipseDatas = new List<EllipseData>();
        for (int i = 0; i < _gameData.Targets.Count; i++) {
            // One entry is added per target, including zero-size placeholders, so the list stays
            // in step with the targets.
            ellipseDatas.Add(GetEllipseData(_gameData.Targets[i]));
            
            CreateTargetGraph(i, _gameData.Targets[i]);
            UpdateTableRow(i, _gameData.Targets[i]);
        }

        // All ellipses are drawn in one call after the loop.
        DrawDispersionEllipses(ellipseDatas.ToArray());
        UpdateAvgTableRow(_gameData);

        _accuracyLabel.text = Mathf.RoundToInt(_gameData.AvgAccuracy * 100).ToString();
        _dispersionLabel.text = UnitsConverter.Instance.GetDistance(_gameData.AvgDispersion).ToString("F1");
        _dispersionUnits.text = UnitsConverter.CurrentDistanceUnitsShort;
        _handicapLabel.text = SkillAssessmentTargetSetup.GetHandicapString(_gameData.AvgHandicap);
        _tendencyLabel.text = SkillAssessmentTargetSetup.GetTendency(_gameData.AvgLeftRight, _gameData.AvgShortLong);
    }

    private void UpdateTableRow(int index, SkillAssessmentTargetSetup targetSetup) {
        // _shotInfos must have a row for every target.
        var targetRow = _shotInfos[index];

        targetRow.TargetNumber.text = (index + 1).ToString();
        targetRow.TargetDistance.text = UnitsConverter.Instance.GetDistance(targetSetup.Distance).ToString("F1");
        // Distance to pin is shown in feet when metric is off; other distances go through
        // GetDistance.
        targetRow.DistanceToPin.text = UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.GetDistance(targetSetup.AvgDistanceToPin).ToString("F1") : ConvertYardsToFeet(targetSetup.AvgDistanceToPin).ToString("F1");
        targetRow.GreenAccuracy.text = string.Format("{0}%", Mathf.RoundToInt(targetSetup.GreenAccuracy * 100));
        targetRow.ShotDispersion.text = UnitsConverter.Instance.GetDistance(targetSetup.Dispersion).ToString("F1");
        targetRow.SetDynamicHandicap(SkillAssessmentTargetSetup.GetHandicapString(targetSetup.AvgHandicapValue));

        // A plus sign is added only to positive values; negatives carry their own minus.
        var leftSign = targetSetup.AvgLeftRight > 0 ? "+" : "";
        var longSign = targetSetup.AvgShortLong > 0 ? "+" : "";

        targetRow.LeftRight.text = string.Format("{0}{1:F1}", leftSign, UnitsConverter.Instance.GetDistance(targetSetup.AvgLeftRight));
        targetRow.LongShort.text = string.Format("{0}{1:F1}", longSign, UnitsConverter.Instance.GetDistance(targetSetup.AvgShortLong));

        targetRow.gameObject.SetActive(true);
    }

    private void ClearView() {
        foreach (var go in _objectsForClear) {
            Destroy(go);
        }

        _objectsForClear.Clear();
        
        foreach (var shotInfo in _shotInfos) {
            shotInfo.gameObject.SetActive(false);
        }
        
        _averageShotInfo.gameObject.SetActive(false);

        _dispersionEllipse.Clear();
    }

    private void UpdateAvgTableRow(SAGameData gameData) {
        _averageShotInfo.TargetDistance.text = UnitsConverter.Instance.GetDistance(gameData.AvgTargetDistance).ToString("F1");
        _averageShotInfo.DistanceToPin.text = UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.GetDistance(gameData.AvgDistanceToPin).ToString("F1") : ConvertYardsToFeet(gameData.AvgDistanceToPin).ToString("F1");
        _averageShotInfo.GreenAccuracy.text = string.Format("{0}%", Mathf.RoundToInt(gameData.AvgAccuracy * 100));
        _averageShotInfo.ShotDispersion.text = UnitsConverter.Instance.GetDistance(gameData.AvgDispersion).ToString("F1");
        _averageShotInfo.DynamicHandicap.text = SkillAssessmentTargetSetup.GetHandicapString(gameData.AvgHandicap);

        var leftSign = gameData.AvgLeftRight > 0 ? "+" : "";
        var longSign = gameData.AvgShortLong > 0 ? "+" : "";

        _averageShotInfo.LeftRight.text = string.Format("{0}{1:F1}", leftSign, UnitsConverter.Instance.GetDistance(gameData.AvgLeftRight));
        _averageShotInfo.LongShort.text = string.Format("{0}{1:F1}", longSign, UnitsConverter.Instance.GetDistance(gameData.AvgShortLong));
        
        _averageShotInfo.gameObject.SetActive(true);
    }

    private void CreateTargetGraph(int targetIndex, SkillAssessmentTargetSetup targetSetup) {
        // The rounded distance in yards is used as the vertical position in
        // the scale set up above.
        CreateTargetGreen(targetIndex + 1, Mathf.RoundToInt(targetSetup.Distance));
        CreateTendencyPoint(Mathf.RoundToInt(targetSetup.Distance), targetSetup.AvgLeftRight, targetSetup.AvgShortLong);
    }

    private void CreateTargetGreen(int targetNumber, int targetDistance) {
        var targetGo = Instantiate(_greenTarget.gameObject, _greenTarget.transform.parent);
        // The green prefab must have a Text on its first child, which shows the target's number.
        targetGo.transform.GetChild(0).GetComponent<Text>().text = targetNumber.ToString();
        
        (targetGo.transform as RectTransform).anchoredPosition = new Vector2(0, targetDistance * yardsToPixelsCoef);
        // Each green is 30 yards across at the current scale.
        targetGo.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(30, 30) * yardsToPixelsCoef; 
        
        targetGo.SetActive(true);
        _objectsForClear.Add(targetGo);
    }

    private void CreateTendencyPoint(int targetDistance, float leftRight, float longShort) {
        var pointGo = Instantiate(_tendencyPoint.gameObject, _tendencyPoint.transform.parent);
        (pointGo.transform as RectTransform).anchoredPosition = new Vector2(leftRight, targetDistance + longShort) * yardsToPixelsCoef;
        pointGo.SetActive(true);

        var connectLineImage = Instantiate(_tendencyConnectLine.gameObject, _tendencyConnectLine.transform.parent).GetComponent<Image>();

        var targetPos = new Vector3(0, targetDistance * yardsToPixelsCoef);
        // The line runs from the green's center to the tendency point.
        var direction = pointGo.transform.localPosition - targetPos;
        var angle = EllipseImage.CalculateAngle(direction);
        
        // Quaternion.Euler takes degrees, so the angle from CalculateAngle is used as degrees
        // about the z axis.
        connectLineImage.rectTransform.localRotation = Quaternion.Euler(0f, 0f, angle);
        // The line is as long as the gap between the two points and 2 pixels thick.
        connectLineImage.rectTransform.sizeDelta = new Vector2(Vector3.Distance(pointGo.transform.localPosition, targetPos), 2);

        // Placing its center at the midpoint makes the rotated line span both ends.
        connectLineImage.transform.localPosition = targetPos + direction * 0.5f;
        connectLineImage.gameObject.SetActive(true);
        
        _objectsForClear.Add(pointGo);
        _objectsForClear.Add(connectLineImage.gameObject);
    }

    private EllipseData GetEllipseData(SkillAssessmentTargetSetup target) {
        if (target.Shots.Count < 3) {
            // A zero-size placeholder keeps the array aligned with the targets when there are
            // fewer than three shots.
            return new EllipseData(0f, 0f, 0f, Vector2.zero);
        }
        
        // Example: height 700 and coef 2, distance 150 and ellipse center (1, -2) yards give (0,
        // 300) - (0, 350) + (2, -4) = (2, -54).
        var targetPosition = new Vector2(0f, Mathf.RoundToInt(target.Distance) * yardsToPixelsCoef) - new Vector2(0, _graphTransform.rect.height * 0.5f) + target.EllipseCenterPoint * yardsToPixelsCoef;
        var ellipseData = new EllipseData(target.EllipseAYards * yardsToPixelsCoef, target.EllipseBYards * yardsToPixelsCoef, target.EllipseAngle, targetPosition);
        ellipseData.SetEllipseColor(new Color(38 / 255f, 125 / 255f, 250 / 255f, 80 / 255f));

        return ellipseData;
    }

    private void DrawDispersionEllipses(EllipseData[] ellipseDatas) {
        // Moving the ellipse to the last sibling draws it over the greens and tendency points.
        _dispersionEllipse.transform.SetAsLastSibling();
        _dispersionEllipse.DrawEllipses(ellipseDatas);
        _dispersionEllipse.gameObject.SetActive(true);
    }

    private float GetAvgDistanceToPin(ReadOnlyCollection<SkillAssessmentShotData> shots) {
        if (shots.Count == 0) {
            return 0;
        }

        float res = 0;
        foreach (var shot in shots) {
            res += shot.DistanceToPin;
        }

        return res / shots.Count;
    }

    /// <summary>
    /// Uses 3 feet per yard, e.g. 2.5 yards shows as 7.5.
    /// </summary>
    private float ConvertYardsToFeet(float yards) {
        float multiplier = 3F;
        return yards * multiplier;
    }
}
