/*
 * Drives a slide-in pause menu whose exit button slides the panel out and, once blurring finishes,
 * raises OnGameExitRequestedCallback for the owner to handle. The other buttons get their actions
 * from outside through the listener setters. The slide controller is fetched in Start, so Show and
 * Hide do nothing before then.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : UIScreen
{
    public Action OnGameExitRequestedCallback;
    [SerializeField]
    private Button _historyButton;

    [SerializeField]
    private Button _settingsButton;

    [SerializeField]
    private Button _numericButton;

    [SerializeField]
    private Button _shotOptimizerButton;

    [SerializeField]
    private Button _exitButton;

    private ShowHideSlideAnimationController _showHideSlideAnimationController;
    private Action _onSettingsButtonClicked;

    public void Start()
    {
        _showHideSlideAnimationController = GetComponent<ShowHideSlideAnimationController>();

        _exitButton.onClick.AddListener(TryToExit);
    }

    private void TryToExit()
    {
        _showHideSlideAnimationController.SlideFromRightShow(false, 0.5f);

        // Exit is deferred until BlurManager reports the blur finished, not raised at once.
        BlurManager.AddActionOnFinishBlur(RequestExitGame);
    }


    /// <summary>
    /// Each call adds another listener rather than replacing one, so setting twice runs the action
    /// twice per click.
    /// </summary>
    public void SetSettingsButtonListener(Action action)
    {
        _settingsButton.onClick.AddListener(
        () =>
        {
            action();
        });
    }

    public void SetHistoryButtonListener(Action action)
    {
        _historyButton.onClick.AddListener(
        () =>
        {
            action();
        });
    }

    public void SetNumericButtonListener(Action action)
    {
        _numericButton.onClick.AddListener(
        () =>
        {
            action();
        });
    }

    public void SetShotOptimizerButtonListener(Action action)
    {
        _shotOptimizerButton.onClick.AddListener(
       () =>
       {
           action();
       });
    }

    /// <summary>
    /// Only history, settings and exit are toggled; numeric and shot optimizer buttons stay
    /// unchanged.
    /// </summary>
    public void BlockButtonsDuringShot(bool block)
    {
        _historyButton.interactable = !block;
        _settingsButton.interactable = !block;
        _exitButton.interactable = !block;
    }

    private void RequestExitGame()
    {
        OnGameExitRequestedCallback?.Invoke();
    }

    public override void Show()
    {
        _showHideSlideAnimationController?.SlideFromRightShow(true, 0.5f);
    }

    public override void Hide()
    {
        _showHideSlideAnimationController?.SlideFromRightShow(false, 0.5f);
    }
}
