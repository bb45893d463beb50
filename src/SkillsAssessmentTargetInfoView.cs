/*
 * Displays a target's distance, shot count, pin distance and handicap, and routes replay and
 * delete clicks to callbacks supplied through Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkillsAssessmentTargetInfoView : UIScreen
{
    [SerializeField]
    private Text _targetDistanceValue;
    [SerializeField]
    private Text _distanceToPinValue;
    [SerializeField]
    private Text _dynamicHandicapValue;
    [SerializeField]
    private Text _shotNumberLine;
    [SerializeField]
    private Button _replayButton;
    [SerializeField]
    private Button _deleteButton;

    public void Init(Action onReplayButtonClick, Action onDeleteButtonClick)
    {
        _replayButton.onClick.AddListener(onReplayButtonClick.Invoke);
        _deleteButton.onClick.AddListener(onDeleteButtonClick.Invoke);
        // The buttons start hidden after wiring, and callers reveal them with ShowButtons(true).
        ShowButtons(false);
    }

    public void ShowButtons(bool show)
    {
        _replayButton.gameObject.SetActive(show);
        _deleteButton.gameObject.SetActive(show);
    }

    public void UpdateInfo(int targetDistance, int shotNumber, int maxShots, string distanceToPinString, string handicapString)
    {
        // The distance is shown as passed, with no conversion here; only the current short unit
        // label is appended, so 150 becomes "150 " followed by that label.
        _targetDistanceValue.text = $"{targetDistance} {UnitsConverter.CurrentDistanceUnitsShort}";
        // Shot number and maximum fill the localized format in that order, for example 3 then 10.
        _shotNumberLine.SetLocalizedTextFormat("BagMapping_ShotOf", shotNumber, maxShots);
        _distanceToPinValue.text = distanceToPinString;
        _dynamicHandicapValue.text = handicapString;
    }
}
