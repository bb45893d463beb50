/*
 * Runs a staged screen for accepting new terms and setting a new password. Show wires every
 * control and then opens either the privacy stage or the no-ESN stage, depending on
 * LoginManager.IsUserChangingPasswordWithESN. Once the server confirms agreement, the privacy
 * stage gives way to the credentials stage. Three flags track whether the name, password and
 * retype are valid, and the change handlers call one another so that submit becomes interactable
 * only when all three hold. A successful submit returns to the previous screen and resumes login.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class NewPolicyAndPasswordView : UIScreen
{
    [SerializeField]
    private GameObject _mainHolder;

    [SerializeField]
    private List<GameObject> _privacyPolicyItems;

    [SerializeField]
    private Toggle _agreeToggle;

    [SerializeField]
    private Button _privacyPolicyButton;

    [SerializeField]
    private Button _privacyNextButton;

    [SerializeField]
    private Text _policyErrorText;

    [SerializeField]
    private List<GameObject> _credentialsItems;

    [SerializeField]
    private InputField _profileNameInputField;

    [SerializeField]
    private InputField _passwordInputField;

    [SerializeField]
    private GameObject _passwordError;

    [SerializeField]
    private InputField _retypePasswordInputField;

    [SerializeField]
    private GameObject _passwordRetypeError;

    [SerializeField]
    private Button _submitCredentialsButton;

    [SerializeField]
    private GameObject _passwordCheckBlock;

    [SerializeField]
    private Text _firstPasswordRuleText;

    [SerializeField]
    private Text _secondPasswordRuleText;
    
    [SerializeField]
    private Text _thirdPasswordRuleText;
    
    [SerializeField]
    private Text _forthPasswordRuleText;

    [SerializeField]
    private Text _credentialsErrorText;

    [SerializeField]
    private List<GameObject> _noESNItems;

    [SerializeField]
    private Button _helpButton;

    [SerializeField]
    private Button _updatePasswordButton;

    /// <summary>
    /// True when the profile name has non-whitespace text. It is one of three flags that must all
    /// be true before submit is enabled.
    /// </summary>
    private bool _profileNameValid;

    private bool _passwordValid;

    private bool _passwordRetypeValid;

    /// <summary>
    /// The four password rules each match anywhere in the text: an uppercase A–Z letter, a digit,
    /// one of the listed symbols, and at least eight characters of any kind.
    /// </summary>
    private readonly Regex _firstRule = new Regex("^(?=.*[A-Z]).*");

    private readonly Regex _secondRule = new Regex("^(?=.*[0-9]).*");

    private readonly Regex _thirdRule = new Regex("^(?=.*?[#?!@$%^&*-]).*");

    private readonly Regex _forthRule = new Regex(".{8,}");

    private const string PrivacyURL = "https://policies.example/";

    private const string HelpURL = "https://support.example";

    private const string UpdatePasswordURL = "https://shop.example/updatepassword";

    private const string PasswordsMismatch = "CreteAccount_PasswordMismatch";

    /// <summary>
    /// Sent as the dev parameter with both server requests.
    /// </summary>
    private const string DevHash = "YOUR_DEV_HASH";

    /// <summary>
    /// UnityEvent.AddListener does not skip duplicates, so each Show must be paired with the Hide
    /// that calls RemoveAllListeners, or every handler would fire twice.
    /// </summary>
    public override void Show()
    {
        AddListeners();
        if (LoginManager.IsUserChangingPasswordWithESN)
        {
            ShowPrivacy(true);
        }
        else
        {
            ShowNoESN(true);
        }
        _mainHolder.SetActive(true);
    }

    private void AddListeners()
    {
        _agreeToggle.onValueChanged.AddListener(OnAgreeToggleChangeValue);
        _privacyPolicyButton.onClick.AddListener(OpenPrivacyPolicy);
        _privacyNextButton.onClick.AddListener(OnPrivacyNextButtonClick);
        _profileNameInputField.onValueChanged.AddListener(OnProfileNameValueChanged);
        _passwordInputField.onValueChanged.AddListener(OnPasswordValueChanged);
        _retypePasswordInputField.onValueChanged.AddListener(OnPasswordRetypeValueChanged);
        _submitCredentialsButton.onClick.AddListener(OnSubmitCredentialsButtonClick);
        _helpButton.onClick.AddListener(OnHelpButtonClick);
        _updatePasswordButton.onClick.AddListener(OnUpdatePasswordButtonClick);
    }

    private void OnAgreeToggleChangeValue(bool isOn)
    {
        // The next button mirrors the toggle, so the privacy request can only be sent after the
        // box is ticked.
        _privacyNextButton.interactable = isOn;
    }

    private void OpenPrivacyPolicy()
    {
        Application.OpenURL(PrivacyURL);
    }

    private void OnPrivacyNextButtonClick()
    {
        // Disabling the button first blocks a second request while one is pending.
        // HandlePrivacyResponse re-enables it only on failure.
        _privacyNextButton.interactable = false;
        WebService.CallWebService(ServerRequest.AgreePrivacyPolicy, new Dictionary<string, string>
        {
            { "session", LoginManager.TokenSelviZo360 },
            { "readTermOfUse", "true" },
            { "dev", DevHash}
        }, HandlePrivacyResponse);
    }

    private void HandlePrivacyResponse(WebServiceResponse response)
    {
        // On success the privacy items hide and the credentials items appear. On failure the
        // server message is shown and the user may press next again.
        if (response.Success)
        {
            AppLog.Log("Accept new terms of use was successful.");
            ShowPrivacy(false);
            ShowCredentials(true);
        }
        else
        {
            _policyErrorText.text = response.Message;
            _privacyNextButton.interactable = true;
        }
    }

    private void ShowCredentials(bool activate)
    {
        for (int i = 0; i < _credentialsItems.Count; i++)
        {
            _credentialsItems[i].SetActive(activate);
        }
    }

    private void ShowPrivacy(bool activate)
    {
        for (int i = 0; i < _privacyPolicyItems.Count; i++)
        {
            _privacyPolicyItems[i].SetActive(activate);
        }
    }
    
    private void ShowNoESN(bool activate)
    {
        for (int i = 0; i < _noESNItems.Count; i++)
        {
            _noESNItems[i].SetActive(activate);
        }
    }

    /// <summary>
    /// Any name edit hides the rule checklist. An empty or whitespace name disables submit. A
    /// non-empty name enables submit when both password flags already hold. Otherwise, if both
    /// password fields have text, it re-runs whichever check is failing, password first, and then
    /// forces that field's error marker on.
    /// </summary>
    private void OnProfileNameValueChanged(string value)
    {
        _passwordCheckBlock.SetActive(false);
        if(value.Trim() == string.Empty)
        {
            _profileNameValid = false;
            _submitCredentialsButton.interactable = false;
        }
        else
        {
            _profileNameValid = true;

            if(_passwordValid && _passwordRetypeValid)
            {
                _submitCredentialsButton.interactable = true;
            }
            else
            {
                // Errors are forced on only when both password fields have text, so an untouched
                // field never shows a marker.
                if (_passwordInputField.text != "" && _retypePasswordInputField.text != "")
                {
                    if(!_passwordValid)
                    {
                        OnPasswordValueChanged(_passwordInputField.text);
                        _passwordError.SetActive(true);
                    }
                    else
                    {
                        OnPasswordRetypeValueChanged(_retypePasswordInputField.text);
                        _passwordRetypeError.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the rule checklist, clears both error markers and the shared error text, then colors
    /// each rule line by its own match. Example: "Abc12345" has an uppercase letter, a digit and
    /// eight characters but none of the listed symbols. The third rule turns red, the password flag
    /// becomes false and submit is disabled.
    /// </summary>
    private void OnPasswordValueChanged(string value)
    {
        _passwordCheckBlock.SetActive(true);
        _passwordError.SetActive(false);
        _passwordRetypeError.SetActive(false);

        _credentialsErrorText.ResetLocalization();
        _credentialsErrorText.text = string.Empty;

        var firstMatch = _firstRule.Match(value);
        var secondMatch = _secondRule.Match(value);
        var thirdMatch = _thirdRule.Match(value);
        var forthMatch = _forthRule.Match(value);

        _firstPasswordRuleText.color = firstMatch.Success ?
            RegistrationView.CorrectPasswordRuleColor : RegistrationView.ErrorPasswordRuleColor;
        _secondPasswordRuleText.color = secondMatch.Success ?
            RegistrationView.CorrectPasswordRuleColor : RegistrationView.ErrorPasswordRuleColor;
        _thirdPasswordRuleText.color = thirdMatch.Success ?
            RegistrationView.CorrectPasswordRuleColor : RegistrationView.ErrorPasswordRuleColor;
        _forthPasswordRuleText.color = forthMatch.Success ?
            RegistrationView.CorrectPasswordRuleColor : RegistrationView.ErrorPasswordRuleColor;

        if (firstMatch.Success && 
            secondMatch.Success && 
            thirdMatch.Success && 
            forthMatch.Success)
        {
            _passwordValid = true;
            // A valid password that differs from the retype clears the retype flag. If the retype
            // has text, its check runs again to show the mismatch message and marker. The early
            // return leaves submit disabled.
            if (_passwordInputField.text != _retypePasswordInputField.text)
            {
                _passwordRetypeValid = false;
                if (_retypePasswordInputField.text != "")
                {
                    OnPasswordRetypeValueChanged(_retypePasswordInputField.text);
                    _passwordRetypeError.SetActive(true);
                }
                return;
            }
            else
            {
                _passwordRetypeValid = true;
            }

            // With password and retype both valid, submit depends only on the name. An invalid
            // name flag is re-checked from the field, which enables submit if the name now has
            // text.
            if (_profileNameValid)
            {
                _submitCredentialsButton.interactable = true;
            }
            else
            {
                OnProfileNameValueChanged(_profileNameInputField.text);
            }
        }
        else
        {
            _passwordValid = false;
            _submitCredentialsButton.interactable = false;
        }
    }

    /// <summary>
    /// Hides the checklist and compares the retype with the password field, not with the rules. A
    /// mismatch shows the localized mismatch text and disables submit. A match clears the text; it
    /// then re-checks the password if its flag is false and shows its marker, or else moves on to
    /// the name check the same way OnPasswordValueChanged does.
    /// </summary>
    private void OnPasswordRetypeValueChanged(string value)
    {
        _passwordCheckBlock.SetActive(false);
        _passwordRetypeError.SetActive(false);

        if (_passwordInputField.text != value)
        {
            _credentialsErrorText.SetLocalizedText(PasswordsMismatch);
            _submitCredentialsButton.interactable = false;
            _passwordRetypeValid = false;
        }
        else
        {
            _credentialsErrorText.ResetLocalization();
            _credentialsErrorText.text = string.Empty;
            _passwordRetypeValid = true;

            if(!_passwordValid)
            {
                OnPasswordValueChanged(_passwordInputField.text);
                _passwordError.SetActive(true);
            }
            else
            {
                if(_profileNameValid)
                {
                    _submitCredentialsButton.interactable = true;
                }
                else
                {
                    OnProfileNameValueChanged(_profileNameInputField.text);
                }
            }
        }
    }

    private void OnSubmitCredentialsButtonClick()
    {
        // The password is hashed by HashValueManager before it is sent. The button stays disabled
        // unless the response handler re-enables it after a failure.
        _submitCredentialsButton.interactable = false;
        WebService.CallWebService(ServerRequest.ChangePassword, new Dictionary<string, string>
        {
            {"session", LoginManager.TokenSelviZo360},
            {"dev", DevHash },
            {"hashPassword", HashValueManager.CreateHashValue(_passwordInputField.text)}
        }, HandleSubmitCredentialsResponse);
    }

    private void HandleSubmitCredentialsResponse(WebServiceResponse response)
    {
        // This request counts as successful when Status equals "success"; the privacy request uses
        // the Success flag instead.
        if (response.Status == "success")
        {
            // The password is read before Back because Hide empties the input fields if Back hides
            // this screen.
            var password = _passwordInputField.text;
            AppLog.Log("Change password success");
            ScreenController.Instance.Back();
            LoginManager.ContinueAuthUserAfterAgreeingToNewPolicy(password);
        }
        else
        {
            _credentialsErrorText.text = response.Message;
            _submitCredentialsButton.interactable = true;
        }
    }

    private void OnHelpButtonClick()
    {
        Application.OpenURL(HelpURL);
    }

    private void OnUpdatePasswordButtonClick()
    {
        // Opens the browser, closes this screen and cancels the pending authentication instead of
        // continuing it.
        Application.OpenURL(UpdatePasswordURL);
        ScreenController.Instance.Back();
        LoginManager.CancelAuthProcess();
    }

    public override void Hide()
    {
        // Returns the screen to its starting state for the next Show: all stages hidden, all
        // listeners removed, and inputs and flags reset.
        _mainHolder.SetActive(false);
        ShowCredentials(false);
        ShowPrivacy(false);
        ShowNoESN(false);
        RemoveListeners();
        ClearInput();
    }

    private void RemoveListeners()
    {
        _agreeToggle.onValueChanged.RemoveAllListeners();
        _privacyPolicyButton.onClick.RemoveAllListeners();
        _privacyNextButton.onClick.RemoveAllListeners();
        _profileNameInputField.onValueChanged.RemoveAllListeners();
        _passwordInputField.onValueChanged.RemoveAllListeners();
        _retypePasswordInputField.onValueChanged.RemoveAllListeners();
        _submitCredentialsButton.onClick.RemoveAllListeners();
        _helpButton.onClick.RemoveAllListeners();
        _updatePasswordButton.onClick.RemoveAllListeners();
    }

    private void ClearInput()
    {
        // Setting text and isOn here can raise onValueChanged, but Hide removes the listeners
        // first, so no validation handler runs. That is why the button states are set directly
        // below.
        _profileNameInputField.text = string.Empty;
        _passwordInputField.text = string.Empty;
        _retypePasswordInputField.text = string.Empty;
        _agreeToggle.isOn = false;
        _privacyNextButton.interactable = false;
        _submitCredentialsButton.interactable = false;
        _profileNameValid = false;
        _passwordValid = false;
        _profileNameValid = false;
        _passwordError.SetActive(false);
        _passwordRetypeError.SetActive(false);
        _passwordCheckBlock.SetActive(false);
        _credentialsErrorText.text = string.Empty;
        _policyErrorText.text = string.Empty;
    }
}
