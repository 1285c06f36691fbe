// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the current selection and, each frame, its input modules.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_navigate = true;
        [SerializeField] int m_DragThreshold = 5;
        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] BaseInputModule m_CurrentInputModule;
        [NonSerialized] bool m_selecting;
        [NonSerialized] BaseEventData m_selectData;

        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => s == null); return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set { s_Systems.Remove(value); s_Systems.Insert(0, value); }
        }

        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public bool sendNavigationEvents { get { return m_navigate; } set { m_navigate = value; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_selecting; } }

        // The old selection gets OnDeselect, then the new one OnSelect. Selecting from inside a
        // select/deselect handler is refused with an error, as in Unity.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_selecting)
            {
                Debug.LogError("Cannot select " + selected + ": another selection change is still under way.");
                return;
            }
            if (selected == m_CurrentSelected) return;
            m_selecting = true;
            try
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_selecting = false; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_selectData == null) m_selectData = new BaseEventData(this);
            SetSelectedGameObject(selected, m_selectData);
        }

        protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }

        protected override void OnDisable()
        {
            ChangeEventModule(null);
            s_Systems.Remove(this);
            base.OnDisable();
        }

        void ChangeEventModule(BaseInputModule module)
        {
            if (m_CurrentInputModule == module) return;
            if (m_CurrentInputModule != null) m_CurrentInputModule.DeactivateModule();
            if (module != null) module.ActivateModule();
            m_CurrentInputModule = module;
        }

        // Ticks every module, switches to the first that is supported and wants to activate (or,
        // with none current, the first supported), and otherwise processes the current module.
        // As in Unity, the frame on which the module changes does not Process.
        protected virtual void Update()
        {
            if (current != this) return;
            var modules = new List<BaseInputModule>();
            foreach (var m in GetComponents<BaseInputModule>()) if (m.IsActive()) modules.Add(m);
            if (m_CurrentInputModule != null && !modules.Contains(m_CurrentInputModule)) ChangeEventModule(null);
            foreach (var m in modules) m.UpdateModule();

            BaseInputModule next = null;
            foreach (var m in modules)
                if (m.IsModuleSupported() && m.ShouldActivateModule()) { next = m; break; }
            if (next == null && m_CurrentInputModule == null)
                foreach (var m in modules)
                    if (m.IsModuleSupported()) { next = m; break; }

            if (next != null && next != m_CurrentInputModule) ChangeEventModule(next);
            else if (m_CurrentInputModule != null) m_CurrentInputModule.Process();
        }
    }
}
