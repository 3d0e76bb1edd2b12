// Part of the Unity engine stand-in: the application, device and screen (values a host may set).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, tvOS = 31,
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai,
        Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Application
    {
        static readonly Assembly entry = Assembly.GetEntryAssembly();

        public static bool isPlaying => true;
        /// <summary>
        /// isEditor and isMobilePlatform are fixed at false in this stub, unlike Unity, which
        /// reports the platform that is running.
        /// </summary>
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static bool quitRequested { get; private set; }
        public static string lastOpenedURL { get; private set; }

        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static string productName { get; set; } = entry?.GetName().Name ?? "Game";
        public static string version { get; set; } = entry?.GetName().Version?.ToString(3) ?? "1.0.0";
        public static string identifier { get; set; } = "com.standin." + productName.ToLowerInvariant();
        public static string bundleIdentifier { get => identifier; set => identifier = value; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        // UNITY_PERSISTENT_DATA_PATH when set, else a folder under the user's local application data.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    path = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "UnityStandIn", productName);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "UnityStandIn", productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This only records the request in this stub, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit() => quitRequested = true;
        /// <summary>
        /// This only records the URL in this stub, unlike Unity, which hands the URL to the system
        /// to open.
        /// </summary>
        public static void OpenURL(string url) => lastOpenedURL = url;
    }

    public static class SystemInfo
    {
        public static string deviceName { get; set; } = Environment.MachineName;
        public static string deviceModel { get; set; } = "Stand-in device";
        public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;

        // Made once and kept beside the player's data, so it stays the same for that data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class Handheld
    {
        /// <summary>
        /// This does nothing in this stub, unlike Unity, which vibrates the handheld device.
        /// </summary>
        public static void Vibrate() { }
    }

    // Android's JNI helper: only its debug flag.
    public static class AndroidJNIHelper
    {
        public static bool debug;
    }
}
