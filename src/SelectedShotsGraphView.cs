/*
 * Groups selected shot rows by club and swing length into one SelectedShotsView each. A group view
 * is cloned from the template the first time its key is seen, and the group then adds or removes
 * the row. A selection made inside any group is passed on through OnGraphShotSelectedAction.
 * ClearView destroys every group and empties the map, so later selections create new groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectedShotsGraphView : MonoBehaviour
{
    private readonly Dictionary<string, SelectedShotsView> _viewsDic = new Dictionary<string, SelectedShotsView>();

    [SerializeField]
    private GameObject _selectedShotsView;

    public Action<bool, ShotHistoryRowView> OnGraphShotSelectedAction;

    public void OnShotSelected(bool isSelected, ShotHistoryRowView rowView)
    {
        var key = GetClubViewKey(rowView.FlightData);

        if (!_viewsDic.ContainsKey(key))
        {
            var view = Instantiate(_selectedShotsView, _selectedShotsView.transform.parent);
            var viewTemp = view.GetComponent<SelectedShotsView>();

            viewTemp.Init((selected, selectedView) => {
                OnGraphShotSelectedAction?.Invoke(selected, selectedView);
            });

            _viewsDic.Add(key, viewTemp);
            view.SetActive(true);
        }

        _viewsDic[key].AddShotSelection(isSelected, rowView);
    }

    public void ClearView()
    {
        foreach (var item in _viewsDic)
        {
            Destroy(item.Value.gameObject);
        }

        _viewsDic.Clear();
    }

    private string GetClubViewKey(TFlightData data)
    {
        // Club name and swing length are joined with no separator, so each distinct pair of values
        // gives its own group.
        return data.ClubInfo.ClubName + data.swingLength;
    }
}
