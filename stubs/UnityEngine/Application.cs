// Stand-in for UnityEngine.Application (Unity engine): an Android player with folders under Host.DataFolder.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19,
        Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35,
        Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// isPlaying, isEditor and platform are fixed here; Unity reports the real runtime.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => s_Focused;
        internal static bool s_Focused = true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// These setters do not exist in Unity, where both values are read-only and come from the
        /// device.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath => Host.DataFolder;
        public static string dataPath => Dir("data");
        static string Dir(string n) { var p = Path.Combine(Host.DataFolder, n); Directory.CreateDirectory(p); return p; }

        /// <summary>
        /// Quit only logs here; a Unity player would exit.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null) return;
            foreach (LogCallback d in h.GetInvocationList())
            {
                try { d(condition, stackTrace, type); }
                catch (Exception e) { Console.WriteLine("Exception in log handler: " + e); }
            }
        }
    }
}
