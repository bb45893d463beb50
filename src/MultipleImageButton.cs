/*
 * A Selectable with its own onClick. Besides the normal target-graphic transition, it tints a list
 * of extra graphics with the same state color. A separate _isDisabled flag, which SetDisabled sets
 * together with interactable, gates both pointer clicks and submit events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Button with additional graphics (like two-sided buttons)
/// </summary>
public class MultipleImageButton : Selectable , IPointerClickHandler, ISubmitHandler
{
    public Graphic[] AdditionalGraphics;

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Base handles the target graphic; the extra graphics are tinted below.
        base.DoStateTransition(state, instant);

        Color tintColor;
        switch (state)
        {
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                break;
            case SelectionState.Selected:
                tintColor = colors.selectedColor;
                break;
            default:
                tintColor = Color.black;
                break;
        }

        if (gameObject.activeInHierarchy)
        {
            switch (transition)
            {
                case Transition.ColorTint:
                    ColorTween(tintColor * colors.colorMultiplier, instant);
                    break;

                // Only ColorTint is supported; other modes throw while the object is active.
                default:
                    throw new System.NotSupportedException();
            }
        }
    }

    private void ColorTween(Color targetColor, bool instant)
    {
        // Extra graphics are tinted only when a target graphic is assigned.
        if (targetGraphic == null)
            return;

        foreach (Graphic additionalGraphic in AdditionalGraphics)
        {
            additionalGraphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }
    }
    
    public UnityEngine.Events.UnityEvent onClick;

    private bool _isDisabled;

    /// <summary>
    /// Use this rather than interactable alone, because the click handlers below check only
    /// _isDisabled and not interactable.
    /// </summary>
    public void SetDisabled(bool disabled)
    {
        interactable = !disabled;
        _isDisabled = disabled;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isDisabled)
        {
            return;
        }
        
        onClick.Invoke();
    }

    /// <summary>
    /// Submit comes from the input module, for example a keyboard or gamepad confirm while this is
    /// selected, and fires the same onClick.
    /// </summary>
    public void OnSubmit(BaseEventData eventData)
    {
        if (_isDisabled)
        {
            return;
        }
        
        onClick.Invoke();
    }
}
