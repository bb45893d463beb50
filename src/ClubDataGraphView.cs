/*
 * Draws two charts of a shot from a recorded trajectory. The left chart is a side view of height
 * (location.y) against forward distance (location.z). The right chart is a top view of lateral
 * offset (location.x) against forward distance. Setup clears the view, thins the trajectory, picks
 * rounded axis steps with GetStep and labels both axes, then starts one coroutine per chart. Each
 * coroutine sets the line points and fades the line group in, and only then places the marker
 * points and shows the second canvas group. When metric units are off, labels and plotted points
 * are scaled by 1.09361 (metres to yards).
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ClubDataGraphView : MonoBehaviour
{
	/// <summary>
	/// Subtracted from every point's location.x before scaling on the right chart, so lateral
	/// positions are drawn relative to this value.
	/// </summary>
	private const float xOffset = 118.54f;
	/// <summary>
	/// Tick lines made by FillLeftGraphAxises. Each call destroys and clears them first, so
	/// repeated Setup calls don't stack duplicate lines.
	/// </summary>
	private readonly List<GameObject> _axises = new List<GameObject>();

	// ------------------ LEFT GRAPH --------------------
	[Header("Left Graph")]
	[SerializeField] private Text _maxHeight;
	[SerializeField] private Text _flightTime;
	[SerializeField] private RectTransform _leftGraphArea;
	[SerializeField] private CanvasGroup _leftGraphGroup1;
	[SerializeField] private CanvasGroup _leftGraphGroup2;
	[SerializeField] private UILineRenderer _leftGraph;
	[SerializeField] private RectTransform _maxHeightPoint;
	[SerializeField] private RectTransform _maxFlightPoint;
	[SerializeField] private RectTransform _xAxisLeftPrefab;
	[SerializeField] private Text[] _yAxisesLeft;

	// ------------------ RIGHT GRAPH --------------------
	[Header("Right Graph")]
	[SerializeField] private RectTransform _rightGraphArea;
	[SerializeField] private CanvasGroup _rightGraphGroup1;
	[SerializeField] private CanvasGroup _rightGraphGroup2;
	[SerializeField] private UILineRenderer _rightGraph;
	[SerializeField] private RectTransform _totalPoint;
	[SerializeField] private Text[] _xAxisesRight;

	public void Setup(TFlightData flightData)
	{
		ResetView();

		// The same thinned list feeds both charts, and its Last() point is used as the landing
		// point for the markers.
		var roundedTraj = GetTrajectorySubset(flightData.GetFlightData(), 150);

		float unitsConvertCoeff = UnitsConverter.Instance.IsMetricsEnabled ? 1.0f : 1.09361f;
		var totalDistance = (int)(roundedTraj.Last().location.z * unitsConvertCoeff);
		// The slice count is one more than the number of labels, so the last label sits one step
		// short of the axis end. For example, 4 labels and a distance of 237 give step 55 and an
		// axis span of 275.
		var step = GetStep(totalDistance, _yAxisesLeft.Length + 1, 5);
		var maxValue = step * (_yAxisesLeft.Length + 1);

		var maxLocation = roundedTraj.MaxBy(p => p.location.y);

		// Pixels per unit along the distance axis. It is passed for both axes, so the side view
		// keeps one scale, and the visible height in units is the area height divided by it.
		var leftHorizontalZoomCoef = _leftGraphArea.rect.width / maxValue;
		var areaHeight = _leftGraphArea.rect.height / leftHorizontalZoomCoef;
		// Seven tick lines are placed at multiples of one eighth of the visible height.
		var leftVerticalStep = (int)areaHeight / 8;
		FillLeftGraphAxises(step, leftVerticalStep, leftHorizontalZoomCoef, unitsConvertCoeff);
		StartCoroutine(DrawLeftGraph(
				flightData.maxHeight, 
				flightData.travelTime,
				roundedTraj, 
				maxLocation, 
				roundedTraj.Last(), 
				leftHorizontalZoomCoef,
				leftHorizontalZoomCoef,
				unitsConvertCoeff
			));

		// The right chart slices the same distance by its own label count and maps it onto the
		// area's height instead of its width.
		step = GetStep(totalDistance, _xAxisesRight.Length + 1, 5);
		maxValue = step * (_xAxisesRight.Length + 1);

		var rightZoomCoeff = _rightGraphArea.rect.height / maxValue;
		FillRightGraphAxises(step);
		StartCoroutine(DrawRightGraph(
				roundedTraj, 
				roundedTraj.Last(), 
				rightZoomCoeff, 
				unitsConvertCoeff
			));
	}

	public void ResetView()
	{
		_maxHeight.text = "0.0";
		_flightTime.text = "0.0";

		_leftGraph.Points = null;
		_leftGraphGroup1.alpha = 0;
		_leftGraphGroup2.alpha = 0;

		_rightGraph.Points = null;
		_rightGraphGroup1.alpha = 0;
		_rightGraphGroup2.alpha = 0;

		_maxHeightPoint.anchoredPosition = new Vector2(0f, 0f);
		_maxFlightPoint.anchoredPosition = new Vector2(0f, 0f);
	}

	/// <summary>
	/// With 400 points and maxCount 150, divisor is 400 / 150 = 2, so the list keeps index 0 and
	/// then indices 0, 2, …, 398. Integer division means the result can exceed maxCount. An empty
	/// trajectory throws on the index-0 access.
	/// </summary>
	private IEnumerable<TFlightPoint> GetTrajectorySubset(IList<TFlightPoint> fullTrajectory, int maxCount)
	{
		var divisor = 1;
		if (fullTrajectory.Count > maxCount)
		{
			divisor = fullTrajectory.Count / maxCount;
		}

		var tmpList = new List<TFlightPoint> { fullTrajectory[0] };
		var roundedTrajEnumerator = fullTrajectory.Where((point, idx) => idx % divisor == 0);
		tmpList.AddRange(roundedTrajEnumerator);

		return tmpList;
	}

	private int GetStep(int maxPoint, int sliceCount, int minStep)
	{
		// Because the multiply comes before the divide, this reduces to (maxPoint / sliceCount /
		// minStep + 1) * minStep: the next multiple of minStep above the per-slice share. For 237,
		// 5 and 5 it gives 50.
		var step = (maxPoint / sliceCount / minStep + 1) * sliceCount * minStep / sliceCount;
		// If the axis end leaves less than 0.8 of a step of headroom, the step grows by minStep.
		// For 237 this gives 250 - 237 = 13 < 40, so the step becomes 55. For 200 it gives 225 -
		// 200 = 25 < 36, so the step becomes 50.
		if (((step * sliceCount) - maxPoint) < (step * 0.8f))
		{
			step += minStep;
		}

		return step;
	}

	private void FillLeftGraphAxises(int xStep, int yStep, float zoomCoef, float unitsConvertCoeff)
    {
		foreach (var axis in _axises)
        {
			Destroy(axis);
        }

		_axises.Clear();

		// Tick values are in display units, and their y positions use the same zoom as the plotted
		// heights.
		for (var i = 1; i < 8; i++)
        {
			var value = yStep * i;
			var axis = Instantiate(_xAxisLeftPrefab, _xAxisLeftPrefab.parent);
			axis.anchoredPosition = new Vector2(_xAxisLeftPrefab.anchoredPosition.x, value * zoomCoef);
			axis.GetChild(0).GetComponent<Text>().text = value.ToString();
			axis.gameObject.SetActive(true);
			
			_axises.Add(axis.gameObject);
        }

		for (var i = 0; i < _yAxisesLeft.Length; i++)
        {
			_yAxisesLeft[i].text = (xStep * (i + 1)).ToString();
        }
    }

	private IEnumerator DrawLeftGraph(
		float maxHeight,
		float flightTime,
		IEnumerable<TFlightPoint> traj,
		TFlightPoint maxHeightPoint,
		TFlightPoint totalPoint,
		float xZoomCoeff,
		float yZoomCoeff,
		float unitsConvertCoeff)
	{
		_maxHeight.text = UnitsConverter.Instance.GetDistance(maxHeight).ToString("F1");
		_flightTime.text = flightTime.ToString("F1");

		// The horizontal position comes from forward distance and the vertical from height, both
		// multiplied by zoom and the unit factor.
		var points = traj.Select(point => new Vector2(point.location.z * xZoomCoeff * unitsConvertCoeff, point.location.y * yZoomCoeff * unitsConvertCoeff)).ToArray();
		_leftGraph.Points = points;

		// Alpha rises by frame time, so the fade lasts about one second. The markers appear only
		// after it ends.
		while (_leftGraphGroup1.alpha < 1)
		{
			_leftGraphGroup1.alpha += Time.deltaTime;
			yield return null;
		}

		DrawMaxHeightAndCarryPoints(maxHeightPoint, totalPoint, xZoomCoeff, yZoomCoeff, unitsConvertCoeff);
	}

	private void DrawMaxHeightAndCarryPoints(
		TFlightPoint maxHeightPoint,
		TFlightPoint totalPoint,
		float xZoomCoeff,
		float yZoomCoeff,
		float unitsConvertCoeff)
	{
		_maxHeightPoint.anchoredPosition = new Vector2(maxHeightPoint.location.z * xZoomCoeff * unitsConvertCoeff, maxHeightPoint.location.y * yZoomCoeff * unitsConvertCoeff);
		_maxFlightPoint.anchoredPosition = new Vector2(totalPoint.location.z * xZoomCoeff * unitsConvertCoeff, totalPoint.location.y * yZoomCoeff * unitsConvertCoeff);

		_leftGraphGroup2.alpha = 1;
	}

	private void FillRightGraphAxises(int yStep)
    {
		for (var i = 0; i < _xAxisesRight.Length; i++)
        {
			_xAxisesRight[i].text = (yStep * (i + 1)).ToString();
        }
    }	

	private IEnumerator DrawRightGraph(
		IEnumerable<TFlightPoint> traj, 
		TFlightPoint totalPoint, 
		float zoomCoeff,
		float unitsConvertCoeff)
	{
		// The horizontal position is the lateral offset from xOffset and the vertical is forward
		// distance, with one zoom for both axes.
		var points = traj.Select(point => new Vector2((point.location.x - xOffset) * zoomCoeff * unitsConvertCoeff, point.location.z * zoomCoeff * unitsConvertCoeff)).ToArray();
		_rightGraph.Points = points;

		while (_leftGraphGroup1.alpha < 1)
		{
			_rightGraphGroup1.alpha += Time.deltaTime;
			yield return null;
		}

		DrawTotalPoint(totalPoint, zoomCoeff, unitsConvertCoeff);
	}

	private void DrawTotalPoint(TFlightPoint point, float zoomCoeff, float unitsConvertCoeff)
	{
		_totalPoint.anchoredPosition = new Vector2((point.location.x - xOffset) * zoomCoeff * unitsConvertCoeff, point.location.z * zoomCoeff * unitsConvertCoeff);
		_rightGraphGroup2.alpha = 1;
	}

	/// <summary>
	/// Fades both line groups together by frame time until the left group reaches full opacity.
	/// </summary>
	private IEnumerator AnimateGraphs()
    {
		while (_leftGraphGroup1.alpha < 1)
		{
			_leftGraphGroup1.alpha += Time.deltaTime;
			_rightGraphGroup1.alpha += Time.deltaTime;
			yield return null;
		}
	}
}
