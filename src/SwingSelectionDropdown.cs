/*
 * A dropdown that opens the swing selection panel, shows the chosen swing type as text, fill and
 * color, and can block the chosen type in the panel. A static change event is shared by all
 * instances, so any selection clears the error on every subscribed dropdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwingSelectionDropdown : MonoBehaviour
{
    [SerializeField] private Color _selectedBGColor;
    [SerializeField] private Color _unselectedBGColor;
    [SerializeField] private Color _selectedTextColor;
    [SerializeField] private Color _unselectedTextColor;
    [SerializeField] private Image _bgImage;
    [SerializeField] private Text _itemName;
    [SerializeField] private Image _swingTypeFill;
    [SerializeField] private GameObject _error;
    
    [SerializeField] private SwingSelectionPanel _selectionPanel;

    public SwingTypes? SwingType { get; private set; }

    public bool BlockSwingSelection;

    /// <summary>
    /// Static, so all instances share one invocation list.
    /// </summary>
    private static System.Action OnValueChanged;

    private void Start()
    {
        OnValueChanged += () => { ShowError(false); };
    }

    public void OnDropdownClick()
    {
        // Overwrites the panel's callback, so only the dropdown opened last receives the
        // selection.
        _selectionPanel.OnSwingSelected = OnSwingSelected;
        ScreenController.Instance.ShowScreen<SwingSelectionPanel>(false, ShowScreenMode.Push, string.Empty);
    }

    public void SetInteractable(bool enable)
    {
        _bgImage.color = enable ? _selectedBGColor : _unselectedBGColor;
        _itemName.color = enable ? _selectedTextColor : _unselectedTextColor;

        GetComponent<Image>().raycastTarget = enable;
        GetComponent<Button>().interactable = enable;
    }
    
    public void OnSwingSelected(SwingTypes swing)
    {
        var oldSwing = SwingType;
        SwingType = swing;
        OnValueChanged?.Invoke();
        
        _itemName.text = SwingType.Value.GetSwingTypeString();
        // The enum value plus one, over four: 0 gives 0.25 and 3 gives 1.
        _swingTypeFill.fillAmount = ((int)SwingType.Value + 1) / 4f;
        _swingTypeFill.color = SwingType.Value.GetSwingTypeColor();

        if (BlockSwingSelection)
        {
            // The previous type is unblocked before the new one is blocked.
            if (oldSwing.HasValue)
            {
                _selectionPanel.BlockSwingButton(oldSwing.Value, false);
            }
            
            _selectionPanel.BlockSwingButton(SwingType.Value, true);
        }
    }

    internal void ShowError(bool show)
    {
        if (_error != null)
        {
            _error.SetActive(show);
        }
    }
}
