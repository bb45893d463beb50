/*
 * Init ties the screen to the grass model, weather manager and camera service, and it must run
 * before the setters or Apply methods are used, because they call those services. It first fills
 * the dropdowns from enum names. It then restores saved values with the WithoutNotify setters, so
 * loading neither re-saves a value nor raises an event. Only then are listeners attached. Last, it
 * applies the centre line, camera and wind once, so the scene matches what was restored. Later
 * changes, from the player or from setters that go through isOn, are saved under KeyPrefix keys
 * and pushed to the services.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game settings screen. The player's choices are kept in PlayerPrefs and applied as they
/// change: handedness (also sent to the device), main distance (total or carry), spin shown as
/// axis and total spin, the centre line, the dispersion circles and their distance, how many
/// tracers are drawn, the camera, the wind and a super-soft ground. Game modes may override
/// handedness, distance, centre line and ground for their own play.
/// </summary>
public class GameSettings : UIScreen
{
    /// <summary>
    /// Every PlayerPrefs key is this prefix plus a setting name, e.g. "GameSettings.Tracers".
    /// </summary>
    private const string KeyPrefix = "GameSettings.";

    [SerializeField]
    private Toggle _leftyToggle;
    [SerializeField]
    private Toggle _totalDistanceToggle;
    [SerializeField]
    private Toggle _spinAxisToggle;
    [SerializeField]
    private Toggle _centerlineToggle;
    [SerializeField]
    private Toggle _dispersionCirclesToggle;
    [SerializeField]
    private Toggle _dispersionTotalToggle;
    [SerializeField]
    private Toggle _superSoftGroundToggle;
    [SerializeField]
    private Dropdown _tracerDropdown;
    [SerializeField]
    private Dropdown _cameraDropdown;
    [SerializeField]
    private Dropdown _windDirectionDropdown;
    [SerializeField]
    private Slider _windSpeedSlider;
    [SerializeField]
    private GameObject _centerLine;

    /// <summary>
    /// Stored by Init; null until then.
    /// </summary>
    private GrassModel _grassModel;
    private WeatherManager _weatherManager;
    private CameraService _cameraService;

    /// <summary>
    /// Raised with IsTotalDistance when the main distance setting changes.
    /// </summary>
    public event Action<bool> OnMainDistanceSettingChanged;

    /// <summary>
    /// Called when the dispersion circles or their distance setting change.
    /// </summary>
    public Action OnDispersionDistanceSettingChanged { get; set; }

    /// <summary>
    /// These read the toggles as shown, which can include a centre line state that EnableCenterline
    /// set without saving.
    /// </summary>
    public bool IsHandnessLefty => _leftyToggle.isOn;
    public bool IsTotalDistance => _totalDistanceToggle.isOn;
    public bool IsSpinAxisActive => _spinAxisToggle.isOn;
    public bool IsCenterlineEnabled => _centerlineToggle.isOn;
    public bool DispersionCirclesEnabled => _dispersionCirclesToggle.isOn;
    public bool IsDispersionDistanceTotal => _dispersionTotalToggle.isOn;
    /// <summary>
    /// The dropdown index is cast straight to the enum, so this assumes the enum's values run 0, 1,
    /// 2… in the order FillOptions listed their names.
    /// </summary>
    public TracerManager.TRACER_AMOUNT TracerAmount => (TracerManager.TRACER_AMOUNT)_tracerDropdown.value;

    public void Init(GameTypeModel gameTypeModel, GameModel gameModel, GrassModel grassModel, WeatherManager weatherManager, CameraService cameraService, GameUIHolder gameUiHolder)
    {
        _grassModel = grassModel;
        _weatherManager = weatherManager;
        _cameraService = cameraService;

        FillOptions<TracerManager.TRACER_AMOUNT>(_tracerDropdown);
        FillOptions<CGolfCamera.CAMERA_BEHAVIOR>(_cameraDropdown);
        FillOptions<WeatherManager.WindDirection>(_windDirectionDropdown);
        // Wind speed is kept to 0–30; ApplyWind hands the slider value over as mph.
        _windSpeedSlider.minValue = 0f;
        _windSpeedSlider.maxValue = 30f;

        // Handedness comes from the application data, not PlayerPrefs, and is set without notify,
        // so startup does not send it to the device again.
        _leftyToggle.SetIsOnWithoutNotify(Controllers.ApplicationDataManager.GetPlayerHandednessIsLefty());
        Load(_totalDistanceToggle, "TotalDistance", true);
        Load(_spinAxisToggle, "SpinAxis", false);
        Load(_centerlineToggle, "Centerline", true);
        Load(_dispersionCirclesToggle, "DispersionCircles", true);
        Load(_dispersionTotalToggle, "DispersionTotal", false);
        // A missing key falls back to the default given here; the stored ints are option indexes.
        _tracerDropdown.SetValueWithoutNotify(PlayerPrefs.GetInt(KeyPrefix + "Tracers", (int)TracerManager.TRACER_AMOUNT.ONE));
        _cameraDropdown.SetValueWithoutNotify(PlayerPrefs.GetInt(KeyPrefix + "Camera", (int)CGolfCamera.CAMERA_BEHAVIOR.CAMERA_FOLLOW_BEHIND_BALL));
        _windDirectionDropdown.SetValueWithoutNotify(PlayerPrefs.GetInt(KeyPrefix + "WindDirection", (int)WeatherManager.WindDirection.NONE));
        _windSpeedSlider.SetValueWithoutNotify(PlayerPrefs.GetFloat(KeyPrefix + "WindSpeed", 0f));
        // Super-soft ground is not saved: the toggle mirrors whether the grass model currently
        // holds the green grass type.
        _superSoftGroundToggle.SetIsOnWithoutNotify(_grassModel.CurrentGrassType == GrassModel.GrassType.GRASS_TYPE_GREEN);

        // Listeners are added only after loading, so the restored values trigger no saves or
        // events.
        _leftyToggle.onValueChanged.AddListener(ApplyHandedness);
        _totalDistanceToggle.onValueChanged.AddListener(isOn =>
        {
            Save("TotalDistance", isOn);
            OnMainDistanceSettingChanged?.Invoke(isOn);
        });
        _spinAxisToggle.onValueChanged.AddListener(isOn => Save("SpinAxis", isOn));
        _centerlineToggle.onValueChanged.AddListener(isOn =>
        {
            Save("Centerline", isOn);
            _centerLine.SetActive(isOn);
        });
        _dispersionCirclesToggle.onValueChanged.AddListener(isOn =>
        {
            Save("DispersionCircles", isOn);
            OnDispersionDistanceSettingChanged?.Invoke();
        });
        _dispersionTotalToggle.onValueChanged.AddListener(isOn =>
        {
            Save("DispersionTotal", isOn);
            OnDispersionDistanceSettingChanged?.Invoke();
        });
        _tracerDropdown.onValueChanged.AddListener(value => PlayerPrefs.SetInt(KeyPrefix + "Tracers", value));
        _cameraDropdown.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt(KeyPrefix + "Camera", value);
            ApplyCamera();
        });
        _windDirectionDropdown.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt(KeyPrefix + "WindDirection", value);
            ApplyWind();
        });
        _windSpeedSlider.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetFloat(KeyPrefix + "WindSpeed", value);
            ApplyWind();
        });
        // Turning the toggle off returns the grass model to its default type, not to the type it
        // held before.
        _superSoftGroundToggle.onValueChanged.AddListener(isOn =>
            _grassModel.CurrentGrassType = isOn ? GrassModel.GrassType.GRASS_TYPE_GREEN : _grassModel.DefaultGrassType);

        // Applied once here because the loads above did not notify any listener.
        _centerLine.SetActive(IsCenterlineEnabled);
        ApplyCamera();
        ApplyWind();
    }

    /// <summary>
    /// The game is closing: a super-soft ground a game mode set is given back to the range.
    /// </summary>
    public void OnGameShutDown()
    {
        // Clears the toggle without notify and puts back the grass model's default type.
        SetGroundConditionSuperSoft(false, _grassModel.DefaultGrassType);
    }

    public void UpdateHandnessValue(bool isLefty)
    {
        // Setting isOn fires the listener only when the value actually changes, and that saves
        // handedness to the application data and sends it to the security service.
        _leftyToggle.isOn = isLefty;
    }

    public void SetGroundConditionSuperSoft(bool isSuperSoft, GrassModel.GrassType grassType)
    {
        // Without notify, so the listener cannot replace the grass type passed here; e.g. (true,
        // X) shows the toggle on while the grass is X.
        _superSoftGroundToggle.SetIsOnWithoutNotify(isSuperSoft);
        _grassModel.CurrentGrassType = grassType;
    }

    public void SetDistanceToTotal(bool isTotal)
    {
        // Goes through the listener, so a real change saves TotalDistance and raises
        // OnMainDistanceSettingChanged.
        _totalDistanceToggle.isOn = isTotal;
    }

    /// <summary>
    /// A disabled centre line is off and cannot be switched on; enabling it again sets it to isOn.
    /// </summary>
    public void EnableCenterline(bool isEnabled, bool isOn = false)
    {
        _centerlineToggle.interactable = isEnabled;
        // Not saved, so the next Init restores the player's stored choice; e.g.
        // EnableCenterline(true) without isOn leaves the line off.
        _centerlineToggle.SetIsOnWithoutNotify(isEnabled && isOn);
        _centerLine.SetActive(IsCenterlineEnabled);
    }

    private void ApplyHandedness(bool isLefty)
    {
        Controllers.ApplicationDataManager.SetUserHandednessFromRegistration(isLefty);
        // With no security service instance, only the application data is updated.
        Security.SecurityWrapperService.Instance?.SetHandedness(isLefty);
    }

    private void ApplyCamera()
    {
        _cameraService.ChangeCameraMode((CGolfCamera.CAMERA_BEHAVIOR)_cameraDropdown.value, false);
    }

    private void ApplyWind()
    {
        _weatherManager.Direction = (WeatherManager.WindDirection)_windDirectionDropdown.value;
        _weatherManager.WindSpeedMph = _windSpeedSlider.value;
    }

    private static void FillOptions<T>(Dropdown dropdown) where T : Enum
    {
        dropdown.ClearOptions();
        // Enum.GetNames lists the names in value order, so option index i is the i-th enum value.
        dropdown.AddOptions(Enum.GetNames(typeof(T)).ToList());
    }

    private static void Load(Toggle toggle, string key, bool defaultValue)
    {
        // Stored as 1 or 0; any other stored int reads as off.
        toggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt(KeyPrefix + key, defaultValue ? 1 : 0) == 1);
    }

    private static void Save(string key, bool isOn)
    {
        PlayerPrefs.SetInt(KeyPrefix + key, isOn ? 1 : 0);
    }
}
