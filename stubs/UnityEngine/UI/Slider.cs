// Stand-in for Unity's Slider (UnityEngine.UI): a left-to-right value in minValue..maxValue, stepped by moves or set by the pointer.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public float minValue = 0f;
        public float maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] float m_value;
        [SerializeField] SliderEvent m_onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_onValueChanged; } set { m_onValueChanged = value; } }
        public virtual float value { get { return wholeNumbers ? MathF.Round(m_value) : m_value; } set { Set(value, true); } }

        protected override void OnEnable() { base.OnEnable(); Set(m_value, false); }

        // Clamped (and rounded when wholeNumbers); onValueChanged only on a real change. Before
        // Awake (a view or scene being built) the value is stored as given, like a serialized one.
        protected virtual void Set(float input, bool sendCallback)
        {
            if (!m_awoken) { m_value = input; return; }
            float v = input < minValue ? minValue : input > maxValue ? maxValue : input;
            if (wholeNumbers) v = MathF.Round(v);
            if (m_value == v) return;
            m_value = v;
            if (sendCallback) m_onValueChanged.Invoke(v);
        }

        // Left/right steps the value (1, or a tenth of the range) unless navigation leads somewhere
        // in that direction. Up/down navigate.
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            float step = wholeNumbers ? 1f : (maxValue - minValue) * 0.1f;
            if (eventData.moveDir == MoveDirection.Left && FindSelectableOnLeft() == null) Set(value - step, true);
            else if (eventData.moveDir == MoveDirection.Right && FindSelectableOnRight() == null) Set(value + step, true);
            else base.OnMove(eventData);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            SetFromPointer(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData) { SetFromPointer(eventData); }

        // The pointer's x across this object's rect maps to minValue..maxValue.
        void SetFromPointer(PointerEventData eventData)
        {
            var rt = transform as RectTransform;
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable() || rt == null || rt.rect.width <= 0f) return;
            Vector3 local = rt.InverseTransformPoint(new Vector3(eventData.position.x, eventData.position.y, rt.position.z));
            float t = (local.x - rt.rect.x) / rt.rect.width;
            Set(minValue + (t < 0f ? 0f : t > 1f ? 1f : t) * (maxValue - minValue), true);
        }
    }
}
