// Engine stand-in: Application, Time, Screen, SystemInfo, QualitySettings, PlayerPrefs (kept in a file) and Debug
// (printed to the console). Application.persistentDataPath is the folder that UNITY_PERSISTENT_DATA_PATH sets, else a
// folder in the temporary directory; Quit and OpenURL are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum SystemLanguage
    {
        English = 10,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static readonly List<string> _loadedLevels = new List<string>();

        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>Set when the game asks to quit; the host stops running frames.</summary>
        public static bool QuitRequested { get; private set; }

        public static bool isPlaying => true;

        public static string version => "1.0";

        /// <summary>
        /// Fixed to English here, where Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Path.GetTempPath(), "unity-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Unity gives the active scene's build index, but here a scene's index is its place in the
        /// order its name was first seen by this getter, so the first scene asked about is 0.
        /// </summary>
        public static int loadedLevel
        {
            get
            {
                var scene = SceneManagement.SceneManager.GetActiveScene().name;
                if (!_loadedLevels.Contains(scene))
                {
                    _loadedLevels.Add(scene);
                }

                return _loadedLevels.IndexOf(scene);
            }
        }

        /// <summary>
        /// The index is read from that list, so an index that loadedLevel has not yet handed out
        /// throws ArgumentOutOfRangeException instead of loading a build scene.
        /// </summary>
        public static void LoadLevel(int index)
        {
            SceneManagement.SceneManager.LoadScene(_loadedLevels[index]);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            var handler = logMessageReceivedThreaded;
            handler?.Invoke(message, stackTrace, type);
        }
    }

    public static class Time
    {
        private static readonly DateTime _start = DateTime.UtcNow;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        public static int renderedFrameCount => frameCount;

        public static float realtimeSinceStartup => (float)(DateTime.UtcNow - _start).TotalSeconds;

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            deltaTime = delta * timeScale;
            time += deltaTime;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 × 1080 here, whatever the display, unlike Unity.
        /// </summary>
        public static int width => 1920;

        public static int height => 1080;

        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in device";

        /// <summary>
        /// The machine's name here, unlike Unity's per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;

        public static int graphicsShaderLevel => 50;

        public static string operatingSystem => RuntimeInformation.OSDescription;

        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();

        public static int systemMemorySize => 4096;
    }

    public class QualitySettings : Object
    {
        internal static int Level;

        /// <summary>
        /// Only records the index here, where Unity also applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index)
        {
            Level = index;
        }
    }

    public static class PlayerPrefs
    {
        private static string _loadedFrom;
        private static Dictionary<string, object> _values = new Dictionary<string, object>();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(_loadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_loadedFrom))
                        : new Dictionary<string, object>();
                }

                return _values;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out var value) ? System.Convert.ToSingle(value) : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var value) ? System.Convert.ToInt32(value) : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var value) ? System.Convert.ToString(value) : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        /// <summary>
        /// Each Set writes the whole file at once, where Unity holds changes until PlayerPrefs.Save
        /// or quitting.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            File.WriteAllText(_loadedFrom, JsonConvert.SerializeObject(_values));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message?.ToString() ?? "Null", string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message?.ToString() ?? "Null", string.Empty);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message?.ToString() ?? "Null", string.Empty);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        private static void Write(LogType type, string message, string stackTrace)
        {
            var prefix = type == LogType.Log ? string.Empty : type + ": ";
            Console.WriteLine(prefix + message + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : string.Empty));
            Application.Log(message, stackTrace, type);
        }
    }
}
