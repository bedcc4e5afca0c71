// Stand-in for UnityEngine's Application, SystemInfo, Debug, Resources, PlayerPrefs and JsonUtility.
// Settings: PERSISTENT_DATA_PATH (the persistent data folder, default ./PersistentData),
// DEVICE_LANGUAGE (the device's language, default English).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum SystemLanguage { Afrikaans = 0, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Chinese = 6, Unknown = 43 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string strDataPath;
        public static string persistentDataPath
        {
            get
            {
                if (strDataPath == null)
                    persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                return strDataPath;
            }
            set
            {
                strDataPath = Path.GetFullPath(value);
                Directory.CreateDirectory(strDataPath);
                PlayerPrefs.Unload();
            }
        }
        public static SystemLanguage systemLanguage { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("DEVICE_LANGUAGE"), out SystemLanguage lang) ? lang : SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "0.1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string LastOpenedURL { get; private set; }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // This only logs and sets the flag that RunFrames, RunSeconds and RunUntil check; the
            // process is not ended as Unity's player would be.
            EngineLoop.IsQuit = true;
        }
        public static void OpenURL(string url)
        {
            // No browser opens here; the address is only kept in LastOpenedURL and logged.
            LastOpenedURL = url;
            Debug.Log("Application.OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string operatingSystem { get { return "Android OS 14 / API-34 (stand-in)"; } }
        // A device keeps its id: it is stored in the persistent data folder on first use.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public static class Debug
    {
        static readonly object objLock = new object();
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        static void Write(string prefix, object message) { lock (objLock) Console.WriteLine(prefix + message); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
    }

    /// <summary>
    /// Placeholder art for the blank scene; a TextAsset is read from the game's data files
    /// (Resources/ beside the program, copied there from src/Resources).
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> dicLoaded = new Dictionary<string, Object>();
        static Resources() { EngineLoop.OnReset += () => dicLoaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (dicLoaded.TryGetValue(key, out Object cached) && cached) return cached;
            Object obj;
            // For a GameObject or a Component, any path gives a new blank object, unlike Unity,
            // which returns null when no asset exists at that path; here only a TextAsset can come
            // back null.
            if (type == typeof(TextAsset))
            {
                string file = FindDataFile(path);
                if (file == null) return null;
                obj = new TextAsset { text = File.ReadAllText(file) };
            }
            else if (type == typeof(GameObject))
                obj = BlankScene.NewBlank(Path.GetFileName(path), true);
            else if (typeof(Component).IsAssignableFrom(type))
                obj = BlankScene.NewBlank(Path.GetFileName(path), true).AddComponent(type);
            else
                obj = (Object)Activator.CreateInstance(type, true);
            obj.name = Path.GetFileName(path);
            dicLoaded[key] = obj;
            return obj;
        }

        internal static string FindDataFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string ext in new[] { "", ".json", ".txt", ".csv", ".bytes" })
            {
                string f = Path.Combine(dir, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> dicPrefs;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        internal static void Unload() { dicPrefs = null; }
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (dicPrefs == null)
                    dicPrefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return dicPrefs;
            }
        }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out string v) ? v : defaultValue; }
        /// <summary>
        /// Every set writes the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs)); }
    }

    /// <summary>Hands on to Newtonsoft.Json with the engine's rules: public and [SerializeField] fields.</summary>
    public static class JsonUtility
    {
        sealed class FieldResolver : DefaultContractResolver
        {
            /// <summary>
            /// Public readonly fields are included and made writable, though Unity's JsonUtility
            /// skips readonly fields; because Newtonsoft does the reading, dictionaries and
            /// top-level arrays also load, which Unity's JsonUtility does not accept.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), true))
                            list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
    }
}
