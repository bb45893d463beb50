/*
 * Keeps a single active ClubSelectionToggle, so turning one on makes the group deselect the one
 * that was active before.
 */
using UnityEngine;

public class ClubSelectionToggleGroup : MonoBehaviour
{
    private ClubSelectionToggle _activeToggle;

    public void OnToggled(ClubSelectionToggle toggle, bool toState)
    {
        // Turning the active toggle off only clears the record, and no other toggle needs
        // deselecting.
        if (!toState && toggle == _activeToggle)
        {
            _activeToggle = null;
            return;
        }

        if (_activeToggle != null)
        {
            _activeToggle.SelectButton(false);
        }

        _activeToggle = toggle;
    }
}
