/*
 * Popup for adding a club to the bag. It reuses the dropdown and input logic of BagClubPopupBase
 * and enables its add button only while the base check reports the entered club as new and valid.
 * On click it turns the current selections into a ClubInfo and passes it to OnClubAdded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Origin
{
    public class AddClubPopupView : BagClubPopupBase
    {
        [SerializeField] private Button _addClubButton;
        public Action<ClubInfo> OnClubAdded;

        /// <summary>
        /// The click listener is added here and removed in OnDisable, so enabling the popup again
        /// never stacks a second handler.
        /// </summary>
        private void OnEnable()
        {
            _addClubButton.onClick.AddListener(OnAddButtonClick);
        }

        public override void Show()
        {
            gameObject.SetActive(true);
            // Index 0 in both dropdowns is the localized "None" entry, which
            // CheckIfClubAvailableOrWrongInput treats as incomplete input.
            _clubNameDropdown.value = 0;
            _clubBrandDropdown.value = 0;
            _clubModelInput.text = "";
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
        }

        protected override void SetUiAvailable()
        {
            _addClubButton.interactable = !CheckIfClubAvailableOrWrongInput();
        }

        private void OnAddButtonClick()
        {
            var clubName = _clubNameDropdown.options[_clubNameDropdown.value].text;
            var clubBrand = _clubBrandDropdown.options[_clubBrandDropdown.value].text;
            // The last brand option is the freeform entry, so the typed brand replaces its
            // caption.
            if (_clubBrandDropdown.value == _clubBrandDropdown.options.Count - 1)
            {
                clubBrand = _clubBrandInput.text;
            }
            var clubModel = _clubModelInput.text;
            var clubInfo = Club.GetClubInfoByName(clubName);
            // The catalog info for the chosen name is copied, and only brand and model are
            // overwritten on the copy.
            var userClubInfo = new ClubInfo(clubInfo);
                userClubInfo.ClubBrand = clubBrand;
                userClubInfo.ClubModel = clubModel;
                OnClubAdded?.Invoke(userClubInfo);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _addClubButton.onClick.RemoveListener(OnAddButtonClick);
        }

        /// <summary>
        /// Unlike the base version, a brand change here only records the brand and leaves the typed
        /// model as it is.
        /// </summary>
        public override void CheckIfBrandWasChanged(string val)
        {
            if (val != _selectedClubBrand)
            {
                _selectedClubBrand = val;
            }
        }
    }
}
