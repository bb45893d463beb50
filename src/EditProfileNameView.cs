/*
 * Lets a user rename their profile. Typing in the new-name or password field re-validates the
 * input, enables or disables the save button and picks one error message. Saving sends the new
 * name and the password to LoginManager and shows a wait panel. The result arrives later through
 * LoginManager's nickname events: success closes the screen, and failure shows the returned
 * message. Init must supply the user and the owning EditUserDialogView before Show, because Show
 * reads the user's nickname and Hide returns closing rights to that dialog.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class EditProfileNameView : UIScreen
{
    private const string NotAllowedOfflineText = "MAccounts_NotAllowedOffline";
    private const string AtSignError = "MAccounts_ProfileCannotContain";
    private const string ProfileNameLess6 = "MAccounts_ProfileNameLess6";
    private const string ProfileNameLetters = "MAccounts_ProfileNameLetters";
    /// <summary>
    /// The length check uses the trimmed name, so "abc12" (five characters) is rejected and
    /// "abc123" passes.
    /// </summary>
    private const int MinimalCharactersCount = 6;

    [SerializeField]
    private Button _saveChangesButton;

    [SerializeField]
    private InputField _currentProfileNameInputField;

    [SerializeField]
    private InputField _newProfileNameInputField;

    [SerializeField]
    private InputField _passwordProfileNameInputField;

    [SerializeField]
    private Text _errorText;

    [SerializeField]
    private GameObject _waitPanel;

    /// <summary>
    /// Set only through Init; ResetView and the validation handler both read it.
    /// </summary>
    private Data.User _user;
    private EditUserDialogView _userDialogView;

    private void Awake()
    {
        LoginManager.OnUpdateNickName += LoginManager_OnUpdateNickName;
        LoginManager.OnErrorUpdateNickName += LoginManager_OnErrorUpdateNickName;
        _saveChangesButton.onClick.AddListener(SaveChanges);
        // Both fields share one handler because the save button depends on the name and the
        // password together.
        _newProfileNameInputField.onValueChanged.AddListener(ProfileInputFieldsChanged);
        _passwordProfileNameInputField.onValueChanged.AddListener(ProfileInputFieldsChanged);
    }

    public void Init(Data.User user, EditUserDialogView userDialogView)
    {
        _userDialogView = userDialogView;
        _user = user;
    }

    private void ResetView()
    {
        _errorText.ResetLocalization();
        _newProfileNameInputField.text = string.Empty;
        _passwordProfileNameInputField.text = string.Empty;
        _currentProfileNameInputField.text = _user.NickName;
        _saveChangesButton.interactable = false;
    }

    private void SaveChanges()
    {
        // An offline save stops here, so the wait panel stays hidden and the button state is
        // unchanged.
        if (!LoginManager.IsInternetAvailable)
        {
            _errorText.SetLocalizedText(NotAllowedOfflineText);
            return;
        }

        // The wait panel stays up until one of the two LoginManager nickname handlers turns it
        // off.
        _waitPanel.SetActive(true);
        _errorText.text = string.Empty;
        LoginManager.UpdateNickName(_user, _newProfileNameInputField.text, _passwordProfileNameInputField.text);
    }

    /// <summary>
    /// Accepts ASCII letters and digits, each optionally followed by one dot: "john.doe" and
    /// "john." match, while ".john", "john..doe", "john doe" and "john@x" do not.
    /// </summary>
    readonly Regex regex = new Regex("^([a-zA-Z0-9][.]{0,1})+$");

    private void ProfileInputFieldsChanged(string value)
    {
        string input = _newProfileNameInputField.text;
        Match match = regex.Match(input);

        string trimmedName = input.Trim();
        // All four conditions must hold, so a blank password, or a name equal to the current
        // nickname after trimming, keeps saving disabled even when no error text is shown.
        _saveChangesButton.interactable = match.Success &&
            !string.IsNullOrWhiteSpace(_passwordProfileNameInputField.text) &&
            trimmedName != _user.NickName && trimmedName.Length >= MinimalCharactersCount;

        // The checks run in priority order and only one message is shown, so "ab@" gets the
        // at-sign message rather than the length message.
        if (input.Contains("@"))
        {
            _errorText.SetLocalizedText(AtSignError);
        }
        else if (trimmedName.Length < MinimalCharactersCount)
        {
            _errorText.SetLocalizedText(ProfileNameLess6);
        }
        else if (!match.Success)
        {
            _errorText.SetLocalizedText(ProfileNameLetters);
        }
        else
        {
            _errorText.text = string.Empty;
        }
    }

    private void LoginManager_OnUpdateNickName()
    {
        _errorText.text = string.Empty;
        _waitPanel.SetActive(false);
        Hide();
    }

    private void LoginManager_OnErrorUpdateNickName(string value)
    {
        _errorText.text = value;
        // Focus returns to the name field so the user can correct the name directly.
        _newProfileNameInputField.Select();
        _waitPanel.SetActive(false);
    }

    private void OnDestroy()
    {
        LoginManager.OnUpdateNickName -= LoginManager_OnUpdateNickName;
        LoginManager.OnErrorUpdateNickName -= LoginManager_OnErrorUpdateNickName;
    }

    public override void Show()
    {
        gameObject.SetActive(true);
        _errorText.text = string.Empty;
        // ResetView clears both fields, reloads the current nickname and disables saving, so a
        // reopened screen does not keep an earlier attempt.
        ResetView();
        _newProfileNameInputField.Select();
    }

    public override void Hide()
    {
        // Restores the canHideScreen flag that EditUserDialogView cleared before opening this
        // screen, so that dialog can be closed again.
        if (_userDialogView != null)
        {
            _userDialogView.canHideScreen = true;
        }
        gameObject.SetActive(false);
    }
}
