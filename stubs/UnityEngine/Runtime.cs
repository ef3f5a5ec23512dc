// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, Input, PlayerPrefs, JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;
        internal const float fixedDeltaTime = 0.02f, maximumDeltaTime = 0.3333333f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get => s_timeScale; set => s_timeScale = value < 0 ? 0 : value; }
        internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; s_timeScale = 1; }
    }

    public static class Debug
    {
        public static bool isDebugBuild => true; // the host runs a development player
        public static void Log(object message) => Console.Out.WriteLine(message == null ? "Null" : message.ToString());
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Basque, Belarusian, Catalan, Chinese, English, French, German, Japanese, Korean, Polish, Russian, Spanish, Ukrainian, ChineseSimplified, ChineseTraditional }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        /// <summary>
        /// Fixed to the Windows player, while Unity reports the real platform; isEditor, language
        /// and reachability are fixed the same way.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isMobilePlatform => false;
        public static bool isEditor => false;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static void Quit() => Engine.RequestQuit();
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720, unlike Unity, which gives the current screen or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum TouchPhase { Began }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }
    public enum KeyCode { Escape, Space, PageUp, PageDown }

    public static class Input
    {
        /// <summary>
        /// Pointer, touch and held-key queries always read as idle. Only GetKeyDown answers, from
        /// the keys the host puts in s_down.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetKey(KeyCode key) => false;
        internal static readonly List<KeyCode> s_pressed = new List<KeyCode>();
        internal static KeyCode[] s_down = Array.Empty<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => Array.IndexOf(s_down, key) >= 0;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, (char type, string value)> s_data = new Dictionary<string, (char, string)>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            s_data.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))) s_data[kv.Key] = (kv.Value[0][0], kv.Value[1]);
        }
        public static void Save()
        {
            var d = new Dictionary<string, string[]>();
            foreach (var kv in s_data) d[kv.Key] = new[] { kv.Value.type.ToString(), kv.Value.value };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(d));
        }
        /// <summary>
        /// Every set writes the whole file at once. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, char t, string v) { s_data[key] = (t, v); Save(); }
        static bool Get(string key, char t, out string v) { v = null; if (s_data.TryGetValue(key, out var e) && e.type == t) { v = e.value; return true; } return false; }

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static int GetInt(string key, int defaultValue) => Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's', out var v) ? v : defaultValue;
        public static bool HasKey(string key) => s_data.ContainsKey(key);
        public static void DeleteAll() { s_data.Clear(); Save(); }
    }

    // Public fields of plain classes, as the scripts' save data has them.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Public properties are written too, which Unity's JsonUtility, working on fields only,
        /// leaves out.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), s_options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, s_options);
    }
}
