/*
 * View for one club cell in the scrollable bag strip, acting as a draggable item over UserClub
 * data. Assigning ItemData redraws the name, brand, model, colour and type icon and makes the cell
 * visible. ResetItem blanks it and hides it through alpha. Clicks and pointer-down events are
 * forwarded to callbacks that the container assigns.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClubScrollItemView : MonoBehaviour, IDraggableItem<UserClub>, IPointerDownHandler {
    public Action<IDraggableItem<UserClub>> OnClubClick;
    public Func<PointerEventData, PointerEventData> OnClubItemPointerDown;
    
    [SerializeField] private Image _driverImage;
    [SerializeField] private Image _hybridImage;
    [SerializeField] private Image _ironImage;
    [SerializeField] private Image _putterImage;
    [SerializeField] private Image _clubTypeColor;
    [SerializeField] private Text _clubName;
    [SerializeField] private Text _clubBrand;
    [SerializeField] private Text _clubModel;
    [SerializeField] private Button _clubItemButton;
    [SerializeField] private CanvasGroup _canvasGroup;

    public Transform MyTransform => transform;
    /// <summary>
    /// A cell accepts a drop only while it has no data, which is also the state after
    /// ResetItem(true).
    /// </summary>
    public bool IsEmptyForDrop => _clubData == null;
    /// <summary>
    /// Cell numbers continue after 14. For example, sibling index 2 gives cell 16.
    /// </summary>
    public int CellNumber => transform.GetSiblingIndex() + 14;

    private UserClub _clubData;

    public UserClub ItemData {
        get => _clubData;
        // Assigning null clears the data but leaves the previous visuals in place. Use ResetItem
        // to blank the cell.
        set {
            _clubData = value;
            if (_clubData == null) return;
            UpdateView();
        }
    }

    private void Start() {
        _clubItemButton.onClick.AddListener(() => OnClubClick?.Invoke(this));
    }

    /// <summary>
    /// Blanks the labels and icons and makes the cell invisible with alpha 0. The data is kept
    /// unless fullReset is true.
    /// </summary>
    public void ResetItem(bool fullReset = false) {
        HideAllImages();
        _clubName.text = "";
        _clubModel.text = "";
        _clubBrand.text = "";
        if (fullReset) _clubData = null;

        _canvasGroup.alpha = 0f;
    }

    /// <summary>
    /// Requires non-null data.
    /// </summary>
    public void UpdateView() {
        SetActiveClubIcon(_clubData.ClubType);
        _clubName.text = _clubData.ClubName;
        _clubModel.text = _clubData.Model;
        _clubBrand.text = _clubData.Brand;
        _clubTypeColor.color = Club.GetClubColorByType(_clubData.ClubType);
        _canvasGroup.alpha = 1f;
    }

    public void OnPointerDown(PointerEventData eventData) {
        OnClubItemPointerDown?.Invoke(eventData);
    }

    /// <summary>
    /// Maps club type strings onto the four icons. "Undefined" shows the driver icon. An unlisted
    /// type leaves every icon hidden.
    /// </summary>
    private void SetActiveClubIcon(string clubType) {
        HideAllImages();

        switch (clubType) {
            case "Wood":
            case "Driver":
            case "Undefined":
                _driverImage.gameObject.SetActive(true);
                break;
            case "Hybrid":
                _hybridImage.gameObject.SetActive(true);
                break;
            case "Iron":
            case "Wedge":
            case "Sand Wedge":
                _ironImage.gameObject.SetActive(true);
                break;
            case "Putter":
                _putterImage.gameObject.SetActive(true);
                break;
        }
    }

    private void HideAllImages() {
        _driverImage.gameObject.SetActive(false);
        _hybridImage.gameObject.SetActive(false);
        _ironImage.gameObject.SetActive(false);
        _putterImage.gameObject.SetActive(false);
    }
}
