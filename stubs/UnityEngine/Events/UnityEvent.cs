// Stand-in for Unity's UnityEvent family (UnityEngine.Events): persistent calls (from views) then runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall { public Object target; public MethodInfo method; public bool hasArg; public object arg; }
        internal List<PersistentCall> m_calls = new List<PersistentCall>();

        internal void AddPersistent(Object target, MethodInfo method, bool hasArg, object arg) =>
            m_calls.Add(new PersistentCall { target = target, method = method, hasArg = hasArg, arg = arg });

        // New event of the same type with the persistent calls' targets remapped (runtime listeners are not serialized).
        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var c in m_calls) e.AddPersistent(remap(c.target), c.method, c.hasArg, c.arg);
            return e;
        }

        public int GetPersistentEventCount() => m_calls.Count;

        protected void InvokePersistent(bool hasDynamic, object dynamicArg)
        {
            foreach (var c in m_calls.ToArray())
            {
                if (c.target == null) continue;
                var ps = c.method.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { c.hasArg ? c.arg : hasDynamic ? dynamicArg : Default(ps[0].ParameterType) };
                try { c.method.Invoke(c.target, args); }
                catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            }
        }
        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_listeners.Remove(call);
        public void RemoveAllListeners() => m_listeners.Clear();
        public void Invoke()
        {
            InvokePersistent(false, null);
            foreach (var l in m_listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_listeners.Remove(call);
        public void RemoveAllListeners() => m_listeners.Clear();
        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, arg0);
            foreach (var l in m_listeners.ToArray()) l(arg0);
        }
    }
}
