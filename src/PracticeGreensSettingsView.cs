/*
 * Runs the target-greens settings panel. Setup wires the buttons and toggles to their handlers and
 * must run before Show, which restores the last field, complexity and distances from PlayerPrefs.
 * The user picks a complexity, which reveals that complexity's three field toggles, and then
 * either one slider distance or a min/max pair, chosen with the mode button. Apply reads the
 * toggles back, saves them under the same PlayerPrefs keys, converts the distances to yards when
 * metric units are on, and passes a PracticeGreenSettings to the controller. The settings and
 * performance tabs swap two content objects, and the performance tab fills only for a logged-in
 * user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PracticeGreensSettingsView : MonoBehaviour
{
    /// <summary>
    /// Assigned in Setup and used by Apply and UpdatePerformance, so Setup must run before either
    /// of them.
    /// </summary>
    private IPracticeAreaController _controller;

    /// <summary>
    /// Localization keys for the mode button label, which names the mode that the next click will
    /// switch to.
    /// </summary>
    private const string SwitchToRandomizer = "PracticeGreens_SwitchToRandomizer";
    private const string SwitchToStandard = "PracticeGreens_SwitchToStandard";

    /// <summary>
    /// Apply writes these keys and LoadLastUsedField reads them, so renaming a key loses the values
    /// saved under it.
    /// </summary>
    private const string DistanceKey = "TargetGreensLastUsedDistanceSettings";
    private const string MinDistanceKey = "TargetGreensLastUsedMinDistanceSettings";
    private const string MaxDistanceKey = "TargetGreensLastUsedMaxDistanceSettings";

    /// <summary>
    /// Saved as enum member names through ToString and read back with Enum.Parse, so renaming an
    /// enum member makes its old saved string fail to parse.
    /// </summary>
    private const string FieldComplexityKey = "TargetGreensFieldComplexitySettings";
    private const string SelectedFieldKey = "TargetGreensSelectedFieldSettings";

    /// <summary>
    /// Both dropdowns get this range, and the two defaults are also the PlayerPrefs fallbacks in
    /// LoadLastUsedField.
    /// </summary>
    private const int MinYardageValue = 10;
    private const int MaxYardageValue = 350;
    private const int DefaultMinDistance = 60;
    private const int DefaultMaxDistance = 220;

    [SerializeField] private PracticeAreaSettingsView _practiceArea;

    [SerializeField] private Button _applyButton;
    [SerializeField] private Button _backButton;
    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _noButton;

    [Header("Top Toggles")]
    [SerializeField] private Toggle _settingsToggle;
    [SerializeField] private Toggle _performanceToggle;

    [Header("Field Complexity Toggles")]
    [SerializeField] private Toggle _easyTargetSizeToggle;
    [SerializeField] private Toggle _mediumTargetSizeToggle;
    [SerializeField] private Toggle _hardTargetSizeToggle;

    [Header("Easy Toggles")]
    [SerializeField] private Toggle _easy1Toggle;
    [SerializeField] private Toggle _easy2Toggle;
    [SerializeField] private Toggle _easy3Toggle;

    [Header("Medium Toggles")]
    [SerializeField] private Toggle _med1Toggle;
    [SerializeField] private Toggle _med2Toggle;
    [SerializeField] private Toggle _med3Toggle;

    [Header("Hard Toggles")]
    [SerializeField] private Toggle _hard1Toggle;
    [SerializeField] private Toggle _hard2Toggle;
    [SerializeField] private Toggle _hard3Toggle;

    [Header("Target Distance")]
    [SerializeField] private Button _switchModeButton;
    [SerializeField] private Text _switchModeButtonName;
    [SerializeField] private GameObject _distanceSliderContent;
    [SerializeField] private GameObject _randomizerContent;
    [SerializeField] private DistanceSelectionDropdown _minDistance;
    [SerializeField] private DistanceSelectionDropdown _maxDistance;
    [SerializeField] private DistanceSlider distanceSlider;

    [Header("Performance View")]
    [SerializeField] private GameObject _performanceContent;
    [SerializeField] private GameObject _settingsContent;

    [Header("Dialog")]
    [SerializeField] private GameObject _dialog;

    [Header("Toggles Group")]
    [SerializeField] private GameObject _easyTogglesGroup;
    [SerializeField] private GameObject _mediumTogglesGroup;
    [SerializeField] private GameObject _hardTogglesGroup;

    /// <summary>
    /// Starts false, so the panel opens in slider mode. Only OnSwitchModeButtonClick flips it, and
    /// it is not saved to PlayerPrefs.
    /// </summary>
    private bool _isRandomizerActive;

    public void Setup(IPracticeAreaController controller)
    {
        _controller = controller;

        _switchModeButton.onClick.AddListener(OnSwitchModeButtonClick);
        _applyButton.onClick.AddListener(Apply);
        _backButton.onClick.AddListener(BackClicked);
        // Yes and No both just close the dialog.
        _yesButton.onClick.AddListener(() => EnableDialogPanel(false));
        _noButton.onClick.AddListener(() => EnableDialogPanel(false));
        _performanceToggle.onValueChanged.AddListener(value => PerformanceClicked());
        _settingsToggle.onValueChanged.AddListener(value => SettingsClicked());

        // Each complexity toggle shows or hides its own group of field toggles, so restoring the
        // complexity in LoadLastUsedField also reveals the matching group.
        _easyTargetSizeToggle.onValueChanged.AddListener(value => _easyTogglesGroup.SetActive(value));
        _mediumTargetSizeToggle.onValueChanged.AddListener(value => _mediumTogglesGroup.SetActive(value));
        _hardTargetSizeToggle.onValueChanged.AddListener(value => _hardTogglesGroup.SetActive(value));

        // The flag is still false at this point, so the label first offers the switch to
        // randomizer mode.
        _switchModeButtonName.SetLocalizedText(_isRandomizerActive ? SwitchToStandard
            : SwitchToRandomizer);

        _minDistance.Setup(DefaultMinDistance, MinYardageValue, MaxYardageValue);
        _maxDistance.Setup(DefaultMaxDistance, MinYardageValue, MaxYardageValue);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Turning the toggle on fires onValueChanged when the value actually changes, and that
        // calls SettingsClicked.
        _settingsToggle.isOn = true;
        _settingsContent.SetActive(true);

        LoadLastUsedField();
    }

    private void EnableDialogPanel(bool value)
    {
        _dialog.gameObject.SetActive(value);
    }

    private void LoadLastUsedField()
    {
        FieldComplexity complexity = FieldComplexity.Easy;
        PracticeAreaFieldType fieldType = PracticeAreaFieldType.Easy1;

        try
        {
            // The defaults apply only when a key is missing. A stored string that matches no
            // member makes Enum.Parse throw ArgumentException.
            fieldType = (PracticeAreaFieldType)Enum.Parse(typeof(PracticeAreaFieldType), PlayerPrefs.GetString(SelectedFieldKey, fieldType.ToString()));
            complexity = (FieldComplexity)Enum.Parse(typeof(FieldComplexity), PlayerPrefs.GetString(FieldComplexityKey, complexity.ToString()));
        }
        catch(ArgumentException)
        {
            // Either failed parse leaves complexity at Easy, because a failed second parse never
            // assigns it. The Easy group is shown, and then a plain Exception stops the method
            // before the field toggle and distances are restored.
            ChangeComplexityTooglesState(complexity);
            throw new Exception("Target Greens, field loaded incorrectly from PlayerPrefs");
        }

        ChangeComplexityTooglesState(complexity);

        // Only the saved field's toggle is switched on here; no other toggle is switched off.
        switch(fieldType)
        {
            case PracticeAreaFieldType.Easy1:
                _easy1Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Easy2:
                _easy2Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Easy3:
                _easy3Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Med1:
                _med1Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Med2:
                _med2Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Med3:
                _med3Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Hard1:
                _hard1Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Hard2:
                _hard2Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Hard3:
                _hard3Toggle.isOn = true;
                break;
        }

        // The slider falls back to 150 and the dropdowns to 60 and 220. These are the raw values
        // the user saw; unit conversion happens only in Apply.
        distanceSlider.value = PlayerPrefs.GetFloat(DistanceKey, 150f);
        _minDistance.Value = PlayerPrefs.GetFloat(MinDistanceKey, DefaultMinDistance);
        _maxDistance.Value = PlayerPrefs.GetFloat(MaxDistanceKey, DefaultMaxDistance);
    }

    /// <summary>
    /// Any value other than the three listed leaves every complexity toggle unchanged.
    /// </summary>
    private void ChangeComplexityTooglesState(FieldComplexity compexity)
    {
        switch(compexity)
        {
            case FieldComplexity.Easy:
                _easyTargetSizeToggle.isOn = true;
                break;
            case FieldComplexity.Medium:
                _mediumTargetSizeToggle.isOn = true;
                break;
            case FieldComplexity.Hard:
                _hardTargetSizeToggle.isOn = true;
                break;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        _settingsContent.SetActive(false);
        _performanceContent.SetActive(false);
    }

    public void Apply()
    {
        FieldComplexity complexity = GetCurrentComplexity();
        PracticeAreaFieldType fieldType = GetCurrentFieldType();

        // In slider mode min and max both take the slider value, so the range collapses to one
        // distance: a slider at 150 sends 150 to 150.
        float minDistance = _isRandomizerActive ? _minDistance.Value : distanceSlider.value;
        float maxDistance = _isRandomizerActive ? _maxDistance.Value : distanceSlider.value;

        // All three distances are saved whatever the mode, so each panel shows its own last values
        // after a switch.
        PlayerPrefs.SetFloat(DistanceKey, distanceSlider.value);
        PlayerPrefs.SetFloat(MinDistanceKey, _minDistance.Value);
        PlayerPrefs.SetFloat(MaxDistanceKey, _maxDistance.Value);

        PlayerPrefs.SetString(FieldComplexityKey, complexity.ToString());
        PlayerPrefs.SetString(SelectedFieldKey, fieldType.ToString());

        // Min and max are ordered here, so dropdowns set to 200 and 80 send 80 to 200. With metric
        // units on, both are converted to yards, while PlayerPrefs keeps the unconverted values.
        PracticeGreenSettings settings = new PracticeGreenSettings
        {
            FieldType = fieldType,
            MinDistance = UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.ConvertToYards(Mathf.Min(minDistance, maxDistance))
                                                                   : Mathf.Min(minDistance, maxDistance),

            MaxDistance = UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.ConvertToYards(Mathf.Max(minDistance, maxDistance))
                                                                   : Mathf.Max(minDistance, maxDistance),

            IsRandomizerActive = _isRandomizerActive
        };

        _controller.ApplyPracticeGreensSettings(settings);

        // Savers are stored after a successful apply, whereas BackClicked returns them instead.
        _practiceArea.GetUISaversContainer.SaveUISavers();
    }

    public void BackClicked()
    {
        _practiceArea.BackButtonClick();
        _practiceArea.GetUISaversContainer.ReturnUISavers();
    }

    /// <summary>
    /// Complexity toggles are checked in the order Easy, Medium, Hard. Within a group the third
    /// field is returned whenever the first two are off, and Easy1 is returned when no complexity
    /// toggle is on.
    /// </summary>
    private PracticeAreaFieldType GetCurrentFieldType()
    {
        if(_easyTargetSizeToggle.isOn)
        {
            return _easy1Toggle.isOn ? PracticeAreaFieldType.Easy1 : _easy2Toggle.isOn ? PracticeAreaFieldType.Easy2 : PracticeAreaFieldType.Easy3;
        }

        if(_mediumTargetSizeToggle.isOn)
        {
            return _med1Toggle.isOn ? PracticeAreaFieldType.Med1 : _med2Toggle.isOn ? PracticeAreaFieldType.Med2 : PracticeAreaFieldType.Med3;
        }

        if(_hardTargetSizeToggle.isOn)
        {
            return _hard1Toggle.isOn ? PracticeAreaFieldType.Hard1 : _hard2Toggle.isOn ? PracticeAreaFieldType.Hard2 : PracticeAreaFieldType.Hard3;
        }

        return PracticeAreaFieldType.Easy1;
    }

    private FieldComplexity GetCurrentComplexity()
    {
        // Falls to Hard whenever neither Easy nor Medium is on, while GetCurrentFieldType falls
        // back to Easy1 in that case.
        return _easyTargetSizeToggle.isOn ? FieldComplexity.Easy : _mediumTargetSizeToggle.isOn ? FieldComplexity.Medium : FieldComplexity.Hard;
    }

    private void OnSwitchModeButtonClick()
    {
        _isRandomizerActive = !_isRandomizerActive;

        // Exactly one of the two distance panels stays visible, and that panel matches the values
        // Apply will read.
        _distanceSliderContent.SetActive(!_isRandomizerActive);
        _randomizerContent.SetActive(_isRandomizerActive);

        _switchModeButtonName.SetLocalizedText(_isRandomizerActive ? SwitchToStandard
            : SwitchToRandomizer);
    }

    public void SettingsClicked()
    {
        // onValueChanged also fires when the toggle turns off, so only the switch to on acts here.
        if(!_settingsToggle.isOn)
        {
            return;
        }

        SetSettingsActive(true);
    }

    public void PerformanceClicked()
    {
        if(!_performanceToggle.isOn)
        {
            return;
        }

        // A logged-out user who turns on the performance toggle still sees the settings content.
        if(!LoginManager.IsUserLoggedIn)
        {
            return;
        }

        UpdatePerformance();
        SetSettingsActive(false);
    }

    private void SetSettingsActive(bool status)
    {
        _settingsContent.SetActive(status);
        // _performanceContent is already a GameObject, so .gameObject here returns the same
        // object.
        _performanceContent.gameObject.SetActive(!status);
    }

    private void UpdatePerformance()
    {
        List<PerformanceData> four = _controller.GetPerfomanceList();

        // Fills the localized practice format string with today's date, written as weekday, short
        // month and day in the current culture.
        string date = string.Format(LocalizationManager.GetLocalizedString("Practice_Practice"), DateTime.Now.ToString("dddd, MMM dd", LocalizationManager.CurrentCultureInfo));
        // Requires a PerformanceView component on _performanceContent.
        _performanceContent.GetComponent<PerformanceView>().UpdatePerformance(four, date);
    }
}
