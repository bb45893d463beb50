/*
 * Saves and restores a DistanceSlider's current distance, but only once the slider reports Init.
 */
using UnityEngine;

[RequireComponent(typeof(DistanceSlider))]
public class DistanceSliderValueSaver : BaseUIValueSaver<DistanceSlider, float>
{
    private bool saverInit;

    public override void SaveValue()
    {
        if (_uiComponent.Init)
        {
            _savedValue = _uiComponent.CurrentDistance;
            saverInit = true;
        }
    }

    public override void ReturnValue()
    {
        // saverInit makes sure a value was saved while the slider was initialized, so an unsaved
        // default is never written back.
        if (_uiComponent.Init && saverInit)
        {
            _uiComponent.AssignDistanceSliderValue(_savedValue);
        }
    }
}
