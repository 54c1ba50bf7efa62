// Stand-in for the Unity player's host side (the engine is not rebuilt): what the stand-in player and the tests drive the engine with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal const string AppName = "GameClient";
        static string s_DataPath;
        static string s_ResourcesRoot;

        public static string DefaultDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), AppName);
        public static string DataPath
        {
            get => s_DataPath ??= DefaultDataPath;
            set { s_DataPath = value; PlayerPrefs.Unload(); SystemInfo.Unload(); }
        }
        public static List<string> ResourceOverlays { get; } = new List<string>();
        public static string ResourcesRoot { get => s_ResourcesRoot ??= Path.Combine(AppContext.BaseDirectory, "Resources"); set { s_ResourcesRoot = value; Resources.ClearCache(); } }
        public static bool QuitRequested => EngineCore.quitRequested;
        public static event Action<string> Log;

        // The scene's (and DontDestroyOnLoad's) root objects, in creation order.
        public static IEnumerable<GameObject> RootObjects => EngineCore.sceneObjects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null).ToArray();

        internal static void RaiseLog(string line)
        {
            var l = Log;
            if (l == null) return;
            try { l(line); } catch (Exception) { }
        }

        // Clears all engine state (objects, scenes, time, input, prefs cache, asset cache, quit flag) so a test can boot again.
        // The host's settings (DataPath, ResourceOverlays, ResourcesRoot, Log subscribers) are kept.
        public static void Reset()
        {
            EngineCore.ResetState();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Random.Reset();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            SystemInfo.Unload();
            Application.Reset();
            Screen.Reset();
            Camera.Reset();
            WWW.ResetAll();
        }

        // Sets the build's scene list, runs [RuntimeInitializeOnLoadMethod]s around loading scene 0, then runs the first frame.
        public static void Boot(string[] sceneNames)
        {
            SceneManager.buildScenes = (sceneNames ?? new string[0]).ToList();
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType t)>();
            foreach (var a in EngineCore.EngineAssemblies())
                foreach (var type in EngineCore.TypesOf(a))
                {
                    if (type.ContainsGenericParameters) continue;
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && m.GetParameters().Length == 0) methods.Add((m, attr.loadType));
                    }
                }
            foreach (var (m, t) in methods.Where(x => x.t != RuntimeInitializeLoadType.AfterSceneLoad)) EngineCore.SafeCall(null, m, null);
            if (SceneManager.buildScenes.Count > 0) SceneManager.LoadNow(0, LoadSceneMode.Single);
            foreach (var (m, t) in methods.Where(x => x.t == RuntimeInitializeLoadType.AfterSceneLoad)) EngineCore.SafeCall(null, m, null);
            Frame(1f / 30f);
        }

        // One frame: input edges, Time, Starts, Update, Invokes, coroutines, LateUpdate, end-of-frame yields, destroys, pending scene load.
        public static void Frame(float deltaTime) => EngineCore.Frame(deltaTime);

        public static void Run(float seconds, float frameTime = 1f / 30f)
        {
            if (frameTime <= 0f) frameTime = 1f / 30f;
            float done = 0f;
            do { Frame(frameTime); done += frameTime; }
            while (done + frameTime * 0.5f < seconds && !EngineCore.quitRequested);
        }

        // The device sends the app to the background (paused) or brings it back: OnApplicationPause on every behaviour.
        public static void Pause(bool paused) => EngineCore.ApplicationPause(paused);
        public static void PressKey(KeyCode key) => Input.QueuePress(key);
        public static void SetMouse(Vector3 position, bool buttonDown) => Input.SetMouse(position, buttonDown);
    }
}
