// Stand-in for Unity's PointerInputModule (UnityEngine.EventSystems): mouse pointer data, raycasts against GraphicRaycasters, hover and drag.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class PointerInputModule : BaseInputModule
    {
        const int LeftPointer = -1, RightPointer = -2, MiddlePointer = -3;

        [System.NonSerialized] protected Dictionary<int, PointerEventData> m_pointers = new Dictionary<int, PointerEventData>();
        [System.NonSerialized] readonly MouseState m_mouse = new MouseState();

        public class MouseButtonEventData
        {
            public PointerEventData.FramePressState buttonState;
            public PointerEventData buttonData;
            public bool PressedThisFrame() { return buttonState == PointerEventData.FramePressState.Pressed || buttonState == PointerEventData.FramePressState.PressedAndReleased; }
            public bool ReleasedThisFrame() { return buttonState == PointerEventData.FramePressState.Released || buttonState == PointerEventData.FramePressState.PressedAndReleased; }
        }

        protected class ButtonState
        {
            public PointerEventData.InputButton button;
            public MouseButtonEventData eventData = new MouseButtonEventData();
        }

        protected class MouseState
        {
            readonly List<ButtonState> m_buttons = new List<ButtonState>();

            public ButtonState GetButtonState(PointerEventData.InputButton button)
            {
                foreach (var s in m_buttons) if (s.button == button) return s;
                var state = new ButtonState { button = button };
                m_buttons.Add(state);
                return state;
            }

            public void SetButtonState(PointerEventData.InputButton button, PointerEventData.FramePressState stateForMouseButton, PointerEventData data)
            {
                var s = GetButtonState(button);
                s.eventData.buttonState = stateForMouseButton;
                s.eventData.buttonData = data;
            }
        }

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (m_pointers.TryGetValue(id, out data) || !create) return false;
            data = new PointerEventData(eventSystem);
            m_pointers.Add(id, data);
            return true;
        }

        protected static PointerEventData.FramePressState StateForMouseButton(int buttonId)
        {
            bool pressed = Input.GetMouseButtonDown(buttonId), released = Input.GetMouseButtonUp(buttonId);
            if (pressed && released) return PointerEventData.FramePressState.PressedAndReleased;
            if (pressed) return PointerEventData.FramePressState.Pressed;
            if (released) return PointerEventData.FramePressState.Released;
            return PointerEventData.FramePressState.NotChanged;
        }

        protected virtual MouseState GetMousePointerEventData() { return GetMousePointerEventData(0); }

        // The left pointer is raycast at Input.mousePosition; right and middle share its position and hit.
        protected virtual MouseState GetMousePointerEventData(int id)
        {
            PointerEventData left;
            bool created = GetPointerData(LeftPointer, out left, true);
            Vector3 mouse = Input.mousePosition;
            var pos = new Vector2(mouse.x, mouse.y);
            if (created) left.position = pos;
            left.delta = pos - left.position;
            left.position = pos;
            // This stub always sets scroll to zero, unlike Unity, which copies the mouse scroll
            // delta from input here.
            left.scrollDelta = Vector2.zero;
            left.button = PointerEventData.InputButton.Left;
            left.pointerCurrentRaycast = new RaycastResult { gameObject = GraphicRaycaster.RaycastAll(pos) };

            PointerEventData right, middle;
            GetPointerData(RightPointer, out right, true);
            CopyFromTo(left, right);
            right.button = PointerEventData.InputButton.Right;
            GetPointerData(MiddlePointer, out middle, true);
            CopyFromTo(left, middle);
            middle.button = PointerEventData.InputButton.Middle;

            m_mouse.SetButtonState(PointerEventData.InputButton.Left, StateForMouseButton(0), left);
            m_mouse.SetButtonState(PointerEventData.InputButton.Right, StateForMouseButton(1), right);
            m_mouse.SetButtonState(PointerEventData.InputButton.Middle, StateForMouseButton(2), middle);
            return m_mouse;
        }

        protected void CopyFromTo(PointerEventData from, PointerEventData to)
        {
            to.position = from.position;
            to.delta = from.delta;
            to.scrollDelta = from.scrollDelta;
            to.pointerCurrentRaycast = from.pointerCurrentRaycast;
            to.pointerEnter = from.pointerEnter;
        }

        protected virtual void ProcessMove(PointerEventData pointerEvent)
        {
            HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
        }

        // Dragging starts once the pointer has moved past the event system's drag threshold from
        // the press; a drag that leaves the pressed object cancels its click.
        protected virtual void ProcessDrag(PointerEventData pointerEvent)
        {
            if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null) return;
            if (!pointerEvent.dragging)
            {
                float threshold = eventSystem.pixelDragThreshold;
                if (pointerEvent.useDragThreshold && (pointerEvent.pressPosition - pointerEvent.position).sqrMagnitude < threshold * threshold) return;
                // This stub sets dragging without sending a begin-drag event first, unlike Unity,
                // which runs IBeginDragHandler on pointerDrag when a drag starts.
                pointerEvent.dragging = true;
            }
            if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;
            }
            ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
        }

        protected void ClearSelection()
        {
            var baseEventData = GetBaseEventData();
            foreach (var pointer in m_pointers.Values) HandlePointerExitAndEnter(pointer, null);
            m_pointers.Clear();
            eventSystem.SetSelectedGameObject(null, baseEventData);
        }

        // Clears the selection when the press lands on something that would not itself be selected.
        protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
        {
            var selectHandlerGO = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
            if (selectHandlerGO != eventSystem.currentSelectedGameObject)
                eventSystem.SetSelectedGameObject(null, pointerEvent);
        }
    }
}
