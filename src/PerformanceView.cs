/*
 * Lists performance rows by building one item per PerformanceData under the item prefab's parent,
 * after destroying the items built by the previous call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PerformanceView : UIScreen
{

    [SerializeField] private Text _performancePracticeNameLabel;

	[SerializeField] private GameObject _itemViewPrefab;
    [SerializeField] private GameObject _itemViewRandomPrefab;
	private readonly List<IPerformaceItem> _performanceItems = new List<IPerformaceItem>();

    public override void Show()
    {
		gameObject.SetActive(true);
	}

	public void UpdatePerformance(List<PerformanceData> greenPerfomanceData, string activityDate = null) 
	{
		if (_performancePracticeNameLabel != null && activityDate != null)
		{
		    _performancePracticeNameLabel.text = activityDate;
		}
		RemoveOldPerformanceItems();
		
		foreach (var performanceData in greenPerfomanceData) 
		{
            // Rows whose min and max distance are near equal use _itemViewPrefab; all others use
            // _itemViewRandomPrefab.
            var itemView = Instantiate(performanceData.MinDistance.NearEquals(performanceData.MaxDistance) ? _itemViewPrefab : _itemViewRandomPrefab, _itemViewPrefab.transform.parent);
			var item = itemView.GetComponent<IPerformaceItem>();
			
			item.FillData(performanceData);
			itemView.SetActive(true);
			
			_performanceItems.Add(item);
		}
	}

	public void RemoveOldPerformanceItems()
	{
		if (_performanceItems != null && _performanceItems.Count > 0)
		{
			// Items are destroyed from last to first, so removing by index never shifts the
			// entries still to visit.
			for (int i = _performanceItems.Count - 1; i >= 0; i--)
			{
				_performanceItems[i].DestroyItem();
				_performanceItems.RemoveAt(i);
			}
			_performanceItems.Clear();
		}
	}
}
