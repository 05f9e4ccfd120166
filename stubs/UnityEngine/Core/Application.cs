// Stand-in for the Unity engine's Application and Screen (UnityEngine): host-set platform and screen size.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11
    }

    public static class Application
    {
        // Stand-in only setter; Android by default (a phone build).
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        // Stand-in only: the last address OpenURL was given.
        public static string lastOpenedURL { get; private set; }

        // A folder under the temp dir, or the GAME_DATA_PATH environment variable.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        internal static void ResetState()
        {
            platform = RuntimePlatform.Android;
            targetFrameRate = -1;
            lastOpenedURL = null;
        }
    }

    public static class Screen
    {
        // Stand-in only setters; 1080x1920 portrait by default.
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }
}
