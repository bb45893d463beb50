/*
 * A login dialog for adding another user. It validates the name and password fields, asks
 * FriendManager to add the account, and waits for either its success event or its error event. The
 * two handlers are attached just before each request and removed when either event fires or the
 * object is destroyed, so each attempt handles one reply. Sign-up hands off to the registration
 * view and passes along whether the dialog was opened from the add-user flow. Show and Hide
 * register and clear this dialog as the active user dialog in ScreenController.
 */
using Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AddUserDialogView : UserDialogView
{
    private const string IsEditAnimParam = "IsEdit";

    [SerializeField] private Button _loginButton;
    [SerializeField] private Button _forgotPasswordButton;
    [SerializeField] private Button _signUpButton;
    [SerializeField] private Button _closeButton;
    [SerializeField] private InputField _nameInputField;
    [SerializeField] private InputField _passwordInputField;
    [SerializeField] private Toggle _rememberPasswordToggle;
    [SerializeField] private Animator _animator;

    [SerializeField] private Text _errorText;  
    [SerializeField] private GameObject _waitPanel;
    [SerializeField] private RegistrationView _registrationView;
    [SerializeField] private CreateProfileNameView _createProfileNameView;

    [Header("Error input colors"), SerializeField]
    private ColorBlock _errorInputColors;

    private ColorBlock _normalEmailColors;
    private ColorBlock _normalPasswordColors;

    /// <summary>
    /// Set by ShowAddNewUser and read by OnSignUpClick to choose where registration starts. It is
    /// reset to false after sign-up uses it.
    /// </summary>
    private bool _calledFromAddUser;

    private void Awake()
    {
        // The normal color blocks are captured before any error coloring is applied, so
        // ResetInputErrorColor can restore them later.
        _normalEmailColors = _nameInputField.colors;
        _normalPasswordColors = _passwordInputField.colors;
        _closeButton.onClick.AddListener(Hide);
    }

    private void Start()
    {
        _loginButton.onClick.AddListener(OnLoginClick);
        _forgotPasswordButton.onClick.AddListener(OnForgotPasswordClick);
        _signUpButton.onClick.AddListener(OnSignUpClick);
    }

    /// <summary>
    /// This works as a toggle. An open dialog is closed, and a closed one is cleared and opened
    /// with the animator in its non-edit state.
    /// </summary>
    public void ShowAddNewUser(bool calledFromAddUser)
    {
        _calledFromAddUser = calledFromAddUser;
        if (gameObject.activeSelf)
        {
            ResetInputErrorColor();
            Hide();
        }
        else
        {
            _nameInputField.text = _passwordInputField.text = "";
            _rememberPasswordToggle.isOn = false;
            Show();
            _animator.SetBool(IsEditAnimParam, false);
        }
    }

    private void OnLoginClick()
    {
        _errorText.text = string.Empty;
        ResetInputErrorColor();

        // Only the first empty field is marked: when the name is blank, the password is not
        // checked. Whitespace-only text counts as empty.
        if (string.IsNullOrWhiteSpace(_nameInputField.text))
        {
            _nameInputField.colors = _errorInputColors;
            return;
        }
        else if (string.IsNullOrWhiteSpace(_passwordInputField.text))
        {
            _passwordInputField.colors = _errorInputColors;
            return;
        }

        if (!LoginManager.IsInternetAvailable)
        {
            // Reuses the error handler to show the message. Its unsubscribe step does nothing
            // here, because removing handlers that were never added has no effect.
            FriendManager_OnErrorAddFriend("Internet is not available.");
            return;
        }

        // The wait panel stays visible until FriendManager raises OnAddFriend or OnErrorAddFriend.
        ShowWaitPanel(true);

        // Handlers are attached before AddFriend is called, so a reply raised during the call
        // itself is still caught.
        FriendManager.OnAddFriend += FriendManager_OnAddFriend;
        FriendManager.OnErrorAddFriend += FriendManager_OnErrorAddFriend;
        FriendManager.AddFriend(_nameInputField.text, _passwordInputField.text, _rememberPasswordToggle.isOn);
    }

    private void ResetInputErrorColor()
    {
        _nameInputField.colors = _normalEmailColors;
        _passwordInputField.colors = _normalPasswordColors;
    }
   
    private void OnForgotPasswordClick()
    {
        _errorText.text = string.Empty;
        Application.OpenURL(ForgotPasswordURLData.CurrentForgotPasswordURL);
        ResetInputErrorColor();
    }

    private void OnSignUpClick()
    {
        _errorText.text = string.Empty;
        Hide();
        _registrationView.AccountRegistrationStart(null, _calledFromAddUser ? eStartCreatingAccountFrom.AddNewUsers : eStartCreatingAccountFrom.Start);
        _calledFromAddUser = false;
        ResetInputErrorColor();
    }

    public override void Show()
    {
        ScreenController.Instance.SetActiveUserDialogView(this);
        _errorText.text = string.Empty;
        gameObject.SetActive(true);
    }

    public override void Hide()
    {
        ScreenController.Instance.RemoveActiveUserDialogView();
        _errorText.text = string.Empty;
        gameObject.SetActive(false);
    }

    private void ShowWaitPanel(bool value)
    {
        _waitPanel.SetActive(value);
    }

    private void FriendManager_OnAddFriend(Data.User value)
    {
        ShowWaitPanel(false);
        UnsubscribeEvents();

        // Only names containing "@" go on to the profile-name view, which receives the typed
        // credentials. In both cases this dialog then hides.
        if(_nameInputField.text.Contains("@"))
        {
            // This part of the code only happens when the User enters their E-Mail address to log in
            _createProfileNameView.ShowForUser(value, _nameInputField.text, _passwordInputField.text, null);
        }

        Hide();
    }

    private void FriendManager_OnErrorAddFriend(string error)
    {
        _errorText.text = error;
        ShowWaitPanel(false);
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        FriendManager.OnAddFriend -= FriendManager_OnAddFriend;
        FriendManager.OnErrorAddFriend -= FriendManager_OnErrorAddFriend;
    }

    /// <summary>
    /// Clears any error coloring whenever the object is deactivated, including through Hide.
    /// </summary>
    private void OnDisable()
    {
        ResetInputErrorColor();
    }

    /// <summary>
    /// Detaches from FriendManager's events so a reply that arrives later does not call into a
    /// destroyed view.
    /// </summary>
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
}
