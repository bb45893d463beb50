/*
 * A Button that tints every Graphic under its target graphic's parent with the state color, rather
 * than only the target graphic. It replaces the base transition completely and supports only the
 * ColorTint mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultiImageButton : Button
{
    public Graphic[] _graphics;
    protected Graphic[] Graphics
    {
        get
        {
            if (_graphics == null || _graphics.Length == 0)
            {
                // Collected once and cached; graphics added later are not tinted. This also runs
                // when the serialized array is empty.
                _graphics = targetGraphic.transform.parent.GetComponentsInChildren<Graphic>();
            }
            return _graphics;
        }
    }

    /// <summary>
    /// Base is not called, so the group tint replaces the usual target-graphic tint. Any transition
    /// other than ColorTint throws while the object is active in the hierarchy.
    /// </summary>
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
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
                // States not listed here fall back to black.
                tintColor = Color.black;
                break;
        }

        if (gameObject.activeInHierarchy)
        {
            switch (transition)
            {
                case Transition.ColorTint:
                    // The multiplier scales every channel, alpha included.
                    ColorTween(tintColor * colors.colorMultiplier, instant);
                    break;
                default:
                    throw new System.NotSupportedException();
            }
        }
    }

    private void ColorTween(Color targetColor, bool instant)
    {
        // Checked before Graphics is read, because its lazy lookup goes through targetGraphic's
        // parent.
        if (targetGraphic == null)
            return;

        foreach (Graphic graphic in Graphics)
        {
            // Duration is zero when instant. The fade ignores time scale and also fades alpha.
            graphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }
    }
}
