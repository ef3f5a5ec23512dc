// Stand-in for UnityEngine.SceneManagement: scenes are lists of root objects registered by the host (EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.LoadScene(sceneName, mode);
        [System.Obsolete] public static bool UnloadScene(string sceneName) => Engine.UnloadScene(sceneName);
    }
}
