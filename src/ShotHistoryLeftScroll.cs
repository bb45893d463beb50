/*
 * Runs the left column of one club group: a header, one shot-number/hand entry per shot, and an
 * average entry kept last. Both events pass straight through to the header's fields, so assigning
 * one replaces the header's handler. Items are indexed in creation order, and callers' indices
 * must follow that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShotHistoryLeftScroll : MonoBehaviour
{
    [SerializeField]
    private ShotHistoryHeaderView _headerView;
    [SerializeField]
    private GameObject _shotNumberPrefab;
    [SerializeField]
    private GameObject _avgItem;

    private readonly List<ShotHistoryShotNumber> _items = new List<ShotHistoryShotNumber>();

    public Action<bool> OnCollapseClickEvent
    {
        get => _headerView.OnCollapseButtonClickEvent;
        set => _headerView.OnCollapseButtonClickEvent = value;
    }

    public Action<bool> OnSelectAllClickEvent
    {
        get => _headerView.OnSelectAllButtonClickEvent;
        set => _headerView.OnSelectAllButtonClickEvent = value;
    }

    public bool IsShotsCollapsed => _headerView.IsShotsCollapsed;

    public void UpdateHeader(SessionDataSort data)
    {
        var shotDispData = data.HistoryDispersionData.FullDispersionData;
        // Fills the localized format with carry and total dispersion in display units plus the
        // unit abbreviation. It shows "--" when no dispersion is available.
        var dispStr = shotDispData.IsDispersionAvailable
               ? string.Format(LocalizationManager.GetLocalizedString("ProfileHistory_DispersionString"),
                   UnitsConverter.Instance.GetDistance(shotDispData.ShotCarryDispersion),
                   UnitsConverter.Instance.GetDistance(shotDispData.ShotTotalDispersion),
                   UnitsConverter.CurrentDistanceUnitsShort)
               : "--";
        _headerView.UpdateItem(data.clubInfo, dispStr, data.swatchColor, data.swingType, data.eventPlayer);
        // Keeps the header above all row entries.
        _headerView.transform.SetAsFirstSibling();
    }

    public void CreateShotNumberItem(int number, bool isLefty)
    {
        var item = Instantiate(_shotNumberPrefab, _shotNumberPrefab.transform.parent).GetComponent<ShotHistoryShotNumber>();
        // Activated explicitly so the clone is shown whatever the template's state is.
        item.gameObject.SetActive(true);
        item.ShotNumber.text = number.ToString();
        item.Hand.SetLocalizedText(isLefty ? "ProfileHistory_L" : "ProfileHistory_R");
        _items.Add(item);
    }

    public void UpdateAvgItem()
    {
        // Moves the average entry below any items created since the last call.
        _avgItem.transform.SetAsLastSibling();
    }

    public void ShowItem(int idx, bool show)
    {
        _items[idx].gameObject.SetActive(show);
    }

    public void DeleteItem(int idx)
    {
        Destroy(_items[idx].gameObject);
        // RemoveAt shifts each later index down by one.
        _items.RemoveAt(idx);
    }

    public void ClearItems()
    {
        foreach (var item in _items)
        {
            Destroy(item.gameObject);
        }

        _items.Clear();
    }

    public void SetShots(List<ShotHistoryRowView> shotRows)
    {
        _headerView.SetShots(shotRows);
    }
}
