/*
 * Manages the horizontal strip of club items inside a ScrollRect and lets the strip be scrolled by
 * mouse wheel or by held left and right buttons. Items are cloned from a template, wired so that
 * their click and pointer-down events are forwarded to the container's public callbacks, and
 * tracked in _itemsCache, which is the only source for the item count, lookup and removal. Awake
 * must run before ClubScrollItemWidth or MoveScrollContent are used, because it caches the layout
 * group and the template's RectTransform. While a scroll button is held, LateUpdate repeats the
 * scroll each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pointer enter and exit on the container are only forwarded to callbacks, so the owner decides
/// what hovering means, for example during a drag.
/// </summary>
public class ClubItemsContainer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IScrollHandler {
    [SerializeField] private ScrollRect _scroll;
    /// <summary>
    /// Magnitude of the synthetic scroll delta used by the held buttons. The ScrollRect's own
    /// scrollSensitivity is applied on top of it in OnScroll.
    /// </summary>
    [SerializeField] private float _scrollSensitivity = 1f;
    [SerializeField] private ClubScrollItemView _clubScrollItemPrefab;

    /// <summary>
    /// Width of one item, read from the template's rect, so every item is assumed to share that
    /// width.
    /// </summary>
    public float ClubScrollItemWidth => _clubItemPrefabRectTr.rect.width;

    public Action<IDraggableItem<UserClub>> OnClubItemClick;
    public Action<PointerEventData> OnPointerEnterContainer;
    public Action<PointerEventData> OnPointerExitContainer;
    /// <summary>
    /// Returns a PointerEventData, but each item discards the return value.
    /// </summary>
    public Func<PointerEventData, PointerEventData> OnClubItemPointerDown;

    /// <summary>
    /// Set and cleared by the OnStart/OnStop button handlers. The timers measure how long each
    /// button has been held.
    /// </summary>
    private bool _scrollingLeft;
    private bool _scrollingRight;
    private float _scrollLeftTime;
    private float _scrollRightTime;

    private readonly List<IDraggableItem<UserClub>> _itemsCache = new List<IDraggableItem<UserClub>>();

    public int CurrentClubItemsAmount => _itemsCache.Count;
    private HorizontalLayoutGroup _horizontalLayout;
    private RectTransform _clubItemPrefabRectTr;

    private void Awake() {
        _horizontalLayout = _scroll.content.GetComponent<HorizontalLayoutGroup>();
        _clubItemPrefabRectTr = _clubScrollItemPrefab.GetComponent<RectTransform>();
    }

    /// <summary>
    /// After the single step done on press, a held button gives zero movement until it has been
    /// held for more than 0.5 s, then scrolls every frame. Both directions can be active at once
    /// and then partly cancel.
    /// </summary>
    private void LateUpdate() {
        if (!(_scrollingLeft || _scrollingRight)) {
            return;
        }

        if (_scrollingLeft) {
            _scrollLeftTime += Time.deltaTime;
            OnScroll(new Vector2(0, _scrollLeftTime > 0.5f ? _scrollSensitivity : 0));
        }

        if (_scrollingRight) {
            _scrollRightTime += Time.deltaTime;
            OnScroll(new Vector2(0, _scrollRightTime > 0.5f ? -_scrollSensitivity : 0));
        }
    }

    /// <summary>
    /// Compensates the content position after items change. With an item width of 100, spacing of
    /// 10, x = -250 and more items than minClubsAmount, the content moves right by 110 to x = -140.
    /// At exactly minClubsAmount items, x is reset to 0. If the content is shifted further left
    /// than its own width, it is clamped back to -width.
    /// </summary>
    public void MoveScrollContent(int minClubsAmount) {
        if (CurrentClubItemsAmount == minClubsAmount) {
            _scroll.content.localPosition += new Vector3(-_scroll.content.localPosition.x, 0f, 0f);
        }
        else if (CurrentClubItemsAmount > minClubsAmount &&
                 -_scroll.content.localPosition.x > ClubScrollItemWidth + _horizontalLayout.spacing) {
            _scroll.content.localPosition += new Vector3(ClubScrollItemWidth + _horizontalLayout.spacing, 0f, 0f);
        }
        else if (CurrentClubItemsAmount >= minClubsAmount && 
                 - _scroll.content.localPosition.x > _scroll.content.rect.size.x) {
            
            _scroll.content.localPosition = new Vector3(-_scroll.content.rect.size.x,
                _scroll.content.localPosition.y, _scroll.content.localPosition.z);
        }
    }

    /// <summary>
    /// The clone is parented next to the template and explicitly activated. It is added to the
    /// cache, so it counts toward CurrentClubItemsAmount until it is removed or cleared.
    /// </summary>
    public ClubScrollItemView CreateNewEmptyItem() {
        var newItem = Instantiate(
            _clubScrollItemPrefab, _clubScrollItemPrefab.transform.parent);
        // Unlike the pointer-down forwarding below, this forwards without a null check, so
        // OnClubItemClick must be assigned before an item is clicked.
        newItem.OnClubClick = item => OnClubItemClick(item);
        newItem.OnClubItemPointerDown = pointerData => OnClubItemPointerDown?.Invoke(pointerData);
        newItem.gameObject.SetActive(true);
        _itemsCache.Add(newItem);

        return newItem;
    }

    public ClubScrollItemView CreateNewItemWithData(UserClub data) {
        var newItem = CreateNewEmptyItem();
        // Setting ItemData refreshes the item's visuals when the data is non-null.
        newItem.ItemData = data;

        return newItem;
    }

    public bool Contains(IDraggableItem<UserClub> item) {
        return _itemsCache.Contains(item);
    }

    /// <summary>
    /// Destroys every cached item's GameObject, then empties the cache. Unity defers the actual
    /// destruction to the end of the frame.
    /// </summary>
    public void Clear() {
        foreach (var item in _itemsCache) {
            Destroy(item.MyTransform.gameObject);
        }

        _itemsCache.Clear();
    }

    public IDraggableItem<UserClub> GetItemWithData(UserClub club) {
        // Returns the first cached item whose ItemData == club, or null if there is none.
        return _itemsCache.FirstOrDefault(i => i.ItemData == club);
    }

    /// <summary>
    /// Removes the item from the cache first and then destroys its GameObject. The item count drops
    /// immediately.
    /// </summary>
    public void RemoveItem(IDraggableItem<UserClub> draggableItem) {
        _itemsCache.Remove(draggableItem);
        Destroy(draggableItem.MyTransform.gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        OnPointerEnterContainer?.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData) {
        OnPointerExitContainer?.Invoke(eventData);
    }

    public void OnScroll(PointerEventData eventData) {
        OnScroll(eventData.scrollDelta);
    }

    /// <summary>
    /// Scrolls one step at once, then leaves repetition to LateUpdate. A positive y lowers the
    /// normalized position, moving toward the left end.
    /// </summary>
    public void OnStartScrollLeft(BaseEventData evData) {
        _scrollingLeft = true;
        OnScroll(new Vector2(0, _scrollSensitivity));
    }

    public void OnStopScrollLeft(BaseEventData evData) {
        _scrollingLeft = false;
        // Resetting the timer makes the next press wait the 0.5 s delay again.
        _scrollLeftTime = 0;
    }

    public void OnStartScrollRight(BaseEventData evData) {
        _scrollingRight = true;
        OnScroll(new Vector2(0, -_scrollSensitivity));
    }

    public void OnStopScrollRight(BaseEventData evData) {
        _scrollingRight = false;
        _scrollRightTime = 0;
    }

    public void ScrollToTheEnd() {
        // A horizontal value of 1 is the right end of the content.
        _scroll.normalizedPosition = new Vector2(1, 0);
    }

    /// <summary>
    /// Example: at position 0.5, deltaTime 0.02, ScrollRect sensitivity 1 and delta.y 1, the result
    /// is 0.48. It is clamped to the range 0 to 1, so it never scrolls past either end.
    /// </summary>
    private void OnScroll(Vector2 scrollDelta) {
        _scroll.horizontalNormalizedPosition = Mathf.Clamp(
            _scroll.horizontalNormalizedPosition - Time.deltaTime * _scroll.scrollSensitivity * scrollDelta.y, 0, 1);
    }
}
