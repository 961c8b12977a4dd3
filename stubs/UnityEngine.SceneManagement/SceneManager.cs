// Stand-in for UnityEngine.SceneManagement: the active scene's name; LoadScene at the end of the frame
// destroys what DontDestroyOnLoad does not keep, switches the active scene and raises sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single }

    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        private static string s_active = "";
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = s_active }; }
        public static void LoadScene(string a_sceneName) { Engine.LoadScene(a_sceneName); }

        /// <summary>Makes the named scene active and raises sceneLoaded (Engine's part of a load).</summary>
        internal static void Activate(string a_sceneName) {
            s_active = a_sceneName;
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void ResetState() {
            s_active = "";
            sceneLoaded = null;
        }
    }
}
