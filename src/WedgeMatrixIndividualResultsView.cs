/*
 * Shows one club's wedge matrix results as a table and a graph. The table gives each swing type's
 * average distance, offline tendency and dispersion, and the graph plots shot points and
 * dispersion ellipses on a vertical distance axis. UpdateView destroys the clones it spawned
 * before, picks the unit factor, fills the table, and then draws the graph. DrawAxis must run
 * before DrawShots and DrawDispersionEllipses, because it sets _maxGraphDistance and
 * _metersToPixelCoef, which both of them use to scale positions. Every marker and shot point that
 * is spawned goes into _objForClear so the next update can remove it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class WMIndividualSwingUIData
{
	public SwingTypes Type = SwingTypes.Full;

	/// <summary>
	/// Each entry binds one swing type to its own row of table labels. FillTable fills every entry
	/// in _swingData, in array order.
	/// </summary>
	public Text AvgDistance = null;
	public Text AvgDistanceTitle = null;
	public Text OfflineTendency = null;
	public Text Dispersion = null;
	public Image OfflineTendencyArrowLeft = null;
	public Image OfflineTendencyArrowRight = null;
}

public class WedgeMatrixIndividualResultsView : MonoBehaviour
{
	[SerializeField]
	private Text _clubLabel = null;
	[SerializeField]
	private WMIndividualSwingUIData[] _swingData = null;
	[SerializeField]
	private RectTransform _graphTransform = null;
	[SerializeField]
	private EllipseImage _dispersionEllipse = null;
	[SerializeField]
	private Image _shotPoint = null;
	[SerializeField]
	private Text _graphDistanceMarker = null;
	[SerializeField]
	private CoordinateAxisTextureUGUI _axisTexture = null;

	/// <summary>
	/// Holds runtime clones of the distance marker and shot point templates, which ClearObjects
	/// destroys at the start of each UpdateView.
	/// </summary>
	private List<GameObject> _objForClear = new List<GameObject>();

	/// <summary>
	/// Set in UpdateView to 1 when metric units are enabled and to 1.09361 otherwise. Shot
	/// positions and ellipse sizes are multiplied by it.
	/// </summary>
	private float _measurementCoefficient = 1f;
	private int _maxGraphDistance = 0;
	private float _metersToPixelCoef = 1f;
	/// <summary>
	/// Subtracted from each shot's X (after scaling by _measurementCoefficient) so that positions
	/// are drawn relative to it.
	/// </summary>
	const float BallStartingPositionX = 118.5399f;
	const int Multiplicity = 5;
	/// <summary>
	/// The axis spans AxisCount + 1 steps of a multiple of Multiplicity, which gives AxisCount
	/// labelled markers.
	/// </summary>
	const int AxisCount = 12;

	public RectTransform GraphTransform { get { return _graphTransform; } }

	public void UpdateView(WedgeMatrixPointSetup point, bool isTotal)
	{
		ClearObjects();

		_clubLabel.text = Club.GetLocalizedClubName(point.ClubInfo.ClubName);

		// Must be set before FillTable and DrawGraph, because the drawing code reads it when it
		// scales positions.
		_measurementCoefficient = UnitsConverter.Instance.IsMetricsEnabled ? 1f : 1.09361f;

		FillTable(point, isTotal);
		DrawGraph(point, isTotal);
	}

	public void CleanUp()
	{
		_axisTexture.CleanUp();
	}

	private void FillTable(WedgeMatrixPointSetup point, bool isTotal)
	{
		foreach (var sd in _swingData)
		{
			var shots = point.GetShots(sd.Type);
			var data = AvgShotsData.Get(shots);

			var shotsDispersionData = new ShotsDispersionData();
			foreach (var shot in shots)
			{
				shotsDispersionData.AddShot(shot);
			}

			// Total distance is carry plus roll, rounded to a whole number.
			sd.AvgDistance.text = (isTotal ? Mathf.Round(data.carryAvg + data.rollAvg) : Mathf.Round(data.carryAvg)).ToString("F0");
			sd.AvgDistanceTitle.SetLocalizedTextFormat("WedgeMatrix_AverageDistance", isTotal ? LocalizationManager.GetLocalizedString("WedgeMatrix_Total") : LocalizationManager.GetLocalizedString("WedgeMatrix_Carry"));
			sd.OfflineTendency.text = Mathf.Round(data.offlineAvg).ToString("F0");
			// An average of exactly zero shows neither arrow, and a negative average shows the
			// left one.
			sd.OfflineTendencyArrowLeft.gameObject.SetActive(data.offlineAvg < 0f);
			sd.OfflineTendencyArrowRight.gameObject.SetActive(data.offlineAvg > 0f);
			// Shows "--" when there is too little data for a dispersion value, and otherwise the
			// total or carry spread to one decimal place.
			sd.Dispersion.text = (shotsDispersionData.IsDispersionAvailable) ? (isTotal ? shotsDispersionData.ShotTotalDispersion : shotsDispersionData.ShotCarryDispersion).ToString("F1") : "--";
		}
	}

	private void DrawGraph(WedgeMatrixPointSetup point, bool isTotal)
	{
		DrawAxis(point, isTotal);
		DrawShots(point, isTotal);
		DrawDispersionEllipses(point, isTotal);
	}

	private void DrawAxis(WedgeMatrixPointSetup point, bool isTotal)
	{
		var curMaxGraphDistance = point.GetMaxShotDistance(isTotal);

		// Grows the step in fives until 13 steps cover the longest shot. For example, a maximum of
		// 70 gives 5*13 = 65 < 70, so the step becomes 10 and the axis runs to 130, with markers
		// at 10 to 120.
		int distanceMarkerCoefficient = Multiplicity;
		while (distanceMarkerCoefficient * (AxisCount + 1) < curMaxGraphDistance)
		{
			distanceMarkerCoefficient += Multiplicity;
		}

		_maxGraphDistance = distanceMarkerCoefficient * (AxisCount + 1);
		_metersToPixelCoef = _graphTransform.rect.height / _maxGraphDistance;

		List<int> distanceMarkers = new List<int>();

		for (int i = distanceMarkerCoefficient; i < _maxGraphDistance; i += distanceMarkerCoefficient)
		{
			distanceMarkers.Add(i);

			var marker = Instantiate(_graphDistanceMarker.gameObject, _graphDistanceMarker.transform.parent);
			marker.GetComponent<Text>().text = i.ToString();
			(marker.transform as RectTransform).anchoredPosition = new Vector2(5, i * _metersToPixelCoef - 15);
			_objForClear.Add(marker);
			marker.SetActive(true);
		}

		// Rescales with one extra step of headroom, so shots and ellipses use height / (max +
		// step). With a height of 650 and a max of 130, markers use 5 px per unit and shots use
		// about 4.64.
		_metersToPixelCoef = _graphTransform.rect.height / (_maxGraphDistance + distanceMarkerCoefficient);

		_axisTexture.DrawTexture((int)_graphTransform.rect.width, (int)_graphTransform.rect.height, 0, _maxGraphDistance, distanceMarkers.ToArray(), CoordinateAxisTextureUGUI.AxisDirection.Vertical, new Color(0.95f, 0.95f, 0.95f, 1f), 2);
	}

	private void DrawShots(WedgeMatrixPointSetup point, bool isTotal)
	{
		// Casts the indices 0 to count-1 to SwingTypes, so it relies on the enum values running
		// from 0 with no gaps. Every swing type is plotted, not only the ones in SwingTypeList.
		for (int i = 0; i < System.Enum.GetValues(typeof(SwingTypes)).Length; i++)
		{
			var swingType = (SwingTypes)i;

			foreach (var shot in point.GetShots(swingType))
			{
				Vector2 shotPos = new Vector2(isTotal ? shot.totalPosX : shot.carryPosX, isTotal ? shot.totalPosY : shot.carryPosY);
				shotPos -= new Vector2(BallStartingPositionX * _measurementCoefficient, 0);
				shotPos *= _measurementCoefficient;
				shotPos *= _metersToPixelCoef;

				// Skips points more than half the width from the centre, or whose absolute Y
				// exceeds the height.
				if (IsPointInGraphArea(shotPos))
				{
					var shotObj = Instantiate(_shotPoint.gameObject, _shotPoint.transform.parent);
					(shotObj.transform as RectTransform).anchoredPosition = shotPos;
					shotObj.GetComponent<Image>().color = swingType.GetSwingTypeColor();
					shotObj.SetActive(true);
					_objForClear.Add(shotObj);
				}
			}
		}
	}

	private void DrawDispersionEllipses(WedgeMatrixPointSetup point, bool isTotal)
	{
		List<EllipseData> dataList = new List<EllipseData>();

		// Only the swing types in point.SwingTypeList get an ellipse.
		for (int i = 0; i < point.SwingTypeList.Count; i++)
		{
			var swingType = point.SwingTypeList[i];
			var shotsDispersionData = point.GetDispersionData(swingType);
			dataList.Add(GetEllipseData(shotsDispersionData, isTotal, swingType.GetSwingTypeColor()));
		}

		// Moving the ellipse image to the last sibling makes uGUI draw it above the shot points
		// spawned in DrawShots.
		_dispersionEllipse.transform.SetAsLastSibling();
		_dispersionEllipse.DrawEllipses(dataList);
	}

	private EllipseData GetEllipseData(ShotsDispersionData data, bool isTotal, Color32 ellipseColor)
	{
		Vector2 posCenter = isTotal ? data.EllipseTotalCenterPoint : data.EllipseCarryCenterPoint;
		posCenter -= new Vector2(BallStartingPositionX * _measurementCoefficient, 0);
		posCenter *= _measurementCoefficient;
		// The centre is scaled like the shot points and then moved down by half of the ellipse
		// image's height.
		posCenter = posCenter * _metersToPixelCoef - new Vector2(0, _dispersionEllipse.Height * 0.5f);

		float a = (isTotal ? data.EllipseTotalAYards : data.EllipseCarryAYards) * _measurementCoefficient * _metersToPixelCoef;
		float b = (isTotal ? data.EllipseTotalBYards : data.EllipseCarryBYards) * _measurementCoefficient * _metersToPixelCoef;
		// The angle is mirrored as 360 minus the stored angle before it is handed to the ellipse.
		float angle = 360 - (isTotal ? data.EllipseTotalAngle : data.EllipseCarryAngle);

		var ellipse = new EllipseData(a, b, angle, posCenter);
		// Keeps the swing type colour and forces alpha to 100, so overlapping ellipses stay
		// see-through.
		ellipse.SetEllipseColor(new Color32(ellipseColor.r, ellipseColor.g, ellipseColor.b, 100));
		return ellipse;
	}

	/// <summary>
	/// Takes a Vector3; the Vector2 shot positions convert to it implicitly, with z set to 0.
	/// </summary>
	private bool IsPointInGraphArea(Vector3 point)
	{
		return Mathf.Abs(point.x) <= _graphTransform.rect.width / 2 && Mathf.Abs(point.y) <= _graphTransform.rect.height;
	}

	private void ClearObjects()
	{
		foreach (var obj in _objForClear)
		{
			Destroy(obj);
		}
		_objForClear.Clear();
	}
}
