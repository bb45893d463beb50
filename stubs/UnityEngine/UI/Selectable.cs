// Stand-in of UnityEngine.UI.Selectable and ColorBlock (Unity engine stand-in).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public Color selectedColor { get; set; }

        public Color disabledColor { get; set; }

        public float colorMultiplier { get; set; }

        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
            selectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        private static readonly List<Selectable> selectables = new List<Selectable>();

        private bool interactableValue = true;
        private ColorBlock colorBlock = ColorBlock.defaultColorBlock;
        private bool isPointerInside;
        private bool isPointerDown;
        private bool hasSelection;

        public Transition transition { get; set; } = Transition.ColorTint;

        public Graphic targetGraphic { get; set; }

        public ColorBlock colors
        {
            get { return colorBlock; }
            set
            {
                colorBlock = value;
                OnSetProperty();
            }
        }

        public bool interactable
        {
            get { return interactableValue; }
            set
            {
                if (interactableValue == value)
                    return;
                interactableValue = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        /// <summary>
        /// Only the flag counts here; Unity's IsInteractable also returns false inside a
        /// CanvasGroup that blocks interaction.
        /// </summary>
        internal bool IsInteractable()
        {
            return interactableValue;
        }

        private SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                    return SelectionState.Disabled;
                if (isPointerDown)
                    return SelectionState.Pressed;
                if (hasSelection)
                    return SelectionState.Selected;
                if (isPointerInside)
                    return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected override void Awake()
        {
            if (targetGraphic == null)
                targetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!selectables.Contains(this))
                selectables.Add(this);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                hasSelection = true;
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            selectables.Remove(this);
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            if (transition == Transition.ColorTint)
                StartColorTween(Color.white, true);
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            selectables.Remove(this);
            base.OnDestroy();
        }

        private void OnSetProperty()
        {
            DoStateTransition(currentSelectionState, false);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy)
                return;
            Color tintColor;
            switch (state)
            {
                case SelectionState.Normal:
                    tintColor = colorBlock.normalColor;
                    break;
                case SelectionState.Highlighted:
                    tintColor = colorBlock.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    tintColor = colorBlock.pressedColor;
                    break;
                case SelectionState.Selected:
                    tintColor = colorBlock.selectedColor;
                    break;
                case SelectionState.Disabled:
                    tintColor = colorBlock.disabledColor;
                    break;
                default:
                    tintColor = Color.black;
                    break;
            }
            // Only ColorTint has an effect in this stub; in Unity SpriteSwap swaps sprites and
            // Animation sets Animator triggers.
            if (transition == Transition.ColorTint)
                StartColorTween(tintColor * colorBlock.colorMultiplier, instant);
        }

        private void StartColorTween(Color targetColor, bool instant)
        {
            if (targetGraphic == null)
                return;
            targetGraphic.CrossFadeColor(targetColor, instant ? 0f : colorBlock.fadeDuration, true, true);
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive() || !IsInteractable())
                return;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Scores other selectables by transform position alone against world down; Unity also
        /// honours the Navigation mode and explicit targets, turns the direction by the object's
        /// rotation and measures from rect edges.
        /// </summary>
        public virtual Selectable FindSelectableOnDown()
        {
            Vector3 here = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable sel in selectables)
            {
                if (sel == this || sel == null || !sel.IsInteractable())
                    continue;
                Vector3 there = sel.transform.position;
                float dx = there.x - here.x, dy = there.y - here.y, dz = there.z - here.z;
                float dot = -dy;
                if (dot <= 0)
                    continue;
                float score = dot / (dx * dx + dy * dy + dz * dz);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = sel;
                }
            }
            return best;
        }

        /// <summary>
        /// Any pointer button presses here; Unity ignores all but the left button in OnPointerDown
        /// and OnPointerUp.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }
    }
}
