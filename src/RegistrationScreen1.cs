/*
 * Holds the first registration form: name, telephone, email, a where-did-you-find-us dropdown, and
 * the gender and handedness toggle pairs. CheckErrors first clears every error mark and then runs
 * every check, so all failing fields are flagged in one pass. A failing field is flagged by
 * showing its error object and tinting that object's child images with RegistrationView's error
 * fill colour, and for text fields also by tinting the caption and text. ClearScreen resets both
 * the marks and the input, SetActiveUIElements locks or unlocks the form, and Awake localizes the
 * dropdown options.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class RegistrationScreen1 : MonoBehaviour 
{
    #region Fields

    #region UI repres

    public InputField FirstName;
    public InputField LastName;
    public InputField Telephone;
    public InputField Email;
    public Dropdown WhereFindUs;
    public Toggle Male;
    public Toggle Female;
    public Toggle LeftHandToggle;
    public Toggle RightHandToggle;
    
    [SerializeField] private GameObject _fNameError;
    [SerializeField] private GameObject _lNameError;

    [SerializeField] private GameObject _emailError;

    [SerializeField] private GameObject _genderError;
    [SerializeField] private GameObject _handsError;

    [SerializeField] private Text _fNameCaption;
    [SerializeField] private Text _fNameText;

    [SerializeField] private Text _lNameCaption;
    [SerializeField] private Text _lNameText;

    [SerializeField] private Text _emailCaption;
    [SerializeField] private Text _emailText;

    [SerializeField] private Button _continueBtn;

    #endregion

    #endregion
    #region IUIAuthenticationProvider

    public bool CheckErrors()
    {
        DisableErrors();

        bool hasErrors = false;
        // Trimming first means a field holding only spaces counts as empty.
        if (string.IsNullOrEmpty(FirstName.text.Trim()))
        {
            _fNameError.SetActive(true);
            _fNameError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            _fNameCaption.color = RegistrationView.ErrorTextColor;
            _fNameText.color = RegistrationView.ErrorTextColor;
            hasErrors = true;
        }

        if (string.IsNullOrEmpty(LastName.text.Trim()))
        {
            _lNameError.SetActive(true);
            _lNameError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            _lNameCaption.color = RegistrationView.ErrorTextColor;
            _lNameText.color = RegistrationView.ErrorTextColor;
            hasErrors = true;
        }

        // The email fails when it is blank after trimming or when Validator.EmailIsValid rejects
        // the untrimmed text.
        if (string.IsNullOrEmpty(Email.text.Trim()) || !Validator.EmailIsValid(Email.text))
        {
            SetEmailError(true);
            hasErrors = true;
        }

        // Each toggle pair passes if either toggle is on; only both off marks the pair.
        if (!Male.isOn && !Female.isOn)
        {
            _genderError.SetActive(true);
            _genderError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            hasErrors = true;
        }

        if (!LeftHandToggle.isOn && !RightHandToggle.isOn)
        {
            _handsError.SetActive(true);
            _handsError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            hasErrors = true;
        }

        // True when at least one check failed; the marks stay visible until DisableErrors runs.
        return hasErrors;
    }

    public void SetEmailError(bool set)
    {
        if (set)
        {
            _emailCaption.color = RegistrationView.ErrorTextColor;
            _emailText.color = RegistrationView.ErrorTextColor;
            _emailError.SetActive(true);
            _emailError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
        }
        else
        {
            // Passing false runs DisableErrors, which clears the marks and colours of every field,
            // not only the email field.
            DisableErrors();
        }
    }

    #endregion

    #region Screen Methods

    /// <summary>
    /// Clears screen of errors and variables
    /// </summary>
    public void ClearScreen()
    {
        DisableErrors();
        ClearInput();
    }

    public void DisableErrors()
    {
        _fNameError.SetActive(false);
        _lNameError.SetActive(false);
        _emailError.SetActive(false);
        _genderError.SetActive(false);
        _handsError.SetActive(false);
        _fNameCaption.color = RegistrationView.NormalTextColor;
        _fNameText.color = RegistrationView.NormalTextColor;
        _lNameCaption.color = RegistrationView.NormalTextColor;
        _lNameText.color = RegistrationView.NormalTextColor;
        _emailCaption.color = RegistrationView.NormalTextColor;
        _emailText.color = RegistrationView.NormalTextColor;
    }

    public void SetActiveUIElements(bool active)
    {
        // Covers the continue button and every input control on this form, including the dropdown
        // and all four toggles.
        _continueBtn.interactable = active;
        FirstName.interactable = active;
        LastName.interactable = active;
        Telephone.interactable = active;
        Email.interactable = active;
        WhereFindUs.interactable = active;
        Male.interactable = active;
        Female.interactable = active;
        LeftHandToggle.interactable = active;
        RightHandToggle.interactable = active;
    }

    public void UseDifferentEmail()
    {
        // Clears only the email text and gives that field focus, leaving the other fields as they
        // are.
        Email.text = string.Empty;
        Email.Select();
    }

    /// <summary>
    /// clearing data in filds
    /// </summary>
    private void ClearInput()
    {
        // The chained assignment sets all four text fields to empty, and the dropdown goes back to
        // its first option.
        FirstName.text = 
        LastName.text = 
        Telephone.text = 
        Email.text = string.Empty;
        WhereFindUs.value = 0;
        
        Male.isOn = false;
        Female.isOn = false;
        LeftHandToggle.isOn = false;
        RightHandToggle.isOn = false;
    }
    #endregion
    /// <summary>
    /// Use only if you have to do something before registration first screen starts.
    /// Like configs reading.
    /// </summary>
    #region MonoBehaviour
    private void Awake()
    {
        foreach(var dropdownItem in WhereFindUs.options)
        {
            // Each option's current text is used as the lookup key and replaced by its localized
            // string, so a second pass would look up already localized text.
            dropdownItem.text = LocalizationManager.GetLocalizedString(dropdownItem.text);
        }
    }
    #endregion

    public void ResetDropdown() 
    {
        // Redraws the dropdown caption to match the currently selected option.
        WhereFindUs.RefreshShownValue();
    }
}
