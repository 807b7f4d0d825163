// Stand-in for Unity's UnityEngine.SceneManagement: loading a scene records it as the active one,
// destroys what was not kept (at the end of the frame, in Host) and tells the sceneLoaded listeners.
// Scene contents are not written: the host builds them (Host.BuildScene).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
        public bool IsValid() { return sceneName != null; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene("");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Host.LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.LoadScene(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.LoadScene(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Host.LoadScene(sceneName, mode); }
        public static bool UnloadScene(string sceneName) { Host.UnloadScene(sceneName); return true; }

        internal static Scene Activate(string name, LoadSceneMode mode)
        {
            var scene = new Scene(name);
            if (mode == LoadSceneMode.Single) active = scene;
            return scene;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }

        internal static void Reset() { active = new Scene(""); sceneLoaded = null; }
    }
}
