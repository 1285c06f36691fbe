// Stand-in for Unity's BaseInputModule (UnityEngine.EventSystems): base of input modules, run by the EventSystem on the same object.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        [System.NonSerialized] EventSystem m_system;
        [System.NonSerialized] AxisEventData m_axisData;
        [System.NonSerialized] BaseEventData m_baseData;

        protected EventSystem eventSystem
        {
            get { if (m_system == null) m_system = GetComponent<EventSystem>(); return m_system; }
        }

        public abstract void Process();
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() { return true; }
        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }

        // Below the dead zone (by length) there is no direction; otherwise the larger axis wins,
        // a tie going to the vertical one.
        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (System.Math.Abs(x) > System.Math.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            if (m_axisData == null) m_axisData = new AxisEventData(eventSystem);
            m_axisData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return m_axisData;
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            if (m_baseData == null) m_baseData = new BaseEventData(eventSystem);
            return m_baseData;
        }

        // Exit goes to the old target and its parents, enter to the new target and its parents,
        // both stopping below the deepest object they share. A null target exits everything hovered.
        protected void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || data.pointerEnter == null)
            {
                foreach (var go in data.hovered.ToArray()) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (newEnterTarget == null) { data.pointerEnter = null; return; }
            }
            if (data.pointerEnter == newEnterTarget) return;

            Transform common = null;
            if (data.pointerEnter != null)
                for (var a = data.pointerEnter.transform; a != null && common == null; a = a.parent)
                    for (var b = newEnterTarget.transform; b != null; b = b.parent)
                        if (a == b) { common = a; break; }

            if (data.pointerEnter != null)
                for (var t = data.pointerEnter.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            data.pointerEnter = newEnterTarget;
            for (var t = newEnterTarget.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }
    }
}
