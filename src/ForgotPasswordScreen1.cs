/*
 * Checks the email typed on a password-reset screen and drives its error visuals. CheckErrors
 * first clears any earlier error state. If the address fails, it turns on the error object, tints
 * it and both texts with the registration error colors, and shows a localized message. ResetScreen
 * clears the errors and the input so the screen can be used again.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class ForgotPasswordScreen1 : MonoBehaviour
{
    private const string WrongEmailErrorText = "CreateAccount_ValidEmail";

    public InputField ResetPasswordEmail;

    [SerializeField]
    private GameObject _resetPasswordError;

    [SerializeField]
    private Text _resetPasswordCaption;

    [SerializeField]
    private Text _resetPasswordText;

    [SerializeField]
    private Text _errorLabel;

    /// <summary>
    /// Returns true when an error was shown and false when the email passes. Whitespace-only input
    /// counts as empty, but the validator receives the untrimmed text.
    /// </summary>
    public bool CheckErrors()
    {
        DisableErrors();
        if(string.IsNullOrEmpty(ResetPasswordEmail.text.Trim()) || (ResetPasswordEmail.text.Trim() != string.Empty 
            && !Validator.EmailIsValid(ResetPasswordEmail.text)))
        {
            _resetPasswordError.SetActive(true);
            // GetComponentsInChildren includes the error object's own Image, so every Image under
            // it, root included, gets the fill color.
            _resetPasswordError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);

            _resetPasswordCaption.color = RegistrationView.ErrorTextColor;
            _resetPasswordText.color = RegistrationView.ErrorTextColor;
            ShowError(WrongEmailErrorText);
            return true;
        }

        return false;
    }

    public void ResetScreen()
    {
        DisableErrors();
        ClearInputs();
    }

    public void ShowError(string error)
    {
        _errorLabel.gameObject.SetActive(true);
        _errorLabel.SetLocalizedText(error);
    }

    private void DisableErrors()
    {
        _resetPasswordError.SetActive(false);

        _resetPasswordCaption.color = RegistrationView.NormalTextColor;
        _resetPasswordText.color = RegistrationView.NormalTextColor;
        _errorLabel.gameObject.SetActive(false);
    }


    private void ClearInputs()
    {
        ResetPasswordEmail.text = string.Empty;
    }


}
