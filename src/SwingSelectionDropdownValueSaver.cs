/*
 * Snapshots the required dropdown's swing type and replays it through the dropdown's own selection
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SwingSelectionDropdown))]
public class SwingSelectionDropdownValueSaver: BaseUIValueSaver<SwingSelectionDropdown, SwingTypes?>
{
    public override void SaveValue()
    {
        _savedValue = _uiComponent.SwingType;
    }

    public override void ReturnValue()
    {
        // Requires a non-null saved value; .Value throws InvalidOperationException otherwise.
        _uiComponent.OnSwingSelected(_savedValue.Value);
    }
}
