// Stand-in for Unity's Resources (UnityEngine): views are JSON files under rootPath; art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static string rootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, GameObject> s_views = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> s_art = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var t = systemTypeInstance;
            if (t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var go = LoadView(path);
                if (go != null) return typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : go;
                if (t != typeof(Object) || !path.StartsWith("Audio/")) return null;
                t = ViewLoader.FindType("AudioClip");
            }
            // For types that are not views, a missing file still yields a blank instance named
            // after the path, never null, whereas Unity's Load returns null when no such asset
            // exists.
            if (!s_art.TryGetValue((path, t), out var art) || Object.IsNull(art))
            {
                art = (Object)Activator.CreateInstance(t, true);
                art.name = Path.GetFileName(path);
                s_art[(path, t)] = art;
            }
            return art;
        }

        static GameObject LoadView(string path)
        {
            if (s_views.TryGetValue(path, out var go) && !Object.IsNull(go)) return go;
            string file = Path.Combine(rootPath, path + ".json");
            if (!File.Exists(file)) return null;
            return s_views[path] = ViewLoader.Load(file);
        }

        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { m_asset = Load(path) };
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
