// Stand-in for Unity's event data (UnityEngine.EventSystems): AbstractEventData, BaseEventData, AxisEventData, PointerEventData, RaycastResult.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Event payloads for handlers: BaseEventData reads and changes selection through its
    /// EventSystem, AxisEventData adds a move direction, and PointerEventData keeps one pointer's
    /// hover, press and drag state.
    /// </summary>
    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class AbstractEventData
    {
        // No handler here marks an event as used, so none ever is.
        public virtual bool used { get { return false; } }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_system;
        public BaseEventData(EventSystem eventSystem) { m_system = eventSystem; }
        // Setting it selects through the event system (deselect/select events).
        public GameObject selectedObject
        {
            get { return m_system.currentSelectedGameObject; }
            set { m_system.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public MoveDirection moveDir { get; set; }
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }
    }

    /// <summary>
    /// Only the hit object is kept, unlike Unity's, which also carries distance, module and more.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }

        GameObject m_pressed;
        public List<GameObject> hovered = new List<GameObject>();
        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { useDragThreshold = true; }

        // A new press target remembers the previous one as lastPress (used for multi-click counting).
        public GameObject pointerPress
        {
            get { return m_pressed; }
            set { if (m_pressed == value) return; lastPress = m_pressed; m_pressed = value; }
        }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }
}
