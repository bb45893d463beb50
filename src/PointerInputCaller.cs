/*
 * Receives drag and pointer enter/exit events for its own GameObject and forwards each to the
 * inspector-listed components that implement the matching handler interface. Start sorts _Targets
 * into one list per interface, so a component implementing several interfaces appears in several
 * lists. Targets added to _Targets after Start are never called, and events arriving before Start
 * reach no one because the lists are still empty.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;


public class PointerInputCaller : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private List<MonoBehaviour> _Targets = new List<MonoBehaviour>();

    private List<IBeginDragHandler> BeginDragHandlers = new List<IBeginDragHandler>();
    private List<IDragHandler> DragHandlers = new List<IDragHandler>();
    private List<IEndDragHandler> EndDragHandlers = new List<IEndDragHandler>();

    private List<IPointerEnterHandler> PointerEnterHandlers = new List<IPointerEnterHandler>();
    private List<IPointerExitHandler> PointerExitHandlers = new List<IPointerExitHandler>();

    void Start()
    {
        // A null entry fails the type test in CheckHandler and is skipped, so empty inspector
        // slots are harmless.
        for (int i = 0; i < _Targets.Count; i++)
        {
            CheckHandler(BeginDragHandlers, _Targets[i]);
            CheckHandler(DragHandlers, _Targets[i]);
            CheckHandler(EndDragHandlers, _Targets[i]);
            CheckHandler(PointerEnterHandlers, _Targets[i]);
            CheckHandler(PointerExitHandlers, _Targets[i]);
        }
    }

    /// <summary>
    /// Adds obj to handlers only if it implements T and is not already listed, so a target entered
    /// twice in _Targets is still called once per event. The cast goes through object because C#
    /// cannot convert MonoBehaviour directly to an unconstrained type parameter.
    /// </summary>
    void CheckHandler<T>(List<T> handlers, MonoBehaviour obj)
    {
        if (!(obj is T)) { return; }

        T handler = (T)(object)obj;
        if (handler != null && !handlers.Contains(handler)) { handlers.Add(handler); }
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        // Handlers run in _Targets order, and an exception thrown by one stops the later ones from
        // receiving this event.
        for (int i = 0; i < BeginDragHandlers.Count; i++)
        {
            BeginDragHandlers[i].OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        for (int i = 0; i < DragHandlers.Count; i++)
        {
            DragHandlers[i].OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        for (int i = 0; i < EndDragHandlers.Count; i++)
        {
            EndDragHandlers[i].OnEndDrag(eventData);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        for (int i = 0; i < PointerEnterHandlers.Count; i++)
        {
            PointerEnterHandlers[i].OnPointerEnter(eventData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        for (int i = 0; i < PointerExitHandlers.Count; i++)
        {
            PointerExitHandlers[i].OnPointerExit(eventData);
        }
    }
}
