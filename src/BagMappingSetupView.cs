using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Setup screen of bag mapping, built like WedgeMatrixSetupView: the clubs to map, shots per club,
/// best shots kept, intended gap and gap tolerance (in yards) and handedness, with the official
/// preset and the player's own presets. Apply reports the first setup through OnSetupCompleted and
/// later changes of the clubs through OnSetupUpdated.
/// </summary>
public class BagMappingSetupView : UIScreen
{
    /// <summary>
    /// Shot counts start at "3"; the per-club results table has room for ten shots.
    /// </summary>
    private readonly List<string> ShotsPerPointItems = new List<string> { "3", "4", "5", "6", "7", "8", "9", "10" };
    private readonly List<string> BestShotsSelectedItems = new List<string> { "3", "4", "5", "6", "7", "8", "9", "10" };
    /// <summary>
    /// A gap needs two clubs; the report has room for thirteen.
    /// </summary>
    private readonly List<string> NumberOfClubsItems = new List<string> { "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13" };
    private readonly List<string> IntendedGapItems = new List<string> { "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20" };
    private readonly List<string> GapToleranceItems = new List<string> { "1", "2", "3", "4", "5" };

    private const string OfficialPresetName = "BagMapping_PresetDefault";
    private const string NoLoggedInUserPresetsKey = "BM_NoLoggedInUserPresets";

    [SerializeField] private Button _resetButton;
    [SerializeField] private Button _applyButton;
    [SerializeField] private ClubSelectionDropdown[] _clubsPopups;
    [SerializeField] private Dropdown _shotsPerPointPopup;
    [SerializeField] private Dropdown _bestShotsSelectedPopup;
    [SerializeField] private Dropdown _numberOfClubsPopup;
    [SerializeField] private Dropdown _intendedGapPopup;
    [SerializeField] private Dropdown _gapTolerancePopup;
    [SerializeField] private Slider _handnessSlider;
    [SerializeField] private SetupPresetsView _presetsView;
    [SerializeField] private UISaversContainer _uiSaversContainer;

    private readonly List<BagMappingSetupPreset> _officialDalviRelPresets = new List<BagMappingSetupPreset>();
    private ISetupPresetsCollection<BagMappingSetupPreset> _userPresets;

    private GameImprovementModel _gameImprovementModel;
    private GameTypeModel _gameTypeModel;
    private bool _inited;

    /// <summary>
    /// Shots per point, best shots selected, intended gap, gap tolerance, lefty, clubs.
    /// </summary>
    public Action<int, int, float, float, bool, List<BagMappingPointSetup>> OnSetupCompleted;

    /// <summary>
    /// Clubs, lefty.
    /// </summary>
    public Action<List<BagMappingPointSetup>, bool> OnSetupUpdated;

    private void Awake()
    {
        _resetButton.onClick.AddListener(OnResetButtonClicked);
        _applyButton.onClick.AddListener(OnApplyButtonClicked);
    }

    /// <summary>
    /// Runs once until Deinit. A saved setup that is not one of the listed presets is applied to
    /// the controls directly.
    /// </summary>
    public void Init(BagMappingSetupPreset savedSetup, GameImprovementModel gameImprovementModel, GameTypeModel gameTypeModel)
    {
        if (_inited)
        {
            return;
        }

        _gameImprovementModel = gameImprovementModel;
        _gameTypeModel = gameTypeModel;

        SignOnPopupEvents();

        FillOptions(_shotsPerPointPopup, ShotsPerPointItems);
        FillOptions(_bestShotsSelectedPopup, BestShotsSelectedItems);
        FillOptions(_numberOfClubsPopup, NumberOfClubsItems);
        FillOptions(_intendedGapPopup, IntendedGapItems);
        FillOptions(_gapTolerancePopup, GapToleranceItems);

        // The presets view keeps its state across Init/Deinit, so the official list is filled
        // only once.
        if (!_presetsView.IsInited)
        {
            FillOfficialPresets();
            InitPresetsView();
        }
        _presetsView.SetDefaultOption();

        if (savedSetup != null && !_presetsView.SetPreset(savedSetup.PresetName))
        {
            _presetsView.ResetView();
            ApplyPreset(savedSetup);
        }

        foreach (var popup in _clubsPopups)
        {
            popup.Init(_gameTypeModel);
        }

        _uiSaversContainer.SaveUISavers();
        BackButton?.ForEach(b => b.onClick.AddListener(_uiSaversContainer.ReturnUISavers));
        _inited = true;
    }

    /// <summary>
    /// Unlocks the controls that Apply locked, for a new game.
    /// </summary>
    public void Reinit()
    {
        _shotsPerPointPopup.interactable = true;
        _bestShotsSelectedPopup.interactable = true;
        _numberOfClubsPopup.interactable = true;
        _intendedGapPopup.interactable = true;
        _gapTolerancePopup.interactable = true;
        _resetButton.interactable = true;
        _presetsView.BlockView(false);
    }

