// Stand-in for Unity's GameObject (UnityEngine): components, tag, active state, scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_isAsset;
        internal SceneData m_scene;
        Transform m_transform;

        public GameObject(string name)
        {
            this.name = name;
            m_isAsset = PlayerLoop.s_buildingAssets;
            m_transform = new Transform { m_go = this };
            m_components.Add(m_transform);
            PlayerLoop.Register(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// This stub accepts any tag string, unlike Unity, which throws when a tag that is not
        /// defined is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == m_activeSelf) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) PlayerLoop.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (m_destroyed) throw new MissingReferenceException($"GameObject '{name}' is destroyed; no component can be added to it.");
            if (type == typeof(Transform)) return m_transform;
            if (typeof(RectTransform).IsAssignableFrom(type))
            {
                if (m_transform is RectTransform rt) return rt;
                var r = (RectTransform)Activator.CreateInstance(type, true);
                r.m_go = this;
                m_transform.ReplaceWith(r);
                m_components[0] = r;
                m_transform = r;
                return r;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.Added(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> into)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            into.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.m_children.ToArray()) Collect(child.gameObject, includeInactive, into);
        }

        public void SendMessage(string methodName, object value)
        {
            if (m_destroyed || !activeInHierarchy) return; // Unity sends no messages to inactive objects
            bool received = false;
            foreach (var mb in m_components.OfType<MonoBehaviour>().ToArray())
                if (!mb.m_destroyed) received |= PlayerLoop.SendTo(mb, methodName, value);
            if (!received) Debug.LogError($"No script on '{name}' has a method '{methodName}' for SendMessage.");
        }
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
}
