// Stand-in for Unity's SceneManager, Scene and LoadSceneMode (UnityEngine.SceneManagement): scenes are builders the host/tests register.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData { public string name; public bool loaded = true; }

    public struct Scene
    {
        internal readonly SceneData m_data;
        internal Scene(SceneData data) { m_data = data; }
        public bool isLoaded => m_data != null && m_data.loaded;
        public GameObject[] GetRootGameObjects() => m_data == null ? new GameObject[0] : SceneManager.Roots(m_data).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.m_data == b.m_data;
        public static bool operator !=(Scene a, Scene b) => a.m_data != b.m_data;
        public override bool Equals(object o) => o is Scene s && s.m_data == m_data;
        public override int GetHashCode() => m_data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static readonly List<SceneData> s_loaded = new List<SceneData>();
        static SceneData s_active, s_building;

        public static void RegisterScene(string name, Action build) => s_builders[name] = build;

        internal static SceneData SceneForNewObject() => s_building ?? ActiveData();
        static SceneData ActiveData()
        {
            if (s_active == null || !s_active.loaded)
            {
                s_active = s_loaded.FirstOrDefault();
                if (s_active == null) s_loaded.Add(s_active = new SceneData { name = "Untitled" });
            }
            return s_active;
        }
        internal static IEnumerable<GameObject> Roots(SceneData d) =>
            PlayerLoop.LiveGameObjects().Where(g => g.m_scene == d && g.transform.parent == null);

        public static Scene GetSceneByName(string name) => new Scene(s_loaded.LastOrDefault(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            s_active = scene.m_data;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError($"There is no scene '{sceneName}' to load: none was registered under that name.");
                return null;
            }
            // The scene is built at once, inside this call, and Single mode unloads the old scenes
            // before building. The returned operation is only a token. Unity loads across later
            // frames and switches scenes when the load completes.
            if (mode == LoadSceneMode.Single) foreach (var s in s_loaded.ToArray()) Unload(s);
            var data = new SceneData { name = sceneName };
            s_loaded.Add(data);
            if (mode == LoadSceneMode.Single) s_active = data;
            var outerBuilding = s_building;
            var outer = PlayerLoop.BeginDefer();
            s_building = data;
            try { build(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { s_building = outerBuilding; PlayerLoop.EndDefer(outer); }
            return new AsyncOperation();
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            if (!sourceScene.isLoaded || !destinationScene.isLoaded || sourceScene == destinationScene) return;
            foreach (var g in PlayerLoop.LiveGameObjects().Where(g => g.m_scene == sourceScene.m_data).ToList()) g.m_scene = destinationScene.m_data;
            sourceScene.m_data.loaded = false;
            s_loaded.Remove(sourceScene.m_data);
            if (s_active == sourceScene.m_data) s_active = destinationScene.m_data;
        }

        public static bool UnloadScene(string sceneName)
        {
            var d = s_loaded.LastOrDefault(s => s.name == sceneName);
            if (d == null) return false;
            Unload(d);
            return true;
        }
        static void Unload(SceneData d)
        {
            foreach (var g in Roots(d).ToList()) Object.DestroyImmediate(g);
            d.loaded = false;
            s_loaded.Remove(d);
        }

        internal static void ResetScenes()
        {
            foreach (var d in s_loaded) d.loaded = false;
            s_loaded.Clear();
            s_active = s_building = null;
        }
    }
}
