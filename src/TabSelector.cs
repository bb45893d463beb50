/*
 * While the shared IsEnabled flag is on, each Tab press moves UI focus to the selectable found
 * below the currently selected object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabSelector : MonoBehaviour
{
    /// <summary>
    /// Static, so one flag gates every TabSelector instance.
    /// </summary>
    public static bool IsEnabled { get; set; }

    private void Update()
    {
        if (!IsEnabled) return;

        if(Input.GetKeyDown(KeyCode.Tab))
        {
            var uiSelect = EventSystem.current.currentSelectedGameObject;
            // With nothing selected there is no focus to move.
            if(uiSelect == null) return;
            var uiSelectElement = uiSelect.GetComponent<Selectable>();
            Selectable nextSelectable = uiSelectElement.FindSelectableOnDown();
            // If nothing lies below, focus stays put.
            if(nextSelectable != null)
            {
                nextSelectable.Select();
            }
        }
    }
}
