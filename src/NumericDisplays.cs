/*
 * Keeps the HUD dials in step with one selected shot. Init wires the two buttons and the model's
 * deletion event, then starts a fresh session; after that every public call changes the selection
 * or the reset and zero flags and redraws all dials through Refresh. Shot numbers are 1-based, and
 * Refresh reads the flight at RecentFlights index SelectedShot - 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD dials: one shot's numbers in the current units, picked with the previous and next shot
/// buttons (SelectedShot counts from 1; 0 means none). A new shot is selected as it is hit.
/// </summary>
public class NumericDisplays : MonoBehaviour
{
    [SerializeField]
    private Text _shotNumber;
    [SerializeField]
    private Text _carry;
    [SerializeField]
    private Text _total;
    [SerializeField]
    private Text _averageTotal;
    [SerializeField]
    private Text _ballSpeed;
    [SerializeField]
    private Text _launchAngle;
    [SerializeField]
    private Text _backSpin;
    [SerializeField]
    private Text _offline;
    [SerializeField]
    private Button _previousShotButton;
    [SerializeField]
    private Button _nextShotButton;

    private FlightsModel _flightsModel;
    private GameTypeModel _gameTypeModel;
    private FlightsController _flightsController;
    private bool _isDistanceForcedZero;
    private bool _isReset;

    public Action OnRemovedShot { get; set; }

    public int SelectedShot { get; private set; }

    public void Init(CGameManager cGameManager, FlightsModel flightsModel, CBallFlightManager ballFlightManager, GameTypeModel gameTypeModel, GameModel gameModel, GameUIHolder gameUiHolder, FlightsController flightsController)
    {
        _flightsModel = flightsModel;
        _gameTypeModel = gameTypeModel;
        _flightsController = flightsController;
        // Init is meant to run once: each call subscribes to the event again and adds further
        // button listeners.
        _flightsModel.OnFlightWasDeleted += OnFlightWasDeleted;
        // Select ignores targets out of range, so the first and last shots act as stops for these
        // buttons.
        _previousShotButton.onClick.AddListener(() => Select(SelectedShot - 1));
        _nextShotButton.onClick.AddListener(() => Select(SelectedShot + 1));
        SetPanels();
        NewSession();
    }

    /// <summary>
    /// Browsing earlier shots is offered where a session keeps several of the player's shots
    /// (practice and the improvement games); challenges show only the shot just hit.
    /// </summary>
    public void SetPanels()
    {
        var type = _gameTypeModel.CurrentGameType;
        bool canBrowse = type == GameTypeModel.GAME_RULES_TYPE.Practice
                         || type == GameTypeModel.GAME_RULES_TYPE.BagMapping
                         || type == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix
                         || type == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment;
        _previousShotButton.gameObject.SetActive(canBrowse);
        _nextShotButton.gameObject.SetActive(canBrowse);
    }

    /// <summary>
    /// While forced, the distances read 0 (a challenge before its shot).
    /// </summary>
    public void ForceDistanceDisplayZero(bool isForced)
    {
        _isDistanceForcedZero = isForced;
        Refresh();
    }

    /// <summary>
    /// Zeroes every dial, as a replay starts.
    /// </summary>
    public void ResetDials()
    {
        _isReset = true;
        Refresh();
    }

    public void ResetDialsAfterReplay()
    {
        _isReset = false;
        Refresh();
    }

    public void NewSession()
    {
        _isReset = false;
        SelectedShot = 0;
        Refresh();
    }

    public List<TFlightData> GetShotsHistory()
    {
        return _flightsModel.GetFlights();
    }

    internal void ShowNewFlight()
    {
        _isReset = false;
        // The newest shot is last in RecentFlights, so its number is the count; with 3 recent
        // flights shot 3 is selected and Refresh reads index 2.
        SelectedShot = _flightsModel.RecentFlights.Count;
        Refresh();
    }

    private void Select(int shot)
    {
        // The range is checked against RecentFlights at the moment of the click, so from shot 1
        // the previous button does nothing.
        if (shot >= 1 && shot <= _flightsModel.RecentFlights.Count)
        {
            SelectedShot = shot;
            Refresh();
        }
    }

    private void OnFlightWasDeleted(TFlightData flight)
    {
        // Pulls the selection back into range: with shot 5 selected and 4 flights left, shot 4 is
        // shown. A lower selection keeps its number, which now names whichever flight moved into
        // that place.
        SelectedShot = Mathf.Min(SelectedShot, _flightsModel.RecentFlights.Count);
        Refresh();
        // Listeners hear of the removal only after the dials are redrawn.
        OnRemovedShot?.Invoke();
    }

    private void Refresh()
    {
        // While reset, no flight is read, so every per-shot dial reads 0 even though the shot
        // number stays shown.
        var flight = _isReset ? null : _flightsModel.GetFlightData(SelectedShot - 1);
        var units = UnitsConverter.Instance;
        // Forcing zero hides only carry, total and offline; ball speed, launch angle and spin
        // still show the shot's values.
        bool showDistance = flight != null && !_isDistanceForcedZero;
        _shotNumber.text = SelectedShot > 0 ? SelectedShot.ToString() : "-";
        _carry.text = showDistance ? Mathf.RoundToInt(units.GetDistance(flight.carry)).ToString() : "0";
        _total.text = showDistance ? (Mathf.RoundToInt(units.GetDistance(flight.carry)) + Mathf.RoundToInt(units.GetDistance(flight.roll))).ToString() : "0";
        _offline.text = showDistance ? Mathf.RoundToInt(units.GetDistance(flight.offline)).ToString() : "0";
        // The average total is drawn even while reset or forced to zero.
        _averageTotal.text = Mathf.RoundToInt(_flightsController.GetAVGTotalDistance()).ToString();
        _ballSpeed.text = flight != null ? Mathf.RoundToInt(units.GetSpeed(flight.totalSpeedMPH)).ToString() : "0";
        _launchAngle.text = flight != null ? flight.launchAngle.ToString("F1") : "0";
        _backSpin.text = flight != null ? Mathf.RoundToInt(flight.backSpin).ToString() : "0";
    }
}
