// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes whose root objects a host-supplied builder creates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        SceneManager.SceneData Data
        {
            get { return SceneManager.DataOf(handle); }
        }

        public string name
        {
            get { return Data?.Name; }
        }

        /// <summary>
        /// Gives the scene name, whereas Unity's path is the scene's asset path inside the project.
        /// </summary>
        public string path
        {
            get { return Data?.Name; }
        }

        public int buildIndex
        {
            get { return Data == null ? -1 : SceneManager.ScenesInBuild.IndexOf(Data.Name); }
        }

        public bool isLoaded
        {
            get { return Data != null && Data.Loaded; }
        }

        public bool IsValid()
        {
            return Data != null;
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        /// <summary>
        /// This never checks that the scene is loaded or valid: it returns any live roots carrying
        /// this handle, where Unity throws an ArgumentException for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.LiveObjects().Where(g => g.sceneHandle == h && g.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handle != b.handle;
        }

        public override bool Equals(object obj)
        {
            return obj is Scene s && s.handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
            public bool Loaded;
        }

        const int DontDestroyHandle = -1;
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode)> pending = new List<(string, LoadSceneMode)>();
        static int nextHandle = 1;
        static int activeHandle;
        static int buildingHandle;

        /// <summary>
        /// Not in Unity: scenes have no content of their own. During a load this is called with the
        /// scene name to create the scene's root objects, and with none set the new scene stays
        /// empty.
        /// </summary>
        public static Action<string> SceneBuilder { get; set; }
        public static List<string> ScenesInBuild { get; set; } = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static bool Building
        {
            get { return buildingHandle != 0; }
        }

        internal static int TargetSceneHandle
        {
            get
            {
                if (buildingHandle != 0)
                {
                    return buildingHandle;
                }
                EnsureDefault();
                return activeHandle;
            }
        }

        static void EnsureDefault()
        {
            if (activeHandle == 0)
            {
                // Not in Unity: the first use before any load creates a loaded scene named after
                // the first ScenesInBuild entry, or "Main" if that list is empty.
                var first = new SceneData { Handle = nextHandle++, Name = ScenesInBuild.FirstOrDefault() ?? "Main", Loaded = true };
                scenes.Add(first);
                activeHandle = first.Handle;
            }
        }

        internal static SceneData DataOf(int handle)
        {
            if (handle == DontDestroyHandle)
            {
                return new SceneData { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad", Loaded = true };
            }
            return scenes.FirstOrDefault(s => s.Handle == handle);
        }

        internal static Scene SceneOf(int handle)
        {
            return new Scene(handle);
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            foreach (GameObject go in Lifecycle.Hierarchy(root, true))
            {
                go.sceneHandle = DontDestroyHandle;
            }
        }

        public static int sceneCount
        {
            get { return scenes.Count(s => s.Loaded); }
        }

        public static int sceneCountInBuildSettings
        {
            get { return ScenesInBuild.Count; }
        }

        public static Scene GetActiveScene()
        {
            EnsureDefault();
            return new Scene(activeHandle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Scene old = GetActiveScene();
            activeHandle = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(scenes.Where(s => s.Loaded).ElementAt(index).Handle);
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData d = scenes.FirstOrDefault(s => s.Loaded && s.Name == name);
            return new Scene(d?.Handle ?? 0);
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < ScenesInBuild.Count ? GetSceneByName(ScenesInBuild[buildIndex]) : new Scene(0);
        }

        static string NameOf(int buildIndex)
        {
            // Throws for an index outside ScenesInBuild, where Unity logs an error and loads
            // nothing.
            if (buildIndex < 0 || buildIndex >= ScenesInBuild.Count)
            {
                throw new ArgumentException("Scene with build index " + buildIndex + " is not in ScenesInBuild");
            }
            return ScenesInBuild[buildIndex];
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any name is queued, whether or not it is listed in ScenesInBuild, while Unity
            // refuses a name missing from the build settings with an error.
            pending.Add((sceneName, mode));
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(NameOf(sceneBuildIndex), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return new AsyncOperation(() => LoadNow(sceneName, mode), 2);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        }

        public static bool UnloadScene(string sceneName)
        {
            SceneData d = scenes.FirstOrDefault(s => s.Loaded && s.Name == sceneName);
            if (d == null)
            {
                return false;
            }
            // This unloads even the last loaded scene, which Unity does not allow.
            Unload(d);
            return true;
        }

        public static bool UnloadScene(Scene scene)
        {
            SceneData d = DataOf(scene.handle);
            if (d == null || !d.Loaded || d.Handle == DontDestroyHandle)
            {
                return false;
            }
            Unload(d);
            return true;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData d = scenes.FirstOrDefault(s => s.Loaded && s.Name == sceneName);
            return d == null ? null : new AsyncOperation(() => Unload(d), 1);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = DataOf(scene.handle);
            return d == null || !d.Loaded ? null : new AsyncOperation(() => Unload(d), 1);
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (name, mode) = pending[0];
                pending.RemoveAt(0);
                LoadNow(name, mode);
            }
        }

        static void Unload(SceneData d)
        {
            if (!d.Loaded)
            {
                return;
            }
            foreach (GameObject root in new Scene(d.Handle).GetRootGameObjects())
            {
                Object.DestroyNow(root);
            }
            d.Loaded = false;
            scenes.Remove(d);
            if (activeHandle == d.Handle)
            {
                SceneData next = scenes.FirstOrDefault(s => s.Loaded);
                activeHandle = next?.Handle ?? 0;
                if (next != null)
                {
                    activeSceneChanged?.Invoke(new Scene(d.Handle), new Scene(next.Handle));
                }
            }
            sceneUnloaded?.Invoke(new Scene(d.Handle));
        }

        static void LoadNow(string name, LoadSceneMode mode)
        {
            EnsureDefault();
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData d in scenes.ToArray())
                {
                    Unload(d);
                }
            }
            var data = new SceneData { Handle = nextHandle++, Name = name, Loaded = true };
            scenes.Add(data);
            buildingHandle = data.Handle;
            try
            {
                SceneBuilder?.Invoke(name);
            }
            finally
            {
                buildingHandle = 0;
            }
            if (mode == LoadSceneMode.Single || activeHandle == 0)
            {
                activeHandle = data.Handle;
                Time.LevelLoadTime = Time.time;
            }
            var scene = new Scene(data.Handle);
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                Lifecycle.ActivateTree(root);
            }
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single)
            {
                activeSceneChanged?.Invoke(old, scene);
            }
        }

        internal static void ResetState()
        {
            scenes.Clear();
            pending.Clear();
            activeHandle = 0;
            buildingHandle = 0;
        }
    }
}
