// Stand-in for Unity's UnityEvent family (UnityEngine.Events): the persistent calls that the views wire up.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall { public Object target; public MethodInfo method; public bool hasArg; public object arg; }
        internal List<PersistentCall> m_calls = new List<PersistentCall>();

        internal void AddPersistent(Object target, MethodInfo method, bool hasArg, object arg) =>
            m_calls.Add(new PersistentCall { target = target, method = method, hasArg = hasArg, arg = arg });

        // New event of the same type with the persistent calls' targets remapped.
        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var c in m_calls) e.AddPersistent(remap(c.target), c.method, c.hasArg, c.arg);
            return e;
        }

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
        /// <summary>
        /// Only persistent calls run in this stub, and there is no AddListener, unlike Unity, where
        /// runtime listeners also run on Invoke.
        /// </summary>
        public void Invoke() => InvokePersistent(false, null);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokePersistent(true, arg0);
    }
}
