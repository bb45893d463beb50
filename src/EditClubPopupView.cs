/*
 * Popup for editing a club that is already in a bag. The club name is fixed, while the brand,
 * chosen from the dropdown or typed as a custom entry, and the model can change. InitShow fills
 * the controls from the club and disables deletion for clubs that occupy main bag cells. Save and
 * delete report back through OnClubWasEdited and OnClubWasDeleted and close the popup. Button
 * listeners are added on enable and removed on disable, so they are registered once per opening.
 */
using Data;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Modified;
using Dropdown = UnityEngine.UI.Dropdown;
using Origin;

public class EditClubPopupView : BagClubPopupBase {
    [SerializeField] private Button _saveEditsButton;
    [SerializeField] private Button _deleteClubButton;
    
    public Action<UserClub, string, string> OnClubWasEdited;
    public Action<UserClub> OnClubWasDeleted;

    private UserClub _club;

    private void OnEnable() {
        _clubNameDropdown.interactable = false;
        _saveEditsButton.onClick.AddListener(OnSaveEditsClick);
        _deleteClubButton.onClick.AddListener(OnDeleteClubClick);
    }

    public override void Show() {
        gameObject.SetActive(true);
    }

    public override void Hide() {
        gameObject.SetActive(false);
    }

    public void InitShow(UserClub club, UserBag bag) {
        if (club == null) return;

        _club = club;
        // FindIndex gives -1 when the club name is not among the options.
        _clubNameDropdown.value = _clubNameDropdown.options.FindIndex(op => op.text.Equals(club.ClubName));
        var i = _clubBrandDropdown.options.FindIndex(op => op.text.Equals(club.Brand));
        // An unknown, non-empty brand selects the last option, which is treated as the
        // custom-entry slot, and places the text in the free input. An empty unknown brand leaves
        // the index at -1.
        if (i < 0 && !string.IsNullOrEmpty(club.Brand)) {
            i = _clubBrandDropdown.options.Count - 1;
            _clubBrandInput.text = club.Brand;
        }

        _clubBrandDropdown.value = i;
        AssignSelectedModelValue(club);

        // Clubs in cells up to 14 count as main bag clubs and cannot be deleted from here.
        bool isClubMainInBag = bag.Clubs.Any(c => c.Club == club && c.cellNum <= 14);
        _deleteClubButton.interactable = !isClubMainInBag;
    }

    protected override void SetUiAvailable() {
        _saveEditsButton.interactable = !CheckIfClubAvailableOrWrongInput();
    }

    private void AssignSelectedModelValue(UserClub club) {
        // The flag brackets the assignment so that change handlers checking it ignore this
        // programmatic update.
        _ignoreChangeEvent = true;
        _clubModelInput.text = club.Model;
        _ignoreChangeEvent = false;
    }

    private void OnDeleteClubClick() {
        OnClubWasDeleted?.Invoke(_club);
        Hide();
    }

    private void OnSaveEditsClick() {
        // The last dropdown option means a custom brand, so its text is taken from the input
        // field.
        var brand = _clubBrandDropdown.value == _clubBrandDropdown.options.Count - 1
            ? _clubBrandInput.text
            : _clubBrandDropdown.options[_clubBrandDropdown.value].text;
        
        var model = _clubModelInput.text;
        
        OnClubWasEdited?.Invoke(_club, brand, model);
        Hide();
    }
    
    protected override void OnDisable() {
        base.OnDisable();
        _saveEditsButton.onClick.RemoveListener(OnSaveEditsClick);
        _deleteClubButton.onClick.RemoveListener(OnDeleteClubClick);
    }

    public override void CheckIfBrandWasChanged(string val) {
        if (val != _selectedClubBrand) {
            _selectedClubBrand = val;
        }
    }
}
