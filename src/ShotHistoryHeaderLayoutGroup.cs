/*
 * Sizes the header columns so they fill the header area, and shows or hides the extra columns of
 * the last group when the extended view toggles. Start collapses the view and subscribes to the
 * parent's extended-view event, and OnDestroy unsubscribes.
 */
using System.Linq;
using UnityEngine;

public class ShotHistoryHeaderLayoutGroup : MonoBehaviour
{
    [SerializeField]
    private RectTransform _headerAreaTransform;
    [SerializeField]
    private LayoutElementsGroup[] _headerGroups;
    [SerializeField]
    private float _minElementWidth = 120;

    private void Start()
    {
        EnableExtendedView(false);
        var groupEvents = GetComponentInParent<ShotHistoryLayoutGroupEvents>();
        if (groupEvents != null)
        {
            groupEvents.OnShowExtendedEvent += EnableExtendedView;
        }
    }

    private void OnDestroy()
    {
        var groupEvents = GetComponentInParent<ShotHistoryLayoutGroupEvents>();
        if (groupEvents != null)
        {
            groupEvents.OnShowExtendedEvent -= EnableExtendedView;
        }
    }

    public void EnableExtendedView(bool enable)
    {
        // Only the last group has extra columns. Its children from index 2 onward are toggled, and
        // the first two always stay visible.
        var distGroup = _headerGroups[_headerGroups.Length - 1];
        for (var i = 2; i < distGroup.ChildElements.Length; i++)
        {
            distGroup.ChildElements[i].gameObject.SetActive(enable);
        }

        var totalElements = _headerGroups.Sum(gr => gr.GetElementsCount());
        // Splits the area width evenly, with a floor of _minElementWidth. For example, 1200 wide
        // across 8 elements gives 150, and across 12 elements gives 100, raised to 120.
        float elmWidth = Mathf.Max(_headerAreaTransform.rect.width / totalElements, _minElementWidth);
        foreach (var group in _headerGroups)
        {
            // The group's parent is set to span exactly its own columns.
            group.ParentElement.minWidth = group.GetElementsCount() * elmWidth;
            foreach (var child in group.ChildElements)
            {
                child.minWidth = elmWidth;
            }
        }
    }
}
