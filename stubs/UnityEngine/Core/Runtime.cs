// Stand-in for UnityEngine's runtime services: Time (virtual clock), Input (set by the caller), Screen, Application,
// SystemInfo, Handheld, Debug, PlayerPrefs, JsonUtility, LayerMask and the engine enums the game names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>A virtual clock advanced only by Engine.RunFrame.</summary>
    public static class Time
    {
        internal static double now;
        private static double real;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)real; } }
        /// <summary>
        /// Fixed at 0.02 with no setter; in Unity 0.02 is only the default and the value can be
        /// set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }

        /// <summary>
        /// realtimeSinceStartup moves with the virtual clock, so unlike Unity it stands still
        /// between frames, however long they take in wall time.
        /// </summary>
        internal static void Advance(float dt) { deltaTime = dt; now += dt; real += dt; }
        internal static void Reset() { now = real = 0; deltaTime = 0f; }
    }

    /// <summary>No device: the caller sets keys, mouse position and touches.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<int> buttons = new HashSet<int>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        /// <summary>True from a press made by SetKey until the end of the next frame.</summary>
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed) held.Remove(key);
            else if (held.Add(key)) down.Add(key);
        }

        public static bool GetMouseButton(int button) { return buttons.Contains(button); }

        public static void SetMouseButton(int button, bool pressed) { if (pressed) buttons.Add(button); else buttons.Remove(button); }

        public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

        internal static void EndFrame() { down.Clear(); }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            buttons.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        D = 100,
        E = 101,
        M = 109,
        Q = 113,
        R = 114,
        T = 116,
        W = 119,
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes, unlike Unity, which reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }

        /// <summary>No display: the size stays as it is.</summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { }
    }

    public static class Application
    {
        /// <summary>The folder named by GAME_DATA_DIR, else "save" beside the program; created on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "save") : dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>The Assets folder beside the program (as in the editor, Resources is below it).</summary>
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }

        /// <summary>The language of the process's UI culture, or Unknown.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                while (!c.IsNeutralCulture && !c.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
                return Enum.TryParse(c.EnglishName, out SystemLanguage lang) ? lang : SystemLanguage.Unknown;
            }
        }

        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.QuitRequested = true;
            Engine.SendApplicationQuit();
            PlayerPrefs.Save();
        }
    }

    public static class SystemInfo
    {
        /// <summary>The engine's identifier for an unknown value.</summary>
        public static string deviceModel { get { return "n/a"; } }
    }

    public enum AndroidActivityIndicatorStyle
    {
        DontShow = -1,
    }

    /// <summary>No device indicator: the calls do nothing.</summary>
    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is true only in the editor or a development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception exception, Object context = null)
        {
            Console.Error.WriteLine(((object)context != null ? "[" + context.GetType().Name + "] " : "") + exception);
        }
    }

    /// <summary>Kept in memory and written to PlayerPrefs.json in persistentDataPath by Save (and on quit); read on first use.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> prefs;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        prefs[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : (string)p.Value;
                return prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }

        public static void Save()
        {
            if (prefs == null) return;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs, Formatting.Indented));
        }

        internal static void Reset() { prefs = null; }
    }

    /// <summary>The engine's JSON rules: public fields and non-public [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
    }

    public struct LayerMask
    {
        /// <summary>
        /// A fixed table; Unity reads the layer names from the project's settings, and any name not
        /// listed here gives -1.
        /// </summary>
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "UI", 5 }, { "Ground", 8 }, { "Entities", 9 }, { "Cables", 10 }, { "Build", 11 },
        };

        private int mask;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

        /// <summary>The layer index for a name, or -1.</summary>
        public static int NameToLayer(string layerName) { return layers.TryGetValue(layerName, out int i) ? i : -1; }
    }

    public enum QueryTriggerInteraction
    {
        Ignore = 1,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }
}
