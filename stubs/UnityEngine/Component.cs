// Stand-in for Unity's Component and Behaviour (UnityEngine).
using System;

namespace UnityEngine
{
    // Instantiate copies stand-in components (types of this stubs assembly) automatically: every instance
    // field not marked [NonSerialized] is copied (Object references remapped), so stand-ins need no copy code.
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_go;
        public GameObject gameObject => m_go;
        public Transform transform => m_go.transform;
        internal override string GetName() => m_go?.name;
        internal override void SetName(string value) => m_go.name = value;

        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value) => m_go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb) PlayerLoop.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_go != null && m_go.activeInHierarchy;
    }
}
