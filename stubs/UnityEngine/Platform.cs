// Stand-in for Unity's platform services: Application, Debug, Screen, Input, SystemInfo, PlayerPrefs,
// the script attributes, Collision2D, and the empty Camera and SceneManager that Utils.cs only imports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor,
        WindowsPlayer,
        LinuxPlayer,
        IPhonePlayer,
        Android,
        WebGLPlayer,
    }

    public enum LogType
    {
        Error,
        Warning,
        Log,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string m_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".games-client");

        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        // Created when read.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(m_PersistentDataPath);
                return m_PersistentDataPath;
            }
            // Settable here, unlike Unity, where persistentDataPath is read-only.
            set { m_PersistentDataPath = value; }
        }

        /// <summary>
        /// Settable here, unlike Unity, where platform is read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static void OpenURL(string url)
        {
            // Only logs the URL, unlike Unity, which opens it with the system's handler.
            Debug.Log("OpenURL " + url);
        }

        internal static void RaiseLog(string condition, LogType type)
        {
            // The stack trace handed to listeners is always an empty string here, unlike Unity,
            // which supplies one.
            logMessageReceived?.Invoke(condition, "", type);
        }
    }

    public static class Debug
    {
        private static readonly object gate = new object();

        public static void Log(object message)
        {
            Write("[Info] ", message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write("[Warning] ", message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write("[Error] ", message, LogType.Error);
        }

        // May be called from socket threads.
        private static void Write(string prefix, object message, LogType type)
        {
            string text = message is null ? "Null" : message.ToString();
            lock (gate)
            {
                Console.Out.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, type);
        }
    }

    public static class Screen
    {
        private static Rect? m_SafeArea;

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        // The whole screen unless set.
        public static Rect safeArea
        {
            get { return m_SafeArea ?? new Rect(0, 0, width, height); }
            set { m_SafeArea = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen argument is ignored here, unlike Unity.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } =
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    // Kept in <persistentDataPath>/PlayerPrefs.txt, one "key<TAB>int|string<TAB>value" a line, with
    // backslash, tab, newline and carriage return escaped.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedFrom;

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Load().TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Load().TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Save(key, value);
        }

        public static void SetString(string key, string value)
        {
            Save(key, value);
        }

        private static Dictionary<string, object> Load()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (file != loadedFrom)
            {
                loadedFrom = file;
                values.Clear();
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] parts = line.Split('\t');
                        string value = Unescape(parts[2]);
                        values[Unescape(parts[0])] = parts[1] == "int" ? int.Parse(value, CultureInfo.InvariantCulture) : value;
                    }
                }
            }
            return values;
        }

        private static void Save(string key, object value)
        {
            // Every SetInt or SetString rewrites the file at once, unlike Unity, which writes to
            // disk on PlayerPrefs.Save or when the application quits.
            Load()[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string type = pair.Value is int ? "int" : "string";
                lines.Add(Escape(pair.Key) + "\t" + type + "\t" + Escape(Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            }
            File.WriteAllLines(loadedFrom, lines);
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
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    // Passed to OnCollisionEnter2D/OnCollisionStay2D through GameObject.SendMessage.
    public class Collision2D
    {
        public GameObject gameObject { get; set; }
    }

    public class Camera
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
    }
}
