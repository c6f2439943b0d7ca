// Stand-in for the engine's SceneManager: loading a scene destroys the objects not kept with
// DontDestroyOnLoad and asks the player (Builder) to build the named scene at the end of the frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        static Scene active;
        static string pending;
        static AsyncOperation pendingOperation;

        /// <summary>Set by the player: builds the named scene's objects.</summary>
        public static Action<string> Builder;
        /// <summary>The scenes' names in build order, for LoadScene(int).</summary>
        public static string[] BuildOrder = new string[0];

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { pending = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { pending = BuildOrder[sceneBuildIndex]; }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pending = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pending = sceneName;
            return pendingOperation = new AsyncOperation();
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(BuildOrder[sceneBuildIndex]); }

        /// <summary>Builds a scene now: the player's start, and a load asked for during the last frame.</summary>
        public static void Load(string sceneName)
        {
            Scene old = active;
            if (old.name != null)
            {
                Engine.UnloadScene();
                sceneUnloaded?.Invoke(old);
            }
            active = new Scene { name = sceneName, buildIndex = Array.IndexOf(BuildOrder, sceneName) };
            Time.levelLoadTime = Time.time;
            if (Builder != null) Engine.Build(() => Builder(sceneName));
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(old, active);
        }

        internal static void Unload() { active = new Scene(); pending = null; pendingOperation = null; }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            var op = pendingOperation;
            pending = null; pendingOperation = null;
            Load(name);
            op?.Complete();
        }
    }
}
