// Stand-in for UnityEngine.SceneManagement: scenes are lists of root objects registered by the host (EngineHost.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string m_name;
        internal Scene(string name) { m_name = name; }
        public string name => m_name;
        public string path => m_name == null ? null : "Assets/Scenes/" + m_name + ".unity";
        public bool isLoaded => m_name != null && (Engine.loadedScenes.Contains(m_name) || m_name == Engine.DdolScene);
        public bool IsValid() => m_name != null;
        public int buildIndex => m_name == null ? -1 : Engine.SceneIndex(m_name);
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() => Engine.Roots(m_name).ToArray();
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(Engine.Roots(m_name)); }
        public static bool operator ==(Scene a, Scene b) => a.m_name == b.m_name;
        public static bool operator !=(Scene a, Scene b) => a.m_name != b.m_name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => m_name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        internal static void RaiseLoaded(string n, LoadSceneMode m) => sceneLoaded?.Invoke(new Scene(n), m);
        internal static void RaiseUnloaded(string n) => sceneUnloaded?.Invoke(new Scene(n));

        public static int sceneCount => Engine.loadedScenes.Count;
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
        public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; Engine.activeScene = scene.name; return true; }
        public static Scene GetSceneByName(string name) => Engine.loadedScenes.Contains(name) ? new Scene(name) : default;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.LoadScene(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation(); LoadScene(sceneName, mode); op.Complete(); return op;
        }
        [Obsolete] public static bool UnloadScene(string sceneName) => Engine.UnloadScene(sceneName);
        [Obsolete] public static bool UnloadScene(Scene scene) => Engine.UnloadScene(scene.name);
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!Engine.UnloadScene(sceneName)) return null;
            var op = new AsyncOperation(); op.Complete(); return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);
    }
}
