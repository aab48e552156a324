// Stands in for the Unity engine: Time, Input, Debug, Application, Screen, SystemInfo, PlayerPrefs (a file under
// GAME_DATA_DIR), Resources (files under GAME_RESOURCES_DIR, default <GAME_CONTENT_DIR>/Resources), JsonUtility,
// coroutine yield instructions, AsyncOperation, SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static int frame;
        internal static float t, unscaled, levelLoadTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333f;
        public static int captureFramerate;
        public static float time => t;
        public static double timeAsDouble => t;
        public static float deltaTime => EngineHost.DeltaTime * timeScale;
        public static float unscaledDeltaTime => EngineHost.DeltaTime;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedTime => t;
        public static float unscaledTime => unscaled;
        public static double unscaledTimeAsDouble => unscaled;
        public static float realtimeSinceStartup => unscaled;
        public static double realtimeSinceStartupAsDouble => unscaled;
        public static float timeSinceLevelLoad => t - levelLoadTime;
        public static int frameCount => frame;
        internal static void Advance(float dt) { t += dt * timeScale; unscaled += dt; }
        internal static void ResetTime() { frame = 0; t = unscaled = levelLoadTime = 0; timeScale = 1; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool anyKeyDown => down.Count > 0;
        public static bool anyKey => down.Count > 0;
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        static readonly bool[] mouseDown = new bool[3], mouseUp = new bool[3], mouseHeld = new bool[3];
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKeyDown(k);
        public static bool GetButtonDown(string name) => name == "Cancel" ? GetKeyDown(KeyCode.Escape) : name == "Submit" && GetKeyDown(KeyCode.Return);
        public static bool GetButtonUp(string name) => name == "Cancel" ? GetKeyUp(KeyCode.Escape) : name == "Submit" && GetKeyUp(KeyCode.Return);
        public static bool GetButton(string name) => name == "Cancel" ? GetKey(KeyCode.Escape) : name == "Submit" && GetKey(KeyCode.Return);
        public static float GetAxis(string name) => 0f;
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];
        public static bool GetMouseButton(int button) => mouseHeld[button];
        internal static void Press(KeyCode key) => pending.Add(key);
        internal static void NextFrame()
        {
            up.Clear(); up.UnionWith(down); down.Clear(); down.UnionWith(pending); pending.Clear();
        }
        internal static void ResetInput() { pending.Clear(); down.Clear(); up.Clear(); touches = new Touch[0]; mousePosition = default; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        public static ILogger unityLogger { get; } = new Logger();
        static void Write(string level, object message, Object context)
        {
            var text = (level == null ? "" : level + ": ") + (message ?? "Null");
            (EngineHost.Log ?? Console.WriteLine)(text);
            var type = level == null ? LogType.Log : level == "Warning" ? LogType.Warning : level == "Error" ? LogType.Error : level == "Assert" ? LogType.Assert : LogType.Exception;
            Application.RaiseLog((message ?? "Null").ToString(), message is Exception e ? e.StackTrace ?? "" : "", type);
        }
        public static void Log(object message) => Write(null, message, null);
        public static void Log(object message, Object context) => Write(null, message, context);
        public static void LogFormat(string format, params object[] args) => Write(null, string.Format(format, args), null);
        public static void LogWarning(object message) => Write("Warning", message, null);
        public static void LogWarning(object message, Object context) => Write("Warning", message, context);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args), null);
        public static void LogError(object message) => Write("Error", message, null);
        public static void LogError(object message, Object context) => Write("Error", message, context);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args), null);
        public static void LogException(Exception exception) => Write("Exception", exception, null);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception, context);
        public static void LogAssertion(object message) => Write("Assert", message, null);
        public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert", message, null); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
        public static void Break() { }
    }

    public interface ILogger { bool logEnabled { get; set; } void Log(object message); }
    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) { if (logEnabled) Debug.Log(message); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

    public static class Application
    {
        static string Env(string name, string dflt)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return Path.GetFullPath(string.IsNullOrEmpty(v) ? dflt : v);
        }
        public static string persistentDataPath { get { var p = Env("GAME_DATA_DIR", "gamedata"); Directory.CreateDirectory(p); return p; } }
        public static string streamingAssetsPath => Env("GAME_CONTENT_DIR", "content");
        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath => Env("GAME_CONTENT_DIR", "content");
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0.0";
        public static string unityVersion => "2022.3.0f1";
        public static string identifier { get; set; } = "com.game.story";
        public static string productName { get; set; } = "Story";
        public static string companyName { get; set; } = "Studio";
        public static string cloudProjectId => "";
        public static string absoluteURL => "";
        public static string buildGUID => "00000000000000000000000000000000";
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;
        public static event Action lowMemory;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode) { EngineHost.QuitRequested = true; Debug.Log("Application.Quit(" + exitCode + ")"); }
        internal static void RaiseQuitting() => quitting?.Invoke();
        [ThreadStatic] static bool inLog;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (inLog) return;
            inLog = true;
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
                logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            }
            finally { inLog = false; }
        }
        internal static void RaiseFocusChanged(bool focused) => focusChanged?.Invoke(focused);
        internal static void ClearEvents() { quitting = null; wantsToQuit = null; focusChanged = null; lowMemory = null; logMessageReceived = null; logMessageReceivedThreaded = null; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 440f;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => SetResolution(w, h, full);
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceUniqueIdentifier { get; set; } = "0f3c9a1e5b7d4c2a8e6f1b3d5c7a9e2f";
        public static string deviceModel { get; set; } = "PC";
        public static string deviceName { get; set; } = "player";
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem { get; set; } = "Linux";
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => "cpu";
        public static UnityEngine.Rendering.GraphicsDeviceType graphicsDeviceType { get; set; } = UnityEngine.Rendering.GraphicsDeviceType.Null;
        public static string graphicsDeviceName => "none";
        public static int graphicsShaderLevel { get; set; } = 50;
        public static int maxTextureSize => 8192;
        public static bool supportsVibration => false;
        public static bool SupportsTextureFormat(TextureFormat format) => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static int globalTextureMipmapLimit { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int GetQualityLevel() => 0;
        public static void SetQualityLevel(int index) { }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    // ---------- PlayerPrefs: JSON file <GAME_DATA_DIR>/playerprefs.json {"ints":{..},"floats":{..},"strings":{..}} ----------
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string m) : base(m) { } }
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
        static Store data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Store Data
        {
            get
            {
                if (data != null) return data;
                data = new Store();
                try { if (File.Exists(FilePath)) data = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? data; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return data;
            }
        }
        public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value ?? ""; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
        public static void DeleteAll() => data = new Store();
        public static void Save()
        {
            if (data == null) return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals }));
        }
        internal static void Unload() => data = null;
    }

    // ---------- Resources ----------
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly List<Object> loaded = new List<Object>();
        public static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        static string Root { get { var v = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR"); return string.IsNullOrEmpty(v) ? Path.Combine(Application.streamingAssetsPath, "Resources") : v; } }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (Registered.TryGetValue(path, out var r) && type.IsInstanceOfType(r)) return r;
            string file = null;
            try
            {
                var full = Path.Combine(Root, path);
                var dir = Path.GetDirectoryName(full);
                if (Directory.Exists(dir)) file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() ?? (File.Exists(full) ? full : null);
            }
            catch (Exception) { file = null; }
            if (file == null) return null;
            var obj = AssetFiles.FromFile(file, Path.GetFileName(path), type);
            if (obj != null) loaded.Add(obj);
            return obj;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => AssetFiles.FromFile(f, Path.GetFileNameWithoutExtension(f), typeof(T))).OfType<T>().ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var req = new ResourceRequest { asset = Load<T>(path) };
            req.Finish();
            return req;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindAll(typeof(T), true).Cast<T>().ToArray();
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
        public static void UnloadAsset(Object asset) { }
    }

    // builds a blank asset of the asked type from a file: text/bytes for TextAsset, JSON fields for ScriptableObject
    internal static class AssetFiles
    {
        internal static Object FromBytes(byte[] bytes, string name, Type type)
        {
            Object obj;
            if (type == typeof(Object) || type == typeof(TextAsset)) obj = new TextAsset(bytes);
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(System.Text.Encoding.UTF8.GetString(bytes), so);
                obj = so;
            }
            else if (type == typeof(Sprite)) { var tex = new Texture2D(2, 2); tex.LoadImage(bytes); obj = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); }
            else if (type == typeof(Texture2D) || type == typeof(Texture)) { var tex = new Texture2D(2, 2); tex.LoadImage(bytes); obj = tex; }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            else obj = (Object)Activator.CreateInstance(type, true);
            obj.name = name;
            return obj;
        }
        internal static Object FromFile(string file, string name, Type type) => FromBytes(File.ReadAllBytes(file), name, type);
    }

    // ---------- JsonUtility (System.Text.Json with fields) ----------
    public static class JsonUtility
    {
        static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions
        {
            IncludeFields = true, WriteIndented = pretty, NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
        };

        static void UnityFields(System.Text.Json.Serialization.Metadata.JsonTypeInfo info)
        {
            if (info.Kind != System.Text.Json.Serialization.Metadata.JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                var p = info.Properties[i];
                if (!(p.AttributeProvider is System.Reflection.FieldInfo f) || !Engine.IsSerialized(f) || HoldsObjects(f.FieldType)) info.Properties.RemoveAt(i);
            }
            for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(SerializeField), true) || f.IsInitOnly || HoldsObjects(f.FieldType)) continue;
                    if (info.Properties.Any(p => p.Name == f.Name)) continue;
                    var fi = f;
                    var jp = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    jp.Get = o => fi.GetValue(o);
                    jp.Set = (o, v) => fi.SetValue(o, v);
                    info.Properties.Add(jp);
                }
        }

        // engine object references are not written or read here (the asset bundle loader links them by name)
        static bool HoldsObjects(Type t) => typeof(Object).IsAssignableFrom(t) || t.IsArray && HoldsObjects(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && HoldsObjects(t.GetGenericArguments()[0]);

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonSerializer.Deserialize(json, type, Options(false));
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            var fresh = JsonSerializer.Deserialize(json, objectToOverwrite.GetType(), Options(false));
            using var doc = JsonDocument.Parse(json);
            for (var t = objectToOverwrite.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty(f.Name, out _) && !f.IsInitOnly) f.SetValue(objectToOverwrite, f.GetValue(fresh));
        }
    }

    // ---------- coroutines ----------
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int yieldFrame;
        internal float yieldTime, yieldRealtime;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float until = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1; return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool finished, fired;
        internal float progressValue;
        Action<AsyncOperation> handlers;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone => finished || CheckDone();
        public float progress => isDone ? 1f : progressValue;
        internal virtual bool CheckDone() => false;
        internal void Finish()
        {
            finished = true;
            if (fired) return;
            fired = true;
            var h = handlers; handlers = null;
            h?.Invoke(this);
        }
        internal void Track() => Engine.asyncOps.Add(this);
        public event Action<AsyncOperation> completed
        {
            add { if (fired) value?.Invoke(this); else handlers += value; }
            remove { handlers -= value; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        Engine.SceneInfo Info => Engine.scenes.TryGetValue(handle, out var i) ? i : null;
        public string name => Info?.name;
        public string path => Info == null ? "" : "Assets/Scenes/" + Info.name + ".unity";
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool isLoaded => Info?.loaded ?? false;
        public bool isDirty => false;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => Info != null;
        public GameObject[] GetRootGameObjects() => Engine.RootsOf(this).ToArray();
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

        public static int sceneCount => Engine.scenes.Values.Count(i => i.loaded && i.handle != Engine.dontDestroyScene.handle);
        public static int sceneCountInBuildSettings => EngineHost.Scenes.Count;
        public static Scene GetActiveScene() => Engine.activeScene;
        public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; var old = Engine.activeScene; Engine.activeScene = scene; RaiseActiveChanged(old, scene); return true; }
        public static Scene GetSceneAt(int index) => new Scene(Engine.scenes.Values.Where(i => i.loaded && i.handle != Engine.dontDestroyScene.handle).ElementAt(index).handle);
        public static Scene GetSceneByName(string name) { var i = Engine.scenes.Values.FirstOrDefault(x => x.loaded && x.name == name); return i == null ? default : new Scene(i.handle); }
        public static Scene GetSceneByBuildIndex(int index) { var i = Engine.scenes.Values.FirstOrDefault(x => x.loaded && x.buildIndex == index); return i == null ? default : new Scene(i.handle); }

        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < EngineHost.Scenes.Count ? EngineHost.Scenes.Keys.ElementAt(buildIndex) : "#" + buildIndex;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.pendingLoads.Add((sceneName, mode, null));
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex));
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.pendingLoads.Add((sceneName, mode, op));
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.IsValid() && scene.isLoaded)
            {
                foreach (var g in scene.GetRootGameObjects()) Engine.DestroyNow(g);
                Engine.scenes[scene.handle].loaded = false;
                RaiseUnloaded(scene);
                if (Engine.activeScene == scene)
                {
                    var next = Engine.scenes.Values.FirstOrDefault(i => i.loaded && i.handle != Engine.dontDestroyScene.handle);
                    Engine.activeScene = next == null ? default : new Scene(next.handle);
                }
            }
            op.Finish();
            return op;
        }
        public static bool UnloadScene(string sceneName) { UnloadSceneAsync(sceneName); return true; }
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            foreach (var g in sourceScene.GetRootGameObjects()) g.MoveToScene(destinationScene);
            if (sourceScene.IsValid()) Engine.scenes[sourceScene.handle].loaded = false;
            if (Engine.activeScene == sourceScene) Engine.activeScene = destinationScene;
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go != null && go.transform.parent == null) go.MoveToScene(scene); }
        public static Scene CreateScene(string sceneName) => Engine.NewScene(sceneName, -1);
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) => EngineHost.Scenes.Keys.ToList().FindIndex(k => scenePath.EndsWith(k) || scenePath.EndsWith(k + ".unity"));
        public static string GetScenePathByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < EngineHost.Scenes.Count ? "Assets/Scenes/" + EngineHost.Scenes.Keys.ElementAt(buildIndex) + ".unity" : "";
    }
}
