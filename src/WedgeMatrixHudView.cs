/*
 * HUD panel with a compact and an expanded animator state. It shows point progress and the current
 * swing and offers two settings buttons.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WedgeMatrixHudView : UIScreen
{
    private string ShortViewState = "WMShortView";
    private string ExtendedViewState = "WMView";

    [SerializeField]
    private Text _pointNumberLabel;
    [SerializeField]
    private Text _currentSwingLabel;
    [SerializeField]
    private MultipleImageButton _settingsButton;
    [SerializeField]
    private MultipleImageButton _settingsButtoninSettings;
    private Animator _animator;
    
    /// <summary>
    /// Must run before ShowLite or ShowExtended, because it caches the Animator they play. Both
    /// settings buttons invoke the same callback.
    /// </summary>
    public void Init(Action setupClickedCallback)
    {
        _animator = GetComponent<Animator>();
        _settingsButton.onClick.AddListener(setupClickedCallback.Invoke);
        _settingsButtoninSettings.onClick.AddListener(setupClickedCallback.Invoke);
        ShowLite();
    }

    public void ShowLite()
    {
        _animator.Play(ShortViewState);
    }

    public void ShowExtended()
    {
        _animator.Play(ExtendedViewState);
    }

    public void UpdatePanel(int pointNumber, int maxPoints, SwingTypes swingType)
    {
        // Fills the localized "club X of Y" text with the point number and the point count.
        _pointNumberLabel.SetLocalizedTextFormat("WedgeMatrix_Club0of1", pointNumber, maxPoints);
        _currentSwingLabel.text = swingType.GetSwingTypeFullString();
    }

    /// <summary>
    /// The two negations cancel, so passing true disables the settings button and passing false
    /// enables it.
    /// </summary>
    public void BlockSettingsButton(bool block)
    {
        bool hideView = !block;
        _settingsButton.SetDisabled(!hideView);
    }
}
