// Stand-in of UnityEngine.EventSystems: UIBehaviour, EventSystem, event data, handler interfaces, EventTrigger (Unity engine stand-in).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private GameObject selected;
        internal bool alreadySelecting;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set
            {
                // Null empties the list of systems here, and an unknown system is put at the
                // front; Unity logs an error for both and leaves the list as it is.
                if (value == null)
                {
                    systems.Clear();
                    return;
                }
                systems.Remove(value);
                systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject => selected;

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call returns silently here; Unity logs an error when a selection starts
            // during another.
            if (alreadySelecting || selected == this.selected)
                return;
            alreadySelecting = true;
            try
            {
                Dispatch.Execute<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
                this.selected = selected;
                Dispatch.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this))
                systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            systems.Remove(this);
            base.OnDestroy();
        }
    }

    internal static class Dispatch
    {
        internal static bool Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (target == null)
                return false;
            bool any = false;
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled)
                    continue;
                // An exception from a handler stops dispatch here; Unity's ExecuteEvents logs it
                // and goes on to the next handler.
                call(handler);
                any = true;
            }
            return any;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub; Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public List<GameObject> hovered = new List<GameObject>();

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public Vector2 position { get; set; }

        public Vector2 scrollDelta { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    /// <summary>
    /// Values keep Unity's numbers, but Unity's Drop, UpdateSelected, Move, InitializePotentialDrag
    /// and Cancel (6, 8, 11, 12, 16) have no member here.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Scroll = 7,
        Select = 9,
        Deselect = 10,
        BeginDrag = 13,
        EndDrag = 14,
        Submit = 15
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, ISelectHandler, IDeselectHandler,
        ISubmitHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> delegates;

        public List<Entry> triggers
        {
            get { return delegates ?? (delegates = new List<Entry>()); }
            set { delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            List<Entry> list = triggers;
            for (int i = 0; i < list.Count; i++)
            {
                Entry entry = list[i];
                if (entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);

        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);

        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);

        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);

        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);

        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);

        public virtual void OnScroll(PointerEventData eventData) => Execute(EventTriggerType.Scroll, eventData);

        public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);

        public virtual void OnDeselect(BaseEventData eventData) => Execute(EventTriggerType.Deselect, eventData);

        public virtual void OnSubmit(BaseEventData eventData) => Execute(EventTriggerType.Submit, eventData);
    }
}
