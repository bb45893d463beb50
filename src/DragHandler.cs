/*
 * Base for pointer-driven drags that share one static IsDragging flag across every subclass
 * instance, so a second drag cannot begin while one is active. Subclasses decide whether a drag
 * may start and implement the begin, move and end steps.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {
    public static bool IsDragging;

    public void OnBeginDrag(PointerEventData eventData) {
        if (IsDragging) {
            return;
        }
        
        // The flag is set from IsDragPossible before BeginDragProcess runs, so the begin step can
        // read the outcome.
        IsDragging = IsDragPossible(eventData);
        BeginDragProcess(eventData);
    }

    public void OnDrag(PointerEventData eventData) {
        if (!IsDragging) {
            return;
        }

        DragProcess(eventData);
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (!IsDragging) {
            return;
        }

        // The flag is cleared before EndDragProcess, so the end step already sees no drag in
        // progress.
        IsDragging = false;
        EndDragProcess(eventData);
    }
    
    /// <summary>
    /// A press starts the drag logic straight away, without waiting for the EventSystem's drag
    /// threshold. Releasing ends it the same way.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        OnBeginDrag(eventData);
    }

    public void OnPointerUp(PointerEventData eventData) {
        OnEndDrag(eventData);
    }

    protected abstract bool IsDragPossible(PointerEventData eventData);
    protected abstract void BeginDragProcess(PointerEventData eventData);
    protected abstract void DragProcess(PointerEventData eventData);
    protected abstract void EndDragProcess(PointerEventData eventData);
}
