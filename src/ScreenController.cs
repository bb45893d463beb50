/*
 * Runs a stack of UIScreen children as screen navigation. Awake gathers every UIScreen under this
 * object, wires each one's back button to Back, and publishes this object through the static
 * Instance. ShowScreen shows a screen and, depending on the mode, pushes the current screen onto a
 * history stack, clears that stack, or shows the new screen as an overlay that is never made
 * current. Back closes any registered dropdown or dialog first, then lets the current screen veto
 * closing, and pops the previous screen. Update maps Escape to Back, and quits the app on a double
 * press that Back did not consume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Modified;

public class ScreenController : MonoBehaviour
{
    /// <summary>
    /// Seconds allowed between two Escape presses for the pair to count as a quit request.
    /// </summary>
    private const float DOUBLE_PRESS_INTERVAL = 0.5f;

    /// <summary>
    /// Assigned in Awake, so this is null until a ScreenController has awoken, and a later
    /// controller replaces the earlier one.
    /// </summary>
    public static ScreenController Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        // Passing true also collects inactive children, so screens that start hidden can still be
        // shown later.
        _screens = GetComponentsInChildren<UIScreen>(true).ToList();

        foreach (var screen in _screens)
        {
            screen.SetBackButtonListener(() => Back());
        }

        _screensHistory = new Stack<UIScreen>();
        _instance = this;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A true result means a history screen was popped, so the press is consumed. A false
            // result, including when Back only closed a dropdown or dialog, lets the press count
            // toward quitting.
            if (Back() == true)
            {
                return;
            }
            
            // Example: a press at 10.0 s stores 10.0, and a press at 10.3 s gives a gap of 0.3,
            // which is under 0.5, so the app quits. The initial -1 makes the first gap at least 1
            // s.
            if (Time.realtimeSinceStartup - _lastEscPressTime < DOUBLE_PRESS_INTERVAL)
            {
                _lastEscPressTime = -1;
                Application.Quit();
            }
            else
            {
                _lastEscPressTime = Time.realtimeSinceStartup;
            }
        }
    }

    public T ShowScreen<T>(bool hidePrevScreen = true, ShowScreenMode mode = ShowScreenMode.Push, string nameOfScreen = "") where T : UIScreen
    {
        // The flag is stored even if no screen is found below, and it stays in effect for later
        // hides until Back sets it back to true.
        _hidePrevScreen = hidePrevScreen;

        T screen = (T)_screens.FirstOrDefault(s => s is T);
        // A non-empty name picks a screen by NameOfScreen, and falls back to the first screen of
        // type T.
        if (nameOfScreen != "")
        {
            screen = NeedCopyOfScreen<T>(nameOfScreen);
        }

        // No matching screen returns null and leaves the history and the current screen unchanged.
        if (screen == null)
        {
            return null;
        }

        screen.MoveBlurAboveScreen();

        screen.Show();

        switch (mode)
        {
            // Push saves the old current screen only if there is one. The old screen stays visible
            // under the new one when hidePrevScreen was false, and Back later re-shows it only if
            // it is hidden.
            case ShowScreenMode.Push:
                if (_currentScreen != null)
                {
                    _screensHistory.Push(_currentScreen);
                    HideCurrentScreen(screen);
                }
                break;

            // The screens held in history are dropped without being hidden; only the current
            // screen goes through HideCurrentScreen.
            case ShowScreenMode.ClearHistory:
                _screensHistory.Clear();
                HideCurrentScreen(screen);
                break;
            // HUD screens are shown but not tracked. The previous current screen is forgotten
            // without being hidden, and the history is left as it is.
            case ShowScreenMode.HUD:
                _currentScreen = null;
                return screen;
        }

        _currentScreen = screen;

        return screen;
    }

    /// <summary>
    /// Returns true only when a history screen was popped and made current. Each overlay check
    /// returns false, so one press closes one overlay. A dialog whose OnClose returns false is left
    /// open and the press falls through to the screen handling.
    /// </summary>
    public bool Back()
    {
        if (activeDropdown)
        {
            activeDropdown.Hide();
            return false;
        }
        if (activeModifiedDropdown)
        {
            activeModifiedDropdown.Hide();
            return false;
        }
        if (activeUserDialogView && activeUserDialogView.OnClose())
        {
            activeUserDialogView.Hide();
            return false;
        }

        if (_currentScreen != null)
        {
            // The current screen can veto the back action by returning false from OnClose.
            if (!_currentScreen.OnClose())
            {
                return false;
            }
        }
        _hidePrevScreen = true;

        // With an empty history the current screen is hidden and no screen becomes current.
        if (_screensHistory.Count == 0)
        {
            HideCurrentScreen(null);
            return false;
        }

        HideCurrentScreen(null);

        // The popped screen becomes current and is shown again if it was hidden when it was pushed.
        _prevScreen = _screensHistory.Pop();
        if (_prevScreen.IsHidden)
        {
            _prevScreen.MoveBlurAboveScreen();
            _prevScreen.Show();
        }

        _currentScreen = _prevScreen;
        return true;
    }

    /// <summary>
    /// Hides the current screen and every screen in history and empties the history, but
    /// _currentScreen keeps its reference.
    /// </summary>
    public void ForceHideAll()
    {
        if (_currentScreen != null)
        {
            _currentScreen.Hide();
        }

        while (_screensHistory.Count > 0)
        {
            _screensHistory.Pop().Hide();
        }
    }

    /// <summary>
    /// The current screen is cleared in every case, so callers must assign _currentScreen
    /// afterwards. Hiding is skipped when the flag is off or when the next screen is the current
    /// screen itself.
    /// </summary>
    private void HideCurrentScreen(UIScreen nextScreen)
    {
        if (_hidePrevScreen && nextScreen != _currentScreen)
        {
            _currentScreen?.MoveBlurInsideScreen(false);
            _currentScreen?.Hide();
        }
        _currentScreen = null;
    }

    private T NeedCopyOfScreen<T>(string neededName) where T : UIScreen
    {
        for (var i = 0; i < _screens.Capacity; i++)
        {
            if (_screens[i].NameOfScreen == neededName)
            {
                return (T)_screens[i];
            }
        }
        return (T)_screens.FirstOrDefault(s => s is T);
    }

    private List<UIScreen> _screens;
    private Stack<UIScreen> _screensHistory;
    private UIScreen _currentScreen;
    private UIScreen _prevScreen;
    private bool _hidePrevScreen;

    private static ScreenController _instance;

    /// <summary>
    /// Registered through the Set/Remove methods below and checked by Back in this order. The Unity
    /// object test treats destroyed objects as absent.
    /// </summary>
    private EscapableDropdown activeDropdown;
    private ModifiedDropdown activeModifiedDropdown;
    private UserDialogView activeUserDialogView;

    public void SetActiveDropdown(EscapableDropdown dropdown)
    {
        activeDropdown = dropdown;
    }

    public void RemoveActiveDropdown()
    {
        activeDropdown = null;
    }

    public void SetActiveModifiedDropdown(ModifiedDropdown dropdown)
    {
        activeModifiedDropdown = dropdown;
    }

    public void RemoveActiveModifiedDropdown()
    {
        activeModifiedDropdown = null;
    }
    
    public void SetActiveUserDialogView(UserDialogView userDialogView)
    {
        activeUserDialogView = userDialogView;
    }

    public void RemoveActiveUserDialogView()
    {
        activeUserDialogView = null;
    }
    
    public bool IsScreenActive<T>() where T : UIScreen
    {
        return !_screens.FirstOrDefault(s => s is T).IsHidden;
    }
    
    [NonSerialized]
    public bool ReturnToProfileSelectionView = false;
    
    /// <summary>
    /// -1 marks that no Escape press has been recorded yet.
    /// </summary>
    private float _lastEscPressTime = -1;
}
