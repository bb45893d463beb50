/*
 * Setup screen for a wedge matrix session: it fills count dropdowns, loads one built-in preset
 * plus user presets into a presets view, and turns the selected clubs and swing types into point
 * setups. Apply checks that no club or swing type is repeated among the active popups, hides the
 * screen, and calls either the update or the completion callback, then locks the controls until
 * Reinit. User presets are saved to the logged-in user's settings or, with no login, as JSON in
 * PlayerPrefs. Init runs only once until Deinit removes its listeners and clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WedgeMatrixSetupView : UIScreen
{
    /// <summary>
    /// Each list starts at 3 (or 1), so a dropdown index is the shown number minus that start; for
    /// example, index 2 is "5".
    /// </summary>
    private readonly List<string> ShotsPerTargetItems = new List<string> { "3", "4", "5", "6", "7", "8", "9", "10" };
    private readonly List<string> BestShotsSelectedItems = new List<string> { "3", "4", "5", "6", "7", "8", "9", "10" };
    private readonly List<string> NumberOfClubsItems = new List<string> { "1", "2", "3", "4"};
    private readonly List<string> NumberOfSwingTypesItems = new List<string> { "1", "2", "3", "4" };

    /// <summary>
    /// These two are option indices, not counts: index 2 of the shot lists reads "5".
    /// </summary>
    private int ShotsPerPointDefault = 2;
    private int BestShotsSelectedDefault = 2;
    private bool IsLeftyDefault = false;
    private bool IsTotalDefault = true;
    /// <summary>
    /// Unique ids of the four default wedges, looked up by name when the field is initialised.
    /// </summary>
    private readonly List<string> ClubsItemsDefault = new List<string> { Club.GetClubInfoByName("LW").UniqueId, Club.GetClubInfoByName("SW").UniqueId, Club.GetClubInfoByName("GW").UniqueId, Club.GetClubInfoByName("PW").UniqueId };

    [SerializeField] private UnityEngine.UI.Button _resetButton;
    [SerializeField] private UnityEngine.UI.Button _applyButton;
    [SerializeField] private ClubSelectionDropdown[] _clubsPopups;
    [SerializeField] private SwingSelectionDropdown[] _swingsPopups;
    [SerializeField] private Dropdown _shotsPerPointPopup;
    [SerializeField] private Dropdown _bestShotsSelectedPopup;
    [SerializeField] private Dropdown _numberOfClubsPopup;
    [SerializeField] private Dropdown _numberOfSwingTypesPopup;
    [SerializeField] private Slider _handnessSlider;
    [SerializeField] private Slider _distanceSlider;
    [SerializeField] SetupPresetsView _presetsView;
    [SerializeField] private UISaversContainer uiSaversContainer;

    /// <summary>
    /// Holds only the default preset; filled once, when the presets view is not yet set up.
    /// </summary>
    private readonly List<WedgeMatrixSetupPreset> _officialDalviRelPresets = new List<WedgeMatrixSetupPreset>();
    private ISetupPresetsCollection<WedgeMatrixSetupPreset> _userPresets;

    /// <summary>
    /// Static, so every instance shares it and the last Init call sets it.
    /// </summary>
    static GameTypeModel _gameTypeModel;
    private GameImprovementModel _gameImprovementModel;
    /// <summary>
    /// Arguments are targets, isLefty and isTotalDistance; the completion callback also takes shots
    /// per point and best shots first.
    /// </summary>
    private Action<List<WedgeMatrixPointSetup>, bool, bool> _onSetupUpdated;
    private Action<int, int, bool, bool, List<WedgeMatrixPointSetup>> _onSetupCompleted;
    private const string NoLoggedInUserPresetsKey = "WM_NoLoggedInUserPresets";

    private bool _inited = false;

    private void Awake()
    {
        _resetButton.onClick.AddListener(OnResetButtonClicked);
        _applyButton.onClick.AddListener(OnApplyButtonClicked);
    }

    public void Init(WedgeMatrixSetupPreset savedSetup, GameImprovementModel gameImprovementModel, GameTypeModel gameTypeModel, Action<List<WedgeMatrixPointSetup>, bool, bool> onSetupUpdated, Action<int, int, bool, bool, List<WedgeMatrixPointSetup>> onSetupCompleted)
    {
        // A second Init before Deinit does nothing, so listeners and preset handlers are not added
        // twice.
        if (_inited)
        {
            return;
        }

        _gameImprovementModel = gameImprovementModel;
        _gameTypeModel = gameTypeModel;
        _onSetupCompleted = onSetupCompleted;
        _onSetupUpdated = onSetupUpdated;

        SignOnPopupEvents();

        // Options must be filled before FillOfficialPresets, which reads the default values out of
        // these dropdowns by index.
        _bestShotsSelectedPopup.ClearOptions();
        _bestShotsSelectedPopup.AddOptions(BestShotsSelectedItems);

        _shotsPerPointPopup.ClearOptions();
        _shotsPerPointPopup.AddOptions(ShotsPerTargetItems);

        _numberOfClubsPopup.ClearOptions();
        _numberOfClubsPopup.AddOptions(NumberOfClubsItems);

        _numberOfSwingTypesPopup.ClearOptions();
        _numberOfSwingTypesPopup.AddOptions(NumberOfSwingTypesItems);

        if (!_presetsView.IsInited)
        {
            FillOfficialPresets();
            InitPresetsView();
        }
        _presetsView.SetDefaultOption();

        if (savedSetup != null)
        {
            // When the presets view does not take the saved name, the view is reset and the saved
            // values are applied straight to the controls.
            if (!_presetsView.SetPreset(savedSetup.PresetName))
            {
                _presetsView.ResetView();
                ApplyPreset(savedSetup);
            }
        }

        foreach (var popup in _clubsPopups)
        {
            popup.Init(_gameTypeModel);
        }

        // Takes a snapshot with the UI savers; the back buttons are wired to ReturnUISavers on the
        // same container.
        uiSaversContainer.SaveUISavers();

        BackButton?.ForEach(b => b.onClick.AddListener(uiSaversContainer.ReturnUISavers));
        _inited = true;
    }

    /// <summary>
    /// Unlocks the controls that Apply locked; club popups are left as they are, since BlockTarget
    /// controls them.
    /// </summary>
    public void Reinit()
    {
        foreach (var _swing in _swingsPopups)
        {
            _swing.SetInteractable(true);
        }
        _shotsPerPointPopup.interactable = true;
        _bestShotsSelectedPopup.interactable = true;
        _numberOfClubsPopup.interactable = true;
        _numberOfSwingTypesPopup.interactable = true;
        _resetButton.interactable = true;
        _presetsView.BlockView(false);
    }

    /// <summary>
    /// Unblocks every club popup and swing popup, drops the popup and back button listeners and
    /// clears _inited, so the next Init runs in full.
    /// </summary>
    public void Deinit()
    {
        for (int i = 0; i < _clubsPopups.Length; i++)
        {
            BlockTarget(i, false);
        }
        foreach (var _swing in _swingsPopups)
        {
            _swing.SetInteractable(true);
        }
        _presetsView.BlockView(false);
        UnsignOnPopupEvents();
        BackButton?.ForEach(b => b.onClick.RemoveListener(uiSaversContainer.ReturnUISavers));
        _inited = false;
    }

    public void BlockTarget(int index, bool blockStatus)
    {
        _clubsPopups[index].SetInteractable(!blockStatus);
    }

    private void SignOnPopupEvents()
    {
        _shotsPerPointPopup.onValueChanged.AddListener(OnShotsPerTargetChanged);
        _numberOfClubsPopup.onValueChanged.AddListener(OnNumberOfClubsChanged);
        _numberOfSwingTypesPopup.onValueChanged.AddListener(OnNumberOfSwingTypesChanged);
    }

    private void UnsignOnPopupEvents()
    {
        _shotsPerPointPopup.onValueChanged.RemoveListener(OnShotsPerTargetChanged);
        _numberOfClubsPopup.onValueChanged.RemoveListener(OnNumberOfClubsChanged);
        _numberOfSwingTypesPopup.onValueChanged.RemoveListener(OnNumberOfSwingTypesChanged);
    }

    private void OnNumberOfSwingTypesChanged(int idx)
    {
        // Example: picking "2" makes swing popups 0 and 1 interactable and disables the rest;
        // errors are cleared on all of them.
        if (int.TryParse(_numberOfSwingTypesPopup.options[idx].text, out int parsedValue))
        {
            for (int i = 0; i < _swingsPopups.Length; i++)
            {
                _swingsPopups[i].SetInteractable(parsedValue > i);
                _swingsPopups[i].ShowError(false);
            }
        }
    }

    private void OnNumberOfClubsChanged(int idx)
    {
        if (int.TryParse(_numberOfClubsPopup.options[idx].text, out int parsedValue))
        {
            for (int i = 0; i < _clubsPopups.Length; i++)
            {
                _clubsPopups[i].SetInteractable(parsedValue > i);
                _clubsPopups[i].ShowError(false);
            }
        }
    }

    private void OnShotsPerTargetChanged(int idx)
    {
        var tmp = new List<string>();
        // The handler ignores idx and reads the dropdown's current value.
        var total = int.Parse(_shotsPerPointPopup.options[_shotsPerPointPopup.value].text);

        // Example: 6 shots gives best-shot options "3" to "6" with "6" selected; because this list
        // also starts at 3, its indices still match BestShotsSelectedItems for any value up to the
        // total.
        for (int i = 3; i <= total; i++)
        {
            tmp.Add(i.ToString());
        }
        _bestShotsSelectedPopup.ClearOptions();
        _bestShotsSelectedPopup.AddOptions(tmp);
        _bestShotsSelectedPopup.value = _bestShotsSelectedPopup.options.Count - 1;
    }

    private List<WedgeMatrixPointSetup> GetCurrentTargetSetups()
    {
        int swingsNumber = int.Parse(_numberOfSwingTypesPopup.options[_numberOfSwingTypesPopup.value].text);
        var swings = new List<SwingTypes>();
        for (int i = 0; i < swingsNumber; i++)
        {
            // Empty swing popups are skipped, so the list can be shorter than the chosen count.
            var value = _swingsPopups[i].SwingType;
            if (value != null)
            {
                swings.Add((SwingTypes)value);
            }
        }

        int targetsNumber = int.Parse(_numberOfClubsPopup.options[_numberOfClubsPopup.value].text);
        var targets = new List<WedgeMatrixPointSetup>(targetsNumber);
        // Builds one point per active club popup; every point gets the same swings list object.
        for (int i = 0; i < targetsNumber; i++)
        {
            var tmp = new WedgeMatrixPointSetup(_clubsPopups[i].ClubInfo, swings);
            targets.Add(tmp);
        }
        return targets;
    }

    private void OnApplyButtonClicked()
    {
        if (!CheckCurrentSetupIsCorrect())
            return;

        var shotsPerPoint = int.Parse(_shotsPerPointPopup.options[_shotsPerPointPopup.value].text);
        var bestShotsSelected = int.Parse(_bestShotsSelectedPopup.options[_bestShotsSelectedPopup.value].text);

        List<WedgeMatrixPointSetup> targets = GetCurrentTargetSetups();

        // The sliders act as two-way switches: handedness at 0 or below means left-handed,
        // distance at 1 or above means total distance.
        bool isLefty = _handnessSlider.value <= 0f;
        bool isTotalDistance = _distanceSlider.value >= 1f;

        Hide();

        // If game data already has points, only the targets and the two flags are sent; otherwise
        // the full setup starts a new session.
        if (_gameImprovementModel.WedgeMatrixGameData?.Points != null)
        {
            _onSetupUpdated.Invoke(targets, isLefty, isTotalDistance);
        }
        else
        {
            _onSetupCompleted.Invoke(shotsPerPoint, bestShotsSelected, isLefty, isTotalDistance, targets);
        }
        // Locks the setup controls after applying; Reinit is what unlocks them.
        foreach (var _swing in _swingsPopups)
        {
            _swing.SetInteractable(false);
        }
        _shotsPerPointPopup.interactable = false;
        _bestShotsSelectedPopup.interactable = false;
        _numberOfClubsPopup.interactable = false;
        _numberOfSwingTypesPopup.interactable = false;
        _resetButton.interactable = false;
        _presetsView.BlockView(true);
        uiSaversContainer.SaveUISavers();
    }

    private void OnResetButtonClicked()
    {
        _presetsView.SetDefaultOption();
        uiSaversContainer.SaveUISavers();
    }

    /// <summary>
    /// Default values are read from the dropdown options at the default indices, so this depends on
    /// Init having filled those options.
    /// </summary>
    private void FillOfficialPresets()
    {
        _officialDalviRelPresets.Add(new WedgeMatrixSetupPreset
        {
            PresetName = "WedgeMatrix_PresetDefault",
            ShotsPerPoint = int.Parse(_shotsPerPointPopup.options[ShotsPerPointDefault].text),
            BestShotsSelected = int.Parse(_bestShotsSelectedPopup.options[BestShotsSelectedDefault].text),
            IsLefty = IsLeftyDefault,
            IsTotal = IsTotalDefault,
            Clubs = new List<string>(ClubsItemsDefault),
            SwingTypeList = new List<SwingTypes>() { SwingTypes.OneQuarter, SwingTypes.Half, SwingTypes.ThreeQuarters, SwingTypes.Full }
        });
    }
    private void InitPresetsView()
    {
        // Logged-in users get presets from their account settings; others get presets loaded from
        // PlayerPrefs.
        _userPresets = LoginManager.IsUserLoggedIn ? LoginManager.CurrentUserData.Settings.WMSettings : LoadNoLoggedInUserSettings();
        var userList = _userPresets.Presets.Select(p => p.PresetName).ToList();
        var officialList = _officialDalviRelPresets.Select(p => p.PresetName).ToList();
        _presetsView.Init(officialList, userList, false);
        _presetsView.OnPresetAdded = OnPresetAddedHandler;
        _presetsView.OnPresetChanged = OnPresetChangedHandler;
        _presetsView.OnPresetDeleted = OnPresetDeletedHandler;
        _presetsView.OnPresetSelected = OnPresetSelectedHandler;
        _presetsView.CanDeleteCheck = CanDeletePreset;
        _presetsView.CanUseNameCheck = CanUseNameCheck;
    }

    private void OnPresetSelectedHandler(string presetName)
    {
        // Built-in presets are checked first, so a built-in name wins; CanUseNameCheck keeps user
        // presets from taking such a name.
        WedgeMatrixSetupPreset selectedPreset = _officialDalviRelPresets.FirstOrDefault(p => p.PresetName == presetName);
        if (selectedPreset != null)
        {
            ApplyPreset(selectedPreset);
            if (LoginManager.IsUserLoggedIn)
            {
                LoginManager.CurrentUserData.Settings.WMSettings.LastGameSettings = selectedPreset;
            }
            SavePresetsChanges();
            return;
        }
        selectedPreset = _userPresets.GetPreset(presetName);
        if (selectedPreset != null)
        {
            ApplyPreset(selectedPreset);
            if (LoginManager.IsUserLoggedIn)
            {
                LoginManager.CurrentUserData.Settings.WMSettings.LastGameSettings = selectedPreset;
            }
            SavePresetsChanges();
        }
    }

    private void OnPresetDeletedHandler(string presetName)
    {
        _userPresets.RemovePreset(presetName);
        SavePresetsChanges();
        _presetsView.SetDefaultOption();
    }

    private bool OnPresetChangedHandler(string presetName)
    {
        // Only an existing user preset is rewritten; an unknown name changes nothing but still
        // returns true, and false is returned only when the current setup has duplicates.
        var preset = _userPresets.GetPreset(presetName);
        if (preset != null)
        {
            if (!CheckCurrentSetupIsCorrect())
            {
                return false;
            }
            var currentSetup = GetCurrentTargetSetups();
            var newPreset = new WedgeMatrixSetupPreset
            {
                PresetName = preset.PresetName,
                ShotsPerPoint = int.Parse(_shotsPerPointPopup.options[_shotsPerPointPopup.value].text),
                BestShotsSelected = int.Parse(_bestShotsSelectedPopup.options[_bestShotsSelectedPopup.value].text),
                IsLefty = _handnessSlider.value <= 0f,
                IsTotal = _distanceSlider.value >= 1f,
                Clubs = currentSetup.Select(s => s.ClubInfo.UniqueId).ToList(),
                SwingTypeList = new List<SwingTypes>(currentSetup[0].SwingTypeList)
            };
            _userPresets.AddPreset(newPreset);
            SavePresetsChanges();
        }
        return true;
    }

    private bool OnPresetAddedHandler(string presetName)
    {
        if (!CheckCurrentSetupIsCorrect())
        {
            return false;
        }
        var currentSetup = GetCurrentTargetSetups();
        var newPreset = new WedgeMatrixSetupPreset
        {
            PresetName = presetName,
            ShotsPerPoint = int.Parse(_shotsPerPointPopup.options[_shotsPerPointPopup.value].text),
            BestShotsSelected = int.Parse(_bestShotsSelectedPopup.options[_bestShotsSelectedPopup.value].text),
            IsLefty = _handnessSlider.value <= 0f,
            IsTotal = _distanceSlider.value >= 1f,
            Clubs = currentSetup.Select(s => s.ClubInfo.UniqueId).ToList(),
            SwingTypeList = currentSetup[0].SwingTypeList
        };
        _userPresets.AddPreset(newPreset);
        SavePresetsChanges();
        return true;
    }

    /// <summary>
    /// Only user presets can be deleted, because built-in ones are not in _userPresets.
    /// </summary>
    private bool CanDeletePreset(string presetName)
    {
        return _userPresets.GetPreset(presetName) != null;
    }

    private bool CanUseNameCheck(string presetName)
    {
        // Empty names are rejected, as is any name used by a built-in preset.
        return !string.IsNullOrEmpty(presetName)
            && _officialDalviRelPresets.FirstOrDefault(p => p.PresetName == presetName) == null;
    }

    private void ApplyPreset(WedgeMatrixSetupPreset preset)
    {
        try
        {
            // Clubs and swings are filled into the popups in list order; a preset with more
            // entries than there are popups throws here and falls through to the catch.
            for (int i = 0; i < preset.Clubs.Count; i++)
            {
                var clubinfo = Club.GetClubInfoFromUniqueId(preset.Clubs[i]);
                _clubsPopups[i].OnClubSelected(clubinfo);
                _clubsPopups[i].SetInteractable(true);
            }
            for (int i = 0; i < preset.SwingTypeList.Count; i++)
            {
                _swingsPopups[i].OnSwingSelected(preset.SwingTypeList[i]);
                _swingsPopups[i].SetInteractable(true);
            }
            // Shots per point is set first, so when its value changes its handler rebuilds the
            // best-shot options before the best-shot index is set.
            _shotsPerPointPopup.value = ShotsPerTargetItems.IndexOf(preset.ShotsPerPoint.ToString());
            _bestShotsSelectedPopup.value = BestShotsSelectedItems.IndexOf(preset.BestShotsSelected.ToString());
            _numberOfClubsPopup.value = NumberOfClubsItems.IndexOf(preset.Clubs.Count.ToString());
            _numberOfSwingTypesPopup.value = NumberOfSwingTypesItems.IndexOf(preset.SwingTypeList.Count.ToString());
            _handnessSlider.value = preset.IsLefty ? 0f : 1f;
            _distanceSlider.value = preset.IsTotal ? 1f : 0f;
        }
        catch (Exception e)
        {
            AppLog.LogException(e);
            // Any error is logged and the view goes back to the default preset.
            OnResetButtonClicked();
        }
    }

    private void SavePresetsChanges()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            LoginManager.UpdateUser();
        }
        else
        {
            // With no login, the presets are stored as JSON under NoLoggedInUserPresetsKey.
            SaveNoLoggedInUserSettings(_userPresets as UserGameImprovementsSettings<WedgeMatrixSetupPreset>);
        }
    }

    private UserGameImprovementsSettings<WedgeMatrixSetupPreset> LoadNoLoggedInUserSettings()
    {
        var settingsValue = PlayerPrefs.GetString(NoLoggedInUserPresetsKey, string.Empty);
        // A missing key or a stored JSON null gives a fresh empty settings object.
        if (string.IsNullOrEmpty(settingsValue))
        {
            return new UserGameImprovementsSettings<WedgeMatrixSetupPreset>();
        }
        var groundSetting = Newtonsoft.Json.JsonConvert.DeserializeObject<UserGameImprovementsSettings<WedgeMatrixSetupPreset>>(settingsValue);
        if (groundSetting == null)
        {
            return new UserGameImprovementsSettings<WedgeMatrixSetupPreset>();
        }
        return groundSetting;
    }

    private void SaveNoLoggedInUserSettings(UserGameImprovementsSettings<WedgeMatrixSetupPreset> settings)
    {
        var jsonValue = Newtonsoft.Json.JsonConvert.SerializeObject(settings);
        PlayerPrefs.SetString(NoLoggedInUserPresetsKey, jsonValue);
    }

    private bool CheckCurrentSetupIsCorrect()
    {
        int clubsCount = int.Parse(_numberOfClubsPopup.options[_numberOfClubsPopup.value].text);
        // Collects club ids that appear more than once among the active popups; example: SW, GW,
        // SW gives [SW], so popups 0 and 2 show errors.
        var clubs = _clubsPopups.SubArray(0, clubsCount).Select(p => p.ClubInfo.UniqueId).GroupBy(c => c).Where(g => g.Count() > 1).Select(y => y.Key).ToList();
        for (int i = 0; i < clubsCount; i++)
        {
            if (clubs.Contains(_clubsPopups[i].ClubInfo.UniqueId))
            {
                _clubsPopups[i].ShowError(true);
            }
        }
        int swingsCount = int.Parse(_numberOfSwingTypesPopup.options[_numberOfSwingTypesPopup.value].text);
        // Two swing popups that both have no value also group together and count as a duplicate.
        var swings = _swingsPopups.SubArray(0, swingsCount).Select(s => s.SwingType).GroupBy(s => s).Where(g => g.Count() > 1).Select(y => y.Key).ToList();
        for (int i = 0; i < swingsCount; i++)
        {
            if (swings.Contains(_swingsPopups[i].SwingType))
            {
                _swingsPopups[i].ShowError(true);
            }
        }

        // Errors are only set here; the count-change handlers clear them.
        return (clubs.Count == 0 && swings.Count == 0);
    }
}
