// Stand-in for Unity's SceneManager (the engine is not rebuilt): scenes are not written; a load destroys what is not kept and raises sceneLoaded, where the game builds the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        public string name => SceneManager.NameOf(m_Handle);
        public int buildIndex => SceneManager.IndexOf(m_Handle);
        /// <summary>
        /// Unity reports the scene's real asset path from any folder, while this stub always builds
        /// it from the name under a fixed Assets/Scenes folder.
        /// </summary>
        public string path => m_Handle > 0 ? "Assets/Scenes/" + name + ".unity" : "";
        public bool isLoaded => SceneManager.IsLoaded(m_Handle);
        public bool IsValid() => m_Handle != 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return EngineCore.sceneObjects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null && g.m_SceneHandle == h).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        internal static int activeHandle;
        static int s_NextHandle;
        static readonly Dictionary<int, int> s_LoadedIndex = new Dictionary<int, int>();   // handle -> build index
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        internal static List<string> buildScenes = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => s_LoadedIndex.Count;
        public static int sceneCountInBuildSettings => buildScenes.Count;

        internal static void Reset()
        {
            activeHandle = 0;
            s_NextHandle = 0;
            s_LoadedIndex.Clear();
            s_Pending.Clear();
            buildScenes = new List<string>();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        internal static string NameOf(int handle) =>
            handle == DontDestroyHandle ? "DontDestroyOnLoad" : s_LoadedIndex.TryGetValue(handle, out var i) && i >= 0 && i < buildScenes.Count ? buildScenes[i] : "";
        internal static int IndexOf(int handle) => handle == DontDestroyHandle ? -1 : s_LoadedIndex.TryGetValue(handle, out var i) ? i : -1;
        internal static bool IsLoaded(int handle) => handle == DontDestroyHandle || s_LoadedIndex.ContainsKey(handle);
        internal static Scene SceneOfHandle(int handle) => new Scene(handle);

        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static bool SetActiveScene(Scene scene)
        {
            if (!s_LoadedIndex.ContainsKey(scene.m_Handle)) return false;
            var old = GetActiveScene();
            activeHandle = scene.m_Handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_LoadedIndex.Keys.ElementAt(index));
        public static Scene GetSceneByName(string name) => new Scene(s_LoadedIndex.FirstOrDefault(p => NameOf(p.Key) == name).Key);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_LoadedIndex.FirstOrDefault(p => p.Value == buildIndex).Key);

        static int ResolveIndex(string sceneName)
        {
            if (sceneName == null) return -1;
            string n = Path.GetFileNameWithoutExtension(sceneName);
            return buildScenes.FindIndex(s => string.Equals(s, n, StringComparison.OrdinalIgnoreCase));
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(ResolveIndex(sceneName), mode, null, sceneName);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, mode, null, "#" + sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { var op = new AsyncOperation(); Queue(ResolveIndex(sceneName), mode, op, sceneName); return op; }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { var op = new AsyncOperation(); Queue(sceneBuildIndex, mode, op, "#" + sceneBuildIndex); return op; }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// Unity unloads over later frames and refuses to unload the last loaded scene, while this
        /// stub unloads at once, even the last scene, and returns an operation that is already
        /// complete.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Unload(scene.m_Handle);
            op.Complete();
            return op;
        }

        static void Queue(int index, LoadSceneMode mode, AsyncOperation op, string what)
        {
            if (index < 0 || index >= buildScenes.Count)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                op?.Complete();
                return;
            }
            s_Pending.Add((index, mode, op));
        }

        // Runs at the end of the frame, as Unity does.
        internal static void ProcessPendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                var p = s_Pending[0];
                if (p.op != null && !p.op.allowSceneActivation) { p.op.m_Progress = 0.9f; return; }
                s_Pending.RemoveAt(0);
                LoadNow(p.index, p.mode);
                p.op?.Complete();
            }
        }

        internal static void LoadNow(int index, LoadSceneMode mode)
        {
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in EngineCore.sceneObjects.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent == null && go.m_SceneHandle != DontDestroyHandle && go.m_SceneHandle != 0) EngineCore.DestroyNow(go);
                foreach (var h in s_LoadedIndex.Keys.ToList())
                {
                    s_LoadedIndex.Remove(h);
                    if (sceneUnloaded != null) EngineCore.SafeCall(() => sceneUnloaded(new Scene(h)));
                }
            }
            int handle = ++s_NextHandle;
            s_LoadedIndex[handle] = index;
            var scene = new Scene(handle);
            // Objects made before any scene was loaded (start-up code) join the first scene.
            foreach (var go in EngineCore.sceneObjects) if (go.m_SceneHandle == 0) go.m_SceneHandle = handle;
            if (mode == LoadSceneMode.Single || activeHandle == 0)
            {
                activeHandle = handle;
                Time.LevelLoaded();
                if (activeSceneChanged != null) EngineCore.SafeCall(() => activeSceneChanged(old, scene));
            }
            if (sceneLoaded != null)
                foreach (Action<Scene, LoadSceneMode> d in sceneLoaded.GetInvocationList()) EngineCore.SafeCall(() => d(scene, mode));
        }

        static void Unload(int handle)
        {
            if (!s_LoadedIndex.ContainsKey(handle)) return;
            foreach (var go in EngineCore.sceneObjects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && go.m_SceneHandle == handle) EngineCore.DestroyNow(go);
            s_LoadedIndex.Remove(handle);
            if (activeHandle == handle) activeHandle = s_LoadedIndex.Keys.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(handle));
        }
    }
}
