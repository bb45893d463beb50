/*
 * Shows the wedge matrix summary for every club: the average distance of each of the four swing
 * types, as text cells and as sliders scaled to a shared axis maximum. Either Init overload sets
 * the data source and rebuilds the per-row lookup from swing type to label out of _clubSwings.
 * UpdateView then runs FillAxises, which sets _maxDistance, before FillMatrix, which divides by
 * it. Rows are matched by index across _clubs, _clubSwingsDic and _clubGraphs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class WMClubGraph
{
	public Slider FullSwingSlider;
	public Slider ThreeQuartersSwingSlider;
	public Slider HalfSwingSlider;
	public Slider OneQuarterSwingSlider;
	public Text ClubName;

	/// <summary>
	/// Sets the four slider values and the club name in one call.
	/// </summary>
	public void UpdateGraph(float fullSwingVal, float threeQuarterSwingVal, float halfSwingVal, float oneQuarterSwingVal, string clubName) 
	{
		FullSwingSlider.value = fullSwingVal;
		ThreeQuartersSwingSlider.value = threeQuarterSwingVal;
		HalfSwingSlider.value = halfSwingVal;
		OneQuarterSwingSlider.value = oneQuarterSwingVal;
		ClubName.text = clubName;
	}
}

[System.Serializable]
public class WMSwingData
{
	public SwingTypes Type = SwingTypes.Full;
	public Text Value;
}

[System.Serializable]
public class WMClubSwingData
{
	public List<WMSwingData> Swings;
}

public class WedgeMatrixOverallResultsView : MonoBehaviour
{
	[SerializeField]
	private List<Text> _clubs;
	[SerializeField]
	private List<WMClubSwingData> _clubSwings;
	[SerializeField]
	private List<WMClubGraph> _clubGraphs;
	[SerializeField]
	private Text[] _axises;

	private readonly Color32 ActiveTextColor = new Color32(50, 50, 50, 255);
	private readonly Color32 DisabledTextColor = new Color32(150, 150, 150, 255);

	/// <summary>
	/// One dictionary per row of _clubSwings, mapping a swing type to the Text that shows its
	/// distance.
	/// </summary>
	private readonly List<Dictionary<SwingTypes, Text>> _clubSwingsDic =
		new List<Dictionary<SwingTypes, Text>>();

	private GameImprovementModel _gameImprovementModel;
	/// <summary>
	/// The model's data takes priority whenever a model was given, even if Init(gameData) was also
	/// called.
	/// </summary>
	private WedgeMatrixGameData GameData
	{
		get
		{
			if (_gameImprovementModel!=null)
			{
				return _gameImprovementModel.WedgeMatrixGameData;
			}
			return _gameData;
		}
	}
	private WedgeMatrixGameData _gameData;

	private float _maxDistance;

	public void Init(GameImprovementModel gameImprovementModel)
	{
		_gameImprovementModel = gameImprovementModel;
		ConvertClubSwings();
	}

	public void Init(WedgeMatrixGameData gameData)
	{
		_gameData = gameData;
		ConvertClubSwings();
	}

	private void ConvertClubSwings()
	{
		// Clears every dictionary and empties the list, so Init can be called again without
		// duplicating rows.
		_clubSwingsDic.RemoveAll(a =>
		{
			a.Clear();
			return true;
		});

		for (int i = 0; i < _clubSwings.Count; i++)
		{
			_clubSwingsDic.Add(new Dictionary<SwingTypes, Text>());
			foreach (var swing in _clubSwings[i].Swings)
			{
				// Dictionary.Add throws if one row lists the same swing type twice.
				_clubSwingsDic[i].Add(swing.Type, swing.Value);
			}
		}
	}

	public void UpdateView(bool isTotal)
	{
		FillAxises(isTotal);
		FillMatrix(isTotal);
	}

	private void FillAxises(bool isTotal)
	{
		var maxDistance = GameData.Points.Max(setup => setup.MaxAvgDistance(isTotal));

		int distanceMarkerCoefficient = 5;
		// Finds the smallest multiple of 5 for which (labels + 1) steps reach the maximum. With 6
		// labels and a maximum of 48, 35 < 48 moves the step to 10, so 70 covers it, the labels
		// read 10 to 60, and _maxDistance is 70.
		while (distanceMarkerCoefficient * (_axises.Length + 1) < maxDistance)
		{
			distanceMarkerCoefficient += 5;
		}

		_maxDistance = distanceMarkerCoefficient * (_axises.Length + 1);

		for (int i = 0; i < _axises.Length; i++)
		{
			_axises[i].text = (distanceMarkerCoefficient * (i + 1)).ToString();
		}
	}

	private void FillMatrix(bool isTotal)
	{
		// Blanks every row first, so rows beyond the current number of points are left showing
		// "--" and empty names.
		ResetMatrixValues();

		var points = GameData.GetSortedPoints(isTotal);

		// The number of sorted points must not exceed the number of rows in _clubGraphs, _clubs
		// and _clubSwingsDic, or the indexing throws.
		for (int i = 0; i < points.Count; i++)
		{
			var data = points[i].GetAvgData(SwingTypes.OneQuarter);
			var distance = isTotal ? data.carryAvg + data.rollAvg : data.carryAvg;

			// The slider value is the fraction of the axis maximum; 42 / 70 gives 0.6.
			_clubGraphs[i].OneQuarterSwingSlider.value = distance / _maxDistance;
			// A distance near zero is treated as no data, so the cell shows grey "--" and its
			// Units child is hidden.
			bool enable = !(distance.NearEquals(0f));
			EnableCellValue(_clubSwingsDic[i][SwingTypes.OneQuarter], enable, Mathf.Round(distance).ToString("F0"));
			EnableUnits(_clubSwingsDic[i][SwingTypes.OneQuarter].transform.parent, enable);

			data = points[i].GetAvgData(SwingTypes.Half);
			distance = isTotal ? data.carryAvg + data.rollAvg : data.carryAvg;

			_clubGraphs[i].HalfSwingSlider.value = distance / _maxDistance;
			enable = !(distance.NearEquals(0f));
			EnableCellValue(_clubSwingsDic[i][SwingTypes.Half], enable, Mathf.Round(distance).ToString("F0"));
			EnableUnits(_clubSwingsDic[i][SwingTypes.Half].transform.parent, enable);

			data = points[i].GetAvgData(SwingTypes.ThreeQuarters);
			distance = isTotal ? data.carryAvg + data.rollAvg : data.carryAvg;

			_clubGraphs[i].ThreeQuartersSwingSlider.value = distance / _maxDistance;
			enable = !(distance.NearEquals(0f));
			EnableCellValue(_clubSwingsDic[i][SwingTypes.ThreeQuarters], enable, Mathf.Round(distance).ToString("F0"));
			EnableUnits(_clubSwingsDic[i][SwingTypes.ThreeQuarters].transform.parent, enable);

			data = points[i].GetAvgData(SwingTypes.Full);
			distance = isTotal ? data.carryAvg + data.rollAvg : data.carryAvg;

			_clubGraphs[i].FullSwingSlider.value = distance / _maxDistance;
			enable = !(distance.NearEquals(0f));
			EnableCellValue(_clubSwingsDic[i][SwingTypes.Full], enable, Mathf.Round(distance).ToString("F0"));
			EnableUnits(_clubSwingsDic[i][SwingTypes.Full].transform.parent, enable);

			// The same localized club name goes to both the row label and the graph label.
			_clubs[i].text = _clubGraphs[i].ClubName.text = Club.GetLocalizedClubName(points[i].ClubInfo.ClubName);
		}
	}

	private void ResetMatrixValues()
	{
		for (int i = 0; i < _clubGraphs.Count; i++)
		{
			_clubGraphs[i].OneQuarterSwingSlider.value = 0f;
			EnableCellValue(_clubSwingsDic[i][SwingTypes.OneQuarter], false);
			EnableUnits(_clubSwingsDic[i][SwingTypes.OneQuarter].transform.parent, false);

			_clubGraphs[i].HalfSwingSlider.value = 0f;
			EnableCellValue(_clubSwingsDic[i][SwingTypes.Half], false);
			EnableUnits(_clubSwingsDic[i][SwingTypes.Half].transform.parent, false);

			_clubGraphs[i].ThreeQuartersSwingSlider.value = 0f;
			EnableCellValue(_clubSwingsDic[i][SwingTypes.ThreeQuarters], false);
			EnableUnits(_clubSwingsDic[i][SwingTypes.ThreeQuarters].transform.parent, false);

			_clubGraphs[i].FullSwingSlider.value = 0f;
			EnableCellValue(_clubSwingsDic[i][SwingTypes.Full], false);
			EnableUnits(_clubSwingsDic[i][SwingTypes.Full].transform.parent, false);

			_clubs[i].text = _clubGraphs[i].ClubName.text = "";
		}
	}

	/// <summary>
	/// The value text is used only when the cell is enabled.
	/// </summary>
	private void EnableCellValue(Text valueLabel, bool enable, string value = "")
	{
		valueLabel.text = enable ? value : "--";
		valueLabel.color = enable ? ActiveTextColor : DisabledTextColor;
	}

	/// <summary>
	/// Looks for a child named "Units" next to the value label, and does nothing if there is none.
	/// </summary>
	private void EnableUnits(Transform parent, bool enable)
	{
		Transform unitsTransform = parent.Find("Units");
		if (unitsTransform == null) return;
		unitsTransform.gameObject.SetActive(enable);
	}
}
