/*
 * Prompts for a profile's password. EnterPasswordFor sets the nickname and clears the form, and
 * the login button stores the auto-switch choice and asks LoginManager to authenticate that
 * profile. The answer comes back through LoginManager's quiet-user events, which this view listens
 * to only while a login is pending. On success the profile is activated and the screen navigates
 * back after a short delay; on failure the error is shown and the form stays open. Show and Hide
 * run the expand animation instead of toggling the object.
 */
using System.Collections;
using DalviRel;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ShowHideExpandAnimationController))]
public class EnterPasswordView : UIScreen
{
    [SerializeField]
    private Button _loginButton;

    [SerializeField]
    private Button _forgotPasswordButton;

    [SerializeField]
    private InputField _passwordInputField;

    [SerializeField]
    private Toggle _rememberPasswordToggle;

    [SerializeField]
    private GameObject _waitPanel;

    [SerializeField]
    private Text _errorText;

    private ShowHideExpandAnimationController _showHideExpandAnimationController;
    /// <summary>
    /// Set by EnterPasswordFor and used to match incoming ready events to this prompt.
    /// </summary>
    private string _nickName;

    private void Awake()
    {
        _showHideExpandAnimationController = GetComponent<ShowHideExpandAnimationController>();
    }

    private void Start()
    {
        _loginButton.onClick.AddListener(OnLoginClick);
        _forgotPasswordButton.onClick.AddListener(OnForgotPasswordClick);
    }

    public void EnterPasswordFor(string nickName)
    {
        _errorText.text = string.Empty;
        _nickName = nickName;
        _passwordInputField.text = "";
        // The remember-password toggle starts off each time the prompt is filled.
        _rememberPasswordToggle.isOn = false;
    }

    private void OnForgotPasswordClick()
    {
        Application.OpenURL(ForgotPasswordURLData.CurrentForgotPasswordURL);
    }

    private void OnLoginClick()
    {
        _errorText.text = string.Empty;
        // An empty password does nothing and shows no message.
        if (string.IsNullOrEmpty(_passwordInputField.text))
        {
            return;
        }

        // Removing each handler before adding it keeps repeated clicks from stacking several
        // copies.
        LoginManager.OnQuietUserReady -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;
        LoginManager.OnQuietUserReady += LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady += LoginManager_OnQuietUserNotReady;

        _waitPanel.SetActive(true);
        // The remember choice is recorded before the authentication result is known.
        LoginManager.RememberUserForAutoSwitch(_nickName, _rememberPasswordToggle.isOn);
        LoginManager.AuthenticateSubUser(_nickName, _passwordInputField.text);
    }

    private void AutoLoginUser(string nickName)
    {
        LoginManager.OnQuietUserReady -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;
        LoginManager.OnQuietUserReady += LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady += LoginManager_OnQuietUserNotReady;

        _waitPanel.SetActive(true);
        LoginManager.AuthenticateUserUsingSession(nickName, false, true);
    }

    private void LoginManager_OnQuietUserNotReady(AuthenticateCallbackError error)
    {
        _waitPanel.SetActive(false);
        // Falls back to the error code when the error carries no message text.
        _errorText.text = string.IsNullOrEmpty(error.ErrorMessage) ? error.ErrorCode.ToString() : error.ErrorMessage;
        LoginManager.OnQuietUserReady -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;
    }

    private void LoginManager_OnQuietUserReady(Data.User user)
    {
        // Ready events for other profiles are ignored, and the handlers stay subscribed until this
        // profile reports in.
        if (user.NickName == _nickName)
        {
            LoginManager.OnQuietUserReady -= LoginManager_OnQuietUserReady;
            LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;
            LoginManager.ActivateUser(_nickName, false);
            StartCoroutine(WaitAndHide());
        }
    }

    private IEnumerator WaitAndHide()
    {
        // A realtime wait, so the half-second delay ignores Time.timeScale.
        yield return new WaitForSecondsRealtime(0.5f);
        _waitPanel.SetActive(false);
        ScreenController.Instance.Back();
    }

    public override void Show()
    {
        _showHideExpandAnimationController.ExpandFromCentreShow(true, 1.1f, 0.42f, 0.08f);
    }

    public override void Hide()
    {
        _showHideExpandAnimationController.ExpandFromCentreShow(false, 1.1f, 0.42f, 0.08f);
    }
}
