/*
 * Handles drags that start in the scrolling club collection, telling a press-and-hold drag apart
 * from a scroll gesture. A pointer-down on a collection item starts a 0.15 second timer. Update
 * disables the ScrollRect once that timer runs out, and a release before any drag re-enables it. A
 * drag that starts early and does not point upward is left to scrolling when the list has at least
 * 7 items. Otherwise the club is carried as a floating icon and reordered live within the list. On
 * release, the handler reports either an add to an empty bag slot or a move within the collection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollViewClubDragHandler : DragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private DraggableClubIconView _dragIcon;
    [SerializeField]
    private ClubItemsContainer _itemsContainer;

    public Action<UserClub, int> OnClubWasAddedToBag;
    public Action<UserClub, int, int> OnClubWasMoved;
    private ScrollRect _scroll;
    private float _timer;
    private float _waitTime = 0.15f;
    private IDraggableItem<UserClub> _dragItemData;
    private UserClub _dragData;
    private int _clubSlot;
    private Camera _cam;
    private bool _timerIsRunning;
    private bool _isDragging;
    private Vector2 _touchPosition;

    private void Awake()
    {
        _cam = FindObjectOfType<Camera>();
        _scroll = GetComponent<ScrollRect>();
        // The container's pointer-down callback arms the hold timer and records where the touch
        // started.
        _itemsContainer.OnClubItemPointerDown = StartTimer;
    }

    private void Update()
    {
        if (!_timerIsRunning)
        {
            return;
        }

        // A press released without a drag ends the hold and gives scrolling back to the list.
        if (!Input.GetMouseButton(0) && Input.touchCount == 0)
        {
            StopTimer(false);
            _scroll.enabled = true;
            return;
        }

        _timer -= Time.deltaTime;
        if (_timer < 0)
        {
            _scroll.enabled = false;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Scrolling is enabled only while the pointer is over this view.
        _scroll.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _scroll.enabled = false;
    }


    protected override bool IsDragPossible(PointerEventData eventData)
    {
        var draggableItem = eventData.pointerEnter?.GetComponent<IDraggableItem<UserClub>>();
        return draggableItem != null && draggableItem.ItemData != null;
    }

    protected override void BeginDragProcess(PointerEventData eventData)
    {
        // Abandoning the drag here leaves the gesture to scrolling. A drag proceeds if the hold
        // time has passed, if it points upward, or if there are fewer than 7 items.
        if (_timer > 0 && !IsTryingToMoveClubUpwards(eventData) && _itemsContainer.CurrentClubItemsAmount >= 7)
        {
            StopTimer(false);
            return;
        }
        _scroll.enabled = false;
        StopTimer(true);

        Debug.Log($"START DRAG!! Pointer Drag:{eventData.pointerDrag}, PointerEnter:{eventData.pointerEnter}, PointerPress:{eventData.pointerPress}, Hovered Count:{eventData.hovered.Count}");

        _dragItemData = eventData.pointerEnter?.GetComponent<IDraggableItem<UserClub>>();

        if (_dragItemData == null || _dragItemData.ItemData == null)
        {
            return;
        }

        _dragData = _dragItemData.ItemData;
        // The collection cell is the item's sibling index plus 14. For example, index 2 gives cell
        // 16.
        _clubSlot = _dragItemData.MyTransform.GetSiblingIndex() + 14;

        // The source item is cleared while its club is carried by the drag icon. Both drop
        // branches restore or hand over the data.
        _dragItemData.ResetItem(true);

        ShowDragIcon(true);
    }

    protected override void DragProcess(PointerEventData eventData)
    {
        if (_dragItemData == null || !_isDragging)
        {
            return;
        }

        Vector3 worldPoint = _cam.ScreenToWorldPoint(eventData.position);
        _dragIcon.transform.position = new Vector3(worldPoint.x, worldPoint.y);

        var draggableItem = eventData.pointerEnter?.GetComponent<IDraggableItem<UserClub>>();
        if (draggableItem != null && !draggableItem.IsEmptyForDrop && _itemsContainer.Contains(draggableItem))
        {
            // Hovering a filled item in this container moves the dragged item to that sibling
            // position, so the list reorders during the drag.
            _dragItemData.MyTransform.SetSiblingIndex(draggableItem.MyTransform.GetSiblingIndex());
        }
    }

    protected override void EndDragProcess(PointerEventData eventData)
    {
        _scroll.enabled = true;
        if (!_isDragging)
        {
            return;
        }

        Debug.Log($"END DRAG!!! Pointer Drag:{eventData.pointerDrag}, PointerEnter:{eventData.pointerEnter}, PointerPress:{eventData.pointerPress}, Hovered Count:{eventData.hovered.Count}");
        Debug.Log("CLUB DATA: club type: " + _dragData?.ClubType + ", club name: " + _dragData?.ClubName + ", club brand: " + _dragData?.Brand + ", club model: " + _dragData?.Model);

        var draggableItem = eventData.pointerEnter?.GetComponent<IDraggableItem<UserClub>>();
        // An empty drop target outside this container counts as a bag slot. The club is written
        // there, reported with the slot's cell, and removed from the collection.
        if (draggableItem != null && draggableItem.IsEmptyForDrop && !_itemsContainer.Contains(draggableItem))
        {
            draggableItem.ItemData = _dragData;

            OnClubWasAddedToBag?.Invoke(_dragData, draggableItem.CellNumber);
            _itemsContainer.RemoveItem(_dragItemData);
        }
        else
        {
            _dragItemData.ItemData = _dragData;
            // Any other drop puts the club back in its item. The cell is recomputed from its
            // current sibling index, and a move is reported only if it differs from the starting
            // cell.
            var cellTo = _dragItemData.MyTransform.GetSiblingIndex() + 14;
            if (cellTo != _clubSlot)
            {
                OnClubWasMoved.Invoke(_dragData, _clubSlot, cellTo);
            }
        }

        _dragItemData = null;
        _dragData = null;
        _clubSlot = 0;
        ShowDragIcon(false);
    }

    private bool IsTryingToMoveClubUpwards(PointerEventData eventData)
    {
        // Computes the drag angle clockwise from straight up, in the range 0 to 360. For example,
        // direction (0.5, 0.87) gives 30 and counts as upward, (-0.5, 0.87) gives 330 and also
        // counts, and (1, 0) gives 90 and does not.
        var dragDirection = (eventData.position - _touchPosition).normalized;
        float result = Mathf.Asin(dragDirection.x) * Mathf.Rad2Deg;
        if (dragDirection.y < 0)
        {
            result = 180 - result;
        }
        else if (dragDirection.x < 0)
        {
            result = 360 + result;
        }
        return result < 60 || result > 300;
    }

    private void ShowDragIcon(bool show)
    {
        _dragIcon.gameObject.SetActive(show);
        // The icon view is refreshed with the current drag data. When hiding, EndDragProcess has
        // already cleared that data to null.
        _dragIcon.UpdateView(_dragData);
    }

    private PointerEventData StartTimer(PointerEventData eventData)
    {
        _timer = _waitTime;
        _timerIsRunning = true;

        _touchPosition = eventData.position;

        // The same event is returned unchanged to satisfy the callback's signature.
        return eventData;
    }

    private void StopTimer(bool isDragging)
    {
        _timerIsRunning = false;
        _timer = _waitTime;
        // Also records whether the gesture became a real drag. DragProcess and EndDragProcess do
        // nothing unless this was set to true.
        _isDragging = isDragging;
    }
}
