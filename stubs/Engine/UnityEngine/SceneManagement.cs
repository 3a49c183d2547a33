// Stand-in for the game engine's scene manager: a load replaces the scene's objects (those kept with
// DontDestroyOnLoad stay) at the end of the frame; the player registers a builder for each scene name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Scene names in build order, each with the code that builds its objects.</summary>
        public static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        static Scene active;
        static Scene? pending;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            int index = scenes.FindIndex(s => s.name == sceneName);
            if (index < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not in the build."); return; }
            pending = new Scene { name = sceneName, buildIndex = index };
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(scenes[sceneBuildIndex].name);

        /// <summary>Called by the loop at the end of a frame.</summary>
        internal static void LoadPending()
        {
            if (pending == null) return;
            Scene next = pending.Value;
            pending = null;
            foreach (GameObject root in EngineLoop.Roots.Where(r => !r.keepOnLoad)) EngineLoop.DestroyNow(root);
            active = next;
            EngineLoop.Build(scenes[next.buildIndex].build);
            sceneLoaded?.Invoke(next, LoadSceneMode.Single);
        }
    }
}
