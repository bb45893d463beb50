/*
 * Shows or hides the last four columns of the average row and of every registered row when the
 * extended view toggles. Rows register through AddItem and RemoveItem. UpdateGroup re-applies the
 * stored state, for example after rows change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShotHistoryItemLayoutGroup : MonoBehaviour
{
    [SerializeField]
    private ShotHistoryLayoutGroupEvents _parentGroupEvents;
    [SerializeField]
    private LayoutElementsGroup _avgItemGroup;

    private readonly List<LayoutElementsGroup> _items = new List<LayoutElementsGroup>();
    /// <summary>
    /// Stored so that UpdateGroup can apply the current state without an event.
    /// </summary>
    private bool _isExtendedEnabled;

    private void Start()
    {
        // The extended columns are hidden before subscribing, so the view starts collapsed.
        EnableExtendedView(false);
        _parentGroupEvents.OnShowExtendedEvent += EnableExtendedView;
    }

    private void OnDestroy()
    {
        _parentGroupEvents.OnShowExtendedEvent -= EnableExtendedView;
    }

    public void AddItem(LayoutElementsGroup item)
    {
        _items.Add(item);
    }

    public void RemoveItem(LayoutElementsGroup item)
    {
        _items.Remove(item);
    }

    public void EnableExtendedView(bool enable)
    {
        _isExtendedEnabled = enable;
        UpdateGroup();
    }

    public void UpdateGroup()
    {
        // Assumes at least four children. With fewer, the start index is negative and the indexer
        // throws.
        for (var i = _avgItemGroup.ChildElements.Length - 4; i < _avgItemGroup.ChildElements.Length; i++)
        {
            _avgItemGroup.ChildElements[i].gameObject.SetActive(_isExtendedEnabled);
        }

        foreach (var item in _items)
        {
            for (var i = item.ChildElements.Length - 4; i < item.ChildElements.Length; i++)
            {
                item.ChildElements[i].gameObject.SetActive(_isExtendedEnabled);
            }
        }
    }
}
