// Stand-in for Unity's Object (UnityEngine): identity, destroyed-equals-null, Destroy and Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        [NonSerialized] readonly int m_id = --s_nextId;
        [NonSerialized] internal bool m_destroyed, m_destroyPending;
        [NonSerialized] string m_name;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_name;
        internal virtual void SetName(string value) => m_name = value;
        public int GetInstanceID() => m_id;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";
        public override int GetHashCode() => m_id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.m_destroyPending) return;
            obj.m_destroyPending = true;
            PlayerLoop.DestroyLater(obj);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
        /// <summary>
        /// Only the components of active GameObjects are searched here, so asking for GameObject
        /// itself gives an empty array, whereas Unity also returns active GameObjects for that
        /// type.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = PlayerLoop.LiveGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components)
                .Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToList();
            var arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }
    }
}
