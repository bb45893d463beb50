// Stand-in of Unity's static services (Application, PlayerPrefs, Resources, Debug, Cursor, QualitySettings, WWW), their enums and the script attributes (Unity engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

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
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Application
    {
        internal static readonly List<string> OpenedUrls = new List<string>();

        internal static bool QuitRequested { get; set; }

        /// <summary>
        /// The path comes from the UNITY_PERSISTENT_DATA_PATH variable or a PersistentData folder
        /// beside the program, and the folder is created on each read; Unity instead gives a fixed
        /// per-product user data folder.
        /// </summary>
        public static string persistentDataPath => Folder("UNITY_PERSISTENT_DATA_PATH", "PersistentData");

        public static string streamingAssetsPath => Folder("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets");

        /// <summary>
        /// Always WindowsPlayer whatever the machine runs, unlike Unity, which reports the running
        /// platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;

        /// <summary>
        /// Fixed at false, even when run from an editor.
        /// </summary>
        public static bool isEditor => false;

        /// <summary>
        /// Read from the UNITY_SYSTEM_LANGUAGE variable, with English when it is unset or not a
        /// defined name, unlike Unity, which asks the operating system.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var name = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
                if (!string.IsNullOrWhiteSpace(name)
                    && Enum.TryParse(name.Trim(), true, out SystemLanguage language)
                    && Enum.IsDefined(typeof(SystemLanguage), language))
                {
                    return language;
                }
                return SystemLanguage.English;
            }
        }

        /// <summary>
        /// Set only by the UNITY_OFFLINE variable ("1" means offline), unlike Unity, which queries
        /// the device's network state.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return Environment.GetEnvironmentVariable("UNITY_OFFLINE") == "1"
                    ? NetworkReachability.NotReachable
                    : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>
        /// Records and prints the URL without opening anything, unlike Unity, which hands it to the
        /// system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            lock (OpenedUrls)
            {
                OpenedUrls.Add(url);
            }
            Console.Out.WriteLine("OpenURL " + url);
        }

        /// <summary>
        /// Only sets QuitRequested and prints; the process keeps running, unlike Unity, which
        /// closes the player.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            Console.Out.WriteLine("Application.Quit");
        }

        private static string Folder(string variable, string defaultName)
        {
            var path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrWhiteSpace(path))
            {
                path = Path.Combine(AppContext.BaseDirectory, defaultName);
            }
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            path = path.Replace('\\', '/');
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }
    }

    public static class PlayerPrefs
    {
        private static readonly object Gate = new object();
        private static Dictionary<string, object> _values;
        private static string _loadedFile;

        public static bool HasKey(string key)
        {
            lock (Gate)
            {
                return Values().ContainsKey(key);
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);

        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);

        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        internal static void Reset()
        {
            lock (Gate)
            {
                _values = null;
                _loadedFile = null;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Gate)
            {
                return Values().TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (Gate)
            {
                Values()[key] = value;
                // Every Set rewrites playerprefs.json at once, unlike Unity, which keeps changes
                // in memory until Save or quit and on Windows stores them in the registry.
                Write();
            }
        }

        private static Dictionary<string, object> Values()
        {
            var file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
            if (_values != null && file == _loadedFile)
            {
                return _values;
            }
            _values = new Dictionary<string, object>();
            _loadedFile = file;
            if (!File.Exists(file))
            {
                return _values;
            }
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    foreach (var entry in doc.RootElement.EnumerateObject())
                    {
                        var value = entry.Value.GetProperty("value");
                        switch (entry.Value.GetProperty("type").GetString())
                        {
                            case "int":
                                _values[entry.Name] = value.GetInt32();
                                break;
                            case "float":
                                _values[entry.Name] = value.GetSingle();
                                break;
                            case "string":
                                _values[entry.Name] = value.GetString() ?? "";
                                break;
                        }
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException)
            {
                Debug.LogWarning("PlayerPrefs: ignoring unreadable file " + file + ": " + e.Message);
                _values.Clear();
            }
            return _values;
        }

        private static void Write()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (var pair in _values.OrderBy(p => p.Key, StringComparer.Ordinal))
                    {
                        writer.WriteStartObject(pair.Key);
                        switch (pair.Value)
                        {
                            case int i:
                                writer.WriteString("type", "int");
                                writer.WriteNumber("value", i);
                                break;
                            case float f:
                                writer.WriteString("type", "float");
                                writer.WriteNumber("value", f);
                                break;
                            default:
                                writer.WriteString("type", "string");
                                writer.WriteString("value", (string)pair.Value);
                                break;
                        }
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
                File.WriteAllBytes(_loadedFile, stream.ToArray());
            }
        }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".xml", ".bytes", ".html", ".htm", ".yaml" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" };
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        // The asset a scene's field of this ScriptableObject class points at: the one in Resources named after the class, if any.
        internal static Object FindAssetOf(Type type)
        {
            var root = Root();
            var file = root == null ? null : Directory.EnumerateFiles(root, type.Name + ".json", SearchOption.AllDirectories).FirstOrDefault();
            return file == null ? null : Load(Path.ChangeExtension(Path.GetRelativePath(root, file), null), type);
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// Assets are read from a folder on disk (see Root), not from a built asset bundle as in
        /// Unity. Only PNG images become real textures. Other image types give an empty Texture2D.
        /// Sprites, materials and fonts are empty objects with just a name.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            if (systemTypeInstance == null)
            {
                throw new ArgumentNullException(nameof(systemTypeInstance));
            }
            var root = Root();
            if (root == null)
            {
                return null;
            }
            var full = Path.GetFullPath(Path.Combine(root, path.Replace('\\', '/').Trim('/')));
            var directory = Path.GetDirectoryName(full);
            var baseName = Path.GetFileName(full);
            if (directory == null || baseName.Length == 0 || !Directory.Exists(directory))
            {
                return null;
            }
            var files = Directory.GetFiles(directory)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase)
                    && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToList();

            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(ScriptableObject))
            {
                var json = files.FirstOrDefault(f => Extension(f) == ".json");
                return json == null ? null : Cached(json, systemTypeInstance, () => ResourceJson.CreateScriptableObject(json, systemTypeInstance, baseName));
            }
            foreach (var file in files)
            {
                var ext = Extension(file);
                if (TextExtensions.Contains(ext) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                {
                    return Cached(file, typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(file)) { name = baseName });
                }
                if (ImageExtensions.Contains(ext))
                {
                    if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
                    {
                        return Cached(file, typeof(Texture2D), () => ext == ".png" ? PngReader.Read(File.ReadAllBytes(file), baseName) : new Texture2D { name = baseName });
                    }
                    if (systemTypeInstance.IsAssignableFrom(typeof(Sprite)))
                    {
                        return Cached(file, typeof(Sprite), () => new Sprite { name = baseName });
                    }
                }
                if (ext == ".mat" && systemTypeInstance.IsAssignableFrom(typeof(Material)))
                {
                    return Cached(file, typeof(Material), () => new Material { name = baseName });
                }
                if ((ext == ".ttf" || ext == ".otf") && systemTypeInstance.IsAssignableFrom(typeof(Font)))
                {
                    return Cached(file, typeof(Font), () => new Font { name = baseName });
                }
                if (ext == ".prefab" && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                {
                    return Cached(file, typeof(GameObject), () => Engine.BuildPrefab(baseName, File.ReadAllText(file)));
                }
            }
            if (Directory.Exists(full) && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
            {
                return Prefab(baseName);
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing, and the cache keeps every loaded asset; it returns an operation
            // that is already done, unlike Unity, which frees unreferenced assets over time.
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        private static GameObject Prefab(string name)
        {
            bool was = Engine.BuildingAssets;
            Engine.BuildingAssets = true;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                Engine.BuildingAssets = was;
            }
        }

        private static string Extension(string file) => Path.GetExtension(file).ToLowerInvariant();

        private static Object Cached(string file, Type type, Func<Object> create)
        {
            var key = file + "|" + type.FullName;
            lock (Cache)
            {
                if (Cache.TryGetValue(key, out var asset) && asset != null)
                {
                    return asset;
                }
                asset = create();
                Cache[key] = asset;
                return asset;
            }
        }

        private static string Root()
        {
            var configured = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            if (!string.IsNullOrWhiteSpace(configured))
            {
                return Directory.Exists(configured) ? Path.GetFullPath(configured) : null;
            }
            var besideProgram = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(besideProgram))
            {
                return besideProgram;
            }
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "src", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }
    }

    internal static class ResourceJson
    {
        internal static Object CreateScriptableObject(string file, Type type, string name)
        {
            var instance = ScriptableObject.CreateInstance(type);
            if (instance == null)
            {
                return null;
            }
            instance.name = name;
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    if (doc.RootElement.ValueKind == JsonValueKind.Object)
                    {
                        Populate(instance, type, doc.RootElement);
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("Resources: cannot parse " + file + ": " + e.Message);
                return null;
            }
            return instance;
        }

        private static void Populate(object target, Type type, JsonElement json)
        {
            foreach (var property in json.EnumerateObject())
            {
                var field = FindField(type, property.Name);
                if (field == null)
                {
                    continue;
                }
                try
                {
                    field.SetValue(target, Convert(property.Value, field.FieldType));
                }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException
                    || e is OverflowException || e is InvalidCastException || e is IndexOutOfRangeException)
                {
                    Debug.LogWarning("Resources: cannot read field " + type.Name + "." + field.Name + ": " + e.Message);
                }
            }
        }

        private static FieldInfo FindField(Type type, string name)
        {
            FieldInfo match = null;
            for (var t = type; t != null && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false);
                    if (!serialized)
                    {
                        continue;
                    }
                    if (field.Name == name)
                    {
                        return field;
                    }
                    if (match == null && string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        match = field;
                    }
                }
            }
            return match;
        }

        private static object Convert(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            }
            if (type == typeof(bool))
            {
                return json.ValueKind == JsonValueKind.Number ? json.GetDouble() != 0 : json.GetBoolean();
            }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, json.GetString(), true)
                    : Enum.ToObject(type, json.GetInt64());
            }
            if (type == typeof(float))
            {
                return json.GetSingle();
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return System.Convert.ChangeType(json.GetDecimal(), type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Color) && json.ValueKind == JsonValueKind.String)
            {
                return ParseHexColor(json.GetString());
            }
            if (type == typeof(Color) && json.ValueKind == JsonValueKind.Array)
            {
                var c = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
            }
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(e => Convert(e, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in json.EnumerateArray())
                {
                    list.Add(Convert(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            if (json.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("expected a JSON object for " + type.Name);
            }
            object value = type == typeof(Color) ? new Color(0f, 0f, 0f, 1f) : Activator.CreateInstance(type, true);
            Populate(value, type, json);
            return value;
        }

        private static Color ParseHexColor(string text)
        {
            var hex = text.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
            {
                throw new FormatException("bad colour " + text);
            }
            byte Part(int i) => byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color32(Part(0), Part(1), Part(2), hex.Length == 8 ? Part(3) : (byte)255);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at false, unlike Unity, where it is true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(null, message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Exception: ", exception);

        /// <summary>
        /// Does nothing, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break()
        {
        }

        /// <summary>
        /// All levels go to standard error as one line with a text prefix, not to Unity's console
        /// or log file.
        /// </summary>
        private static void Write(string prefix, object message)
        {
            Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }

    public static class Cursor
    {
        internal static Texture2D Texture { get; private set; }

        /// <summary>
        /// Only stores the texture; the hotspot and mode are ignored, and no cursor is drawn.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Texture = texture;
        }
    }

    public static class QualitySettings
    {
        internal static int Level { get; private set; }

        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        /// <summary>
        /// Only stores the index; applyExpensiveChanges is ignored and no settings change.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            Level = index;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] m_Bytes;

        public WWW(string url)
        {
            this.url = url;
            m_Bytes = new byte[0];
            if (url == null || !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                error = "Unsupported URL (the stand-in reads file:// URLs only): " + url;
                return;
            }
            var path = url.Substring("file://".Length);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':')
            {
                path = path.Substring(1);
            }
            if (!File.Exists(path))
            {
                path = Uri.UnescapeDataString(path);
            }
            try
            {
                m_Bytes = File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                error = "Cannot read file " + path + ": " + e.Message;
            }
        }

        public string url { get; }

        public string error { get; }

        /// <summary>
        /// Always true, since the constructor has already finished the read, unlike Unity, where it
        /// turns true when the download completes.
        /// </summary>
        public bool isDone => true;

        public byte[] bytes => m_Bytes;

        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public override bool keepWaiting => false;

        public void Dispose()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class SerializeField : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute()
            : this(8f)
        {
        }

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public readonly int minLines;
        public readonly int maxLines;

        public TextAreaAttribute()
            : this(3, 3)
        {
        }

        public TextAreaAttribute(int minLines, int maxLines)
        {
            this.minLines = minLines;
            this.maxLines = maxLines;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
            : this(menuName, 0)
        {
        }

        public AddComponentMenu(string menuName, int order)
        {
            componentMenu = menuName;
            componentOrder = order;
        }

        public string componentMenu { get; }
        public int componentOrder { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}
