// Part of the Unity engine stand-in: scene loading; a load replaces the scene's objects (except DontDestroyOnLoad ones) at the end of the frame.
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => true;
        public bool IsValid() => name != null;
        public GameObject[] GetRootGameObjects() => Player.RootObjects();
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "Main", buildIndex = 0 };
        static Scene? pending;
        static LoadSceneMode pendingMode;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>
        /// sceneCount is always 1 in this stub, unlike Unity, which counts every loaded scene,
        /// additive ones included.
        /// </summary>
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Request(new Scene { name = sceneName, buildIndex = -1 }, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Request(new Scene { name = "", buildIndex = sceneBuildIndex }, mode);

        /// <summary>
        /// Only queues the same end-of-frame load as LoadScene and returns a finished operation,
        /// unlike Unity, which loads over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(sceneName, mode);
            return new AsyncOperation();
        }

        static void Request(Scene scene, LoadSceneMode mode)
        {
            pending = scene;
            pendingMode = mode;
        }

        // Called by the frame loop after the frame's destroys.
        internal static void FinishLoad()
        {
            if (pending == null)
                return;
            var scene = pending.Value;
            pending = null;
            if (pendingMode == LoadSceneMode.Single)
            {
                foreach (var go in Player.RootObjects())
                    if (!go.dontDestroyOnLoad)
                        Object.DestroyImmediate(go);
                sceneUnloaded?.Invoke(active);
                active = scene;
                Time.levelLoadClock = Time.clock;
            }
            sceneLoaded?.Invoke(scene, pendingMode);
        }

        internal static void Reset()
        {
            active = new Scene { name = "Main", buildIndex = 0 };
            pending = null;
        }
    }
}
