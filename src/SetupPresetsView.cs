/*
 * Lets the user pick presets from a dropdown, save under a new or existing name, and delete them,
 * with an optional randomizer entry that swaps in min/max distance controls. Init fills the
 * dropdown with localized built-in presets first, then the randomizer entry, then user presets.
 * _localizedOptsMap turns displayed built-in names back into their keys before they reach
 * callbacks or checks. The owner makes the decisions through the Func and Action fields: the
 * add/change callbacks decide whether a save succeeds, CanDeleteCheck and CanUseNameCheck gate the
 * buttons, and OnPresetSelected and OnGenerate report choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SetupPresetsView : MonoBehaviour
{
    private const string DeleteConfirmationTemplate = "GameImprovement_DeleteConfirmation";
    private const string RandomizerOptionKey = "GameImprovement_Randomizer";
    /// <summary>
    /// Both distance dropdowns share the 10 to 350 range; the min one starts at 10 and the max one
    /// at 350.
    /// </summary>
    private const int MinYardageValue = 10;
    private const int MaxYardageValue = 350;
    
    [SerializeField]
    private GameObject _mainContent;
    [SerializeField]
    private GameObject _editContent;
    [SerializeField]
    private GameObject _mainButtonsPanel;
    [SerializeField]
    private GameObject _randomizerButtonsPanel;
    [SerializeField]
    private ConfirmPopup _confirmPopup;

    [Header("Main Content")]
    [SerializeField]
    private Dropdown _presetDropdown;
    [SerializeField]
    private Button _deletePresetButton;
    [SerializeField]
    private Button _savePresetButton;
 
    [Header("Edit Content")]
    [SerializeField]
    private InputField _presetNameInput;
    [SerializeField]
    private Button _cancelButton;
    [SerializeField]
    private Button _saveButton;

    [Header("Randomizer Content")] 
    [SerializeField]
    private DistanceSelectionDropdown _minDistance;
    [SerializeField]
    private DistanceSelectionDropdown _maxDistance;
    [SerializeField]
    private Button _generateButton;

    public Func<string, bool> OnPresetAdded;
    public Func<string, bool> OnPresetChanged;
    public Action<string> OnPresetDeleted;
    public Action<string> OnPresetSelected;
    public Action<int, int> OnGenerate;

    /// <summary>
    /// Both are invoked without a null check, so they must be assigned before they are reached, and
    /// Start already calls CanUseNameCheck.
    /// </summary>
    public Func<string, bool> CanDeleteCheck;
    public Func<string, bool> CanUseNameCheck;
    
    public bool IsInited { get; private set; }
    
    /// <summary>
    /// Maps the localized display text of built-in presets to their localization keys; user presets
    /// are not added.
    /// </summary>
    Dictionary<string, string> _localizedOptsMap = new Dictionary<string, string>();
    
    private void Start()
    {
        _deletePresetButton.onClick.AddListener(OnDeletePresetClick);
        _savePresetButton.onClick.AddListener(OnSavePresetClick);
        _cancelButton.onClick.AddListener(OnCancelClick);
        _saveButton.onClick.AddListener(OnSaveClick);
        if (_generateButton != null)
        {
            _generateButton.onClick.AddListener(OnGenerateClick);
        }
        
        _presetNameInput.onValueChanged.AddListener(OnPresetNameInputChanged);
        // Sets the save button's state for the initial text before any edit happens.
        OnPresetNameInputChanged(_presetNameInput.text);
    }

    /// <summary>
    /// The order fixes the indexes: built-ins start at 0, the randomizer entry (if enabled) follows
    /// them, then user presets. OnActivePresetChanged(0) is called directly because the listener is
    /// attached only at the end.
    /// </summary>
    public void Init(List<string> dalviRelPresets, List<string> userPresets, bool enableRandomizer = false)
    {
        _presetDropdown.ClearOptions();
        _presetDropdown.AddOptions(GetLocalizedOptions(dalviRelPresets));
        _presetDropdown.value = 0;
        OnActivePresetChanged(0);
        
        if (enableRandomizer)
        {
            _presetDropdown.options.Add(new Dropdown.OptionData(LocalizationManager.GetLocalizedString(RandomizerOptionKey)));
            _minDistance.Setup(MinYardageValue, MinYardageValue, MaxYardageValue);
            _maxDistance.Setup(MaxYardageValue, MinYardageValue, MaxYardageValue);
        }
        
        _presetDropdown.options.AddRange(userPresets.Select(p => new Dropdown.OptionData(p)));

        // Each Init attaches another listener, and GetLocalizedOptions uses Dictionary.Add, so a
        // second Init with the same built-ins throws.
        _presetDropdown.onValueChanged.AddListener(OnActivePresetChanged);

        IsInited = true;
    }

    public void ResetView()
    {
        _mainContent.SetActive(true);
        _editContent.SetActive(false);
        _presetDropdown.value = 0;
        _confirmPopup.Hide();
    }

    public void SetDefaultOption()
    {
        // Setting Dropdown.value to its current value raises no change event, so in that case the
        // handler is called directly.
        if (_presetDropdown.value == 0)
        {
            OnActivePresetChanged(0);
        }
        else
        {
            _presetDropdown.value = 0;
        }
    }

    /// <summary>
    /// Compares the localized form of preset with each option's text and selects the first match;
    /// returns false when none matches.
    /// </summary>
    public bool SetPreset(string preset)
    {
        for (int i = 0; i < _presetDropdown.options.Count; i++)
        {
            if (_presetDropdown.options[i].text == LocalizationManager.GetLocalizedString(preset))
            {
                _presetDropdown.value = i;
                return true;
            }
        }

        return false;
    }

    public void BlockView(bool block)
    {
        _mainContent.SetActive(true);
        _editContent.SetActive(false);

        _presetDropdown.interactable = !block;
        _savePresetButton.interactable = !block;
        // Delete stays off while blocked and otherwise follows CanDeleteSelected.
        _deletePresetButton.interactable = !block && CanDeleteSelected();
    }

    private bool CanDeleteSelected()
    {
        // Index 0 is never deletable.
        if (_presetDropdown.value == 0)
        {
            return false;
        }

        string preset = _presetDropdown.options[_presetDropdown.value].text;
        if (_localizedOptsMap.ContainsKey(preset))
        {
            preset = _localizedOptsMap[preset];
        }

        return CanDeleteCheck.Invoke(preset);
    }

    List<string> GetLocalizedOptions(List<string> locKeys)
    {
        List<string> result = locKeys.Select(key => LocalizationManager.GetLocalizedString(key)).ToList();
        for (int i = 0; i < result.Count; i++)
        {
            // Pairs each localized text with its key by position; Dictionary.Add throws if two
            // keys localize to the same text.
            _localizedOptsMap.Add(result[i],locKeys[i]);
        }

        return result;
    }
    
    private void OnSavePresetClick()
    {
        string currentPreset = _presetDropdown.options[_presetDropdown.value].text;
        _presetNameInput.text = currentPreset;
        _presetNameInput.Select();

        _mainContent.SetActive(false);
        _editContent.SetActive(true);
    }

    private void OnDeletePresetClick()
    {
        // The displayed text is what the confirmation shows and what OnPresetDeleted receives,
        // without mapping back to a key.
        string selectedPreset = _presetDropdown.options[_presetDropdown.value].text;
        if (string.IsNullOrEmpty(selectedPreset))
        {
            return;
        }

        _confirmPopup.Init(
            string.Format(LocalizationManager.GetLocalizedString(DeleteConfirmationTemplate), selectedPreset),
            () =>
            {
                // Runs only on confirmation: it removes the option and falls back to index 0
                // before notifying the owner.
                _presetDropdown.options.RemoveAt(_presetDropdown.value);
                _presetDropdown.value = 0;
                OnPresetDeleted?.Invoke(selectedPreset);
            });
        ScreenController.Instance.ShowScreen<ConfirmPopup>(false, ShowScreenMode.Push, _confirmPopup.NameOfScreen);
    }

    private void OnSaveClick()
    {
        string presetName = _presetNameInput.text;
        // An existing option with the same text means an overwrite through OnPresetChanged;
        // otherwise OnPresetAdded decides. A null callback leaves canUsePresetName null, which
        // counts as refusal.
        var reservedName = _presetDropdown.options.FirstOrDefault(opt => opt.text.Equals(presetName));
        bool? canUsePresetName;
        if (reservedName != null)
        {
            canUsePresetName = OnPresetChanged?.Invoke(presetName);
        }
        else
        {
            canUsePresetName = OnPresetAdded?.Invoke(presetName);
            if (canUsePresetName.HasValue && canUsePresetName.Value)
            {
                // A new preset is inserted at index 1 and selected. If 1 was already selected, the
                // value setter would raise no event, so the shown value is refreshed and the
                // handler is called by hand.
                _presetDropdown.options.Insert(1, new Dropdown.OptionData(presetName));
                if (_presetDropdown.value == 1)
                {
                    _presetDropdown.RefreshShownValue();
                    OnActivePresetChanged(1);
                }
                else
                {
                    _presetDropdown.value = 1;
                }
            }
        }

        // The edit panel closes only when the name is accepted; after a refusal it stays open for
        // another try.
        if (canUsePresetName.HasValue && canUsePresetName.Value)
        {
            OnCancelClick();
        }
    }

    private void OnCancelClick()
    {
        _mainContent.SetActive(true);
        _editContent.SetActive(false);
    }

    private void OnGenerateClick()
    {
        // The selected distances are cast to int and reported as min, then max.
        int min = (int)_minDistance.Value;
        int max = (int)_maxDistance.Value;
        OnGenerate?.Invoke(min, max);
    }

    private void OnActivePresetChanged(int index)
    {
        // Reads the text from the dropdown's current value; index only decides the delete button.
        // The randomizer entry is recognized by its localized label and returns early, so
        // OnPresetSelected is not raised and the delete button keeps its state.
        string currentPreset = _presetDropdown.options[_presetDropdown.value].text;
 
        bool randomizerSelected = currentPreset == LocalizationManager.GetLocalizedString(RandomizerOptionKey);
        if (_mainButtonsPanel != null)
        {
            _mainButtonsPanel.SetActive(!randomizerSelected);
        }
        
        if (_randomizerButtonsPanel != null)
        {
            _randomizerButtonsPanel.SetActive(randomizerSelected);
        }
        
        if (randomizerSelected)
        {
            return;
        }

        if (_localizedOptsMap.ContainsKey(currentPreset))
        {
            currentPreset = _localizedOptsMap[currentPreset];
        }
        
        OnPresetSelected?.Invoke(currentPreset);
        if (index == 0)
        {
            _deletePresetButton.interactable = false;
        }
        else
        {
            _deletePresetButton.interactable = CanDeleteCheck.Invoke(currentPreset);
        }
    }

    private void OnPresetNameInputChanged(string val)
    {
        // Built-in display names are turned back into keys before CanUseNameCheck, and the
        // randomizer label can never be saved as a name.
        if (_localizedOptsMap.ContainsKey(val))
        {
            val = _localizedOptsMap[val];
        }
        
        _saveButton.interactable = val != LocalizationManager.GetLocalizedString(RandomizerOptionKey) &&
                                   CanUseNameCheck.Invoke(val);
    }
}
