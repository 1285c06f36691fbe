// Stand-in for Unity's coroutine types (UnityEngine): Coroutine, yield instructions, AsyncOperation; stepped by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_seconds; public WaitForSeconds(float seconds) { m_seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    /// <summary>
    /// This stub makes it a plain class with no keepWaiting, unlike Unity, where it derives from
    /// CustomYieldInstruction.
    /// </summary>
    public class WaitForSecondsRealtime { internal readonly float m_seconds; public WaitForSecondsRealtime(float time) { m_seconds = time; } }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// In this stub, isDone is always true and progress is always 1, unlike Unity, where both
        /// follow the real load.
        /// </summary>
        public bool isDone => true;
        public float progress => 1f;
    }
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset => m_asset;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_method;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;           // what the coroutine waits on
        internal float m_until;           // for WaitForSeconds(Realtime): time to resume at
        internal int m_frame, m_fixedTick;
        internal bool m_done;
        internal List<Coroutine> m_waiters;
    }

    public static partial class PlayerLoop
    {
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static int s_fixedTick;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"No coroutine can start on '{owner?.name}': its object is not active.");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_method = method };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_coroutines.ToArray())
                if (c.m_owner == (object)owner && !c.m_done && which(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            if (c.m_done) return;
            c.m_done = true;
            c.m_stack.Clear();
            s_coroutines.Remove(c);
            if (c.m_waiters == null) return;
            foreach (var w in c.m_waiters) if (!w.m_done && w.m_wait == c) { w.m_wait = null; Step(w); }
        }

        // Runs the coroutine until its next yield, then records what it waits on.
        static void Step(Coroutine c)
        {
            c.m_wait = null;
            while (!c.m_done)
            {
                var e = c.m_stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
                if (c.m_done) return; // stopped from inside
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator nested) { c.m_stack.Push(nested); continue; }
                if (y is Coroutine sub)
                {
                    if (sub.m_done) continue;
                    (sub.m_waiters ??= new List<Coroutine>()).Add(c);
                }
                c.m_wait = y;
                c.m_frame = Time.frameCount;
                c.m_fixedTick = s_fixedTick;
                if (y is WaitForSeconds ws) c.m_until = Time.time + ws.m_seconds;
                else if (y is WaitForSecondsRealtime wr) c.m_until = Time.realtimeSinceStartup + wr.m_seconds;
                return;
            }
        }

        static void RunFixedCoroutines()
        {
            s_fixedTick++;
            foreach (var c in s_coroutines.ToArray())
                if (!c.m_done && c.m_wait is WaitForFixedUpdate && c.m_fixedTick < s_fixedTick) Step(c);
        }

        static void RunCoroutines()
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.m_done || c.m_frame >= Time.frameCount) continue;
                bool ready = c.m_wait switch
                {
                    WaitForSeconds _ => Time.time + 1e-5f >= c.m_until,
                    WaitForSecondsRealtime _ => Time.realtimeSinceStartup + 1e-5f >= c.m_until,
                    WaitForFixedUpdate _ => false,
                    Coroutine sub => sub.m_done,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
                if (ready) Step(c);
            }
        }

        static void StopCoroutinesOf(MonoBehaviour mb)
        {
            if (s_coroutines.Any(c => c.m_owner == (object)mb)) StopCoroutines(mb, c => true);
        }
    }
}
