/*
 * Shows one club group's selected shots: a header filled from the first shot added, plus one
 * button per selected row cloned from a prefab beside that header. Rows are keyed by their row
 * view, so adding a row twice is ignored and removing an unknown row does nothing. Whenever the
 * object is enabled, it turns the parent's VerticalLayoutGroup off for 0.1 seconds so the layout
 * is rebuilt. Init must run before shots are added so that each button receives the selection
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectedShotsView : MonoBehaviour
{
    private readonly Color32 AvgShotColor = new Color32(0, 185, 247, 255);

    private readonly Color32 ShotColor = new Color32(138, 196, 0, 255);

    private readonly Dictionary<ShotHistoryRowView, GameObject> _selectedShots = new Dictionary<ShotHistoryRowView, GameObject>();

    [SerializeField]
    private ShotHistoryClubGraphView _clubView;

    [SerializeField]
    private GameObject _shotViewPrefab;

    private Action<bool, ShotHistoryRowView> _graphShotSelectedAction;

    private void OnEnable()
    {
        StartCoroutine(UpdateView());
    }

    /// <summary>
    /// The parent layout group is off for 0.1 seconds of scaled game time and then turned back on.
    /// This makes the list lay out again after this group appears.
    /// </summary>
    private IEnumerator UpdateView()
    {
        transform.parent.GetComponent<VerticalLayoutGroup>().enabled = false;
        yield return new WaitForSeconds(0.1f);
        transform.parent.GetComponent<VerticalLayoutGroup>().enabled = true;
    }

    public void Init(Action<bool, ShotHistoryRowView> graphShotSelectedAction)
    {
        _graphShotSelectedAction = graphShotSelectedAction;
    }

    public void AddShotSelection(bool isSelected, ShotHistoryRowView rowView)
    {
        if (isSelected)
        {
            AddShotView(rowView);
        }
        else
        {
            RemoveShowView(rowView);
        }
    }

    private void AddShotView(ShotHistoryRowView rowView)
    {
        if (_selectedShots.ContainsKey(rowView))
        {
            return;
        }

        // The header is filled only when the group goes from empty to one shot, so it shows the
        // first shot's club data. The group becomes visible at the same moment.
        if (_selectedShots.Count == 0)
        {
            _clubView.UpdateView(rowView.FlightData);
            this.gameObject.SetActive(true);
        }

        var newView = Instantiate(_shotViewPrefab, _clubView.transform.parent);
        var headerBtn = newView.GetComponent<ShotHistoryShotGraphButton>();
        headerBtn.SelectionColor = rowView.IsAvg ? AvgShotColor : ShotColor;
        headerBtn.Init(rowView, _graphShotSelectedAction);
        newView.SetActive(true);

        // An average row always goes last. A numbered row goes to the sibling index equal to its
        // shot number, so shot "3" lands at index 3 under the header's parent. int.Parse throws if
        // ShotNumber is not an integer string.
        if (rowView.IsAvg)
        {
            headerBtn.transform.SetAsLastSibling();
        }
        else
        {
            var number = int.Parse(rowView.ShotNumber);
            headerBtn.transform.SetSiblingIndex(number);
        }

        _selectedShots.Add(rowView, newView);
    }

    private void RemoveShowView(ShotHistoryRowView rowView)
    {
        if (_selectedShots.ContainsKey(rowView))
        {
            Destroy(_selectedShots[rowView]);
            _selectedShots.Remove(rowView);
            // The group is deactivated and then reactivated only if shots remain. Reactivating
            // runs OnEnable again, which restarts the relayout coroutine. An emptied group stays
            // hidden.
            this.gameObject.SetActive(false);

            if (_selectedShots.Count > 0)
            {
                this.gameObject.SetActive(true);
            }
        }
    }
}
