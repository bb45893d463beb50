/*
 * Settings button HUD that stays in its short animated view and forwards clicks to the callback
 * given to Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BagMappingHudView : UIScreen
{
    private string ShortViewState = "BMShortView";
    [SerializeField] private MultipleImageButton _settingsButton;

    private Animator _animator;

    public void Init(Action setupClickedCallback)
    {
        _animator = GetComponent<Animator>();
        _settingsButton.onClick.AddListener(setupClickedCallback.Invoke);
        ShowLite();
    }

    public void ShowLite()
    {
        _animator.Play(ShortViewState);
    }

    public void BlockSettingsButton(bool block)
    {
        // Passing true disables the button and false enables it.
        bool enable = !block;
        _settingsButton.SetDisabled(!enable);
    }
}
