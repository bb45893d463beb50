/*
 * A Slider used as an on/off switch: each press predicts the flipped value, and on release the
 * slider snaps to it unless it already landed there.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SliderToggle : Slider
{
    private float _predictValue = 0;

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!interactable)
            return;

        // Any value below 1 counts as off, so a press at 0.5 predicts 1.
        _predictValue = this.value >= 1f ? 0 : 1;
        
        base.OnPointerDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (!interactable)
            return;
        
        base.OnPointerUp(eventData);

        // Example: a press at 1 predicts 0, so a drag left at 0.7 is set to 0 on release.
        if (!this.value.NearEquals(_predictValue, 4))
        {
            this.value = _predictValue;
        }
    }
}