    public void Deinit()
    {
        for (int i = 0; i < _clubsPopups.Length; i++)
        {
            BlockTarget(i, false);
        }
        _presetsView.BlockView(false);
        UnsignOnPopupEvents();
        BackButton?.ForEach(b => b.onClick.RemoveListener(_uiSaversContainer.ReturnUISavers));
        _inited = false;
    }

    /// <summary>
    /// Locks or unlocks the club choice of one point, e.g. once its first shot is taken.
    /// </summary>
    public void BlockTarget(int index, bool blockStatus)
    {
        _clubsPopups[index].SetInteractable(!blockStatus);
    }

    private static void FillOptions(Dropdown dropdown, List<string> items)
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(items);
    }

    private void SignOnPopupEvents()
    {
        _shotsPerPointPopup.onValueChanged.AddListener(OnShotsPerPointChanged);
        _numberOfClubsPopup.onValueChanged.AddListener(OnNumberOfClubsChanged);
    }

    private void UnsignOnPopupEvents()
    {
        _shotsPerPointPopup.onValueChanged.RemoveListener(OnShotsPerPointChanged);
        _numberOfClubsPopup.onValueChanged.RemoveListener(OnNumberOfClubsChanged);
    }

    /// <summary>
    /// The first N club dropdowns are enabled, the rest disabled; stale errors are cleared.
    /// </summary>
    private void OnNumberOfClubsChanged(int idx)
    {
        if (int.TryParse(_numberOfClubsPopup.options[idx].text, out int clubsCount))
        {
            for (int i = 0; i < _clubsPopups.Length; i++)
            {
                _clubsPopups[i].SetInteractable(clubsCount > i);
                _clubsPopups[i].ShowError(false);
            }
        }
    }

    /// <summary>
    /// Best-shots options become 3 up to the shots per point, with the last one selected.
    /// </summary>
    private void OnShotsPerPointChanged(int idx)
    {
        var total = int.Parse(_shotsPerPointPopup.options[_shotsPerPointPopup.value].text);
        var items = new List<string>();
        for (int i = 3; i <= total; i++)
        {
            items.Add(i.ToString());
        }
        FillOptions(_bestShotsSelectedPopup, items);
        _bestShotsSelectedPopup.value = _bestShotsSelectedPopup.options.Count - 1;
    }

    private int GetSelectedNumber(Dropdown dropdown)
    {
        return int.Parse(dropdown.options[dropdown.value].text);
    }

    private List<BagMappingPointSetup> GetCurrentPointSetups()
    {
        var clubsCount = GetSelectedNumber(_numberOfClubsPopup);
        var points = new List<BagMappingPointSetup>(clubsCount);
        for (int i = 0; i < clubsCount; i++)
        {
            points.Add(new BagMappingPointSetup(_clubsPopups[i].ClubInfo));
        }
        return points;
    }

    private BagMappingSetupPreset GetCurrentSetup(string presetName)
    {
        return new BagMappingSetupPreset
        {
            PresetName = presetName,
            ShotsPerPoint = GetSelectedNumber(_shotsPerPointPopup),
            BestShotsSelected = GetSelectedNumber(_bestShotsSelectedPopup),
            IsLefty = _handnessSlider.value <= 0f,
            IntendedGap = GetSelectedNumber(_intendedGapPopup),
            GapTolerance = GetSelectedNumber(_gapTolerancePopup),
            Clubs = GetCurrentPointSetups().Select(p => p.ClubInfo.UniqueId).ToList()
        };
    }

    private void OnApplyButtonClicked()
    {
        if (!CheckCurrentSetupIsCorrect())
        {
            return;
        }

        var setup = GetCurrentSetup(string.Empty);
        var points = GetCurrentPointSetups();

        Hide();

        // Once the game has points only the clubs and handedness can change.
        if (_gameImprovementModel.BagMappingGameData?.Points != null)
        {
            OnSetupUpdated?.Invoke(points, setup.IsLefty);
        }
        else
        {
            OnSetupCompleted?.Invoke(setup.ShotsPerPoint, setup.BestShotsSelected, setup.IntendedGap, setup.GapTolerance, setup.IsLefty, points);
        }

        // Locked until Reinit; the club dropdowns are locked one by one through BlockTarget.
        _shotsPerPointPopup.interactable = false;
        _bestShotsSelectedPopup.interactable = false;
        _numberOfClubsPopup.interactable = false;
        _intendedGapPopup.interactable = false;
        _gapTolerancePopup.interactable = false;
        _resetButton.interactable = false;
        _presetsView.BlockView(true);
        _uiSaversContainer.SaveUISavers();
    }

    private void OnResetButtonClicked()
    {
        _presetsView.SetDefaultOption();
        _uiSaversContainer.SaveUISavers();
    }

    private void FillOfficialPresets()
    {
        var preset = BagMappingSetupPreset.GetDefault();
        preset.PresetName = OfficialPresetName;
        _officialDalviRelPresets.Add(preset);
    }

    /// <summary>
    /// A signed-in player's presets live in the account settings, otherwise in PlayerPrefs.
    /// </summary>
    private void InitPresetsView()
    {
        _userPresets = LoginManager.IsUserLoggedIn ? LoginManager.CurrentUserData.Settings.BMSettings : LoadNoLoggedInUserSettings();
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
        var selectedPreset = _officialDalviRelPresets.FirstOrDefault(p => p.PresetName == presetName) ?? _userPresets.GetPreset(presetName);
        if (selectedPreset == null)
        {
            return;
        }

        ApplyPreset(selectedPreset);
        if (LoginManager.IsUserLoggedIn)
        {
            LoginManager.CurrentUserData.Settings.BMSettings.LastGameSettings = selectedPreset;
        }
        SavePresetsChanges();
    }

    private void OnPresetDeletedHandler(string presetName)
    {
        _userPresets.RemovePreset(presetName);
        SavePresetsChanges();
        _presetsView.SetDefaultOption();
    }

    /// <summary>
    /// False only when the current setup is not correct; an unknown name changes nothing.
    /// </summary>
    private bool OnPresetChangedHandler(string presetName)
    {
        var preset = _userPresets.GetPreset(presetName);
        if (preset == null)
        {
            return true;
        }

        if (!CheckCurrentSetupIsCorrect())
        {
            return false;
        }

        _userPresets.AddPreset(GetCurrentSetup(preset.PresetName));
        SavePresetsChanges();
        return true;
    }

    private bool OnPresetAddedHandler(string presetName)
    {
        if (!CheckCurrentSetupIsCorrect())
        {
            return false;
        }

        _userPresets.AddPreset(GetCurrentSetup(presetName));
        SavePresetsChanges();
        return true;
    }

    private bool CanDeletePreset(string presetName)
    {
        return _userPresets.GetPreset(presetName) != null;
    }

    private bool CanUseNameCheck(string presetName)
    {
        return !string.IsNullOrEmpty(presetName)
            && _officialDalviRelPresets.FirstOrDefault(p => p.PresetName == presetName) == null;
    }

    /// <summary>
    /// More clubs than dropdowns, or any other failure, is logged and falls back to the default
    /// preset.
    /// </summary>
    private void ApplyPreset(BagMappingSetupPreset preset)
    {
        try
        {
            for (int i = 0; i < preset.Clubs.Count; i++)
            {
                _clubsPopups[i].OnClubSelected(Club.GetClubInfoFromUniqueId(preset.Clubs[i]));
                _clubsPopups[i].SetInteractable(true);
            }
            // Shots per point first: its change rebuilds the best-shots options.
            _shotsPerPointPopup.value = ShotsPerPointItems.IndexOf(preset.ShotsPerPoint.ToString());
            _bestShotsSelectedPopup.value = BestShotsSelectedItems.IndexOf(preset.BestShotsSelected.ToString());
            _numberOfClubsPopup.value = NumberOfClubsItems.IndexOf(preset.Clubs.Count.ToString());
            _intendedGapPopup.value = IntendedGapItems.IndexOf(Mathf.RoundToInt(preset.IntendedGap).ToString());
            _gapTolerancePopup.value = GapToleranceItems.IndexOf(Mathf.RoundToInt(preset.GapTolerance).ToString());
            _handnessSlider.value = preset.IsLefty ? 0f : 1f;
        }
        catch (Exception e)
        {
            AppLog.LogException(e);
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
            SaveNoLoggedInUserSettings(_userPresets as UserGameImprovementsSettings<BagMappingSetupPreset>);
        }
    }

    private UserGameImprovementsSettings<BagMappingSetupPreset> LoadNoLoggedInUserSettings()
    {
        var settingsValue = PlayerPrefs.GetString(NoLoggedInUserPresetsKey, string.Empty);
        if (string.IsNullOrEmpty(settingsValue))
        {
            return new UserGameImprovementsSettings<BagMappingSetupPreset>();
        }

        return Newtonsoft.Json.JsonConvert.DeserializeObject<UserGameImprovementsSettings<BagMappingSetupPreset>>(settingsValue)
            ?? new UserGameImprovementsSettings<BagMappingSetupPreset>();
    }

    private void SaveNoLoggedInUserSettings(UserGameImprovementsSettings<BagMappingSetupPreset> settings)
    {
        PlayerPrefs.SetString(NoLoggedInUserPresetsKey, Newtonsoft.Json.JsonConvert.SerializeObject(settings));
    }

    /// <summary>
    /// Flags every used dropdown whose club is undefined or chosen twice; the setup is correct
    /// when none is flagged.
    /// </summary>
    private bool CheckCurrentSetupIsCorrect()
    {
        var clubsCount = GetSelectedNumber(_numberOfClubsPopup);
        var usedPopups = _clubsPopups.SubArray(0, clubsCount);
        var duplicates = usedPopups.Select(p => p.ClubInfo.UniqueId).GroupBy(c => c).Where(g => g.Count() > 1).Select(g => g.Key).ToList();

        var isCorrect = true;
        foreach (var popup in usedPopups)
        {
            var isUndefined = popup.ClubInfo.Equals(default(ClubInfo)) || popup.ClubInfo.ClubOrder == ClubNamesOrder.Undefined;
            if (isUndefined || duplicates.Contains(popup.ClubInfo.UniqueId))
            {
                popup.ShowError(true);
                isCorrect = false;
            }
        }

        return isCorrect;
    }
}
