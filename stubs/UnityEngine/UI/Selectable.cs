// Stand-in for Unity's Selectable (UnityEngine.UI): interactable state, selection/pointer states and navigation between selectables.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        [SerializeField] Navigation m_navigation = Navigation.defaultNavigation;
        /// <summary>
        /// Only fadeDuration gets Unity's default of 0.1 here. The colors keep their type's default
        /// values, whereas Unity's default block starts them at white and light greys.
        /// </summary>
        [SerializeField] ColorBlock m_colors = new ColorBlock { fadeDuration = 0.1f };
        [SerializeField] bool m_interactable = true;
        // Runtime state, not copied by Instantiate.
        [NonSerialized] bool isPointerInside, isPointerDown, hasSelection;

        public Navigation navigation { get { return m_navigation; } set { m_navigation = value; } }
        public ColorBlock colors { get { return m_colors; } set { m_colors = value; } }

        // Turning it off drops the selection from this object, as in Unity.
        public bool interactable
        {
            get { return m_interactable; }
            set
            {
                if (m_interactable == value) return;
                m_interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
                DoStateTransition(currentSelectionState, false);
            }
        }

        /// <summary>
        /// Unity also returns false here while an enclosing CanvasGroup blocks interaction; this
        /// stub checks only the interactable flag.
        /// </summary>
        public virtual bool IsInteractable() { return m_interactable; }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown && isPointerInside) return SelectionState.Pressed;
                return hasSelection || isPointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        // Unity would tint the target graphic for the state; nothing is drawn here.
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        void Evaluate()
        {
            if (IsActive() && IsInteractable()) DoStateTransition(currentSelectionState, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var es = EventSystem.current;
            hasSelection = es != null && es.currentSelectedGameObject == gameObject;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            isPointerInside = isPointerDown = hasSelection = false;
            DoStateTransition(SelectionState.Normal, true);
            base.OnDisable();
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        // Only Explicit mode leads anywhere, by its links: there is no search for a neighbour.
        public Selectable FindSelectableOnLeft() { return Find(m_navigation.selectOnLeft); }
        public Selectable FindSelectableOnRight() { return Find(m_navigation.selectOnRight); }
        public Selectable FindSelectableOnUp() { return Find(m_navigation.selectOnUp); }
        public Selectable FindSelectableOnDown() { return Find(m_navigation.selectOnDown); }

        Selectable Find(Selectable explicitTarget) { return m_navigation.mode == Navigation.Mode.Explicit ? explicitTarget : null; }

        void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            var es = EventSystem.current;
            if (IsInteractable() && m_navigation.mode != Navigation.Mode.None && es != null) es.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            Evaluate();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            Evaluate();
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; Evaluate(); }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; Evaluate(); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; Evaluate(); }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; Evaluate(); }
    }
}
