/*
 * Runs the login panel. Submit checks the input, slides the panel away behind a loading overlay
 * and calls LoginManager.AuthenticateUser. LoginManager's events then either bring the panel back
 * with a localized error or close the screen and pass the entered credentials to profile-name
 * creation. Init must run first because it caches the inputs' normal colour, wires the buttons and
 * subscribes. The auth handlers are added for each attempt and removed once it succeeds or fails,
 * and SubscribeEvents unsubscribes first so a handler is never added twice.
 */
using System;
using Security;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoginScreenView : UIScreen
{
	[SerializeField]
	private InputField _usernameInput;

	[SerializeField]
	private InputField _passwordInput;

	[SerializeField]
	private Toggle _rememberMeToggle;

	[SerializeField]
	private Text _userFeedback;

	[SerializeField]
	private GameObject _loadingScreen;

	[SerializeField]
	private RegistrationView _registrationView;

	[SerializeField]
	private Button _accountHint;

	[SerializeField]
	private Button _loginAsGuestButton;

	[SerializeField]
	private Button _closeAccountHint;

	[SerializeField]
	private GameObject _accountHintObject;

	[SerializeField]
	private CreateProfileNameView _createProfileNameView;

	[SerializeField]
	private ProfileSelectionView _profileSelectionView;

	[SerializeField]
	private ShowHideSlideAnimationController _showHideSlideAnimationController;

	[SerializeField]
	private GameObject _privacyPolicy;

	/// <summary>
	/// The first OnStartAuthProcess moves the panel out with zero duration, and every later one
	/// slides it over 0.5 s.
	/// </summary>
	private bool _justLaunched = true;

	/// <summary>
	/// Read from the username input's Image in Init and put back on both inputs whenever the error
	/// is cleared.
	/// </summary>
	private Color _inputsNormalColor;

	/// <summary>
	/// The credentials from the last Submit or registration callback, handed to ShowForUser after
	/// login completes.
	/// </summary>
	private string _password;

	private string _userName;

	private ApplicationDataManager _applicationDataManager;

	private const string NoNetwork = "CreateAccount_NoInternet";

	private const string BlankData = "CreateAccount_UsernameEmpty";

	private const string CredentialsFailed = "CreateAccount_UsernameInvalid";

	private const string UserNotInDB = "CreateAccount_UsernameNotMatch";

	public void Init(ApplicationDataManager applicationDataManager)
	{
		_applicationDataManager = applicationDataManager;
		// This must come before ClearAuthenticationError below, because clearing restores this
		// cached colour.
		_inputsNormalColor = _usernameInput.GetComponent<Image>().color;
		SubscribeEvents();
		TabSelector.IsEnabled = true;
		_accountHint.onClick.AddListener(delegate
		{
			// Toggles the hint, so a second click closes it.
			ShowMasterAccountHint(!_accountHintObject.activeSelf);
		});
		_closeAccountHint.onClick.AddListener(delegate
		{
			ShowMasterAccountHint(value: false);
		});
		_loginAsGuestButton.onClick.AddListener(delegate
		{
			ScreenController.Instance.ForceHideAll();
		});
		ClearAuthenticationError();
		// The toggle starts from the stored RememberUser value.
		UpdateRememberMeToggle(LoginManager.RememberUser);
		SetEnablePrivacyPolicy(WebService.IsNewServer);
		// Keeps the privacy policy object's visibility in step with later server changes.
		WebService.OnServerUpdated += SetEnablePrivacyPolicy;
	}

	private void SubscribeEvents()
	{
		UnsubscribeEvents();
		LoginManager.OnStartAuthProcess += OnStartAuthProcess;
		LoginManager.OnUserLogInComplete += UserLogInComplete;
		LoginManager.OnUserLogInFail += OnUserLogInFail;
	}

	private void UnsubscribeEvents()
	{
		LoginManager.OnStartAuthProcess -= OnStartAuthProcess;
		LoginManager.OnUserLogInComplete -= UserLogInComplete;
		LoginManager.OnUserLogInFail -= OnUserLogInFail;
	}

	private void ShowMasterAccountHint(bool value)
	{
		_accountHintObject.SetActive(value);
	}

	private void OnUserLogInFail(AuthErrorCode errorCode, string error)
	{
		// Any failure brings the panel back and hides the loading overlay. Only AuthError and
		// UserNotInDBError set a message, so other codes leave the feedback that Submit cleared.
		ShowHideAnimation(show: true);
		_loadingScreen.SetActive(value: false);
		switch (errorCode)
		{
		case AuthErrorCode.AuthError:
			AuthenticationError(iserror: true, LocalizationManager.GetLocalizedString("CreateAccount_UsernameInvalid"));
			break;
		case AuthErrorCode.UserNotInDBError:
			AuthenticationError(iserror: true, LocalizationManager.GetLocalizedString("CreateAccount_UsernameNotMatch"));
			break;
		}
		// A failed attempt always leaves remember-me off.
		UpdateRememberMeToggle(value: false);
		// This ends the attempt, and the next Submit subscribes again.
		UnsubscribeEvents();
	}

	private void UserLogInComplete()
	{
		// The login screen is closed first. The callback opens ProfileSelectionView only when that
		// view reports IsSelected.
		ScreenController.Instance.Back();
		UnsubscribeEvents();
		_createProfileNameView.ShowForUser(LoginManager.MasterUser, _userName, _password, delegate
		{
			if (_profileSelectionView.IsSelected)
			{
				ScreenController.Instance.ShowScreen<ProfileSelectionView>();
			}
		});
	}

	private void OnStartAuthProcess(string username)
	{
		float duration = (_justLaunched ? 0f : 0.5f);
		ShowHideAnimation(show: false, duration);
		_justLaunched = false;
		_loadingScreen.SetActive(value: true);
		// The username LoginManager is authenticating is echoed into the field.
		_usernameInput.text = username;
	}

	private void AuthenticationError(bool iserror, string errorMessage)
	{
		// Only errors change panel visibility, so clearing an error leaves the panel where it is.
		if (iserror)
		{
			ShowHideAnimation(show: true);
			_loadingScreen.SetActive(value: false);
		}
		// An error tints both inputs, and clearing restores the colour cached in Init.
		_usernameInput.GetComponent<Image>().color = ((!iserror) ? _inputsNormalColor : new Color(255f, 0f, 0f, 0.5f));
		_passwordInput.GetComponent<Image>().color = ((!iserror) ? _inputsNormalColor : new Color(255f, 0f, 0f, 0.5f));
		// The text is set even when clearing (to an empty string), but the label is shown only for
		// errors.
		_userFeedback.SetLocalizedText(errorMessage);
		_userFeedback.gameObject.SetActive(iserror);
	}

	private void ClearAuthenticationError()
	{
		AuthenticationError(iserror: false, "");
	}

	private void UpdateRememberMeToggle(bool value)
	{
		_rememberMeToggle.isOn = value;
	}

	private void ShowHideAnimation(bool show, float duration = 0.5f)
	{
		_showHideSlideAnimationController.SlideFromRightShow(show, duration);
	}

	public override void Show()
	{
		// The panel slides in only when the user has neither logged in nor skipped login.
		if (!LoginManager.IsUserLoggedIn && !LoginManager.IsUserSkippedLogIn)
		{
			_loadingScreen.SetActive(value: false);
			ShowHideAnimation(show: true);
		}
		else
		{
			MoveBlurInsideScreen();
		}
	}

	public override void Hide()
	{
		// Hiding counts as skipping login, so later Show calls take the else branch until LogOut
		// resets the flag.
		LoginManager.IsUserSkippedLogIn = true;
		ClearAuthenticationError();
		_loadingScreen.SetActive(value: false);
		// The panel slides out only if it is shown, so an already-hidden panel is not animated
		// again.
		if (_showHideSlideAnimationController.IsShown)
		{
			_showHideSlideAnimationController.SlideFromRightShow(show: false);
		}
		// Handedness is pushed only while SecurityWrapperService reports a connection.
		if (SecurityWrapperService.Instance.IsConnected)
		{
			SecurityWrapperService.Instance.SetHandedness(_applicationDataManager.GetPlayerHandednessIsLefty());
		}
		ShowMasterAccountHint(value: false);
	}

	public void CreateAccount()
	{
		// The auth handlers are removed before registration starts. The callback only stores the
		// nickname and password in the fields later given to ShowForUser.
		UnsubscribeEvents();
		_registrationView.AccountRegistrationStart(delegate(string nickname, string pass)
		{
			_userName = nickname;
			_password = pass;
		}, eStartCreatingAccountFrom.LoginScreen);
	}

	public void ForgotPassword()
	{
		Application.OpenURL(ForgotPasswordURLData.CurrentForgotPasswordURL);
	}

	public void Submit()
	{
		ClearAuthenticationError();
		if (!LoginManager.IsInternetAvailable)
		{
			AppLog.Log("Tried to log in without internet access");
			AuthenticationError(iserror: true, LocalizationManager.GetLocalizedString("CreateAccount_NoInternet"));
			return;
		}
		// Subscribed before validation, so an empty-field error returns while still subscribed; a
		// later Submit replaces the handlers rather than adding them again.
		SubscribeEvents();
		// Both values are trimmed, so input made only of whitespace counts as empty below.
		_userName = _usernameInput.text.Trim();
		_password = _passwordInput.text.Trim();
		// The password box is cleared and deselected before validation, so it is blank even when
		// the empty-field check fails.
		_passwordInput.text = string.Empty;
		_passwordInput.GetComponent<InputFieldFocusModifier>().OnDeselect(null);
		ShowMasterAccountHint(value: false);
		if (string.IsNullOrEmpty(_userName) || string.IsNullOrEmpty(_password))
		{
			AppLog.Log("Login::UICALL_SubmitCredentials, User name or Password in login form empty");
			AuthenticationError(iserror: true, LocalizationManager.GetLocalizedString("CreateAccount_UsernameEmpty"));
			return;
		}
		AppLog.Log("Send login request");
		// The panel slides out and the loading overlay appears before the request. OnUserLogInFail
		// reverses both.
		ShowHideAnimation(show: false);
		_loadingScreen.SetActive(value: true);
		LoginManager.AuthenticateUser(_userName, _password, _rememberMeToggle.isOn);
	}

	public void LogOut()
	{
		// The username field is reset only when it has the focus modifier component.
		_usernameInput.GetComponent<InputFieldFocusModifier>()?.ResetInputField();
		// Clearing the skip flag lets Show slide the panel in again.
		LoginManager.IsUserSkippedLogIn = false;
		ShowHideAnimation(show: true);
		_loadingScreen.SetActive(value: false);
		LoginManager.LogOut();
		// After logging out, the synchronization, equipment sync and web service state are reset
		// as well.
		Data.SynchronizationManager.Reset();
		EquipmentSyncManager.Reset();
		WebService.Reset();
		UpdateRememberMeToggle(value: false);
	}

	private void OnDestroy()
	{
		// Removes the static LoginManager subscriptions so they don't call into a destroyed
		// screen.
		UnsubscribeEvents();
	}

	private void SetEnablePrivacyPolicy(bool isNewServer)
	{
		_privacyPolicy.gameObject.SetActive(isNewServer);
	}
}
