/*
 * Fills the full-screen shot panel each time it is shown. Show runs the base screen's Show and
 * then Refresh, which reads the latest flight from the flights model and writes its numbers into
 * the text fields, with distances and speeds passed through the units converter and the averages
 * taken from the flights controller. Init must run before the first Show, since Refresh reads the
 * model and the controller it stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen numbers of the latest shot, opened from the pause menu, with the club it was hit
/// with and a button to change club.
/// </summary>
public class NumericDisplayStatic : UIScreen
{
    [SerializeField]
    private Button _clubButton;
    [SerializeField]
    private Text _clubName;
    [SerializeField]
    private Text _carry;
    [SerializeField]
    private Text _total;
    [SerializeField]
    private Text _averageTotal;
    [SerializeField]
    private Text _averageCarry;
    [SerializeField]
    private Text _ballSpeed;
    [SerializeField]
    private Text _clubSpeed;
    [SerializeField]
    private Text _launchAngle;
    [SerializeField]
    private Text _sideAngle;
    [SerializeField]
    private Text _backSpin;
    [SerializeField]
    private Text _sideSpin;
    [SerializeField]
    private Text _height;
    [SerializeField]
    private Text _flightTime;

    private FlightsModel _flightsModel;
    private FlightsController _flightsController;

    public bool IsActive => gameObject.activeInHierarchy;

    public void Init(CGameManager cGameManager, FlightsModel flightsModel, CBallFlightManager ballFlightManager, GameModel gameModel, GameUIHolder gameUiHolder, GameTypeModel gameTypeModel, FlightsController flightsController)
    {
        _flightsModel = flightsModel;
        _flightsController = flightsController;
    }

    /// <summary>
    /// Each call adds one more listener, so calling it twice makes one click run the action twice.
    /// </summary>
    public void SetClubButtonListener(Action action)
    {
        _clubButton.onClick.AddListener(action.Invoke);
    }

    public override void Show()
    {
        base.Show();
        Refresh();
    }

    private void Refresh()
    {
        var flight = _flightsModel.GetMostRecentFlight();
        // With no flight yet the fields keep whatever they showed before; they are not set to
        // zero.
        if (flight == null)
        {
            return;
        }

        var units = UnitsConverter.Instance;
        _clubName.text = Club.GetLocalizedClubName(flight.ClubInfo.ClubName);
        _carry.text = Mathf.RoundToInt(units.GetDistance(flight.carry)).ToString();
        // Total is the sum of the separately rounded carry and roll, so it agrees with the shown
        // carry: carry 150.6 and roll 10.6 give 151 + 11 = 162, where rounding the sum 161.2 would
        // give 161.
        _total.text = (Mathf.RoundToInt(units.GetDistance(flight.carry)) + Mathf.RoundToInt(units.GetDistance(flight.roll))).ToString();
        // The averages are taken as the controller returns them and are only rounded here, not
        // converted.
        _averageTotal.text = Mathf.RoundToInt(_flightsController.GetAVGTotalDistance()).ToString();
        _averageCarry.text = Mathf.RoundToInt(_flightsController.GetAVGTotalCarry()).ToString();
        _ballSpeed.text = Mathf.RoundToInt(units.GetSpeed(flight.totalSpeedMPH)).ToString();
        // clubHeadSpeed3p is used when it holds a value, otherwise clubSpeed.
        _clubSpeed.text = Mathf.RoundToInt(units.GetSpeed(flight.clubHeadSpeed3p ?? flight.clubSpeed)).ToString();
        _launchAngle.text = flight.launchAngle.ToString("F1");
        _sideAngle.text = flight.side.ToString("F1");
        _backSpin.text = Mathf.RoundToInt(flight.backSpin).ToString();
        _sideSpin.text = Mathf.RoundToInt(flight.sideSpin).ToString();
        _height.text = units.GetDistance(flight.maxHeight).ToString("F1");
        _flightTime.text = flight.travelTime.ToString("F1");
    }
}
