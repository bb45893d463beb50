/*
 * Builds the shot history table, with one cloned club view per session group. The spin headers are
 * relabelled to match the spin axis setting, and horizontal scrolling of the body is mirrored onto
 * the header. Row selections are forwarded to the graph view, and deletions are forwarded to the
 * OnShotDeleted subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShotHistoryTableView : MonoBehaviour, IShotHistoryTableView
{
    [SerializeField] 
    private GameObject _shotHistoryClubViewPrefab = default;
    
    [SerializeField]
    private GameObject[] _deleteHeaders = default;
    [SerializeField]
    private Text _backSpinHeader = default, _backSpinHeaderUnits = default, _sideSpinHeader = default, _sideSpinHeaderUnits = default;
    [SerializeField]
    private ScrollRect _centerScroll = default, _headerScroll = default;

    private const string BackSpinHeaderName = "ProfileHistory_Back";
    private const string SideHeaderName = "ProfileHistory_Side";
    private const string SpinAxisHeaderName = "ProfileHistory_Axis";
    private const string TotalSpinHeaderName = "ProfileHistory_TSpin";
    private const string DegUnits = "ProfileHistory_Deg";
    private const string RPMUnits = "ProfileHistory_Rpm";
    
    private readonly List<GameObject> _clubItems = new List<GameObject>();
    
    public Action<TFlightData> OnShotDeleted;

    private IShotHistoryGraphView _graphView;
    private GameUIHolder _gameUiHolder;

    private void Start()
    {
        // Keeps the header columns aligned with the body while only the table body is scrolled.
        _centerScroll.onValueChanged.AddListener(OnScrollTable);
    }

    public void Init(IShotHistoryGraphView graphView, List<SessionDataSort> globalSortedData, GameUIHolder gameUiHolder)
    {
        _gameUiHolder = gameUiHolder;
        _graphView = graphView;
        // Without a UI holder or game settings, the headers keep their configured text. With spin
        // axis active, the headers read total spin and axis, and the side units become degrees
        // instead of rpm.
        if (_gameUiHolder != null &&_gameUiHolder.GameSettings != null)
        {
            bool spinAxisIsActive = _gameUiHolder.GameSettings.IsSpinAxisActive;
            _backSpinHeader.SetLocalizedText(spinAxisIsActive ? TotalSpinHeaderName : BackSpinHeaderName);
            _sideSpinHeader.SetLocalizedText(spinAxisIsActive ? SpinAxisHeaderName : SideHeaderName);
            _sideSpinHeaderUnits.SetLocalizedText(spinAxisIsActive ? DegUnits : RPMUnits);
        }

        UpdateView(globalSortedData);
    }

    private void OnScrollTable(Vector2 pos)
    {
        // Only the horizontal position is copied; the header keeps its own vertical position.
        _headerScroll.normalizedPosition = new Vector2(pos.x, _headerScroll.normalizedPosition.y);
    }

    private void UpdateView(List<SessionDataSort> globalSortedData)
    {
        // Clearing first means repeated Init calls replace the rows instead of adding to them.
        ClearView();
        Scene scene = SceneManager.GetActiveScene();
        foreach (var deleteHeader in _deleteHeaders)
        {
            // Delete column headers are shown only when the active scene is named DrivingRangePC.
            deleteHeader.SetActive(scene.name.Equals("DrivingRangePC"));
        }
        
        foreach (SessionDataSort gameDatum in globalSortedData)
        {
            // The prefab is cloned next to itself under the same parent. Each clone is activated
            // explicitly and tracked so that ClearView can remove it.
            var item = Instantiate(_shotHistoryClubViewPrefab, _shotHistoryClubViewPrefab.transform.parent);
            var clubView = item.GetComponent<ShotHistoryClubView>();
            clubView.InitItem(this, gameDatum, _gameUiHolder);
            item.SetActive(true);
            
            _clubItems.Add(item);
        }
    }

    public void ClearView()
    {
        foreach (var item in _clubItems)
        {
            // Only the tracked clones are destroyed; the prefab template itself is never in the
            // list and survives.
            Destroy(item);
        }
        _clubItems.Clear();
    }

    void IShotHistoryTableView.OnShotSelected(bool isSelected, ShotHistoryRowView rowView)
    {
        // Row selection changes pass straight to the graph view given to Init, so Init must run
        // before any row is toggled.
        _graphView.OnShotSelected(isSelected, rowView);
    }

    void IShotHistoryTableView.OnShotDeleted(TFlightData flightData)
    {
        OnShotDeleted?.Invoke(flightData);
    }
}
