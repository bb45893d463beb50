/*
 * Recolours sets of graphics so a slider reads as an on/off switch, where a value of 1 or more
 * counts as on. Awake subscribes to the slider and applies the current value once, so the colours
 * are right before any change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderElementsColorChanger : MonoBehaviour
{
    [Header("Enable/Disable")]
    [SerializeField] private Graphic[] _disabledElements;
    [SerializeField] private Graphic[] _enabledElements;
    [SerializeField] private Color _enabledColor;
    [SerializeField] private Color _disabledColor;
    [SerializeField] private Color32 _onColor = new Color32(123, 193, 68, 255);
    [SerializeField] private Color32 _offColor = new Color32(174, 52, 0, 255);
    [SerializeField] private Graphic _background;

    private Slider _slider;

    private void Awake()
    {
        _slider = GetComponent<Slider>();
        _slider.onValueChanged.AddListener(OnSliderValueChanged);
        OnSliderValueChanged(_slider.value);
    }

    private void OnSliderValueChanged(float val)
    {
        // 0.99 still counts as off.
        bool active = val >= 1f;
        
        foreach (var disableElement in _disabledElements)
        {
            // The two groups swap colours: _enabledElements get _enabledColor when on, and
            // _disabledElements get it when off.
            disableElement.color = active ? _disabledColor : _enabledColor;
        }
        
        foreach (var enableElement in _enabledElements)
        {
            enableElement.color = active ? _enabledColor : _disabledColor;
        }

        // The background is optional and uses its own on/off colours.
        if (_background != null)
        {
            _background.color = active ? _onColor : _offColor;
        }
    }

}
