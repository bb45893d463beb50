/*
 * Asks a user who logged in with an email address to choose a profile nickname. ShowForUser either
 * ends at once or opens the view prefilled with the current nickname. Typing is checked against a
 * pattern and a minimum length to decide whether Save is enabled. Save skips the request when the
 * name is unchanged; otherwise it calls LoginManager.UpdateNickName and waits for the success or
 * error event, which stay subscribed for the object's lifetime. Every way out runs the optional
 * completion callback before deactivating.
 */
using System;
using System.Text.RegularExpressions;
using Data;
using UnityEngine;
using UnityEngine.UI;

public class CreateProfileNameView : MonoBehaviour
{
    private const int MinimalCharactersCount = 6;
    private const string AtSignError = "MAccounts_ProfileCannotContain";
   
    [SerializeField] private Button _saveButton;
    [SerializeField] private Button _closeButton;
    [SerializeField] private Button _cancelButton;
    [SerializeField] private InputField _profileNameInputField;
    [SerializeField] private Text _errorText;
    [SerializeField] private GameObject _waitPanel;

    [SerializeField] private Text _errorTip;
    [SerializeField] private Color _errorTipColor;

    [Header("Error input colors"), SerializeField]
    private ColorBlock _errorInputColors;

    private ColorBlock _normalColors;
    
    private User _user;
    private string _password;
    private Action _onEndCreate;
    private Regex regex;

    private Color _normalErrorTipColor;

    private void Awake()
    {
        _saveButton.onClick.AddListener(OnSaveButtonClick);
        _closeButton.onClick.AddListener(() => EndEditProfileName());
        _cancelButton.onClick.AddListener(() => EndEditProfileName());
        _profileNameInputField.onValueChanged.AddListener(OnChangedInputField);

        LoginManager.OnErrorUpdateNickName += LoginManager_OnErrorUpdateNickName;
        LoginManager.OnUpdateNickName += LoginManager_OnUpdateNickName;
        _normalColors = _profileNameInputField.colors;
        // Accepts letters and digits, each optionally followed by a single dot. For example,
        // "john.doe" matches, while ".john", "jo..hn", "a@b" and an empty string do not.
        regex = new Regex("^([a-zA-Z0-9][.]{0,1})+$");
        _normalErrorTipColor = _errorTip.color;

        // Runs the checks once on whatever text the field holds at startup.
        OnChangedInputField(_profileNameInputField.text);
    }

    public void ShowForUser(User user, string userName, string password, Action onEndCreate)
    {
        _onEndCreate = onEndCreate;

        // Without credentials or an "@" in the name there is nothing to set up. The view closes at
        // once, and the callback still runs.
        if (userName == null || password == null || !userName.Contains("@"))
        {
            EndEditProfileName();
        }
        else
        {
            _errorText.ResetLocalization();
            _errorText.text = string.Empty;
            _user = user;
            _password = password;
            _profileNameInputField.text = user.NickName;
            // Save starts enabled only if the existing nickname already has at least six
            // characters.
            _saveButton.interactable = user.NickName.Length >= MinimalCharactersCount;

            gameObject.SetActive(true);
            _profileNameInputField.colors = _normalColors;
            _profileNameInputField.Select();
        }
    }

    private void OnChangedInputField(string value)
    {
        if (!regex.Match(value).Success)
        {
            _errorTip.color = _errorTipColor;
            _saveButton.interactable = false;
            return;
        }

        _errorTip.color = _normalErrorTipColor;
        // Once the pattern passes, Save depends on length. For example, "abc.de" (6 characters)
        // enables it, but "abc.d" (5) does not.
        _saveButton.interactable = value.Trim().Length >= MinimalCharactersCount;
    }

    private void OnSaveButtonClick()
    {       
        _errorText.text = string.Empty;
        _profileNameInputField.colors = _normalColors;

        // An unchanged name is treated as a successful update: the view closes without sending a
        // request.
        if (_user.NickName == _profileNameInputField.text)
        {
            LoginManager_OnUpdateNickName();
            return;
        }

        _waitPanel.SetActive(true);
        LoginManager.UpdateNickName(_user, _profileNameInputField.text, _password);
    }

    private void LoginManager_OnUpdateNickName()
    {
        _waitPanel.SetActive(false);
        EndEditProfileName();
    }
    
    private void LoginManager_OnErrorUpdateNickName(string value)
    {
        _waitPanel.SetActive(false);
        // On failure the view stays open, marks the field, shows the returned message and
        // refocuses the field for correction.
        _profileNameInputField.colors = _errorInputColors;
        _errorText.text = value;
        _profileNameInputField.Select();
    }

    private void EndEditProfileName()
    {
        _onEndCreate?.Invoke();
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        LoginManager.OnErrorUpdateNickName -= LoginManager_OnErrorUpdateNickName;
        LoginManager.OnUpdateNickName -= LoginManager_OnUpdateNickName;
    }
}
