// Stand-in for Unity's Selectable (UnityEngine.UI): interactable state, selection/pointer states and navigation between selectables.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        // Enabled selectables on active objects: the candidates of automatic navigation.
        static readonly List<Selectable> s_List = new List<Selectable>();

        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] bool m_Interactable = true;
        // Runtime state, not copied by Instantiate.
        [NonSerialized] bool isPointerInside, isPointerDown, hasSelection;
        // The state last shown by DoStateTransition (Unity would tint the target graphic with it).
        [NonSerialized] SelectionState m_ShownState;

        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

        // Turning it off drops the selection from this object, as in Unity.
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
                DoStateTransition(currentSelectionState, false);
            }
        }

        public virtual bool IsInteractable() { return m_Interactable; }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown && isPointerInside) return SelectionState.Pressed;
                return hasSelection || isPointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant) { m_ShownState = state; }

        void Evaluate()
        {
            if (IsActive() && IsInteractable()) DoStateTransition(currentSelectionState, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_List.Add(this);
            var es = EventSystem.current;
            hasSelection = es != null && es.currentSelectedGameObject == gameObject;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            s_List.Remove(this);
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

        // Explicit mode uses the links; Horizontal/Vertical/Automatic search in that direction.
        public virtual Selectable FindSelectableOnLeft() { return Find(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, -transform.right); }
        public virtual Selectable FindSelectableOnRight() { return Find(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, transform.right); }
        public virtual Selectable FindSelectableOnUp() { return Find(m_Navigation.selectOnUp, Navigation.Mode.Vertical, transform.up); }
        public virtual Selectable FindSelectableOnDown() { return Find(m_Navigation.selectOnDown, Navigation.Mode.Vertical, -transform.up); }

        Selectable Find(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            return (m_Navigation.mode & axis) != 0 ? FindSelectable(dir) : null;
        }

        // The interactable, navigable selectable whose world position lies in direction dir and
        // scores best on cos(angle)/distance: near and in line wins.
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 pos = transform.position;
            float best = float.NegativeInfinity;
            Selectable pick = null;
            foreach (var sel in s_List)
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.m_Navigation.mode == Navigation.Mode.None) continue;
                Vector3 v = sel.transform.position - pos;
                float dot = dir.x * v.x + dir.y * v.y + dir.z * v.z;
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > best) { best = score; pick = sel; }
            }
            return pick;
        }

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
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && es != null) es.SetSelectedGameObject(gameObject, eventData);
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
