/*
 * Holds the second registration form, which collects the address. Start loads country and state
 * names from JSON text assets under Resources. It then fills both dropdowns with a localized
 * tap-to-select placeholder followed by those names, and applies the initial selection.
 * CountryValueChange and StateValueChange store the chosen names as strings with carriage returns
 * removed. The country choice also decides whether the state dropdown and the zip field are shown
 * and usable. CheckErrors requires an address line, a city and a real country, and for the United
 * States also a zip and a state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using System.Linq;

/// <summary>
/// Controls second registration screen.
/// </summary>
public class RegistrationScreen2 : MonoBehaviour 
{
    #region Loaded configs

    /// <summary>
    /// Stores country and country code pairs.
    /// </summary>
    public Dictionary<string, string> CountryCodes = null;

    /// <summary>
    /// Stores state and state code pairs.
    /// </summary>
    public Dictionary<string, string> StateCodes = null;

	#endregion
	#region Registration data

	/// <summary>
	/// Chosen country text without carriage returns; it equals the placeholder until a real country
	/// is picked.
	/// </summary>
	private string _currentCountryValue = string.Empty;

	/// <summary>
	/// Chosen state text; it is empty whenever the country is not the United States.
	/// </summary>
	private string _currentStateValue = string.Empty;

    public string CountryValue
    {
        get { return _currentCountryValue; }
    }
    public string StateValue
    {
        get { return _currentStateValue; }
    }


    #endregion

    #region UI repres

    public InputField Address1;
    public InputField Address2;
    public InputField City;
    public Dropdown Country;
    public Dropdown State;
    public InputField Zip;

    [SerializeField] private GameObject Address1Error;
    [SerializeField] private GameObject CityError;
    [SerializeField] private GameObject CountryError;
    [SerializeField] private GameObject StateError;
    [SerializeField] private GameObject ZipError;
    [SerializeField] private GameObject StateDisabled;
    [SerializeField] private GameObject ZipDisabled;

    [SerializeField] private Text AddressTextError;
    [SerializeField] private Text AddressCaptionError;

    [SerializeField] private Text CityTextError;
    [SerializeField] private Text CityCaptionError;

    [SerializeField] private Text CountryTextError;
    [SerializeField] private Text CountryCaptionError;

    [SerializeField] private Text StateTextError;
    [SerializeField] private Text StateCaptionError;

    [SerializeField] private Text ZipTextError;
    [SerializeField] private Text ZipCaptionError;

    [SerializeField] private Button _continueBtn;
    [SerializeField] private Button _backBtn;

    /// <summary>
    /// Localized placeholder that begins both dropdowns and stands for no choice; it stays null
    /// until Start sets it.
    /// </summary>
    private string _currentTapToSelectText;
	/// <summary>
	/// These are compared with the stripped option text, so a country key in the config must match
	/// exactly to get the zip and state rules.
	/// </summary>
	private const string UnitedStatesCountryValue = "United States";
	private const string UnitedKingdomCountryValue = "United Kingdom";

	#endregion

	#region MonoBehaviour

	private void Start()
    {
        // Configs are read first because the dropdown options below come from their keys.
        ReadConfigs();

        Country.options.Clear();
        _currentTapToSelectText = LocalizationManager.GetLocalizedString("CreateAccount_TapSelect");
        Country.options.Add(new Dropdown.OptionData(_currentTapToSelectText));
        Country.captionText.text = _currentTapToSelectText;
        Country.options.AddRange(CountryCodes.Keys.Select(country => new Dropdown.OptionData(country)));
        // Runs the country handler for the current index, so the zip and state fields match the
        // starting choice before any user input.
        CountryValueChange(Country.value);

        State.options.Clear();
        State.options.Add(new Dropdown.OptionData(_currentTapToSelectText));
        State.options.AddRange(StateCodes.Keys.Select(state => new Dropdown.OptionData(state)));
        // State starts on the placeholder, so StateValue holds the placeholder text until a state
        // is picked.
        State.value = 0;
        StateValueChange(State.value);
    }

	public bool CheckErrors()
    {
		DisableErrors();

		bool hasErrors = false;
		if (string.IsNullOrEmpty(Address1.text.Trim()))
        {
			Address1Error.SetActive(true);
			Address1Error.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
			AddressTextError.color = RegistrationView.ErrorTextColor;
			AddressCaptionError.color = RegistrationView.ErrorTextColor;
			hasErrors = true;
		}

		if (string.IsNullOrEmpty(City.text.Trim()))
        {
			CityError.SetActive(true);
			CityError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
			CityTextError.color = RegistrationView.ErrorTextColor;
			CityCaptionError.color = RegistrationView.ErrorTextColor;
			hasErrors = true;
		}

		// A selected placeholder means no country was chosen.
		if (_currentCountryValue == _currentTapToSelectText)
        {
            _currentCountryValue = _currentCountryValue.Replace("\r", ""); //remove unnecessary symbol;
			CountryError.SetActive(true);
			CountryError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
			CountryTextError.color = RegistrationView.ErrorTextColor;
			CountryCaptionError.color = RegistrationView.ErrorTextColor;
			hasErrors = true;
		}

		// Only the United States needs a zip and a state. The United Kingdom shows the zip field
		// but never fails on it, and other countries skip both checks.
		if (_currentCountryValue == UnitedStatesCountryValue)
        {
			if (Zip.text.Trim() == string.Empty)
            {
				ZipError.SetActive(true);
				ZipError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
				ZipTextError.color = RegistrationView.ErrorTextColor;
				ZipCaptionError.color = RegistrationView.ErrorTextColor;
				hasErrors = true;
			}
            // The state fails when it is blank or still the placeholder.
            if (string.IsNullOrEmpty(_currentStateValue.Trim()) || _currentStateValue == _currentTapToSelectText)
            {
                StateError.SetActive(true);
                StateError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
                StateTextError.color = RegistrationView.ErrorTextColor;
                StateCaptionError.color = RegistrationView.ErrorTextColor;
                hasErrors = true;
            }
        }

        return hasErrors;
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

	/// <summary>
	/// Disables errors of registration screen.
	/// </summary>
	public void DisableErrors()
    {
        Address1Error.SetActive(false);
        CityError.SetActive(false);
		CountryError.SetActive(false);
		StateError.SetActive(false);
		ZipError.SetActive(false);
		AddressTextError.color = RegistrationView.NormalTextColor;
		AddressCaptionError.color = RegistrationView.NormalTextColor;
		CityTextError.color = RegistrationView.NormalTextColor;
		CityCaptionError.color = RegistrationView.NormalTextColor;
		CountryTextError.color = RegistrationView.NormalTextColor;
		CountryCaptionError.color = RegistrationView.NormalTextColor;
		StateTextError.color = RegistrationView.NormalTextColor;
		StateCaptionError.color = RegistrationView.NormalTextColor;
		ZipTextError.color = RegistrationView.NormalTextColor;
		ZipCaptionError.color = RegistrationView.NormalTextColor;
	}

    public void SetActiveUIElements(bool active)
    {
        _continueBtn.interactable = active;
        // State and Zip are left out here; CountryValueChange sets whether they are interactable,
        // based on the chosen country.
        _backBtn.interactable = active;
        Address1.interactable = active;
        Address2.interactable = active;
        City.interactable = active;
        Country.interactable = active;
    }

	/// <summary>
	/// clearing data in filds
	/// </summary>
	private void ClearInput()
    {
        Address1.text = 
        Address2.text = 
        City.text = 
        Zip.text = string.Empty;

        // Both dropdowns go back to index 0, the placeholder added in Start.
        Country.value = 0;
        State.value = 0;
    }

    #endregion

    #region UI methods

    public void CountryValueChange(int currentValue)
    {
        // Carriage returns are stripped from the option text before it is stored or compared with
        // the constants.
        _currentCountryValue = Country.options[currentValue].text.Replace("\r", "");
        Debug.Log(_currentCountryValue);
        if (_currentCountryValue == UnitedStatesCountryValue)
        {
            ZipTextError.gameObject.SetActive(true);
            ZipCaptionError.gameObject.SetActive(true);

            StateTextError.gameObject.SetActive(true);
            // The state label and StateValue both take the state dropdown's current option, so
            // switching back to the United States restores the earlier state choice.
            StateTextError.text = State.options[State.value].text;
            _currentStateValue = State.options[State.value].text.Replace("\r", "");
            StateCaptionError.gameObject.SetActive(true);

            Zip.enabled = true;

            Zip.interactable = true;

            State.interactable = true;
        }
        else
        {
            StateTextError.gameObject.SetActive(false);
            StateCaptionError.gameObject.SetActive(false);

            // Leaving the United States clears the state choice and locks the state dropdown.
            _currentStateValue = string.Empty;
            State.interactable = false;

            // For the United Kingdom the zip is shown and editable but not required. Any other
            // country hides the zip and disables it, and Zip.enabled turns off the input component
            // itself.
            if (_currentCountryValue == UnitedKingdomCountryValue)
            {
                ZipTextError.gameObject.SetActive(true);
                ZipCaptionError.gameObject.SetActive(true);

                Zip.enabled = true;

                Zip.interactable = true;
            }
            else
            {
                ZipTextError.gameObject.SetActive(false);
                ZipCaptionError.gameObject.SetActive(false);

                Zip.enabled = false;
                Zip.interactable = false;
            }
        }
    }

	public void StateValueChange(int curValue)
    {
        // curValue indexes State.options, so index 0 gives the placeholder text.
        string currentStateText = State.options[curValue].text;
        _currentStateValue = currentStateText.Replace("\r", "");
    }

	#endregion

	#region Configs
	/// <summary>
	/// Reads configs for dropDowns as dictionary and selecting default values.
	/// </summary>
	private void ReadConfigs()
    {
		ReadCountryCodes();
		ReadStateCodes();
	}

    /// <summary>
    /// Reads country codes config file as dictionary.
    /// </summary>
    private void ReadCountryCodes()
    {
        // Loads a TextAsset by its path under a Resources folder; the result is null when no such
        // asset exists.
        TextAsset countryCodesConfig = Resources.Load<TextAsset>("Configs/CountryCodes");
        if (countryCodesConfig == null)
        {
            AppLog.Log("Error. Config CountryCodes was not found!");
            // An empty dictionary keeps Start working and leaves the country dropdown with only
            // its placeholder.
            CountryCodes = new Dictionary<string, string>();
        }
        else
        {
            // Parses the text as a JSON object and converts it to a dictionary; this class uses
            // only its keys, as dropdown labels.
            var jsonCountries = new JSONObject(countryCodesConfig.text, -2, false, false);
            CountryCodes = jsonCountries.ToDictionary();
        }
    }

    /// <summary>
    /// Reads state codes config file as dictionary.
    /// </summary>
    private void ReadStateCodes()
    {
        TextAsset stateCodesConfig = Resources.Load<TextAsset>("Configs/StateCodes");
        if (stateCodesConfig == null)
        {
            AppLog.Log("Error. Config StateCodes was not found!");
            // An empty dictionary keeps Start working and leaves the state dropdown with only its
            // placeholder.
            StateCodes = new Dictionary<string, string>();
        }
        else
        {
            var jsonCountries = new JSONObject(stateCodesConfig.text, -2, false, false);
            StateCodes = jsonCountries.ToDictionary();
        }
    }

    #endregion
    public void ResetDropdown()
    {
        // Redraws both captions to match their currently selected indexes.
        Country.RefreshShownValue();
        State.RefreshShownValue();
    }
}
