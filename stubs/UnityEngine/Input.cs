// Stand-in for Unity's Input, KeyCode and Cursor (UnityEngine): state set by the host/tests, edges per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_set = new HashSet<KeyCode>(), s_now = new HashSet<KeyCode>(), s_prev = new HashSet<KeyCode>();

        public static void SetKey(KeyCode key, bool down) { if (down) s_set.Add(key); else s_set.Remove(key); }
        public static void SetMousePosition(Vector3 position) => s_mouseSet = position;

        static Vector3 s_mouseSet;
        public static Vector3 mousePosition { get; private set; }
        public static bool mousePresent => true;

        public static bool GetKey(KeyCode key) => s_now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_now.Contains(key) && !s_prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_now.Contains(key) && s_prev.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        // No named axes or buttons are set up here: axes rest at 0 and buttons are never pressed.
        public static float GetAxis(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;

        // Frame start: what was set becomes this frame's state; the previous state gives the edges.
        internal static void BeginFrame()
        {
            s_prev.Clear(); s_prev.UnionWith(s_now); s_now.Clear(); s_now.UnionWith(s_set);
            mousePosition = s_mouseSet;
        }
        internal static void Reset()
        {
            s_set.Clear(); s_now.Clear(); s_prev.Clear();
            s_mouseSet = mousePosition = Vector3.zero;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    // The keys the scripts and tests name; mouse button n is Mouse0 + n.
    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F12 = 293, LeftShift = 304,
        Mouse0 = 323,
    }
}
