// Stand-in for the Unity engine (UnityEngine): SceneManagement, scene loads give a blank scene (scenes are not written here).
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public string name { get; internal set; }
        // -1: no scene is in a build list here.
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // At once: every root object not kept by DontDestroyOnLoad is destroyed, then sceneLoaded fires.
        public static void LoadScene(string sceneName)
        {
            Engine.UnloadScene();
            Scene scene = new Scene();
            scene.name = sceneName;
            scene.buildIndex = -1;
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(scene, LoadSceneMode.Single);
            }
        }

        // Loads as LoadScene does; the operation is done when it returns.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation { isDone = true };
        }
    }
}
