using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the UI representation of a single turn order item.
/// </summary>
public class ShotOrderSelectionView : MonoBehaviour
{
    [SerializeField]
    private Image _backgroundImage = null;
    [SerializeField]
    private Image _handleImage = null;
    [SerializeField]
    private Text _text = null;
    [SerializeField]
    private Slider _slider = null;

    [SerializeField]
    private Color _backgroundImageEnabledColor = Color.white;
    [SerializeField]
    private Color _backgroundImageDisabledColor = Color.white;
    [SerializeField]
    private Color _handleImageEnabledColor = Color.white;
    [SerializeField]
    private Color _handleImageDisabledColor = Color.white;
    [SerializeField]
    private Color _textEnabledColor = Color.white;
    [SerializeField]
    private Color _textDisabledColor = Color.white;

    /// <summary>
    /// Sets the item as interactable or not. Only one item of the list should be interactable at any given time.
    /// </summary>
    /// <param name="value">Whether the item is interactable or not.</param>
    public void SetInteractable(bool value)
    {
        // Interactivity and colours always change together, so a locked slider also looks
        // disabled.
        _slider.interactable = value;
        // All six colours default to white, so unless the inspector sets them, enabled and
        // disabled look the same.
        if(value)
        {
            _backgroundImage.color = _backgroundImageEnabledColor;
            _handleImage.color = _handleImageEnabledColor;
            _text.color = _textEnabledColor;
        }
        else
        {
            _backgroundImage.color = _backgroundImageDisabledColor;
            _handleImage.color = _handleImageDisabledColor;
            _text.color = _textDisabledColor;
        }
    }
}
