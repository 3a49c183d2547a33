// Stand-in for the game engine's small services: attributes, Debug, PlayerPrefs (a JSON file),
// Screen, Application, SystemInfo and asset types kept as plain values.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Debug writes each message as one line through a replaceable sink. PlayerPrefs loads its JSON
    /// file once and rewrites it on every change. The asset types only hold values.
    /// </summary>
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where the lines go; the player and the tests may point it elsewhere.</summary>
        public static Action<LogType, string> sink = (type, text) => Console.WriteLine(text);

        static void Write(LogType type, string prefix, object message)
            => sink(type, prefix + (message?.ToString() ?? "Null").Replace("\r", "").Replace("\n", " "));
        public static void Log(object message) => Write(LogType.Log, "", message);
        public static void LogWarning(object message) => Write(LogType.Warning, "Warning: ", message);
        public static void LogError(object message) => Write(LogType.Error, "Error: ", message);
        public static void LogException(Exception exception) => Write(LogType.Exception, "Exception: ", exception);
    }

    /// <summary>Kept in a JSON file beside the player (PlayerPrefs.json), or at the path a test or the player sets.</summary>
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, object> values;

        public static string path
        {
            get => file ??= Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
            set { file = value; values = null; }
        }

        static Dictionary<string, object> Values
            => values ??= File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                : new Dictionary<string, object>();

        /// <summary>
        /// Each change writes the whole file at once, while Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(path, JsonConvert.SerializeObject(Values));
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Application
    {
        public static void Quit() => quitRequested = true;
        public static bool quitRequested;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName + "-player";
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => Environment.OSVersion.Platform.ToString();
        public static DeviceType deviceType => DeviceType.Desktop;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Reads the width and height of a PNG; the bytes are kept as they are.</summary>
        public bool LoadImage(byte[] bytes)
        {
            data = bytes;
            // Unlike Unity, nothing is decoded and the result is always true; only a PNG header
            // sets the size.
            if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
                height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
            }
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public sealed class Shader : Object
    {
        static readonly System.Collections.Generic.Dictionary<string, int> ids = new System.Collections.Generic.Dictionary<string, int>();
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count + 1;
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public int renderQueue = 3000;
        readonly Dictionary<object, object> properties = new Dictionary<object, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Only shader, color and render queue are copied, while Unity's copy takes all properties
        /// and keywords.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; renderQueue = source.renderQueue; }
        public void SetColor(int nameID, Color value) => properties[nameID] = value;
        public void SetInt(string name, int value) => properties[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text => content;
    }

    [Serializable]
    public class AnimationCurve
    {
        public float Evaluate(float time) => time;
    }
}
