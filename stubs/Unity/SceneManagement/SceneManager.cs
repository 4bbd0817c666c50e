// Stand-in for the game engine's scene management (UnityEngine.SceneManagement); see README.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    /// <summary>A loaded scene: a handle and the name it was registered with.</summary>
    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle, string name)
        {
            this.handle = handle;
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>Loads and unloads scenes at the start of the next EngineHost.Frame.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => EngineHost.QueueSceneOp(sceneName, LoadSceneMode.Single, false);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) =>
            EngineHost.QueueSceneOp(sceneName, mode, false);

        public static AsyncOperation UnloadSceneAsync(string sceneName) =>
            EngineHost.QueueSceneOp(sceneName, LoadSceneMode.Additive, true);

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
    }
}
