// Stand-in for the Unity engine: SceneManager. LoadScene takes effect at the end of the frame: every object not
// kept by DontDestroyOnLoad is destroyed, the name becomes the active scene and sceneLoaded lets the host build it.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }

        internal Scene(string name) { this.name = name; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        internal static Scene activeScene = new Scene("");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => StandInHost.RequestSceneLoad(sceneName);

        public static Scene GetActiveScene() => activeScene;

        internal static void RaiseSceneLoaded() => sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
    }
}
