// Stand-in for Unity's Application, SystemInfo and Screen (the engine is not rebuilt): the device as an Android phone whose data lives in EngineHost.DataPath.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;

        /// <summary>
        /// Always Android here, whatever the host; Unity reports the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static bool isConsolePlatform => false;
        public static bool isFocused => true;
        /// <summary>
        /// Always true here; Unity gives true only when the player was started with -batchmode.
        /// </summary>
        public static bool isBatchMode => true;
        public static string version => Environment.GetEnvironmentVariable("GAME_APP_VERSION") ?? "1.0.0";
        public static string unityVersion => "2017.4.40f1";
        public static string productName => EngineHost.AppName;
        public static string companyName => "Company";
        public static string identifier => "com.company." + EngineHost.AppName.ToLowerInvariant();
        [Obsolete] public static string bundleIdentifier => identifier;
        public static string installerName => "com.android.vending";
        public static string buildGUID => "00000000000000000000000000000000";
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static string absoluteURL => "";
        public static string persistentDataPath => Dir(EngineHost.DataPath);
        public static string temporaryCachePath => Dir(Path.Combine(EngineHost.DataPath, "cache"));
        public static string dataPath => Path.Combine(EngineHost.DataPath, "data");
        public static string streamingAssetsPath => Path.Combine(EngineHost.DataPath, "StreamingAssets");
        public static string lastOpenedURL { get; private set; }

        static string Dir(string p) { try { Directory.CreateDirectory(p); } catch (Exception) { } return p; }

        // Legacy level API: the SceneManager's scenes.
        [Obsolete] public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
        [Obsolete] public static string loadedLevelName => SceneManager.GetActiveScene().name;
        [Obsolete] public static int levelCount => SceneManager.sceneCountInBuildSettings;
        [Obsolete] public static bool isLoadingLevel => false;
        [Obsolete] public static void LoadLevel(int index) => SceneManager.LoadScene(index);
        [Obsolete] public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        [Obsolete] public static void LoadLevelAdditive(int index) => SceneManager.LoadScene(index, LoadSceneMode.Additive);
        [Obsolete] public static void LoadLevelAdditive(string name) => SceneManager.LoadScene(name, LoadSceneMode.Additive);
        [Obsolete] public static AsyncOperation LoadLevelAsync(int index) => SceneManager.LoadSceneAsync(index);
        [Obsolete] public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name);
        [Obsolete] public static AsyncOperation LoadLevelAdditiveAsync(string name) => SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);

        // Asks the host to stop (after OnApplicationQuit, as Unity).
        public static void Quit()
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            quitting?.Invoke();
            EngineCore.ApplicationQuit();
        }
        /// <summary>
        /// The exit code is dropped here, unlike Unity, which ends the process with it.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        /// <summary>
        /// Only records the address in lastOpenedURL and logs it; Unity hands it to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }
        /// <summary>
        /// Writes no file, unlike Unity, which saves a PNG of the screen.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => levelIndex >= 0 && levelIndex < SceneManager.sceneCountInBuildSettings;
        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManager.buildScenes.Contains(levelName);
        public static bool HasProLicense() => false;
        public static bool RequestAdvertisingIdentifierAsync(Action<string, bool, string> del) { del?.Invoke("", false, "not supported"); return false; }

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            try
            {
                logMessageReceived?.Invoke(condition, stack, type);
                logMessageReceivedThreaded?.Invoke(condition, stack, type);
            }
            catch (Exception) { }
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            quitting = null;
            wantsToQuit = null;
            targetFrameRate = -1;
            runInBackground = false;
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            lastOpenedURL = null;
        }
    }

    public static class SystemInfo
    {
        static string s_DeviceId;

        // Generated once and kept in the data folder, so it is stable across runs.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId != null) return s_DeviceId;
                string file = Path.Combine(EngineHost.DataPath, "device_id");
                try
                {
                    if (File.Exists(file)) s_DeviceId = File.ReadAllText(file).Trim();
                    if (string.IsNullOrEmpty(s_DeviceId))
                    {
                        s_DeviceId = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(EngineHost.DataPath);
                        File.WriteAllText(file, s_DeviceId);
                    }
                }
                catch (Exception e) { Debug.LogWarning("device id not stored: " + e.Message); s_DeviceId ??= Guid.NewGuid().ToString("N"); }
                return s_DeviceId;
            }
        }
        internal static void Unload() => s_DeviceId = null;
        public const string unsupportedIdentifier = "n/a";
        /// <summary>
        /// These device facts are fixed, except processorCount, which is the host's; Unity reads
        /// them all from the device.
        /// </summary>
        public static string deviceModel => "Generic Android Device";
        public static string deviceName => "android";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 9 / API-28";
        public static string processorType => "ARM64";
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 2000;
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "Stand-in GPU";
        public static string graphicsDeviceVendor => "Stand-in";
        public static string graphicsDeviceVersion => "OpenGL ES 3.0";
        public static int graphicsShaderLevel => 35;
        public static int maxTextureSize => 4096;
        public static bool supportsVibration => true;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => true;
        public static bool supportsLocationService => false;
        public static float batteryLevel => 1f;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static int s_Width = 1280, s_Height = 720;
        public static int width => s_Width;
        public static int height => s_Height;
        public static float dpi => 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool fullScreen { get; set; } = true;
        public static bool showCursor { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Rect safeArea => new Rect(0, 0, s_Width, s_Height);
        /// <summary>
        /// The new size shows at once in width and height; in Unity a resolution change takes
        /// effect only after the current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
        internal static void Reset() { s_Width = 1280; s_Height = 720; sleepTimeout = SleepTimeout.SystemSetting; orientation = ScreenOrientation.LandscapeLeft; }
    }
}
