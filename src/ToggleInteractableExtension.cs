/*
 * Makes a Toggle non-interactable while it is on, so the user can turn it on but not off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleInteractableExtension : MonoBehaviour
{
    private Toggle _toggle;

    private void Start()
    {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggle);

        // Applies the starting state; later changes come through the listener.
        OnToggle(_toggle.isOn);
    }

    private void OnToggle(bool isOn)
    {
        _toggle.interactable = !isOn;
    }
}
