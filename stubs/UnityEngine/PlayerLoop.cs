// Stand-in for Unity's player loop (UnityEngine, engine side): runs frames for the host and tests; object life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        public static bool quitRequested;
        internal static bool s_buildingAssets;
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> s_pending; // Awake/OnEnable deferred while a scene or a clone is built
        static readonly List<Object> s_destroyQueue = new List<Object>();

        public static void RunFrames(int n) { for (int i = 0; i < n && !quitRequested; i++) RunFrame(); }

        public static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();
            Guard(() => InControl.InputManager.UpdateDevices());
            RunStarts();
            // FixedUpdate, the physics step and the fixed-step coroutines run exactly once per
            // frame whenever timeScale is above zero, whereas Unity runs the fixed step zero or
            // more times per frame to keep pace with elapsed scaled time.
            if (Time.timeScale > 0)
            {
                float dt = Time.s_deltaTime;
                Time.s_deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Guard(() => Rigidbody.SimulateStep(Time.fixedDeltaTime));
                RunFixedCoroutines();
                Time.s_deltaTime = dt;
            }
            Broadcast("Update");
            RunCoroutines();
            // OnAnimatorIK goes out once per frame, always with layer index 0, to every started
            // behaviour beside an enabled Animator; Unity calls it once for each animator layer
            // that has IK Pass turned on and passes that layer's index.
            foreach (var mb in s_behaviours.ToArray()) // the animation pass: IK callbacks beside an enabled Animator
                if (mb.m_started && Runnable(mb) && mb.GetComponent<Animator>() is Animator a && a.enabled) SendTo(mb, "OnAnimatorIK", 0);
            Broadcast("LateUpdate");
            ProcessDestroys();
        }

        public static void Reset()
        {
            foreach (var go in s_objects.ToArray()) if (!go.m_destroyed && go.transform.parent == null) DestroyNow(go);
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroyQueue.Clear();
            s_pending = null;
            SceneManager.ResetScenes();
            Time.Reset(); Input.Reset(); Random.Reset();
            Screen.SetResolution(1920, 1080, true); // a new run starts on the default display and quality
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
            QualitySettings.shadowProjection = ShadowProjection.StableFit;
            Cursor.visible = true;
            quitRequested = false;
        }

        static void Guard(Action a) { try { a(); } catch (Exception ex) { Debug.LogException(ex); } }

        static bool Runnable(MonoBehaviour mb) =>
            !mb.m_destroyed && mb.m_awoken && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.m_isAsset;

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in s_behaviours.ToArray())
                    if (!mb.m_started && Runnable(mb)) { mb.m_started = any = true; Call(mb, "Start"); }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_started && Runnable(mb) && GetMessage(mb.GetType(), message) != null) Call(mb, message);
        }

        // ---- registration and life cycle ----
        internal static IEnumerable<GameObject> LiveGameObjects() => s_objects.Where(g => !g.m_destroyed);

        internal static void Register(GameObject go)
        {
            if (go.m_isAsset) return;
            go.m_scene = SceneManager.SceneForNewObject();
            s_objects.Add(go);
        }

        internal static void Added(MonoBehaviour mb)
        {
            if (mb.gameObject.m_isAsset) return;
            s_behaviours.Add(mb);
            if (s_pending != null) { mb.m_deferred = true; s_pending.Add(mb); }
            else if (mb.gameObject.activeInHierarchy) Activate(mb);
        }

        internal static List<MonoBehaviour> BeginDefer()
        {
            var outer = s_pending;
            s_pending ??= new List<MonoBehaviour>();
            return outer;
        }

        internal static void EndDefer(List<MonoBehaviour> outer)
        {
            if (outer != null) return;
            var list = s_pending;
            s_pending = null;
            foreach (var mb in list) mb.m_deferred = false;
            foreach (var mb in list) if (!mb.m_destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.gameObject.activeInHierarchy) { mb.m_onEnabled = true; Call(mb, "OnEnable"); }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_onEnabled) { mb.m_onEnabled = false; Call(mb, "OnDisable"); }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_deferred || !mb.m_awoken || mb.m_destroyed || mb.gameObject.m_isAsset) return;
            if (mb.enabled && mb.gameObject.activeInHierarchy) Activate(mb);
            else Deactivate(mb);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_isAsset) return;
            foreach (var g in Subtree(go))
            {
                foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.m_deferred || mb.m_destroyed || g.activeInHierarchy != nowActive) continue;
                    if (nowActive) Activate(mb);
                    else { Deactivate(mb); StopCoroutinesOf(mb); }
                }
            }
        }

        static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i].transform.m_children.Select(t => t.gameObject));
            return list;
        }

        // ---- destroying ----
        internal static void DestroyLater(Object obj) => s_destroyQueue.Add(obj);

        static void ProcessDestroys()
        {
            while (s_destroyQueue.Count > 0)
            {
                var due = s_destroyQueue.ToList();
                s_destroyQueue.Clear();
                foreach (var obj in due) if (!obj.m_destroyed) DestroyNow(obj);
            }
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case Transform t:
                    Debug.LogError($"The Transform of '{t.name}' goes only with its GameObject; destroy that instead.");
                    return;
                case GameObject go:
                    var all = Subtree(go);
                    var mbs = all.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToArray();
                    foreach (var mb in mbs) { Deactivate(mb); StopCoroutinesOf(mb); }
                    foreach (var mb in mbs) if (mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
                    foreach (var g in all)
                    {
                        foreach (var c in g.m_components) c.m_destroyed = true;
                        g.m_destroyed = true;
                    }
                    go.transform.m_parent?.m_children.Remove(go.transform);
                    go.transform.m_parent = null;
                    break;
                case Component c:
                    if (c is MonoBehaviour m && !m.gameObject.m_isAsset)
                    {
                        Deactivate(m);
                        StopCoroutinesOf(m);
                        if (m.m_awoken) Call(m, "OnDestroy");
                    }
                    c.m_destroyed = true;
                    c.gameObject.m_components.Remove(c);
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), Func<object, object>> s_messages = new Dictionary<(Type, string), Func<object, object>>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                if (m != null) return m;
            }
            return null;
        }

        // Parameterless message compiled to a delegate (so exceptions come straight from the script).
        static Func<object, object> GetMessage(Type type, string name)
        {
            if (s_messages.TryGetValue((type, name), out var f)) return f;
            var m = FindMethod(type, name, 0);
            if (m != null)
            {
                var p = Expression.Parameter(typeof(object));
                Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
                call = m.ReturnType == typeof(void) ? Expression.Block(call, Expression.Constant(null)) : Expression.Convert(call, typeof(object));
                f = Expression.Lambda<Func<object, object>>(call, p).Compile();
            }
            return s_messages[(type, name)] = f;
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            var f = GetMessage(mb.GetType(), message);
            if (f == null) return;
            try { if (f(mb) is IEnumerator e) StartCoroutine(mb, e, null); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static bool SendTo(MonoBehaviour mb, string name, object value)
        {
            var m = (value != null ? FindMethod(mb.GetType(), name, 1) : null) ?? FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
                if (r is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (Exception ex) { Debug.LogException(ex); }
            return true;
        }

        internal static void Rethrow(TargetInvocationException ex) => ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
    }
}
