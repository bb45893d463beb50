/*
 * One bag slot that can hold a UserClub for drag and drop. It shows a type icon through an
 * animator and a header with the club's texts, highlights itself when a drag hovers over it while
 * it is empty, and reports header clicks through OnClubClick. IsEmptyForDrop tracks whether the
 * slot accepts a drop, which can differ from whether ItemData is null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Origin
{
    public class ClubBagItemView : MonoBehaviour, IDraggableItem<UserClub>, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image _driverImage;
        [SerializeField] private Image _woodImage;
        [SerializeField] private Image _hybridImage;
        [SerializeField] private Image _ironImage;
        [SerializeField] private Image _putterImage;
        [SerializeField] private ClubHeaderItemView _headerView;
        [SerializeField] private Animator _headerAnimator;
        [SerializeField] private Animator _clubIconAnimator;
        [SerializeField] private Image _dropSelection;
        
        /// <summary>
        /// Slot index that drag handlers report as the source or target cell of a move.
        /// </summary>
        [SerializeField, Header("Drag & Drop")] private int cellNumber;

        public int CellNumber => cellNumber;
        public Action<IDraggableItem<UserClub>> OnClubClick;
        public Transform MyTransform => transform;
        public bool IsEmptyForDrop { get; private set; }

        private UserClub _clubData;

        public UserClub ItemData
        {
            get { return _clubData; }
            set
            {
                // Assigning null only marks the slot empty and leaves the visuals as they are;
                // assigning a club refreshes the view and hides the drop highlight at once.
                _clubData = value;
                IsEmptyForDrop = _clubData == null;
                if (_clubData == null) return;
                UpdateView();
                _dropSelection.CrossFadeAlpha(0,0, false);
            }
        }

        private void OnEnable()
        {
            _dropSelection.CrossFadeAlpha(0,0,false);
        }

        public void SetItem(UserClub clubData)
        {
            _clubData = clubData;
            IsEmptyForDrop = _clubData == null;
            UpdateView();
        }

        /// <summary>
        /// Without fullReset the club stays stored while the slot shows as empty and accepts drops,
        /// which lets a drag handler read ItemData after the visuals are cleared.
        /// </summary>
        public void ResetItem(bool fullReset = false)
        {
            HideAllImages();
            _headerView.gameObject.SetActive(false);
            if (_headerAnimator.gameObject.activeInHierarchy)
            {
                _headerAnimator.SetTrigger("Hide");
            }

            if (_clubIconAnimator.gameObject.activeInHierarchy)
            {
                _clubIconAnimator.SetTrigger("HideAll");
            }
            
            IsEmptyForDrop = true;
            if (fullReset)
            {
                _clubData = null;
            }
        }

        public void OnClubHeaderClick()
        {
            // Passes the view itself, so listeners get both the slot and its data.
            OnClubClick?.Invoke(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The highlight fades in only over an empty slot during a drag, while leaving the slot
            // always fades it out.
            if (IsEmptyForDrop && DragHandler.IsDragging)
            {
                _dropSelection.CrossFadeAlpha(1,.25f, false);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _dropSelection.CrossFadeAlpha(0,.25f, false);
        }

        private void UpdateView()
        {
            SetActiveClubIcon(_clubData.ClubType);
            _headerView.gameObject.SetActive(true);
            _headerView.UpdateView(_clubData);
        }

        private void SetActiveClubIcon(string clubType)
        {
            HideAllImages();
            
            // "Undefined" shares the driver icon and the wedge types share the iron icon; any
            // other type string triggers no icon.
            switch (clubType)
            {
                case "Undefined":
                case "Driver":
                    _clubIconAnimator.SetTrigger("ShowDriver");
                    break;
                case "Wood":
                    _clubIconAnimator.SetTrigger("ShowWood");
                    break;
                case "Hybrid":
                    _clubIconAnimator.SetTrigger("ShowHybrid");
                    break;
                case "Iron":
                case "Wedge":
                case "Sand Wedge":
                    _clubIconAnimator.SetTrigger("ShowIron");
                    break;
                case "Putter":
                    _clubIconAnimator.SetTrigger("ShowPutter");
                    break;
            }
            if (_headerAnimator.gameObject.activeInHierarchy)
            {
                _headerAnimator.SetTrigger("Show");
            }
            
        }

        private void HideAllImages()
        {
            _driverImage.gameObject.SetActive(false);
            _hybridImage.gameObject.SetActive(false);
            _ironImage.gameObject.SetActive(false);
            _putterImage.gameObject.SetActive(false);
        }
    }
}
