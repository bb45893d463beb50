using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edit dialog for one user in the list, with delete, log out, rename and colour actions.
/// </summary>
[RequireComponent(typeof(Animator))]
public class EditUserDialogView : UserDialogView
{
    private const string IsEditAnimParam = "IsEdit";
    private const string NotAllowedOfflineText = "MAccounts_NotAllowedOffline";

    [SerializeField]
    private Button _deleteUserButton;

    [SerializeField]
    private Button _logOutButton;

    [SerializeField]
    private Button _editButton;

    [SerializeField]
    private Button _selectColorButton;

    [SerializeField]
    private Text _emailText;

    [SerializeField]
    private Text _nickNameText;

    [SerializeField]
    private Text _errorText;

    [SerializeField]
    private Image _selectButtonImage;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private ColorPickerView _colorPickerView;

    [SerializeField]
    private EditProfileNameView _editProfileNameView;

    private UserListView _userListView;
    private UserListItem _userItem;

    public Data.User User { get; private set; }
    /// <summary>
    /// While false, OnClose reports that the dialog must not be closed. Child screens such as
    /// EditProfileNameView set it back to true when they hide.
    /// </summary>
    public bool canHideScreen = true;

    private void Awake()
    {
        LoginManager.OnCurrentUserChanged += UpdateButtons;
        LoginManager.OnUpdateNickName += LoginManager_OnUpdateNickName;
        _selectColorButton.onClick.AddListener(OnSelectColorButtonColor);
        _editButton.onClick.AddListener(OnEditButtonClick);
        _deleteUserButton.onClick.AddListener(OnDeleteUserClick);
        _logOutButton.onClick.AddListener(OnLogOutButtonClick);
    }

    public void Init(UserListView userListView)
    {
        _userListView = userListView;
    }

    public void ShowForUser(UserListItem userItem)
    {
        User = userItem.User;
        _userItem = userItem;
        // Show runs before UpdateButtons because Show registers this dialog as the active user
        // dialog with ScreenController.
        Show();
        UpdateButtons();

        _animator.SetBool(IsEditAnimParam, true);
        _selectButtonImage.color = LoginManager.MasterUser.Settings.GetUserColor(userItem.User.DalviRelId);
        UpdateView();
        _errorText.text = string.Empty;
    }

    private void UpdateButtons()
    {
        // Both checks compare object references, not names.
        bool isMasterUser = LoginManager.CurrentUserData == LoginManager.MasterUser;
        bool isCurrentUser = LoginManager.CurrentUserData == User;
        // The delete button appears when the master user is active and views another user, or when
        // a non-master user views itself. The master account viewing itself never gets it.
        if (isMasterUser && isCurrentUser)
        {
            _deleteUserButton.gameObject.SetActive(false);
        }
        else
        {
            _deleteUserButton.gameObject.SetActive(isMasterUser || isCurrentUser);
        }

        bool isUserRemembered = LoginManager.IsUserRememberedForAutoSwitch(User.UserName);
        bool isRememberedCurrentUser = isUserRemembered && isCurrentUser;
        // When the master user is active, log out is offered for any remembered user. Otherwise it
        // is offered only when the viewed user is both current and remembered.
        _logOutButton.gameObject.SetActive(isMasterUser ? isUserRemembered : isRememberedCurrentUser);
    }

    public override void Hide()
    {
        _userItem?.BeginEdit(false);
        ScreenController.Instance.RemoveActiveUserDialogView();
        gameObject.SetActive(false);
        _userItem = null;
    }

    public override bool OnClose()
    {
        return canHideScreen;
    }

    private void UpdateView()
    {
        _emailText.text = User.Email;
        _nickNameText.text = User.NickName;
    }

    private void OnDeleteUserClick()
    {
        if (!LoginManager.IsInternetAvailable)
        {
            ShowOfflineError();
            return;
        }
        canHideScreen = false;
        _userListView.DeleteUser(User, this, _userItem);
    }

    private void OnEditButtonClick()
    {
        if (!LoginManager.IsInternetAvailable)
        {
            ShowOfflineError();
            return;
        }

        // The token lookup is keyed by NickName, even though other LoginManager calls here use
        // UserName.
        if (string.IsNullOrWhiteSpace(LoginManager.GetUserToken(User.NickName)))
        {
            _errorText.text = $"{User.NickName} is not logged in. Try to log in first.";
            return;
        }

        if (LoginManager.CurrentUserData != User)
        {
            _errorText.text = $"Can't edit since {User.NickName} is not an active user.";
            return;
        }

        canHideScreen = false;
        _editProfileNameView.Init(User, this);
        // Init runs on the serialized instance before ShowScreen returns the live screen, which
        // then replaces the field.
        _editProfileNameView = ScreenController.Instance.ShowScreen<EditProfileNameView>();
    }

    private void OnSelectColorButtonColor()
    {
        canHideScreen = false;
        _colorPickerView = ScreenController.Instance.ShowScreen<ColorPickerView>();
        _colorPickerView.Init(User, OnUserChangeColor, this);
    }

    private void ShowOfflineError()
    {
        _errorText.SetLocalizedText(NotAllowedOfflineText);
    }

    private void OnLogOutButtonClick()
    {
        _errorText.text = string.Empty;
        _userListView.LogOutUser(User);
        // Hide resets the list item and deregisters the dialog before every screen is force-hidden
        // and the login history is cleared.
        Hide();
        RedirectToLoginScreen();
    }

    private void RedirectToLoginScreen()
    {
        ScreenController.Instance.ForceHideAll();
        ScreenController.Instance
            .ShowScreen<LoginScreenView>(true, ShowScreenMode.ClearHistory)
            .LogOut();
    }

    private void OnUserChangeColor(Color color)
    {
        _selectButtonImage.color = color;
    }

    public override void Show()
    {
        ScreenController.Instance.SetActiveUserDialogView(this);
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        LoginManager.OnCurrentUserChanged -= UpdateButtons;
        LoginManager.OnUpdateNickName -= LoginManager_OnUpdateNickName;
    }

    private void LoginManager_OnUpdateNickName()
    {
        _nickNameText.text = User.NickName;
    }
}
