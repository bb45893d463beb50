/*
 * Snapshots the required Slider's value and puts it back on request.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderValueSaver : BaseUIValueSaver<Slider, float>
{
    public override void SaveValue()
    {
        _savedValue = _uiComponent.value;
    }

    public override void ReturnValue()
    {
        // Restores without firing onValueChanged listeners.
        _uiComponent.SetValueWithoutNotify(_savedValue);
    }
}
