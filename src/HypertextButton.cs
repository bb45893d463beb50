/*
 * A Button that behaves like a link: on hover it tints an optional underline image with the
 * highlighted color and swaps the cursor, and on exit it restores both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HypertextButton : Button
{
    [SerializeField] private Image _hyperLine;
    [SerializeField] private Texture2D _mouseCursor;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        if (_hyperLine != null)
        {
            _hyperLine.color = colors.highlightedColor;
        }

        // A hotspot of zero puts the cursor's click point at the texture's top-left corner.
        Cursor.SetCursor(_mouseCursor, Vector2.zero, CursorMode.Auto);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        if (_hyperLine != null)
        {
            _hyperLine.color = Color.clear;
        }

        // Null restores the default cursor.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
