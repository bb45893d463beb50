/*
 * Builds one club's block in a shot history table: one row per shot in the session data plus an
 * average row, with shot-number items in a left scroll column and delete buttons in a right one.
 * InitItem must run first. It wires the header's collapse and select-all callbacks, builds the
 * rows and places the average row last. Deleting a shot notifies the parent view, removes the shot
 * from the shared data list and rebuilds every row, or hides the block and both columns once no
 * shots remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShotHistoryClubView : MonoBehaviour
{
    /// <summary>
    /// Rows are kept in shot order, so index i holds shot number i + 1; the delete handler depends
    /// on this.
    /// </summary>
    private readonly List<ShotHistoryRowView> _shotRows = new List<ShotHistoryRowView>();
    [SerializeField] private ShotHistoryRowView _avgRowView;
    [SerializeField] private GameObject _shotHistoryRowPrefab;
    [SerializeField] private GameObject _shotHistoryLeftRowItem;
    [SerializeField] private GameObject _shotHistoryRightRowItem;
    [SerializeField] private ShotHistoryItemLayoutGroup _layoutGroup;
    private ShotHistoryLeftScroll _leftScrollItem;
    private ShotHistoryRightScroll _rightScrollItem;
    private IShotHistoryTableView _parentView;
    private SessionDataSort _data;
    private GameUIHolder _gameUiHolder;

    private void OnDestroy()
    {
        Destroy(_leftScrollItem.gameObject);
        Destroy(_rightScrollItem.gameObject);
    }

    public void InitItem(IShotHistoryTableView parentView, SessionDataSort data, GameUIHolder gameUiHolder)
    {
        _gameUiHolder = gameUiHolder;
        _parentView = parentView;
        _data = data;
        // The scroll items must be fetched first because the header, row building and average row
        // all call into them.
        CreateLeftAndRightItems();
        UpdateHeader();
        BuildShotRows();
        UpdateAvgShotRow();
        _layoutGroup.UpdateGroup();
    }

    private void CreateLeftAndRightItems()
    {
        _leftScrollItem = _shotHistoryLeftRowItem.GetComponent<ShotHistoryLeftScroll>();
        _shotHistoryLeftRowItem.SetActive(true);
        _rightScrollItem = _shotHistoryRightRowItem.GetComponent<ShotHistoryRightScroll>();
        _shotHistoryRightRowItem.SetActive(true);
    }

    private void UpdateHeader()
    {
        _leftScrollItem.UpdateHeader(_data);
        _leftScrollItem.OnCollapseClickEvent = OnCollapseButtonClick;
        _leftScrollItem.OnSelectAllClickEvent = OnSelectAllButtonClick;
    }

    private void OnSelectAllButtonClick(bool selectedAll)
    {
        // While collapsed, only the average row is visible, so select-all toggles it instead of
        // the shot rows.
        if (_leftScrollItem.IsShotsCollapsed)
        {
            if (selectedAll && !_avgRowView.IsSelected)
                _avgRowView.SelectRow();
            if (!selectedAll && _avgRowView.IsSelected)
                _avgRowView.DeselectRow();
        }
        else
        {
            foreach (var shotRow in _shotRows)
            {
                if (selectedAll && !shotRow.IsSelected)
                    shotRow.SelectRow();
                if (!selectedAll && shotRow.IsSelected)
                    shotRow.DeselectRow();
            }
        }
    }

    private void OnCollapseButtonClick(bool collapsed)
    {
        // Collapsing deselects every shot row and expanding deselects the average row, so the
        // selection moves along with what is shown.
        if (!collapsed && _avgRowView.IsSelected)
            _avgRowView.DeselectRow();

        for (var i = 0; i < _shotRows.Count; i++)
        {
            if (collapsed)
                _shotRows[i].DeselectRow();
            _shotRows[i].Show(!collapsed);
            _leftScrollItem.ShowItem(i, !collapsed);
            _rightScrollItem.ShowItem(i, !collapsed);
        }
    }

    private void BuildShotRows()
    {
        for (var i = 0; i < _data.dataListTFlightData.Count; i++)
        {
            var shotData = _data.dataListTFlightData[i];
            // Each clone is placed under the prefab's own parent, next to the template object.
            var shotItem = Instantiate(_shotHistoryRowPrefab, _shotHistoryRowPrefab.transform.parent);
            var rowView = shotItem.GetComponent<ShotHistoryRowView>();
            // Shot numbers are 1-based: i = 0 becomes shot 1.
            rowView.InitItem(_parentView, shotData, i + 1, _gameUiHolder?.GameSettings);
            shotItem.SetActive(true);
            _shotRows.Add(rowView);

            _layoutGroup.AddItem(shotItem.GetComponent<LayoutElementsGroup>());

            _leftScrollItem.CreateShotNumberItem(i + 1, shotData.isLefty);
            _leftScrollItem.SetShots(_shotRows);
            _rightScrollItem.CreateDeleteButton(i + 1);
            // This assignment repeats on every iteration with the same handler.
            _rightScrollItem.OnDeleteShotAction = OnDeleteShotClick;
        }
    }

    private void OnDeleteShotClick(int num)
    {
        // num is 1-based, so deleting shot 3 removes index 2. The parent is told before the data
        // is removed.
        var row = _shotRows[num - 1];
        _parentView.OnShotDeleted(row.FlightData);
        _data.dataListTFlightData.RemoveAt(num - 1);
        if (_data.dataListTFlightData.Count == 0)
        {
            gameObject.SetActive(false);
            _leftScrollItem.gameObject.SetActive(false);
            _rightScrollItem.gameObject.SetActive(false);
        }
        else
        {
            // The rows are rebuilt so the numbers stay contiguous: after shot 2 of 4 is deleted,
            // the former shot 3 becomes shot 2.
            CleanView();
            BuildShotRows();
            UpdateAvgShotRow();
            _layoutGroup.UpdateGroup();
        }
    }

    private void UpdateAvgShotRow()
    {
        // This keeps the average row below the rebuilt shot rows.
        _avgRowView.transform.SetAsLastSibling();
        _leftScrollItem.UpdateAvgItem();
        _rightScrollItem.UpdateAvgItem();
        _avgRowView.InitAvgItem(_parentView, _data.dataListTFlightData, _gameUiHolder?.GameSettings);
    }

    private void CleanView()
    {
        for (var i = 0; i < _shotRows.Count; i++)
        {
            _layoutGroup.RemoveItem(_shotRows[i].GetComponent<LayoutElementsGroup>());
            // Rows leave the layout group before they are deleted, so the group holds no removed
            // elements.
            _shotRows[i].DeleteRow();
        }
        _leftScrollItem.ClearItems();
        _rightScrollItem.ClearItems();
        // Clearing the list lets BuildShotRows start again from index 0.
        _shotRows.Clear();
    }
}
