// Stand-in for the Unity engine's static services: Time (with timeScale), Application (scene loads
// by name through the registered scene builders), PlayerPrefs (kept in a file), Screen, Debug,
// Resources, Input (touches and the mouse that the host sets), Camera, LayerMask, Gizmos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static float s_deltaTime, s_fixedDeltaTime = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return InFixedStep ? s_fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value; } }
        public static float time { get; private set; }
        public static float fixedTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - LevelLoadTime; } }
        public static int frameCount { get; private set; }
        internal static bool InFixedStep;
        internal static float LevelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            s_deltaTime = dt * timeScale;
            time += s_deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            timeScale = 1f; s_deltaTime = 0; unscaledDeltaTime = 0; s_fixedDeltaTime = 0.02f;
            time = 0; fixedTime = 0; unscaledTime = 0; realtimeSinceStartup = 0; frameCount = 0; LevelLoadTime = 0;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string s_dataPath;
        public static string loadedLevelName { get; private set; } = "";
        public static int loadedLevel { get; private set; } = -1;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>Reachable: the sharing services' stand-ins answer.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>The folder for saved data: the GAME_DATA_DIR setting, else ./savedata.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_dataPath == null)
                    s_dataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "savedata");
                Directory.CreateDirectory(s_dataPath);
                return s_dataPath;
            }
            internal set { s_dataPath = value; }
        }

        internal static void SetLoaded(string name, int index)
        {
            loadedLevelName = name;
            loadedLevel = index;
            Time.LevelLoadTime = Time.time;
        }

        public static void LoadLevel(string name) { Engine.PendingLoads.Add(new Engine.SceneLoad { Name = name }); }
        public static void LoadLevel(int index)
        {
            if (index >= 0 && index < Engine.SceneOrder.Count) LoadLevel(Engine.SceneOrder[index]);
            else Debug.LogError("Scene with build index " + index + " couldn't be loaded");
        }
        public static AsyncOperation LoadLevelAsync(string name) { return Queue(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Queue(name, true); }
        public static void LoadLevelAdditive(string name) { Engine.PendingLoads.Add(new Engine.SceneLoad { Name = name, Additive = true }); }
        static AsyncOperation Queue(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.PendingLoads.Add(new Engine.SceneLoad { Name = name, Additive = additive, Operation = op });
            return op;
        }
        /// <summary>
        /// Only logs the URL, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[engine] OpenURL " + url); }
        /// <summary>
        /// Only logs the call, while Unity closes the running player.
        /// </summary>
        public static void Quit() { Debug.Log("[engine] Application.Quit"); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 768;
        public static int height { get; set; } = 1024;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Always 160, while Unity reports the device's dpi.
        /// </summary>
        public static float dpi { get { return 160f; } }
    }

    /// <summary>PlayerPrefs, kept in PlayerPrefs.txt in Application.persistentDataPath and written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[0]);
                        if (p[1] == "i") s_values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                        else if (p[1] == "f") s_values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                        else s_values[key] = Unescape(p[2]);
                    }
                return s_values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { char n = s[++i]; sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            IEnumerable<string> lines = Values.Select(kv =>
                Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" +
                (kv.Value is string s ? Escape(s) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>
        /// Each set or delete rewrites the whole file at once, while Unity writes prefs to disk
        /// only on Save or on quitting.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        internal static void Reload() { s_values = null; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every line the game logs goes here; the host prints it or keeps it.</summary>
        internal static event Action<LogType, string> Written;
        static void Write(LogType type, string text) { Written?.Invoke(type, text); }

        public static void Log(object message) { Write(LogType.Log, Convert.ToString(message, CultureInfo.InvariantCulture)); }
        /// <summary>
        /// The context is dropped, while Unity uses it to point at the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        /// <summary>
        /// Prefixes the text with "Warning: " (errors get "Error: "), which Unity does not add.
        /// </summary>
        public static void LogWarning(object message) { Write(LogType.Warning, "Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, "Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, "Exception: " + exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, "Assertion failed: " + message); }
        /// <summary>
        /// These draw calls and Break do nothing, while Unity draws lines in the scene view and
        /// pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
        public static bool isDebugBuild { get { return true; } }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// Nothing is drawn, unlike Unity, which draws gizmos in the scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>Resources.Load answers with what the host registered under the path, else a blank placeholder object.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Func<Object>> Builders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (s_loaded.TryGetValue(path, out Object o) && o != null) return o;
            Engine.DeferAwake++;
            try
            {
                // A path with no registered builder yields a new GameObject named after the path's
                // last part, where Unity gives null; for example, "Prefabs/Enemy" gives an object
                // named "Enemy".
                o = Builders.TryGetValue(path, out Func<Object> build) ? build() : new GameObject(path.Split('/').Last());
            }
            finally { Engine.DeferAwake--; }
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null) go.IsAsset = true;
            Engine.FlushAwake();
            s_loaded[path] = o;
            return o;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        internal static void Reset() { s_loaded.Clear(); }
    }

    public struct LayerMask
    {
        static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        /// <summary>Layers are numbered as their names are first asked for, after Unity's built-in ones.</summary>
        public static int NameToLayer(string layerName)
        {
            int i = s_names.IndexOf(layerName);
            if (i >= 0) return i;
            // Unity returns -1 for a name that has no layer defined, but here an unknown name
            // takes the next slot: the first new name gets 8, and -1 comes only once 32 names
            // exist.
            if (s_names.Count >= 32) return -1;
            s_names.Add(layerName);
            return s_names.Count - 1;
        }
        public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Count ? s_names[layer] : ""; }
        public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) m |= 1 << NameToLayer(n); return m; }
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

    /// <summary>Input: the host sets the touches (and the mouse) for each frame.</summary>
    public static class Input
    {
        static Touch[] s_touches = new Touch[0];
        static readonly Queue<Touch[]> s_queued = new Queue<Touch[]>();
        static bool s_mouseDown, s_mouseWasDown;
        public static Vector3 mousePosition { get; set; }
        /// <summary>True once the host has moved the mouse.</summary>
        public static bool mousePresent { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        /// <summary>
        /// Only button 0 is tracked, while Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_mouseDown; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_mouseDown && !s_mouseWasDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !s_mouseDown && s_mouseWasDown; }
        public static bool GetButtonDown(string buttonName)
        {
            // Only "Fire1" is known, from mouse button 0 or a touch that began, and any other name
            // gives false, while Unity throws for a button missing from its input settings.
            return buttonName == "Fire1" && (GetMouseButtonDown(0) || s_touches.Any(t => t.phase == TouchPhase.Began));
        }
        public static bool GetButton(string buttonName) { return buttonName == "Fire1" && (s_mouseDown || s_touches.Length > 0); }
        /// <summary>
        /// Keys always read as up, while Unity reads the keyboard.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return false; }

        /// <summary>Host: the touches of each coming frame, one array a frame.</summary>
        internal static void Queue(Touch[] frame) { s_queued.Enqueue(frame); }
        internal static void SetMouse(Vector3 position, bool down) { mousePosition = position; s_mouseDown = down; mousePresent = true; }
        internal static bool HasQueued { get { return s_queued.Count > 0; } }
        internal static void BeginFrame() { s_touches = s_queued.Count > 0 ? s_queued.Dequeue() : new Touch[0]; }
        internal static void EndFrame() { s_mouseWasDown = s_mouseDown; }
        internal static void Reset() { s_queued.Clear(); s_touches = new Touch[0]; s_mouseDown = s_mouseWasDown = mousePresent = false; }
    }

    public enum KeyCode { None, Escape, Space, Return, Mouse0 }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public static Camera main
        {
            get
            {
                Camera[] cams = (Camera[])FindObjectsOfType(typeof(Camera));
                // With no enabled camera tagged MainCamera this falls back to any enabled camera,
                // where Unity's Camera.main gives null.
                return cams.FirstOrDefault(c => c.enabled && c.tag == "MainCamera") ?? cams.FirstOrDefault(c => c.enabled);
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // Always maps orthographically, even when orthographic is false, where Unity uses a
            // perspective projection, so screen rays stay parallel along forward here.
            float h = orthographicSize * 2f, w = h * aspect;
            Vector3 local = new Vector3((v.x - 0.5f) * w, (v.y - 0.5f) * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / w + 0.5f, local.y / h + 0.5f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(s), transform.forward); }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }
}
