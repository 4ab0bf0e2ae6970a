// Stand-in for the engine's Application, Screen, Debug and PlayerPrefs. Paths and platform come from
// settings (environment variables): GAME_PLATFORM (a RuntimePlatform name, default LinuxPlayer),
// GAME_DATA_PATH (default: the program's folder; StreamingAssets, Resources and Lua lie under it),
// GAME_PERSISTENT_PATH (default: <data path>/Persistent), GAME_PREFS_FILE (default: beside the
// persistent folder), GAME_OFFLINE=1 (no network reachable).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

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
        LinuxEditor = 16,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for messages logged on the main thread (the one that runs the frames).</summary>
        public static event LogCallback logMessageReceived;

        public static int targetFrameRate = 60;
        public static bool runInBackground;

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static RuntimePlatform platform
        {
            get { return (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Setting("GAME_PLATFORM", "LinuxPlayer")); }
        }

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        public static bool isPlaying
        {
            // Always true in this stub, unlike Unity, where it is false while the editor is not in
            // play mode.
            get { return true; }
        }

        public static string dataPath
        {
            get { return Setting("GAME_DATA_PATH", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        private static string s_persistentSetting;
        private static string s_persistentPath;

        /// <summary>The cache folder; like the engine's, it exists once asked for (made once per setting).</summary>
        public static string persistentDataPath
        {
            get
            {
                string setting = Setting("GAME_PERSISTENT_PATH", dataPath + "/Persistent").TrimEnd('/');
                if (setting != s_persistentSetting)
                {
                    s_persistentPath = Directory.CreateDirectory(setting).FullName;
                    s_persistentSetting = setting;
                }
                return s_persistentPath;
            }
        }

        public static string temporaryCachePath
        {
            get { return persistentDataPath + "/Cache"; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Setting("GAME_OFFLINE", "0") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void Quit()
        {
            // This stub only logs and raises a flag, unlike Unity, which closes the running
            // player.
            Debug.Log("Application.Quit");
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs and records the address, unlike Unity, which hands it to the system to
            // open.
            Debug.Log("Application.OpenURL: " + url);
            Engine.openedURL = url;
        }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null && System.Threading.Thread.CurrentThread == Engine.mainThread) handler(condition, stackTrace, type);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size in this stub, unlike Unity, whose values report the real screen.
        /// </summary>
        public static int width = 750;
        public static int height = 1334;
        public static int sleepTimeout;
        public static bool fullScreen;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        private static readonly object s_lock = new object();

        public static bool isDebugBuild
        {
            // Always true here, unlike Unity, where it is true only in the editor and in
            // development builds.
            get { return true; }
        }

        private static void Write(LogType type, object message, string trace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_lock)
            {
                Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
                if (type == LogType.Exception) Console.WriteLine(trace);
            }
            Application.Report(text, trace ?? string.Empty, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void Log(object message, Object context)
        {
            // The context is ignored, unlike Unity, which uses it to point at the object in the
            // editor.
            Write(LogType.Log, message, null);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, Environment.StackTrace);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }
    }

    /// <summary>Preferences kept in one file (GAME_PREFS_FILE), written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;
        private static string s_file;

        private static string File
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
                return string.IsNullOrEmpty(setting) ? Application.persistentDataPath + ".prefs" : setting;
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                string file = File;
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = new Dictionary<string, string>();
                    if (System.IO.File.Exists(file))
                    {
                        foreach (string line in System.IO.File.ReadAllLines(file, Encoding.UTF8))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
                return s_values;
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static void Set(string key, string value)
        {
            // Every change rewrites the whole file at once, unlike Unity, which writes preferences
            // to disk only on Save or at quit.
            Values[key] = value;
            Save();
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString());
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string s;
            int v;
            return Values.TryGetValue(key, out s) && int.TryParse(s, out v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string s;
            float v;
            return Values.TryGetValue(key, out s) && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in Values) sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
            string dir = Path.GetDirectoryName(s_file);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(s_file, sb.ToString(), Encoding.UTF8);
        }
    }
}
