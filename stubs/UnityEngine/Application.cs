// Stand-in for the Unity engine (UnityEngine): Application (platform, paths in a working folder, quitting, log and before-render events) and its enums.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    /// <summary>Where the stand-in finds the project's assets and keeps its files.</summary>
    internal static class Paths
    {
        /// <summary>Names the project folder (the one holding Assets/) when set.</summary>
        internal const string AssetsVariable = "UNITY_STANDIN_PROJECT";
        /// <summary>Names the working folder (persistent data, cache, PlayerPrefs) when set.</summary>
        internal const string DataVariable = "UNITY_STANDIN_DATA";

        private static string projectFolder;
        private static string dataFolder;

        /// <summary>The folder holding Assets/: the variable's, else the first one up from the current directory.</summary>
        internal static string ProjectFolder
        {
            get
            {
                if (projectFolder != null) return projectFolder;
                string env = Environment.GetEnvironmentVariable(AssetsVariable);
                if (!string.IsNullOrEmpty(env))
                {
                    env = Path.GetFullPath(env);
                    projectFolder = Path.GetFileName(env.TrimEnd('/', '\\')) == "Assets" ? Path.GetDirectoryName(env.TrimEnd('/', '\\')) : env;
                    return projectFolder;
                }
                for (string dir = Directory.GetCurrentDirectory(); dir != null; dir = Path.GetDirectoryName(dir))
                    if (Directory.Exists(Path.Combine(dir, "Assets"))) return projectFolder = dir;
                return projectFolder = Directory.GetCurrentDirectory();
            }
            set { projectFolder = value; }
        }

        internal static string AssetsFolder { get { return Path.Combine(ProjectFolder, "Assets"); } }
        internal static string ResourcesFolder { get { return Path.Combine(AssetsFolder, "Resources"); } }

        /// <summary>The working folder: the variable's, else unity-standin in the temp folder.</summary>
        internal static string DataFolder
        {
            get
            {
                if (dataFolder != null) return dataFolder;
                string env = Environment.GetEnvironmentVariable(DataVariable);
                dataFolder = !string.IsNullOrEmpty(env) ? Path.GetFullPath(env) : Path.Combine(Path.GetTempPath(), "unity-standin");
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
            set { dataFolder = value; if (value != null) Directory.CreateDirectory(value); }
        }

        internal static string Sub(string name)
        {
            string p = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(p);
            return p;
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        /// <summary>Raised each frame after LateUpdate, where Unity raises it before rendering.</summary>
        public static event Events.UnityAction onBeforeRender;

        internal static void RaiseBeforeRender() { if (onBeforeRender != null) onBeforeRender(); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            // Both handlers run here, one after the other on the caller's thread, with the
            // threaded one first. Unity passes logMessageReceived only messages that were logged
            // on the main thread.
            LogCallback threaded = logMessageReceivedThreaded, main = logMessageReceived;
            try
            {
                if (threaded != null) threaded(condition, stackTrace, type);
                if (main != null) main(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                lock (Debug.Output) Debug.Output.WriteLine("Exception in a log handler: " + e);
            }
        }

        /// <summary>A headless Linux player: not the editor, not a phone.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }

        /// <summary>
        /// Gives the project's Assets folder, as Unity does in the editor, even though isEditor is
        /// false. A Unity Linux player gives its own data folder beside the executable instead.
        /// </summary>
        public static string dataPath { get { return Paths.AssetsFolder; } }
        public static string streamingAssetsPath { get { return Path.Combine(Paths.AssetsFolder, "StreamingAssets"); } }
        public static string persistentDataPath { get { return Paths.Sub("persistent"); } }
        public static string temporaryCachePath { get { return Paths.Sub("cache"); } }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>The language of the machine, from its culture (English when it names none Unity knows).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string two = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                string full = System.Globalization.CultureInfo.CurrentUICulture.Name;
                switch (two)
                {
                    case "ar": return SystemLanguage.Arabic;
                    case "zh": return full.Contains("Hant") || full.EndsWith("TW") || full.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "nl": return SystemLanguage.Dutch;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "id": return SystemLanguage.Indonesian;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "nb": case "nn": case "no": return SystemLanguage.Norwegian;
                    case "pl": return SystemLanguage.Polish;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    case "sv": return SystemLanguage.Swedish;
                    case "th": return SystemLanguage.Thai;
                    case "tr": return SystemLanguage.Turkish;
                    // Languages outside this switch, such as Czech, Greek or Hebrew, give English
                    // here. Unity reports their own SystemLanguage values.
                    default: return SystemLanguage.English;
                }
            }
        }

        /// <summary>The machine is on a local network (the stand-in server is reachable).</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>Opens nothing: says what it would open.</summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }

        internal static bool quitRequested;

        /// <summary>Ends the loop after this frame (OnApplicationQuit is sent then).</summary>
        public static void Quit() { quitRequested = true; }
    }
}
