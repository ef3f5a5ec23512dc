// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, Input, PlayerPrefs, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get; internal set; }
        public static float timeSinceLevelLoad => time - Engine.levelLoadTime;
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get => s_timeScale; set => s_timeScale = value < 0 ? 0 : value; }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = fixedUnscaledTime = 0; frameCount = 0; s_timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild => true; // the host runs a development player
        public static bool developerConsoleVisible { get; set; }
        static void Write(LogType type, string msg, string stack)
        {
            var w = type == LogType.Log || type == LogType.Warning ? Console.Out : Console.Error;
            w.WriteLine(type == LogType.Log ? msg : type == LogType.Exception ? msg + "\n" + stack : type + ": " + msg);
            try { Application.RaiseLog(msg, stack ?? "", type); } catch (Exception e) { Console.Error.WriteLine("log handler failed: " + e.Message); }
        }
        static string S(object o) => o == null ? "Null" : o.ToString();
        public static void Log(object message) => Write(LogType.Log, S(message), null);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, S(message), null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, S(message), null);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? exception.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, S(message), null);
        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
        Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown, Hugarian = 18
    }
    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

    public static class Application
    {
        static string s_path;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        internal static void RaiseLog(string c, string s, LogType t) { logMessageReceived?.Invoke(c, s, t); logMessageReceivedThreaded?.Invoke(c, s, t); }
        internal static void RaiseQuitting() => quitting?.Invoke();

        public static string persistentDataPath
        {
            get { if (s_path == null) { s_path = Path.Combine(Path.GetTempPath(), "unity-standin-data"); Directory.CreateDirectory(s_path); } return s_path; }
            internal set => s_path = value;
        }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath().TrimEnd('/', '\\');
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isMobilePlatform => false;
        public static bool isEditor => false;
        public static bool isPlaying { get; internal set; } = true;
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; } = true;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string version => "1.0";
        public static string unityVersion => "5.6.0f3";
        public static string productName => "Game";
        public static string companyName => "DefaultCompany";
        public static string identifier => "com.company.game";
        public static string bundleIdentifier => identifier;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static void Quit() => Engine.RequestQuit();
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public struct Resolution { public int width, height, refreshRate; }
    public sealed class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown, F1 = 282, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool mousePresent => true;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool anyKey => false;
        public static bool anyKeyDown => false;
        public static string inputString => "";
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKey(string name) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyDown(string name) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyUp(string name) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;
        public static bool GetButtonUp(string name) => false;
        public static float GetAxis(string name) => 0f;
        public static float GetAxisRaw(string name) => 0f;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, (char type, string value)> s_data = new Dictionary<string, (char, string)>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static bool s_loaded;

        internal static void Load()
        {
            s_data.Clear(); s_loaded = true;
            try
            {
                if (!File.Exists(FilePath)) return;
                var d = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
                foreach (var kv in d) if (kv.Value != null && kv.Value.Length == 2 && kv.Value[0].Length == 1) s_data[kv.Key] = (kv.Value[0][0], kv.Value[1]);
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be read: " + e.Message); }
        }
        static void Ensure() { if (!s_loaded) Load(); }
        public static void Save()
        {
            Ensure();
            var d = new Dictionary<string, string[]>();
            foreach (var kv in s_data) d[kv.Key] = new[] { kv.Value.type.ToString(), kv.Value.value };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(d));
        }
        static void Set(string key, char t, string v) { Ensure(); s_data[key] = (t, v); Save(); }
        static bool Get(string key, char t, out string v) { Ensure(); v = null; if (key != null && s_data.TryGetValue(key, out var e) && e.type == t) { v = e.value; return true; } return false; }

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's', out var v) ? v : defaultValue;
        public static bool HasKey(string key) { Ensure(); return key != null && s_data.ContainsKey(key); }
        public static void DeleteKey(string key) { Ensure(); if (key != null && s_data.Remove(key)) Save(); }
        public static void DeleteAll() { Ensure(); s_data.Clear(); Save(); }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint })) WriteObj(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object o = type.IsValueType ? Activator.CreateInstance(type) : Engine.NewPlain(type);
            using var doc = JsonDocument.Parse(json);
            return ReadObj(doc.RootElement, o);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            ReadObj(doc.RootElement, objectToOverwrite);
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (var x = t; x != null && x != typeof(object) && x != typeof(ValueType) && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour) && x != typeof(MonoBehaviour); x = x.BaseType) chain.Insert(0, x);
            foreach (var x in chain)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Engine.IsSerialized(f, false)) yield return f;
        }
        static void WriteObj(Utf8JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(o.GetType())) { w.WritePropertyName(f.Name); WriteVal(w, f.GetValue(o), f.FieldType, depth + 1); }
            w.WriteEndObject();
        }
        static void WriteVal(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsPrimitive || t == typeof(decimal)) w.WriteNumberValue(Convert.ToDecimal(v));
            else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object uo && uo ? uo.GetInstanceID() : 0); w.WriteEndObject(); }
            else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray(); if (v != null) foreach (var e in (IEnumerable)v) WriteVal(w, e, et, depth + 1); w.WriteEndArray();
            }
            else if (depth > 10 || v == null && !t.IsValueType) { if (v == null && Engine.NewPlain(t) is object n && depth <= 10) WriteObj(w, n, depth); else w.WriteNullValue(); }
            else WriteObj(w, v, depth);
        }
        static object ReadObj(JsonElement e, object o)
        {
            if (e.ValueKind != JsonValueKind.Object) return o;
            foreach (var f in Fields(o.GetType()))
                if (e.TryGetProperty(f.Name, out var p)) { try { f.SetValue(o, ReadVal(p, f.FieldType, f.GetValue(o))); } catch (Exception) { } }
            return o;
        }
        static object ReadVal(JsonElement e, Type t, object cur)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return cur;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (e.ValueKind == JsonValueKind.Array) foreach (var x in e.EnumerateArray()) l.Add(ReadVal(x, et, null));
                if (!t.IsArray) return l;
                var a = Array.CreateInstance(et, l.Count); l.CopyTo(a, 0); return a;
            }
            if (e.ValueKind != JsonValueKind.Object) return cur;
            return ReadObj(e, cur ?? (t.IsValueType ? Activator.CreateInstance(t) : Engine.NewPlain(t)));
        }
    }
}
