/*
 * Drag and drop for a bag slot. Dragging an occupied slot hides its contents and moves an icon
 * with the pointer. On release the club moves to another empty slot, goes to a placeholder slot
 * inside the items container, or returns to its own slot, and the matching event is raised with
 * the cell numbers. Entering the container during a drag creates one placeholder item and leaving
 * it removes that item, so a drop inside the container goes to the placeholder.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Origin
{
    [RequireComponent(typeof(ClubBagItemView))]
    public class ClubItemDragHandler : DragHandler
    {
        [SerializeField] private DraggableClubIconView _dragIcon;
        [SerializeField] private ClubItemsContainer _itemsContainer;

        public Action<UserClub, int, int> OnClubWasMovedTo;
        public Action<UserClub, int, int> OnClubWasRemovedFromBag;
        public Action<int> OnClubWasPutBack;

        private ClubBagItemView _bagItem;
        private IDraggableItem<UserClub> _dragItemData;
        private IDraggableItem<UserClub> _newEmptyItem;
        private Camera _cam;
        private bool _startedDrag;

        private void Start()
        {
            // The first Camera found turns pointer screen positions into world positions for the
            // icon.
            _cam = FindObjectOfType<Camera>();
            _bagItem = GetComponent<ClubBagItemView>();
            _itemsContainer.OnPointerEnterContainer += OnEnterItemsContainer;
            _itemsContainer.OnPointerExitContainer += OnExitItemsContainer;
        }

        protected override void BeginDragProcess(PointerEventData eventData)
        {
            if (_bagItem.IsEmptyForDrop) return;
            _dragItemData = _bagItem;
            _startedDrag = true;
            // ResetItem keeps the club stored, so EndDragProcess can still read it from the source
            // slot.
            _bagItem.ResetItem();
            ShowDragIcon(true);
            DragProcess(eventData);
        }

        protected override void DragProcess(PointerEventData eventData)
        {
            var newPos = _cam.ScreenToWorldPoint(eventData.position);
            _dragIcon.transform.position = new Vector3(newPos.x, newPos.y);
            var dragData = eventData.pointerEnter?.GetComponent<IDraggableItem<UserClub>>();
            // Hovering an occupied item in the container moves the placeholder to that item's
            // sibling position, so the drop point follows the pointer.
            if (dragData != null && !dragData.IsEmptyForDrop && _itemsContainer.Contains(dragData))
            {
                _newEmptyItem.MyTransform.SetSiblingIndex(dragData.MyTransform.GetSiblingIndex());
            }
        }

        protected override void EndDragProcess(PointerEventData eventData)
        {
            ShowDragIcon(false);
            _startedDrag = false;
            var data = _dragItemData?.ItemData;
            if (data != null)
            {
                // A placeholder takes priority over whatever is under the pointer.
                if (_newEmptyItem != null)
                {
                    OnClubWasRemovedFromBag?.Invoke(data, _dragItemData.CellNumber, _newEmptyItem.CellNumber);
                    _newEmptyItem.ItemData = data;
                    _dragItemData.ItemData = null;
                }
                else
                {
                    // Released over nothing, the club goes back to its slot and no event is
                    // raised.
                    if (eventData.pointerEnter == null)
                    {
                        _dragItemData.ItemData = data;
                        return;
                    }
                    var dragData = eventData.pointerEnter.GetComponent<IDraggableItem<UserClub>>();
                    // Only an empty slot other than the source accepts the club; any other target
                    // restores it and raises OnClubWasPutBack.
                    if (dragData != null && dragData.IsEmptyForDrop && dragData.CellNumber != _dragItemData.CellNumber)
                    {
                        OnClubWasMovedTo?.Invoke(data, _dragItemData.CellNumber, dragData.CellNumber);
                        dragData.ItemData = data;
                        _dragItemData.ItemData = null;
                    }
                    else
                    {
                        _dragItemData.ItemData = data;
                        OnClubWasPutBack?.Invoke(6);
                    }
                }
                _newEmptyItem = null;
            }

            _dragItemData = null;
        }

        protected override bool IsDragPossible(PointerEventData eventData)
        {
            return true;
        }

        private void OnEnterItemsContainer(PointerEventData eventData)
        {
            // A drag creates at most one placeholder, and only while the icon is visible.
            if (_newEmptyItem == null && _dragIcon.gameObject.activeSelf && _startedDrag)
            {
                _newEmptyItem = _itemsContainer.CreateNewEmptyItem();
            }
        }

        private void OnExitItemsContainer(PointerEventData eventData)
        {
            if (_newEmptyItem == null || !_dragIcon.gameObject.activeSelf || !_startedDrag) return;
            _itemsContainer.RemoveItem(_newEmptyItem);
            _newEmptyItem = null;
        }

        private void ShowDragIcon(bool show)
        {
            _dragIcon.gameObject.SetActive(show);
            _dragIcon.UpdateView(_dragItemData?.ItemData);
        }

        private void OnDisable()
        {
            _dragItemData = null;
            _newEmptyItem = null;
        }
    }
}
