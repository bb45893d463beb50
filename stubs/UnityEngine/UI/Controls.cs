// Stand-in of UnityEngine.UI controls: Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField, ScrollRect (Unity engine stand-in).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
            set { clicked = value; }
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            clicked.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button presses the button here; Unity's Button reacts only to the left
            // button.
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        private bool on;
        private ToggleGroup toggleGroup;

        public bool isOn
        {
            get { return on; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set { SetToggleGroup(value, true); }
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (toggleGroup != null)
                toggleGroup.UnregisterToggle(this);
            if (setMemberValue)
                toggleGroup = newGroup;
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (on)
                    newGroup.NotifyToggleOn(this, true);
            }
        }

        private void Set(bool value, bool sendCallback)
        {
            if (on == value)
                return;
            on = value;
            if (toggleGroup != null && toggleGroup.isActiveAndEnabled && IsActive())
            {
                if (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff))
                {
                    on = true;
                    toggleGroup.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback)
                onValueChanged.Invoke(on);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(toggleGroup, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button toggles here; Unity's Toggle ignores all but the left button.
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // A toggle outside this group is not checked for here; Unity throws an
            // ArgumentException for it.
            foreach (Toggle other in toggles.ToArray())
            {
                if (other == toggle)
                    continue;
                if (sendCallback)
                    other.isOn = false;
                else
                    other.SetIsOnWithoutNotify(false);
            }
        }

        internal bool AnyTogglesOn()
        {
            return toggles.Any(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(t => t.isOn);
        }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
            base.OnEnable();
        }

        private void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && toggles.Count != 0)
            {
                toggles[0].isOn = true;
                NotifyToggleOn(toggles[0], true);
            }
            Toggle[] active = ActiveToggles().ToArray();
            for (int i = 1; i < active.Length; i++)
                active[i].isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min;
        private float max = 1f;
        private bool whole;
        private float current;
        private SliderEvent changed = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }

        public float minValue
        {
            get { return min; }
            set
            {
                if (min == value)
                    return;
                min = value;
                Set(current, true);
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                if (max == value)
                    return;
                max = value;
                Set(current, true);
            }
        }

        public bool wholeNumbers
        {
            get { return whole; }
            set
            {
                if (whole == value)
                    return;
                whole = value;
                Set(current, true);
            }
        }

        public virtual float value
        {
            get { return whole ? (float)Math.Round(current) : current; }
            set { Set(value, true); }
        }

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private float ClampValue(float input)
        {
            float newValue = input < min ? min : input > max ? max : input;
            return whole ? (float)Math.Round(newValue) : newValue;
        }

        private void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (current == newValue)
                return;
            current = newValue;
            if (sendCallback)
                changed.Invoke(newValue);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(current, false);
        }

        private bool MayDrag()
        {
            return IsActive() && IsInteractable();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // A press never moves the value in this stub; Unity's Slider also requires the left
            // button and sets the value from the pressed point.
            if (!MayDrag())
                return;
            base.OnPointerDown(eventData);
        }
    }

    public class Scrollbar : Selectable
    {
        private float current;

        public float value
        {
            get { return current; }
            // The value is only clamped and stored; Unity's Scrollbar also raises onValueChanged
            // and moves its handle.
            set { current = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string textValue = string.Empty;
        private SubmitEvent endEdit = new SubmitEvent();
        private OnChangeEvent changed = new OnChangeEvent();

        /// <summary>
        /// This stub has no editing, so onEndEdit fires only when invoked from outside; Unity
        /// raises it when editing ends.
        /// </summary>
        public SubmitEvent onEndEdit
        {
            get { return endEdit; }
            set { endEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }

        public string text
        {
            get { return textValue; }
            set
            {
                // Only null and NUL characters are handled here; Unity's InputField also applies
                // its line type, character limit and validation before storing the text.
                string newText = value == null ? string.Empty : value.Replace("\0", string.Empty);
                if (textValue == newText)
                    return;
                textValue = newText;
                changed.Invoke(newText);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        private Vector2 position;
        private ScrollRectEvent changed = new ScrollRectEvent();

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public float scrollSensitivity { get; set; } = 1f;

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { m_VerticalScrollbar = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return position; }
            set
            {
                // The pair is stored and reported at once here; Unity's ScrollRect moves the
                // content and reports changes from its late update instead.
                if (position.x == value.x && position.y == value.y)
                    return;
                position = value;
                changed.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { normalizedPosition = new Vector2(value, position.y); }
        }
    }
}
