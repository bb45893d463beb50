/*
 * Validates the third registration step (profile name, password, password retype and terms toggle)
 * as the user types, and colors each field's caption, text and error icon and fills one shared
 * error line. Three onValueChanged handlers keep a valid flag per text field. The handlers enable
 * the continue button only when all three flags are true. When a field becomes valid, its handler
 * re-runs the handler of a still-invalid partner field and marks that field in error. Flags are
 * written before those cross-calls, so the re-entrant call reads them and does not bounce back.
 * Listeners are attached in OnEnable and removed in OnDisable or ClearScreen, and RegistrationView
 * drives the screen through CheckErrors, SetActiveUIElements, SetEmailError and ClearScreen.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class RegistrationScreen3 : MonoBehaviour
{
    public InputField ProfileNameInput;
    public InputField RegistrationPassword;
    public InputField RegistrationPasswordRetype;
    public Toggle TOS;

    [SerializeField] private GameObject _usernameEmailError;
    [SerializeField] private Image _usernameEmailErrorIcon;
    [SerializeField] private GameObject _passwordError;
    [SerializeField] private Image _passwordErrorIcon;
    [SerializeField] private GameObject _passwordRetypeError;
    [SerializeField] private Image _passwordRetypeErrorIcon;
    [SerializeField] private GameObject _TOSError;
    [SerializeField] private Image _TOSErrorIcon;

    [SerializeField] private Text _profileNameErrorText;
    [SerializeField] private Text _profileNameErrorCaption;
    [SerializeField] private Text _passwordErrorText;
    [SerializeField] private Text _passwordErrorCaption;
    [SerializeField] private Text _passwordRetypeErrorText;
    [SerializeField] private Text _passwordRetypeErrorCaption;

    [SerializeField] private Text _errorText;
    [SerializeField] private Button _privacyPolicyButton;
    [SerializeField] private Button _termsButton;
    [SerializeField] private Button _continueBtn;
    [SerializeField] private Button _backBtn;

    [SerializeField] private GameObject _passwordCheckBlock;
    [SerializeField] private Text _firstPasswordRuleText;
    [SerializeField] private Text _secondPasswordRuleText;
    [SerializeField] private Text _thirdPasswordRuleText;
    [SerializeField] private Text _forthPasswordRuleText;

    /// <summary>
    /// Accepts one or more runs of an ASCII letter or digit, each optionally followed by a single
    /// dot. So "ab.cd" and "ab." pass, while ".ab", "a..b", "a_b" and an empty name fail.
    /// </summary>
    private readonly Regex _regex = new Regex(@"^([a-zA-Z0-9][.]{0,1})+$");
    private readonly Regex _passwordRegex = new Regex(@"^(?=.*?[A-Z])(?=.*?[#?!@$%^&*-]).{8,}$");

    /// <summary>
    /// Each rule regex lights one rule label: an uppercase A-Z letter, a digit, one of the symbols
    /// #?!@$%^&amp;*-, and a run of eight or more characters. _forthRule is unanchored, so any
    /// eight characters without a line break satisfy it.
    /// </summary>
    private readonly Regex _firstRule = new Regex(@"^(?=.*[A-Z]).*");
    private readonly Regex _secondRule = new Regex(@"^(?=.*[0-9]).*");
    private readonly Regex _thirdRule = new Regex(@"^(?=.*?[#?!@$%^&*-]).*");
    private readonly Regex _forthRule = new Regex(@".{8,}");

    /// <summary>
    /// Per-field validity written by the value-changed handlers and read by OnEnable and by each
    /// handler to decide whether continue can be enabled.
    /// </summary>
    private bool _profileNameValid = false;
    private bool _passwordValid = false;
    private bool _passwordRetypeValid = false;

    /// <summary>
    /// Minimum length of the trimmed profile name; "abcde" passes _regex but fails here with five
    /// characters.
    /// </summary>
    private const int ProfileNameLength = 6;

    private const string PrivacyURL = "https://policies.example/";

    /// <summary>
    /// Localization keys handed to SetLocalizedText on _errorText; the single error line shows
    /// whichever handler wrote to it last.
    /// </summary>
    private const string AtSignError = "MAccounts_ProfileCannotContain";
    private const string OnlyLettersError = "MAccounts_ProfileNameLetters";
    private const string Less6LettersError = "MAccounts_ProfileNameLess6";
    private const string PasswordsMismatch = "CreteAccount_PasswordMismatch";

    /// <summary>
    /// Clears every field error and the error line first, then flags only the terms toggle. Returns
    /// true when an error is now shown, so callers proceed on false. Text fields are not
    /// re-validated here; their state lives in the valid flags and the continue button.
    /// </summary>
    public bool CheckErrors()
    {
        DisableErrors();

        bool isErrorOnScreen = false;
        if (!TOS.isOn)
        {
            SetTOSErrorMode(true);
            isErrorOnScreen = true;
        }

        return isErrorOnScreen;
    }

    /// <summary>
    /// The icon color is set to the error fill on both paths, so hiding depends only on the error
    /// object becoming inactive.
    /// </summary>
    private void SetTOSErrorMode(bool isError)
    {
        _TOSError.SetActive(isError);
        _TOSErrorIcon.color = RegistrationView.ErrorFillColor;
    }

    /// <summary>
    /// Switches the profile name caption and text between error and normal color and toggles the
    /// error object; the password and retype methods below repeat this pattern for their own
    /// fields.
    /// </summary>
    private void SetUsernameInputFieldInErrorMode(bool isError)
    {
        _profileNameErrorCaption.color = isError
            ? RegistrationView.ErrorTextColor
            : RegistrationView.NormalTextColor;
        _profileNameErrorText.color = isError
            ? RegistrationView.ErrorTextColor
            : RegistrationView.NormalTextColor;

        _usernameEmailError.SetActive(isError);
        _usernameEmailErrorIcon.color = RegistrationView.ErrorFillColor;
    }

    private void SetPasswordInputFieldInErrorMode(bool isError)
    {
        _passwordErrorText.color = isError
            ? RegistrationView.ErrorTextColor
            : RegistrationView.NormalTextColor;
        _passwordErrorCaption.color = isError
            ? RegistrationView.ErrorTextColor
            : RegistrationView.NormalTextColor;

        _passwordError.SetActive(isError);
        _passwordErrorIcon.color = RegistrationView.ErrorFillColor;
    }

    private void SetPasswordRetypeInputFieldInErrorMode(bool isError)
    {
        _passwordRetypeErrorText.color = isError
            ? RegistrationView.ErrorTextColor
            : RegistrationView.NormalTextColor;
        _passwordRetypeErrorCaption.color = isError
            ? RegistrationView.ErrorTextColor
            : RegistrationView.NormalTextColor;

        _passwordRetypeError.SetActive(isError);
        _passwordRetypeErrorIcon.color = RegistrationView.ErrorFillColor;
    }

    /// <summary>
    /// Listeners come off before ClearInput, so the empty text and unchecked toggle it writes do
    /// not run the validation handlers; OnEnable adds them back.
    /// </summary>
    public void ClearScreen()
    {
        RemoveListeners();
        DisableErrors();

        ClearInput();
    }

    /// <summary>
    /// Resets all four field errors, hides the password rule block and empties the error line; runs
    /// before CheckErrors and when RegistrationView returns to the first step.
    /// </summary>
    public void DisableErrors()
    {
        SetUsernameInputFieldInErrorMode(false);
        SetPasswordInputFieldInErrorMode(false);
        SetPasswordRetypeInputFieldInErrorMode(false);
        SetTOSErrorMode(false);

        _passwordCheckBlock.SetActive(false);

        _errorText.text = string.Empty;
    }

    /// <summary>
    /// Used by RegistrationView for server replies such as a taken profile name. It marks the
    /// profile name field and writes the message as plain text.
    /// </summary>
    public void SetEmailError(string errorMessage)
    {
        SetUsernameInputFieldInErrorMode(true);

        _errorText.text = errorMessage;
    }

    /// <summary>
    /// Locks or unlocks the buttons, inputs and toggle while a request runs; passing true enables
    /// continue whatever the valid flags hold.
    /// </summary>
    public void SetActiveUIElements(bool active)
    {
        _continueBtn.interactable = active;
        _backBtn.interactable = active;

        ProfileNameInput.interactable = active;
        RegistrationPassword.interactable = active;
        RegistrationPasswordRetype.interactable = active;

        TOS.interactable = active;
    }

    private void ClearInput()
    {
        ProfileNameInput.text = string.Empty;
        RegistrationPassword.text = string.Empty;
        RegistrationPasswordRetype.text = string.Empty;
        TOS.isOn = false;

        _passwordValid = false;
        _profileNameValid = false;
    }

    /// <summary>
    /// Checks the trimmed name in a fixed order: at sign, then the character pattern, then length.
    /// So "a@b" gets the at sign message even though it also fails the pattern and the length.
    /// </summary>
    private void OnProfileNameValueChanged(string value)
    {
        _passwordCheckBlock.SetActive(false);

        SetUsernameInputFieldInErrorMode(false);

        string profileName = value.Trim();
        Match match = _regex.Match(profileName);

        if (profileName.Contains("@"))
        {
            _errorText.SetLocalizedText(AtSignError);
            _continueBtn.interactable = false;
            _profileNameValid = false;
        }
        else if (!match.Success)
        {
            _errorText.SetLocalizedText(OnlyLettersError);
            _continueBtn.interactable = false;
            _profileNameValid = false;
        }
        else if (profileName.Length < ProfileNameLength)
        {
            _errorText.SetLocalizedText(Less6LettersError);
            _continueBtn.interactable = false;
            _profileNameValid = false;
        }
        else
        {
            _errorText.ResetLocalization();
            _errorText.text = string.Empty;
            _profileNameValid = true;

            // The name is valid, so continue is enabled if both passwords are valid. Otherwise,
            // when both password fields hold text, the failing password handler is re-run and then
            // that field is marked. The error mode is set after the call because each handler
            // begins by clearing its own field's error mode.
            if (_passwordValid && _passwordRetypeValid)
            {
                _continueBtn.interactable = true;
            }
            else
            {
                if (RegistrationPassword.text != "" && RegistrationPasswordRetype.text != "")
                {
                    if (!_passwordValid)
                    {
                        OnPasswordValueChanged(RegistrationPassword.text);
                        SetPasswordInputFieldInErrorMode(true);
                    }
                    else
                    {
                        OnPasswordRetypeValueChanged(RegistrationPasswordRetype.text);
                        SetPasswordRetypeInputFieldInErrorMode(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the rule block, clears both password errors and the error line, then colors each rule
    /// label on its own match. For example, "Abcdefg!" meets the uppercase, symbol and length rules
    /// but not the digit rule, so _passwordValid becomes false and continue is disabled.
    /// </summary>
    private void OnPasswordValueChanged(string value)
    {
        _passwordCheckBlock.SetActive(true);

        SetPasswordInputFieldInErrorMode(false);
        SetPasswordRetypeInputFieldInErrorMode(false);

        _errorText.ResetLocalization();
        _errorText.text = string.Empty;

        Match firstRuleMatch = _firstRule.Match(value);
        Match secondRuleMatch = _secondRule.Match(value);
        Match thirdRuleMatch = _thirdRule.Match(value);
        Match forthRuleMatch = _forthRule.Match(value);

        _firstPasswordRuleText.color = firstRuleMatch.Success
            ? RegistrationView.CorrectPasswordRuleColor
            : RegistrationView.ErrorPasswordRuleColor;
        _secondPasswordRuleText.color = secondRuleMatch.Success
            ? RegistrationView.CorrectPasswordRuleColor
            : RegistrationView.ErrorPasswordRuleColor;
        _thirdPasswordRuleText.color = thirdRuleMatch.Success
            ? RegistrationView.CorrectPasswordRuleColor
            : RegistrationView.ErrorPasswordRuleColor;
        _forthPasswordRuleText.color = forthRuleMatch.Success
            ? RegistrationView.CorrectPasswordRuleColor
            : RegistrationView.ErrorPasswordRuleColor;

        // All four rules pass. The retype counts as valid only when both fields' current text
        // matches, and an empty retype returns early so no mismatch is reported until something is
        // typed there.
        if (firstRuleMatch.Success && secondRuleMatch.Success && thirdRuleMatch.Success && forthRuleMatch.Success)
        {
            _passwordValid = true;

            if (RegistrationPassword.text == RegistrationPasswordRetype.text)
            {
                _passwordRetypeValid = true;
            }
            else
            {
                _passwordRetypeValid = false;

                if (RegistrationPasswordRetype.text == "")
                {
                    return;
                }

                // A non-empty mismatch re-runs the retype handler, which writes the mismatch
                // message and disables continue, then marks the retype field. Returning here skips
                // the profile name step.
                OnPasswordRetypeValueChanged(RegistrationPasswordRetype.text);
                SetPasswordRetypeInputFieldInErrorMode(true);
                return;
            }

            // Both passwords are good. If the name is not, its handler is re-run to restore its
            // message on the shared error line, which was emptied above.
            if (_profileNameValid)
            {
                _continueBtn.interactable = true;
            }
            else
            {
                OnProfileNameValueChanged(ProfileNameInput.text);
                SetUsernameInputFieldInErrorMode(true);
            }
        }
        else
        {
            _passwordValid = false;
            _continueBtn.interactable = false;
        }
    }

    /// <summary>
    /// Compares against the password field's current text and hides the rule block. On a match the
    /// flag is set before any cross-call, so the profile name handler reached through the password
    /// path reads the retype as valid.
    /// </summary>
    private void OnPasswordRetypeValueChanged(string value)
    {
        _passwordCheckBlock.SetActive(false);

        SetPasswordRetypeInputFieldInErrorMode(false);

        if (RegistrationPassword.text != value)
        {
            _errorText.SetLocalizedText(PasswordsMismatch);
            _continueBtn.interactable = false;
            _passwordRetypeValid = false;
        }
        else
        {
            _errorText.ResetLocalization();
            _errorText.text = string.Empty;
            _passwordRetypeValid = true;

            // If the password fails its rules, its handler redraws the rule block and the field is
            // then marked. Otherwise the profile name decides, as in the other handlers.
            if (!_passwordValid)
            {
                OnPasswordValueChanged(RegistrationPassword.text);
                SetPasswordInputFieldInErrorMode(true);
            }
            else
            {
                if (_profileNameValid)
                {
                    _continueBtn.interactable = true;
                }
                else
                {
                    OnProfileNameValueChanged(ProfileNameInput.text);
                    SetUsernameInputFieldInErrorMode(true);
                }
            }
        }
    }

    /// <summary>
    /// Toggling terms only clears its error; the toggle is judged again in CheckErrors.
    /// </summary>
    private void OnTOSValueChanged(bool value)
    {
        SetTOSErrorMode(false);
    }

    /// <summary>
    /// Continue starts enabled only if all three flags still hold from earlier input, for example
    /// when the screen is shown again with the fields already filled.
    /// </summary>
    private void OnEnable()
    {
        AddListeners();

        _continueBtn.interactable = _passwordValid && _passwordRetypeValid && _profileNameValid;
    }

    /// <summary>
    /// Both link buttons call OpenPrivacyPolicy.
    /// </summary>
    private void AddListeners()
    {
        ProfileNameInput.onValueChanged.AddListener(OnProfileNameValueChanged);
        RegistrationPassword.onValueChanged.AddListener(OnPasswordValueChanged);
        RegistrationPasswordRetype.onValueChanged.AddListener(OnPasswordRetypeValueChanged);

        _privacyPolicyButton.onClick.AddListener(OpenPrivacyPolicy);
        _termsButton.onClick.AddListener(OpenPrivacyPolicy);

        TOS.onValueChanged.AddListener(OnTOSValueChanged);
    }

    private void OpenPrivacyPolicy()
    {
        Application.OpenURL(PrivacyURL);
    }

    /// <summary>
    /// Paired with OnEnable, so each enable cycle adds one set of listeners and removes it.
    /// </summary>
    private void OnDisable()
    {
        RemoveListeners();
    }

    private void RemoveListeners()
    {
        ProfileNameInput.onValueChanged.RemoveListener(OnProfileNameValueChanged);
        RegistrationPassword.onValueChanged.RemoveListener(OnPasswordValueChanged);
        RegistrationPasswordRetype.onValueChanged.RemoveListener(OnPasswordRetypeValueChanged);

        _privacyPolicyButton.onClick.RemoveListener(OpenPrivacyPolicy);
        _termsButton.onClick.RemoveListener(OpenPrivacyPolicy);

        TOS.onValueChanged.RemoveListener(OnTOSValueChanged);
    }
}
