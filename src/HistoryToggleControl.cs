/*
 * Shows one of two labels depending on whether the Toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class HistoryToggleControl : MonoBehaviour
{
    private Toggle _toggle;
    [SerializeField] private Text _activeText;
    [SerializeField] private Text _notActiveText;

    private void Start()
    {
        OnToggled();
    }

    /// <summary>
    /// Must be called after each toggle change for the labels to follow; the lazy lookup lets it
    /// run before Start.
    /// </summary>
    public void OnToggled()
    {
        if (_toggle == null)
        {
            _toggle = GetComponent<Toggle>();
        }

        _activeText.gameObject.SetActive(_toggle.isOn);
        _notActiveText.gameObject.SetActive(!_toggle.isOn);
    }
}
