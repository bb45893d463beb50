/*
 * Shared form logic for popups that pick a club name, brand and model. Init loads the user's
 * clubs, fills both dropdowns and wires their change events, and each change ends in the
 * subclass's SetUiAvailable, which uses CheckIfClubAvailableOrWrongInput to decide whether the
 * form may be submitted. Typing a model shows up to three suggestion buttons taken from known
 * model names, and picking one writes it into the input. In both dropdowns index 0 is a "None"
 * entry, and in the brand dropdown the last index is a freeform entry that reveals a text input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Modified;

namespace Origin
{
    public abstract class BagClubPopupBase : UIScreen
    {
        [SerializeField] protected ModifiedDropdown _clubNameDropdown;
        [SerializeField] protected Dropdown _clubBrandDropdown;
        [SerializeField] protected InputField _clubBrandInput;
        [SerializeField] protected InputField _clubModelInput;
        [SerializeField] private Sprite _clubColorSprite;
        [SerializeField] private GameObject _clubModelVariantPrefab;
        [SerializeField] private Text _clubNameDropdownPlaceholder;
        [SerializeField] private Text _clubBrandDropdownPlacehlder;

        /// <summary>
        /// Model names offered as suggestions, seeded from the user's clubs in Init and extended
        /// through AddClubModelVariant, so it may hold duplicates.
        /// </summary>
        private readonly List<string> _listOfClubModels = new List<string>();

        private IReadOnlyCollection<UserClub> listOfClubs;

        /// <summary>
        /// Accepts letters and digits with at most one space after each, so "T 100" and "T100 "
        /// pass while "T  100", " T100" and the empty string fail.
        /// </summary>
        private Regex clubRegex = new Regex(@"^([a-zA-Z0-9][ ]{0,1})+$");
        protected string _selectedClubBrand;

        /// <summary>
        /// Set while the model text is changed from code, so OnModelValueChanged does not rebuild
        /// suggestions for that change.
        /// </summary>
        protected bool _ignoreChangeEvent;

        private readonly List<GameObject> _variantsObjList = new List<GameObject>();
        protected abstract void SetUiAvailable();

        protected virtual void OnDisable()
        {
            ClearClubModelVariantObjs();
        }

        public void Init(List<UserClub> listOfClubs)
        {
            this.listOfClubs = listOfClubs.AsReadOnly();
            _listOfClubModels.Clear();
            _listOfClubModels.AddRange(listOfClubs.Select(c => c.Model));
            FillClubNamesDropdown();
            FillClubBrandsDropdown();
            // Only the model input's listeners are cleared before adding; the other listeners are
            // added again on each Init call.
            _clubModelInput.onValueChanged.RemoveAllListeners();
            _clubModelInput.onValueChanged.AddListener(OnModelValueChanged);
            _clubNameDropdown.onValueChanged.AddListener(OnClubNameChanged);
            _clubBrandDropdown.onValueChanged.AddListener(OnClubBrandChanged);

            _clubBrandInput.onValueChanged.AddListener(s => { SetUiAvailable(); });
            // Running both handlers once syncs captions, placeholders and the button state with
            // the dropdowns' current values.
            OnClubNameChanged(_clubNameDropdown.value);
            OnClubBrandChanged(_clubBrandDropdown.value);
        }

        public void AddClubModelVariant(string val)
        {
            _listOfClubModels.Add(val);
        }

        private void FillClubNamesDropdown()
        {
            _clubNameDropdown.ClearOptions();
            _clubNameDropdown.options.Add(new ModifiedDropdown.OptionData(LocalizationManager.GetLocalizedString("ClubSelection_None")));
            _clubNameDropdown.AddOptions(
                Club.GetClubNamesForCustomBag().Select(n =>
                {
                    var clubInfo = Club.GetClubInfoByName(n);
                    // A name without catalog info yields default(ClubInfo) and gets a white swatch
                    // instead of its type color.
                    var color = clubInfo.Equals(default(ClubInfo))
                        ? new Color32(255, 255, 255, 255)
                        : Club.GetClubColorByType(clubInfo.ClubType);
                    return new ModifiedDropdown.OptionData(n, _clubColorSprite, color);
                })
                    .ToList());
        }

        private void FillClubBrandsDropdown()
        {
            _clubBrandDropdown.ClearOptions();
            _clubBrandDropdown.options.Add(new Dropdown.OptionData(LocalizationManager.GetLocalizedString("ClubSelection_None")));
            _clubBrandDropdown.AddOptions(Club.GetClubBrands()
                .Select(b => { return new Dropdown.OptionData(b); })
                .ToList());
            // Appended after the catalog brands so the freeform entry is the last index, which the
            // rest of the class tests as options.Count - 1.
            _clubBrandDropdown.options.Add(new Dropdown.OptionData(LocalizationManager.GetLocalizedString("ClubManagement_CustomFreeform")));
        }

        private void OnModelValueChanged(string val)
        {
            if (_ignoreChangeEvent) return;
            if (string.IsNullOrEmpty(val))
            {
                ClearClubModelVariantObjs();
                SetUiAvailable();
                return;
            }

            // Suggestions match the typed text as a case-insensitive prefix but skip exact
            // matches: for models "Apex", "APEX Pro" and "Apex" with input "apex", only "APEX Pro"
            // remains.
            var variants = _listOfClubModels
                .Where(m => !string.IsNullOrEmpty(m) && m.ToUpper() != val.ToUpper() && m.ToUpper().StartsWith(val.ToUpper()))
                .Distinct().ToList();
            SetUiAvailable();
            FillClubModelVariants(variants);
        }

        private void FillClubModelVariants(List<string> variants)
        {
            ClearClubModelVariantObjs();
            // Only the first three suggestions get a button, each cloned from the template prefab
            // under the same parent.
            for (var i = 0; i < Mathf.Min(variants.Count, 3); i++)
            {
                var obj = Instantiate(_clubModelVariantPrefab, _clubModelVariantPrefab.transform.parent);
                var component = obj.GetComponent<ClubModelVariantButton>();
                component.OnClick = OnClubModelVariantClick;
                component.SetButtonText(variants[i]);
                _variantsObjList.Add(obj);
                obj.SetActive(true);
            }
        }

        private void OnClubModelVariantClick(string val)
        {
            // Setting the text fires onValueChanged, so the flag stops this write from showing
            // suggestions for the value just chosen.
            _ignoreChangeEvent = true;
            _clubModelInput.text = val;
            ClearClubModelVariantObjs();
            _ignoreChangeEvent = false;
            SetUiAvailable();
        }

        private void ClearClubModelVariantObjs()
        {
            foreach (var v in _variantsObjList)
            {
                Destroy(v);
            }

            _variantsObjList.Clear();
        }

        private void OnClubBrandChanged(int val)
        {
            // With three catalog brands there are five options: 0 shows the placeholder, 1 to 3
            // show the caption, and 4 hides the caption and shows the freeform input.
            _clubBrandDropdown.captionText.gameObject.SetActive(val > 0 && val < _clubBrandDropdown.options.Count - 1);
            _clubBrandDropdownPlacehlder.gameObject.SetActive(val == 0 );
            _clubBrandInput.gameObject.SetActive(val == _clubBrandDropdown.options.Count - 1);

            string curText = String.Empty;

            if (val > 0 && val < _clubBrandDropdown.options.Count - 1)
            {
                curText = _clubBrandDropdown.options[_clubBrandDropdown.value].text;
            }

            if (val == _clubBrandDropdown.options.Count - 1)
            {
                curText = _clubBrandInput.text;
            }
            
            // The value passed on is empty for "None" and the typed text for freeform, so
            // switching between those two with an empty input counts as no change.
            CheckIfBrandWasChanged(curText);
            SetUiAvailable();
        }

        public virtual void CheckIfBrandWasChanged(string val)
        {
            if (val != _selectedClubBrand)
            {
                _selectedClubBrand = val;
                // A different brand makes the typed model stale, so it is cleared here.
                _clubModelInput.text = string.Empty;
            }
        }

        private void OnClubNameChanged(int val)
        {
            _clubNameDropdown.captionText.gameObject.SetActive(val > 0);
            _clubNameDropdownPlaceholder.gameObject.SetActive(val == 0);
            SetUiAvailable();
        }

        /// <summary>
        /// True means the form must not be submitted: the name/brand/model combination already
        /// exists, name or brand is "None", the model fails clubRegex (empty included), or the
        /// freeform brand is chosen and its text is empty or fails clubRegex.
        /// </summary>
        protected bool CheckIfClubAvailableOrWrongInput()
        {
            var exists = listOfClubs.Any(c =>
                c.EqualsTo(_clubNameDropdown.options[_clubNameDropdown.value].text,
                    _clubBrandDropdown.value == _clubBrandDropdown.options.Count - 1
                        ? _clubBrandInput.text
                        : _clubBrandDropdown.options[_clubBrandDropdown.value].text, _clubModelInput.text));
            
            var exMatch = clubRegex.Match(_clubModelInput.text);
            var exMatchBrand = clubRegex.Match(_clubBrandInput.text);
            return exists || _clubNameDropdown.value == 0 || _clubBrandDropdown.value == 0 || !exMatch.Success
                || (_clubBrandDropdown.value == _clubBrandDropdown.options.Count - 1 && (string.IsNullOrEmpty(_clubBrandInput.text) || !exMatchBrand.Success));
        }
    }
}
