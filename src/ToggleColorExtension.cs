/*
 * Colors a set of graphics with one color when the Toggle is on and another when it is off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleColorExtension : MonoBehaviour
{
    [SerializeField] private Graphic[] _toggleGraphics;
    [SerializeField] private Color _onColor;
    [SerializeField] private Color _offColor;

    private Toggle _toggle;

    private void Start()
    {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggle);

        // Applies the current state at start, since the listener fires only on later changes.
        OnToggle(_toggle.isOn);
    }

    private void OnToggle(bool isOn)
    {
        foreach (var graphic in _toggleGraphics)
        {
            graphic.color = isOn ? _onColor : _offColor;
        }
    }
}
