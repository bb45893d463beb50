/*
 * Hides a placeholder while the input field is selected; on deselect the placeholder returns only
 * if the text is empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFieldFocusModifier : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private InputField _input;
    [SerializeField] private GameObject _placeholder;

    private void Start()
    {
        // Sets the starting state; the event data is never read, so null is accepted.
        OnDeselect(null);
    }

    public void OnSelect(BaseEventData eventData)
    {
        _placeholder.SetActive(false);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        _placeholder.SetActive(string.IsNullOrEmpty(_input.text));
    }

    /// <summary>
    /// Reset input field text and show placeholder
    /// </summary>
    public void ResetInputField()
    {
        _input.text = string.Empty;
        _placeholder.SetActive(true);
    }
}
