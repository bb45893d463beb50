/*
 * Drives one shot-selection toggle in the graph view. Init copies the shot number and total
 * distance from a table row. Each toggle change plays a checkmark animation, recolours the number
 * and passes the new state and the row to the supplied callback. The last animation state is kept
 * so that re-enabling the object restores the checkmark.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ShotHistoryShotGraphButton : MonoBehaviour
{
    private const string AnimStateSelect = "Select";
    private const string AnimStateUnselect = "Unselect";
    private const string AnimStateIsHidden = "IsHidden";
    
    public Action<bool> OnShotGraphSelected;

    [SerializeField]
    private Graphic _checkmarkImage = default, _animCheckmarkImage = default;
    [SerializeField]
    private Animator _checkmarkAnimator = default;
    [SerializeField]
    private Text _shotNumber = default, _shotDistance = default;

    public Color SelectionColor
    {
        set { _checkmarkImage.color = _animCheckmarkImage.color = value; }
    }
    
    private Toggle _toggle;
    
    private Color _defaultTextColor;

    private Action<bool, ShotHistoryRowView> _graphShotSelectedAction;
    private ShotHistoryRowView _rowVew;

    private string _animState;

    private void Awake()
    {
        // The state starts hidden, so the first OnEnable shows no checkmark.
        _animState = AnimStateIsHidden;
    }

    private void Start()
    {
        _toggle = GetComponent<Toggle>();
        _defaultTextColor = _shotNumber.color;
        // The toggle's value argument is ignored; OnToggled reads isOn directly.
        _toggle.onValueChanged.AddListener(a => OnToggled());
    }

    private void OnEnable()
    {
        // A deselected button comes back with the checkmark hidden instead of replaying the
        // Unselect animation. Select and hidden states are replayed as stored.
        _checkmarkAnimator.Play(_animState.Equals(AnimStateUnselect) ? AnimStateIsHidden : _animState);
    }

    public void Init(ShotHistoryRowView rowView, Action<bool, ShotHistoryRowView> graphShotSelectedAction)
    {
        _shotNumber.text = rowView.ShotNumber;
        // The distance is the row's displayed total text followed by the current short distance
        // unit.
        _shotDistance.text = $"{rowView.TotalDistance} {UnitsConverter.CurrentDistanceUnitsShort}";
        
        _rowVew = rowView;
        _graphShotSelectedAction = graphShotSelectedAction;
    }

    public void OnToggled()
    {
        // The state is stored before playing so that OnEnable can restore it. The number text
        // turns white while selected.
        _animState = _toggle.isOn ? AnimStateSelect : AnimStateUnselect;
        _checkmarkAnimator.Play(_animState);
        _shotNumber.color = _toggle.isOn ? Color.white : _defaultTextColor;
        _graphShotSelectedAction?.Invoke(_toggle.isOn, _rowVew);
    }
}
