/*
 * Settings panel for the fairways mode. Setup wires the buttons and toggles, Show restores the
 * last complexity tab and field from PlayerPrefs, and Apply reads the toggles and distance slider
 * back into a FairwaysSettings that goes to the practice area controller. The complexity tabs pick
 * which group of field toggles is visible, and the active tab plus its field toggle decide the
 * field type. A second toggle pair switches between the settings content and a performance list
 * filled from the controller. Setup must run before Apply or the performance tab, since both use
 * the stored controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FairwaysSettingsView : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys. Apply and GetSettings write all three, while LoadLastUsedField reads only
    /// the complexity and field keys.
    /// </summary>
    private const string DistanceKey = "FairwaysDistanceSettings";
    private const string FieldComplexityKey = "FairwaysFieldComplexitySettings";
    private const string SelectedFieldKey = "FairwaysSelectedFieldSettings";

    #region Inspector Fields

    [SerializeField] private PracticeAreaSettingsView _practiceArea;
    [SerializeField] private Button _applyButton;
    [SerializeField] private Button _backButton;
    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _noButton;

    [Header("Top Toggles")]
    [SerializeField] private Toggle _settingsToggle;
    [SerializeField] private Toggle _performanceToggle;

    [Header("Field Complexity Toggles")]
    [SerializeField] private Toggle _easyTabToggle;
    [SerializeField] private Toggle _mediumTabToggle;
    [SerializeField] private Toggle _hardTabToggle;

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

    [Header("Distance Slider")]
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

    #endregion

    private IPracticeAreaController _controller;

    #region Initialization

    public void Setup(IPracticeAreaController controller)
    {
        _controller = controller;
        _applyButton.onClick.AddListener(Apply);
        _backButton.onClick.AddListener(BackClicked);
        // Both dialog answers just close the dialog.
        _noButton.onClick.AddListener(() => EnableDialogPanel(false));
        _yesButton.onClick.AddListener(() => EnableDialogPanel(false));

        _performanceToggle.onValueChanged.AddListener(delegate (bool value) {
            PerformanceClicked();
        });
        _settingsToggle.onValueChanged.AddListener(delegate (bool value) {
            SettingsClicked();
        });

        // Each tab shows its own toggle group while on and hides it when turned off, so switching
        // tabs swaps the visible group.
        _easyTabToggle.onValueChanged.AddListener(delegate (bool value) {
            _easyTogglesGroup.SetActive(value);
        });
        _mediumTabToggle.onValueChanged.AddListener(delegate (bool value) {
            _mediumTogglesGroup.SetActive(value);
        });
        _hardTabToggle.onValueChanged.AddListener(delegate (bool value) {
            _hardTogglesGroup.SetActive(value);
        });

        // A second listener on each tab, plus listeners on the 1 and 3 field toggles, keeps the
        // distance slider visibility in step with the selection.
        _easyTabToggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });
        _mediumTabToggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });
        _hardTabToggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });

        _easy1Toggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });
        _easy3Toggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });

        _med1Toggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });
        _med3Toggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });

        _hard1Toggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });
        _hard3Toggle.onValueChanged.AddListener(delegate (bool value) {
            UpdateDistanceSliderVisiblity();
        });
    }
    
    #endregion
    
    #region Show/Hide

    public void Show()
    {
        gameObject.SetActive(true);
        // Setting a toggle to the value it already has fires no change event. The explicit content
        // and slider calls here are therefore needed even when the toggles do not change.
        _settingsToggle.isOn = true;
        _settingsContent.SetActive(true);
        LoadLastUsedField();
        UpdateDistanceSliderVisiblity();
    }

    public void UpdateDistanceSliderVisiblity()
    {
        // The slider's parent object is toggled, not the slider itself. It is shown only when the
        // active tab's 1 or 3 field toggle is on.
        var distanceSliderView = distanceSlider.transform.parent.gameObject;
        distanceSliderView.SetActive(_easyTabToggle.isOn && (_easy1Toggle.isOn || _easy3Toggle.isOn) ||
                                     _mediumTabToggle.isOn && (_med1Toggle.isOn || _med3Toggle.isOn) ||
                                     _hardTabToggle.isOn && (_hard1Toggle.isOn || _hard3Toggle.isOn));
    }

    private void EnableDialogPanel(bool value)
    {
        _dialog.gameObject.SetActive(value);
    }

    private void LoadLastUsedField()
    {
        // These defaults are used when nothing is stored. Enum.Parse throws ArgumentException for
        // a stored name that is not a member of the enum.
        FieldComplexity field = FieldComplexity.Easy;
        PracticeAreaFieldType detailedField = PracticeAreaFieldType.Easy1;

        try
        {
            detailedField = (PracticeAreaFieldType)Enum.Parse(typeof(PracticeAreaFieldType), PlayerPrefs.GetString(SelectedFieldKey, PracticeAreaFieldType.Easy1.ToString()));
            field = (FieldComplexity)Enum.Parse(typeof(FieldComplexity), PlayerPrefs.GetString(FieldComplexityKey, FieldComplexity.Easy.ToString()));
            // The slider is reset to 200 on every load, whatever distance was stored under
            // DistanceKey.
            distanceSlider.value = 200;
        }
        catch (ArgumentException)
        {
            // On this path field is still Easy, since the complexity assignment either failed or
            // never ran. The Easy tab is turned on before the exception propagates to the caller
            // of Show.
            ChangeComplexityTooglesState(field);
            throw new Exception("Target Greens, field loaded incorrectly from PlayerPrefs");
        }
        
        ChangeComplexityTooglesState(field);

        switch (detailedField)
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
    }

    private void ChangeComplexityTooglesState(FieldComplexity compexity)
    {
        switch (compexity)
        {
            case FieldComplexity.Easy:
                _easyTabToggle.isOn = true;
                break;
            case FieldComplexity.Medium:
                _mediumTabToggle.isOn = true;
                break;
            case FieldComplexity.Hard:
                _hardTabToggle.isOn = true;
                break;
        }
    }
    
    /// <summary>
    /// Both contents are hidden so that the next Show starts from the settings content alone.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        _settingsContent.SetActive(false);
        _performanceContent.SetActive(false);
    }
    
    #endregion
    
    #region User interaction
    
    /// <summary>
    /// Returns target, distance, etc. from the ui widgets.
    /// </summary>
    public FairwaysSettings GetSettings()
    {
        // Reads the widgets and writes PlayerPrefs exactly as Apply does, but the settings are
        // only returned, not sent to the controller.
        FieldComplexity currentComplexity = GetCurrentComplexity();
        PracticeAreaFieldType fieldType = GetCurrentFieldType();
        float distance = distanceSlider.value;

        PlayerPrefs.SetFloat(DistanceKey, distance);
        PlayerPrefs.SetString(FieldComplexityKey, currentComplexity.ToString());
        PlayerPrefs.SetString(SelectedFieldKey, fieldType.ToString());
        // The slider value is in display units. With metric enabled it goes through
        // ConvertToYards, otherwise it is taken as is; the controller later multiplies it by
        // YardToMeter.
        var settings = new FairwaysSettings { FieldType = fieldType, Distance = UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.ConvertToYards(distance) : distance };
        return settings;
    }
    
    
    public void Apply()
    {
        FieldComplexity currentComplexity = GetCurrentComplexity();
        PracticeAreaFieldType fieldType = GetCurrentFieldType();
        float distance = distanceSlider.value;

        PlayerPrefs.SetFloat(DistanceKey, distance);
        PlayerPrefs.SetString(FieldComplexityKey, currentComplexity.ToString());
        PlayerPrefs.SetString(SelectedFieldKey, fieldType.ToString());
        FairwaysSettings settings = new FairwaysSettings() {FieldType = fieldType, Distance = UnitsConverter.Instance.IsMetricsEnabled ? UnitsConverter.Instance.ConvertToYards(distance) : distance};
        
        // Apply saves the UI savers on the practice area's container, and BackClicked calls
        // ReturnUISavers on the same container.
        _controller.ApplyFairwaysSettings(settings);
        _practiceArea.GetUISaversContainer.SaveUISavers();
    }

    public void BackClicked()
    {
        _practiceArea.BackButtonClick();
        _practiceArea.GetUISaversContainer.ReturnUISavers();
    }

    private PracticeAreaFieldType GetCurrentFieldType()
    {
        // Within the active tab the first field toggle that is on wins, and the 3 variant is the
        // fallback when neither 1 nor 2 is on. With no tab on, the result is Easy1.
        if(_easyTabToggle.isOn)
        {
            if (_easy1Toggle.isOn)
                return PracticeAreaFieldType.Easy1;
            else if (_easy2Toggle.isOn)
                return PracticeAreaFieldType.Easy2;
            else
                return PracticeAreaFieldType.Easy3;
        }
        else if (_mediumTabToggle.isOn)
        {
            if (_med1Toggle.isOn)
                return PracticeAreaFieldType.Med1;
            else if (_med2Toggle.isOn)
                return PracticeAreaFieldType.Med2;
            else
                return PracticeAreaFieldType.Med3;
        }
        else if (_hardTabToggle.isOn)
        {
            if (_hard1Toggle.isOn)
                return PracticeAreaFieldType.Hard1;
            else if (_hard2Toggle.isOn)
                return PracticeAreaFieldType.Hard2;
            else
                return PracticeAreaFieldType.Hard3;
        }
        return PracticeAreaFieldType.Easy1;
    }

    private FieldComplexity GetCurrentComplexity()
    {
        // With neither Easy nor Medium on, this returns Hard, even when the Hard tab is off too.
        if (_easyTabToggle.isOn)
        {
            return FieldComplexity.Easy;
        }
        else
            return _mediumTabToggle.isOn ? FieldComplexity.Medium : FieldComplexity.Hard; 
    }
    

    public void SettingsClicked()
    {
        if (_settingsToggle.isOn)
        {
            SetSettingsActive(true);
        }
    }

    public void PerformanceClicked()
    {
        if (_performanceToggle.isOn)
        {
            // Without a logged-in user the toggle stays on, but no list is loaded and the settings
            // content stays shown.
            if (!LoginManager.IsUserLoggedIn)
            {
                return;
            }
            UpdatePerformance();
            SetSettingsActive(false);
        }
    }

    private void SetSettingsActive(bool status)
    {
        _settingsContent.SetActive(status);
        // Settings and performance content are always set to opposite states.
        _performanceContent.gameObject.SetActive(!status);
    }
    
    private void UpdatePerformance()
    {
        List<PerformanceData> challengeList = _controller.GetPerfomanceList();
        // The header is the localized Practice_Practice format filled with today's weekday, month
        // and day in the current culture.
        _performanceContent.GetComponent<PerformanceView>().UpdatePerformance(challengeList, String.Format(LocalizationManager.GetLocalizedString("Practice_Practice"), DateTime.Now.ToString("dddd, MMM dd", LocalizationManager.CurrentCultureInfo)));
    }

    #endregion
}
