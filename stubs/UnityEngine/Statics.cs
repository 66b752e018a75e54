// Stand-in for the Unity engine's statics (Time, Debug, Input, Resources, PlayerPrefs, Application, Screen, Cursor,
// RenderSettings, SceneManager), its attributes and its assets (art is a blank placeholder named after its path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
        /// <summary>A fresh engine's clock (Engine.Reset): every run's timers then fall on the same frames.</summary>
        internal static void Reset() { time = unscaledTime = 0f; }
        internal static void Advance(float frameTime)
        {
            unscaledDeltaTime = frameTime;
            unscaledTime += frameTime;
            deltaTime = frameTime * s_TimeScale;
            time += deltaTime;
        }
    }

    public enum LogType { Error, Warning = 2, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Always passes an empty stack trace to the logMessageReceived handlers, unlike Unity,
        /// which passes the call stack for errors and exceptions.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }
        public static string loadedLevelName { get { return Engine.activeScene; } }
        public static void Quit() { Engine.quitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1280 by 720 here, unlike Unity, where width and height report the
        /// real window or display size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        /// <summary>The texture last set as the cursor (kept so the host can show it).</summary>
        public static Texture2D current { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { current = texture; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; }
        public static Color fogColor { get; set; }
    }

    /// <summary>Keyboard and mouse state for the current frame, fed by the host.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();
        static float s_Scroll;

        public static Vector3 mousePosition { get; set; }
        public static void SetKey(KeyCode key, bool down) { if (down) s_Held.Add(key); else s_Held.Remove(key); }
        public static void SetScroll(float delta) { s_Scroll = delta; }
        internal static void EndFrame()
        {
            s_Previous.Clear();
            s_Previous.UnionWith(s_Held);
            s_Scroll = 0f;
        }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Held.Contains(key) && !s_Previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Held.Contains(key) && s_Previous.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Held.Count > 0; } }

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
                case "Mouse ScrollWheel": return s_Scroll;
                // An unknown axis name gives 0 in this stub, unlike Unity, which throws an
                // ArgumentException for an axis that is not set up.
                default: return 0f;
            }
        }
        /// <summary>
        /// Returns the raw value with no smoothing, unlike Unity, where GetAxis eases toward the
        /// raw value over several frames.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
        static float Axis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
    }

    /// <summary>Loads data files from the Resources folder beside the program, prefabs from the host's builders, art as placeholders.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        static string FindFile(string path)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string tail = Path.GetFileName(path);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == tail).OrderBy(f => f).FirstOrDefault();
        }

        static TextAsset LoadText(string path)
        {
            Object cached;
            if (s_Cache.TryGetValue("text:" + path, out cached)) return (TextAsset)cached;
            string file = FindFile(path);
            if (file == null) return null;
            var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            s_Cache["text:" + path] = asset;
            return asset;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset)) return LoadText(path);
            if (type == typeof(Object)) return (Object)Engine.Prefab(path) ?? LoadText(path);
            if (type == typeof(GameObject)) return Engine.Prefab(path);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Engine.Prefab(path);
                return prefab == null ? null : prefab.GetComponent(type);
            }
            // A missing art asset still gives a blank, cached placeholder named after the path,
            // unlike Unity, whose Resources.Load returns null when nothing exists at the path.
            Object art;
            if (!s_Cache.TryGetValue(type.Name + ":" + path, out art))
            {
                art = (Object)Activator.CreateInstance(type, true);
                art.name = Path.GetFileName(path);
                s_Cache[type.Name + ":" + path] = art;
            }
            return art;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f).Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f)))
                .Distinct().Select(p => (T)(Object)LoadText(p)).ToArray();
        }
    }

    /// <summary>Player preferences kept in a file under the user's home.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".headless-game-prefs"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) s_Values[line.Substring(0, i)] = line.Substring(i + 1);
                    }
                return s_Values;
            }
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        /// <summary>
        /// Writes the file on every SetString, unlike Unity, which keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value)); }
    }

    // ---------------------------------------------------------------- attributes

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    // ---------------------------------------------------------------- assets

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
    }
    public class Texture2D : Texture { }
    public class Sprite : Object
    {
        /// <summary>
        /// The rect is fixed at 64 by 64 here, unlike Unity, where a sprite's rect is its real area
        /// on its texture.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, 64, 64); } }
    }
    public class Font : Object { }
    public class AudioClip : Object { }
    public class Mesh : Object { public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one); }
    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public bool HasProperty(string propertyName) { return propertyName == "_Color" || m_Colors.ContainsKey(propertyName); }
    }
    public class MovieTexture : Texture
    {
        public AudioClip audioClip { get { return Resources.Load<AudioClip>(name); } }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }
    /// <summary>The legacy GUI element base; uGUI prefabs hold none.</summary>
    public class GUIElement : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
        /// <summary>Loads the scene at the end of the frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
