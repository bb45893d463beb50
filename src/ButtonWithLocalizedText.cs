/*
 * Exposes an inspector-assigned Button and its LocalizedText through read-only properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonWithLocalizedText : MonoBehaviour
{
    [SerializeField]
    Button button;
    [SerializeField]
    LocalizedText text;

    public Button GetButton => button;
    public LocalizedText GetLocalizedText => text;
}
