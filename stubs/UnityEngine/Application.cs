// Stands in for Unity's engine API (UnityEngine): Application, Screen, SystemInfo, Random, AudioListener.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        static string dataPath;
        /// <summary>Settable in the stand-in: the player's data folder.</summary>
        public static string persistentDataPath
        {
            get => dataPath ??= Path.Combine(AppContext.BaseDirectory, "PersistentData");
            set => dataPath = value;
        }
        /// <summary>Settable in the stand-in (Unity takes them from the build settings).</summary>
        public static string identifier { get; set; } = "com.example.game";
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// This is always Android, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This only prints the address; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Print("OpenURL: " + url);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>Settable in the stand-in by the player.</summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi { get; set; } = 320f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        // kept in the data folder, as a device keeps its id
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(file)) return File.ReadAllText(file).Trim();
                var id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(file, id);
                return id;
            }
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static float value => (float)rng.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// It never returns max, since NextDouble stays below 1; Unity's float Range can return
        /// max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
