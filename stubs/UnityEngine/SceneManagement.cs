// Stand-in for the Unity engine, not Unity: scenes. A scene is code that the host registers under the scene's name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public sealed class Scene
    {
        public string name { get; private set; }

        internal Scene(string name)
        {
            this.name = name;
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> registered = new Dictionary<string, Action>();
        internal static readonly Scene persistent = new Scene("DontDestroyOnLoad");
        internal static Scene loading;
        private static readonly List<Scene> loaded_ = new List<Scene>();
        private static readonly List<Action> pending_ = new List<Action>();

        // New objects go to the scene being built, else to the first loaded scene, else to no scene
        internal static Scene sceneForNewObjects { get { return loading ?? (loaded_.Count > 0 ? loaded_[0] : null); } }

        public static int sceneCount { get { return loaded_.Count; } }

        public static Scene GetSceneAt(int index)
        {
            return loaded_[index];
        }

        /// <summary>
        /// Loads at once, inside the call, where Unity finishes the load in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Load(sceneName, LoadSceneMode.Single);
        }

        // Done at the start of the next frame
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            pending_.Add(() =>
            {
                Load(sceneName, mode);
                operation.isDone = true;
            });
            return operation;
        }

        public static bool UnloadScene(string sceneName)
        {
            Scene scene = loaded_.Find(s => s.name == sceneName);
            if (scene == null)
            {
                return false;
            }
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                if (gameObject.scene_ == scene && gameObject.transform.parent == null)
                {
                    Object.Destroy(gameObject);
                }
            }
            loaded_.Remove(scene);
            return true;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene scene in loaded_.ToArray())
                {
                    UnloadScene(scene.name);
                }
            }
            Scene newScene = new Scene(sceneName);
            loaded_.Add(newScene);
            loading = newScene;
            try
            {
                registered[sceneName]();
            }
            finally
            {
                loading = null;
            }
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                if (gameObject.scene_ == newScene && gameObject.transform.parent == null)
                {
                    gameObject.Wake();
                }
            }
        }

        internal static void FinishLoads()
        {
            List<Action> loads = new List<Action>(pending_);
            pending_.Clear();
            foreach (Action load in loads)
            {
                load();
            }
        }

        internal static void Reset()
        {
            registered.Clear();
            loaded_.Clear();
            pending_.Clear();
            loading = null;
        }
    }
}
