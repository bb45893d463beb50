/*
 * Saves the Dropdown's selected index and later puts it back.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class DropdownValueSaver : BaseUIValueSaver<Dropdown, int>
{
    public override void SaveValue()
    {
        _savedValue = _uiComponent.value;
    }

    public override void ReturnValue()
    {
        // SetValueWithoutNotify restores the index without raising onValueChanged, so listeners do
        // not treat the restore as a user choice.
        _uiComponent.SetValueWithoutNotify(_savedValue);
    }
}
