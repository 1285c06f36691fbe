// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the current selection and, each frame, its input modules.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();

        [SerializeField] GameObject m_firstSelected;
        [SerializeField] bool m_navigate = true;
        [SerializeField] int m_dragThreshold = 5;
        [NonSerialized] GameObject m_selected;
        [NonSerialized] BaseInputModule m_module;
        [NonSerialized] bool m_selecting;
        [NonSerialized] BaseEventData m_selectData;

        public static EventSystem current
        {
            get { s_systems.RemoveAll(s => s == null); return s_systems.Count > 0 ? s_systems[0] : null; }
            set { s_systems.Remove(value); s_systems.Insert(0, value); }
        }

        public GameObject firstSelectedGameObject { get { return m_firstSelected; } set { m_firstSelected = value; } }
        public bool sendNavigationEvents { get { return m_navigate; } set { m_navigate = value; } }
        public int pixelDragThreshold { get { return m_dragThreshold; } set { m_dragThreshold = value; } }
        public GameObject currentSelectedGameObject { get { return m_selected; } }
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
            if (selected == m_selected) return;
            m_selecting = true;
            try
            {
                ExecuteEvents.Execute(m_selected, pointer, ExecuteEvents.deselectHandler);
                m_selected = selected;
                ExecuteEvents.Execute(m_selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_selecting = false; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_selectData == null) m_selectData = new BaseEventData(this);
            SetSelectedGameObject(selected, m_selectData);
        }

        protected override void OnEnable() { base.OnEnable(); s_systems.Add(this); }

        protected override void OnDisable()
        {
            ChangeEventModule(null);
            s_systems.Remove(this);
            base.OnDisable();
        }

        void ChangeEventModule(BaseInputModule module)
        {
            if (m_module == module) return;
            if (m_module != null) m_module.DeactivateModule();
            if (module != null) module.ActivateModule();
            m_module = module;
        }

        // Ticks every module, switches to the first that is supported and wants to activate (or,
        // with none current, the first supported), and otherwise processes the current module.
        // As in Unity, the frame on which the module changes does not Process.
        protected virtual void Update()
        {
            if (current != this) return;
            var modules = new List<BaseInputModule>();
            foreach (var m in GetComponents<BaseInputModule>()) if (m.IsActive()) modules.Add(m);
            if (m_module != null && !modules.Contains(m_module)) ChangeEventModule(null);
            foreach (var m in modules) m.UpdateModule();

            BaseInputModule next = null;
            foreach (var m in modules)
                if (m.IsModuleSupported() && m.ShouldActivateModule()) { next = m; break; }
            if (next == null && m_module == null)
                foreach (var m in modules)
                    if (m.IsModuleSupported()) { next = m; break; }

            if (next != null && next != m_module) ChangeEventModule(next);
            else if (m_module != null) m_module.Process();
        }
    }
}
