/*
 * Drives the practice HUD: an Animator switches between a short and an extended layout, labels
 * show accuracy, hits, misses and the target, and the settings button colors show whether a mode
 * is active. Setup must run before ShowLite, ShowExtended or Hide, because it fetches the
 * Animator. It also routes the close button to the settings view's shutdown path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PracticeAreaHudView : MonoBehaviour
{
    [SerializeField] private Text HeaderLabel = default;
    [SerializeField] private Text AccuracyLabel = default;
    [SerializeField] private Text HitsLabel = default;
    [SerializeField] private Text MissesLabel = default;
    [SerializeField] private Text FieldNameLabel = default;
    [SerializeField] private Text DistanceLabel = default;
    
    public MultipleImageButton SettingsButton;
    [SerializeField] private Button _closeButton;
    
    private Animator _animator;
    private PracticeAreaSettingsView _practiceAreaSettingsView;
    
    /// <summary>
    /// Animator state names played for the short and the extended layout.
    /// </summary>
    private string ShortViewState = "PGDisabled";
    private string ExtendedViewState = "PGEnabled";

    private ColorBlock _disabledButtonColors = new ColorBlock
    {
        colorMultiplier = 1,
        normalColor = new Color(0.7f, 0.7f, 0.7f),
        highlightedColor = new Color(0.5490196f, 0.7764706f, 0.007843138f),
        pressedColor = new Color(0.5490196f, 0.7764706f, 0.007843138f),
        disabledColor = new Color(0.7f, 0.7f, 0.7f)
    };
    
    /// <summary>
    /// Normal uses the color that the disabled palette uses for highlight and press; highlight and
    /// press are that color times 0.8, which scales all four channels, so alpha drops from 1 to
    /// 0.8.
    /// </summary>
    private ColorBlock _enabledButtonColors = new ColorBlock
    {
        colorMultiplier = 1,
        normalColor = new Color(0.5490196f, 0.7764706f, 0.007843138f),
        highlightedColor = new Color(0.5490196f, 0.7764706f, 0.007843138f) * 0.8f,
        pressedColor = new Color(0.5490196f, 0.7764706f, 0.007843138f) * 0.8f,
        disabledColor = new Color(0.7f, 0.7f, 0.7f)
    };

    /// <summary>
    /// The Animator and settings view are looked up only on the first call.
    /// </summary>
    public void Setup(GameUIHolder gameUiHolder)
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }

        if (_practiceAreaSettingsView == null)
        {
            _practiceAreaSettingsView = gameUiHolder.PracticeAreaSettingsView;
        }

        _closeButton.onClick.AddListener(CloseButtonClicked);
    }

    public void SetSettingsButtonListener(Action action) => SettingsButton.onClick.AddListener(action.Invoke);

    public void ShowLite()
    {
        ChangeButtonColorToInActive();
        _animator.Play(ShortViewState);
    }

    /// <summary>
    /// Statistic labels show "-" until the next UpdateStatistics.
    /// </summary>
    public void ShowExtended()
    {
        ChangeButtonColorToActive();
        _animator.Play(ExtendedViewState);
        
        AccuracyLabel.text = "-";
        HitsLabel.text = "-";
        MissesLabel.text = "-";
    }

    public void Hide() => _animator.Play(ShortViewState);

    public void CloseButtonClicked() => _practiceAreaSettingsView.ShutDownGame();
    
    public void SetHeader(string headerText) => 
        HeaderLabel.SetLocalizedText(headerText);

    /// <summary>
    /// Accuracy is a fraction shown as a rounded percent: 0.456 becomes 45.6 and then 46.
    /// </summary>
    public void UpdateStatistics(PerformanceData targetGreenPerfomanceData)
    {
        AccuracyLabel.text = $"{Mathf.RoundToInt(targetGreenPerfomanceData.Accuracy * 100)}";
        HitsLabel.text = $"{targetGreenPerfomanceData.Hits}";
        MissesLabel.text = $"{targetGreenPerfomanceData.Misses}";
    }

    /// <summary>
    /// Distance goes through UnitsConverter.GetDistance, is rounded and gets the current unit
    /// abbreviation.
    /// </summary>
    public void UpdateTargetInfo(string fieldName, float fieldYardsDistance)
    {
        FieldNameLabel.text = $"{fieldName}";
        DistanceLabel.text = $"{Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(fieldYardsDistance))} {UnitsConverter.CurrentDistanceUnitsShort}";
    }

    public void ChangeButtonColorToActive()
    {
        SettingsButton.colors = _enabledButtonColors;
    }

    private void ChangeButtonColorToInActive()
    {
        SettingsButton.colors = _disabledButtonColors;
    }

    /// <summary>
    /// true disables the settings button and makes close non-interactable; false restores both.
    /// </summary>
    public void BlockButtons(bool block)
    {
        var result = !block;
        SettingsButton.SetDisabled(!result);
        _closeButton.interactable = result;
    }
}
