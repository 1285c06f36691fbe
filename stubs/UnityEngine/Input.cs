// Stand-in for Unity's Input, KeyCode and Cursor (UnityEngine): state set by the host/tests, edges per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_set = new HashSet<KeyCode>(), s_now = new HashSet<KeyCode>(), s_prev = new HashSet<KeyCode>();
        static readonly HashSet<string> s_btnSet = new HashSet<string>(), s_btnNow = new HashSet<string>(), s_btnPrev = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static void SetKey(KeyCode key, bool down) { if (down) s_set.Add(key); else s_set.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetMousePosition(Vector3 position) => s_mouseSet = position;
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;
        public static void SetButton(string buttonName, bool down) { if (down) s_btnSet.Add(buttonName); else s_btnSet.Remove(buttonName); }

        static Vector3 s_mouseSet;
        public static Vector3 mousePosition { get; private set; }
        public static bool mousePresent => true;

        public static bool GetKey(KeyCode key) => s_now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_now.Contains(key) && !s_prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_now.Contains(key) && s_prev.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetButton(string buttonName) => s_btnNow.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => s_btnNow.Contains(buttonName) && !s_btnPrev.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !s_btnNow.Contains(buttonName) && s_btnPrev.Contains(buttonName);

        // Frame start: what was set becomes this frame's state; the previous state gives the edges.
        internal static void BeginFrame()
        {
            s_prev.Clear(); s_prev.UnionWith(s_now); s_now.Clear(); s_now.UnionWith(s_set);
            s_btnPrev.Clear(); s_btnPrev.UnionWith(s_btnNow); s_btnNow.Clear(); s_btnNow.UnionWith(s_btnSet);
            mousePosition = s_mouseSet;
        }
        internal static void Reset()
        {
            s_set.Clear(); s_now.Clear(); s_prev.Clear(); s_btnSet.Clear(); s_btnNow.Clear(); s_btnPrev.Clear(); s_axes.Clear();
            s_mouseSet = mousePosition = Vector3.zero;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }
}
