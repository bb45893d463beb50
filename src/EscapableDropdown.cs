using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A dropdown whose open list the Escape key closes: a click opens the list and registers it
/// with the screen controller; closing it (Hide, picking an option, or the dropdown going
/// inactive) unregisters it.
/// </summary>
public class EscapableDropdown : Dropdown, IPointerClickHandler
{
    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(value => Hide());
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ScreenController.Instance.SetActiveDropdown(this);
    }

    public new void Hide()
    {
        base.Hide();
        // There is no screen controller while a scene is being torn down.
        if (ScreenController.Instance != null)
        {
            ScreenController.Instance.RemoveActiveDropdown();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Hide();
    }
}
