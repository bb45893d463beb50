/*
 * Shows or hides extra checkmark graphics alongside a Toggle by driving their alpha from isOn.
 * This runs once in Awake and then on every change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleExtension : MonoBehaviour
{
    [SerializeField] private Graphic[] _additionalCheckmarks;

    private Toggle _toggle;

    private void Awake()
    {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggled);
        OnToggled(_toggle.isOn);
    }

    private void OnToggled(bool isOn)
    {
        foreach (var checkmark in _additionalCheckmarks)
        {
            // The colour is forced to white, replacing any tint set in the editor.
            checkmark.color = new Color(1f, 1f, 1f, isOn ? 1f : 0f);
        }
    }
}
