/*
 * Copies the dropdown's float Value into the base class's _savedValue on SaveValue and writes it
 * back on ReturnValue.
 */
using UnityEngine;

[RequireComponent(typeof(DistanceSelectionDropdown))]
public class DistanceSelectionDropdownValueSaver : BaseUIValueSaver<DistanceSelectionDropdown, float>
{
    public override void SaveValue()
    {
        _savedValue = _uiComponent.Value;
    }

    public override void ReturnValue()
    {
        _uiComponent.Value = _savedValue;
    }
}
