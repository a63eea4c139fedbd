// Stand-in for UnityEngine.Application, SystemInfo and Screen (plain C#, no Unity).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>Set by UNITY_PERSISTENT_DATA_PATH; by default the folder Unity's Linux player uses.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "DefaultCompany", "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string identifier { get { return Environment.GetEnvironmentVariable("UNITY_APP_IDENTIFIER") ?? "com.DefaultCompany.Game"; } }
        public static string version { get { return Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0"; } }
        /// <summary>
        /// Fixed at LinuxPlayer in this stub whatever the host system is, unlike Unity, which
        /// reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always the local network in this stub, unlike Unity, which reports the device's actual
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Every URL opened, newest last (a stand-in has no browser).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[open url] " + url);
        }

        /// <summary>
        /// Unity closes the player here; this stub keeps the process running and only sets
        /// Engine.QuitRequested for the host's loop, after OnApplicationQuit and PlayerPrefs.Save.
        /// </summary>
        public static void Quit()
        {
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>()) Engine.Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Headless"; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get { return 96f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }
}
