/*
 * Fills one row of the shot history table, either for a single shot or for the average of a shot
 * list. The row's values come from the flight data or from AvgShotsData, and the spin columns
 * switch to total spin and spin axis when the game settings enable the spin axis. Values from a
 * third-party source replace the primary ones and are drawn in a partner colour. Toggling the
 * row's selection toggle reports the change to the owning table view and then raises
 * OnRowSelectUpdated. Selection, deselection and deletion all go through that toggle.
 */
using System;
using System.Collections.Generic;
using static Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShotHistoryRowView : MonoBehaviour
{
    /// <summary>
    /// Raised after the parent view's OnShotSelected call has returned, once for each change of the
    /// toggle value.
    /// </summary>
    public event Action OnRowSelectUpdated;

    public TFlightData FlightData { get; private set; }
    public string ShotNumber { get; private set; }
    public bool IsAvg { get; private set; }
    /// <summary>
    /// Selection is not stored separately; it is whatever the row's toggle currently shows.
    /// </summary>
    public bool IsSelected => _rowSelectionToggle.isOn;
    /// <summary>
    /// Returns the already-rounded text of the total column, so callers get exactly what the row
    /// displays.
    /// </summary>
    public string TotalDistance => _total.text;
    
    [SerializeField]
    private Text _ballSpeed = default, _launchAngle = default, _backSpin = default, _sideSpin = default, 
        _sideAngle = default, _offline = default, _carry = default, _roll = default, 
        _total = default, _flightTime = default, _descentAngle = default, _height = default, _clubSpeed = default, _pti = default,
            _angleOfAttack = default, _dynamicLoft = default, _swingPath = default, _faceToPath = default;
    [SerializeField]
    private Toggle _rowSelectionToggle = default;
    
    /// <summary>
    /// Odd and even rows get alternating toggle tints, and the even rows use the darker grey, so
    /// adjacent rows can be told apart.
    /// </summary>
    private readonly ColorBlock _oddColors = new ColorBlock() 
    {
        colorMultiplier = 1.0f, 
        normalColor = new Color(1f, 1f, 1f, 0.3f), 
        highlightedColor = new Color(1f, 1f, 1f, 0.3f),
        disabledColor = new Color(0.6f, 0.6f, 0.6f, 0.5f),
        pressedColor = new Color(0.6f, 0.6f, 0.6f, 0.5f),
        fadeDuration = 0.1f
    };

    private readonly ColorBlock _evenColors = new ColorBlock()
    { 
        colorMultiplier = 1.0f,
        normalColor = new Color(0.7f, 0.7f, 0.7f, 0.3f),
        highlightedColor = new Color(0.7f, 0.7f, 0.7f, 0.3f),
        disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f), 
        pressedColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
        fadeDuration = 0.1f
    };

    /// <summary>
    /// This colour marks values from the primary flight data; a partner-specific colour replaces it
    /// when a third-party value is shown.
    /// </summary>
    private readonly Color32 _defaultTextColor = new Color32(50, 50, 50, 255);
    private readonly Color32 _textWithAlpha = new Color32(50, 50, 50, 153);

    private IShotHistoryTableView _parentView;

    private void Start()
    {
        // The listener is only added in Start, so toggle changes made before Start has run do not
        // reach the parent view.
        _rowSelectionToggle.onValueChanged.AddListener(OnRowSelectToggle);
    }

    /// <summary>
    /// The shot list must be non-empty, because the row keeps its first shot as FlightData. The row
    /// then shows the averages from AvgShotsData, and ShotNumber is set to "AVG".
    /// </summary>
    public void InitAvgItem(IShotHistoryTableView parentView, IList<TFlightData> shotList, GameSettings gameSettings)
    {
        _parentView = parentView;
        FlightData = shotList[0];
        var avgShot = AvgShotsData.Get(shotList);

        float backSpinAvgValue = avgShot.backSpinAvg;
        float sideSpinAvgValue = avgShot.sideSpinAvg;
        // Without game settings, the back spin and side spin averages are used. When settings
        // exist and spin axis is active, total spin and spin axis take their place.
        if (gameSettings != null)
        {
            backSpinAvgValue = gameSettings.IsSpinAxisActive ? avgShot.totalSpinAvg : avgShot.backSpinAvg;
            sideSpinAvgValue = gameSettings.IsSpinAxisActive ? avgShot.spinAxisAvg : avgShot.sideSpinAvg;
        }

        _ballSpeed.text = Mathf.Round(avgShot.ballSpdAvg).ToString();
        _clubSpeed.text = Mathf.Round(avgShot.clubSpdAvg).ToString();
        _launchAngle.text = avgShot.launchAngleAvg.ToString("F1");
        _sideAngle.text = avgShot.sideAngleAvg.ToString("F1");
        _backSpin.text = Mathf.Round(backSpinAvgValue).ToString();
        _sideSpin.text = Mathf.Round(sideSpinAvgValue).ToString();
        _offline.text = Mathf.Round(avgShot.offlineAvg).ToString();
        _carry.text = Mathf.Round(avgShot.carryAvg).ToString();
        _roll.text = Mathf.Round(avgShot.rollAvg).ToString();
        _flightTime.text = avgShot.flightAvg.ToString("F1");
        _descentAngle.text = Mathf.Round(avgShot.descentAvg).ToString();
        _height.text = Mathf.Round(avgShot.heightAvg).ToString();
        _pti.text = avgShot.ptiAvg.ToString("F2");

        _angleOfAttack.text = avgShot.attackAngleAvg.ToString("F1");
        _dynamicLoft.text = avgShot.dynamicLoftAvg.ToString("F1");
        _swingPath.text = avgShot.swingPathAvg.ToString("F1");
        _faceToPath.text = avgShot.faceToPathAvg.ToString("F1");

        // The total is the sum of the carry and roll averages, rounded once. For example, 150.4 +
        // 10.4 shows 161, not 150 + 10.
        _total.text = Mathf.Round(avgShot.carryAvg + avgShot.rollAvg).ToString();
        
        ShotNumber = "AVG";
        IsAvg = true;
    }

    public void InitItem(IShotHistoryTableView parentView, TFlightData data, int rowNumber, GameSettings gameSettings)
    {
        _parentView = parentView;
        float carry, roll, pti;
        // The colour that marks third-party values is looked up by the shot's partner id.
        Color32 splitTextColor = ClubData3pSettings.GetTextColorByPartnerId(data.partnerId3p);
        float backSpinValue = data.backSpin;
        float sideSpinValue = data.sideSpin;
        // When spin axis is active, the back spin column shows totalSpin and the side spin column
        // shows spinAxis; for example, a spinAxis of -3.2 displays as -3.
        if (gameSettings != null)
        {
            backSpinValue = gameSettings.IsSpinAxisActive ? data.totalSpin : data.backSpin;
            sideSpinValue = gameSettings.IsSpinAxisActive ? data.spinAxis : data.sideSpin ;
        }

        _ballSpeed.text = Mathf.RoundToInt(UnitsConverter.Instance.GetSpeed(data.totalSpeedMPH)).ToString();
        // The third-party club head speed is preferred when present, and the text is then coloured
        // with the partner colour.
        _clubSpeed.text = Mathf.RoundToInt(UnitsConverter.Instance.GetSpeed(data.clubHeadSpeed3p ?? data.clubSpeed)).ToString();
        _clubSpeed.color = data.clubHeadSpeed3p.HasValue ? splitTextColor : _defaultTextColor;
        _launchAngle.text = data.launchAngle.ToString("F1");
        _sideAngle.text = data.side.ToString("F1");
        _backSpin.text = Mathf.RoundToInt(backSpinValue).ToString();
        _sideSpin.text = Mathf.RoundToInt(sideSpinValue).ToString();
        _offline.text = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(data.offline)).ToString();
        carry = UnitsConverter.Instance.GetDistance(data.carry);
        _carry.text = Mathf.RoundToInt(carry).ToString();
        roll = UnitsConverter.Instance.GetDistance(data.roll);
        _roll.text = Mathf.RoundToInt(roll).ToString();
        _flightTime.text = data.travelTime.ToString("F1");
        _descentAngle.text = Mathf.RoundToInt(data.descentAngle).ToString();
        _height.text = UnitsConverter.Instance.GetDistance(data.maxHeight).ToString("F1");
        // With a third-party club speed, the smash value is computed here, for example 150 / 100 =
        // 1.50. Otherwise the stored smashFactor is shown.
        pti = data.clubHeadSpeed3p.HasValue ? data.totalSpeedMPH / data.clubHeadSpeed3p.Value : data.smashFactor;
        _pti.text = pti.ToString("F2");
        _pti.color = data.clubHeadSpeed3p.HasValue ? splitTextColor : _defaultTextColor;

        // Each of the four swing metrics prefers its third-party field and is coloured when that
        // field is used. Face-to-path falls back to faceAngle.
        _angleOfAttack.text = (data.attackAngle3p ?? data.attackAngle).ToString("F1");
        _angleOfAttack.color = data.attackAngle3p.HasValue ? splitTextColor : _defaultTextColor;
        _dynamicLoft.text = (data.dynamicLoft3p ?? data.dynamicLoft).ToString("F1");
        _dynamicLoft.color = data.dynamicLoft3p.HasValue ? splitTextColor : _defaultTextColor;
        _swingPath.text = (data.swingPath3p ?? data.swingPath).ToString("F1");
        _swingPath.color = data.swingPath3p.HasValue ? splitTextColor : _defaultTextColor;
        _faceToPath.text = (data.faceToPath3p ?? data.faceAngle).ToString("F1");
        _faceToPath.color = data.faceToPath3p.HasValue ? splitTextColor : _defaultTextColor;

        // The total adds the already-rounded carry and roll, so it matches the two columns shown.
        // For example, 150.6 and 10.6 show 151 and 11 with a total of 162, whereas rounding their
        // sum would give 161.
        _total.text = (Mathf.RoundToInt(carry) + Mathf.RoundToInt(roll)).ToString();
        ShotNumber = rowNumber.ToString();
        FlightData = data;
        // Even row numbers take the even colour scheme, so row 2 is darker grey and row 3 is
        // lighter.
        ChangeSelectionToggleColorScheme(rowNumber % 2 == 0);
        IsAvg = false;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public void SelectRow()
    {
        // Assigning isOn fires onValueChanged and therefore OnRowSelectToggle. The guard keeps the
        // method from doing anything when the row is already selected.
        if (!_rowSelectionToggle.isOn)
            _rowSelectionToggle.isOn = true;
    }

    public void DeselectRow()
    {
        if (_rowSelectionToggle.isOn)
            _rowSelectionToggle.isOn = false;
    }

    public void DeleteRow()
    {
        // Turning the toggle off first makes the parent receive a deselection for this row before
        // the object is destroyed.
        if (IsSelected)
            _rowSelectionToggle.isOn = false;

        Destroy(gameObject);
    }

    /// <summary>
    /// Forwards to the parent first, so that OnRowSelectUpdated listeners run after the parent has
    /// handled the change.
    /// </summary>
    public void OnRowSelectToggle(bool state)
    {
        _parentView.OnShotSelected(state, this);
        OnRowSelectUpdated?.Invoke();
    }

    private void ChangeSelectionToggleColorScheme(bool isEven)
    {
        _rowSelectionToggle.colors = isEven ? _evenColors : _oddColors;
    }
}
