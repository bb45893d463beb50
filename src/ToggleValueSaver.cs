/*
 * Snapshots the required Toggle's isOn state and restores it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleValueSaver : BaseUIValueSaver<Toggle, bool>
{
	public override void SaveValue()
	{
		_savedValue = _uiComponent.isOn;
	}

	public override void ReturnValue()
	{
		// Setting isOn fires onValueChanged whenever the value changes.
		_uiComponent.isOn = _savedValue;
	}
}
