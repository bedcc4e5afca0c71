// Stand-in for Easy Save 3's ES3: keys kept in a real JSON file under Application.persistentDataPath
// (default "SaveFile.es3"), each value with its type name so objects come back as what was saved.
// The file is read on every call, so a changed persistentDataPath (a new test's folder) is seen at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class ES3
{
    const string DefaultFile = "SaveFile.es3";
    static readonly object objLock = new object();

    // As Easy Save: public fields, [SerializeField] fields and public properties that can be set.
    sealed class SaveResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var list = new List<MemberInfo>();
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), true))
                        list.Add(f);
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (p.GetMethod != null && p.SetMethod != null && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0)
                        list.Add(p);
            }
            return list;
        }
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }
    }

    static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new SaveResolver(),
        TypeNameHandling = TypeNameHandling.Auto,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
    });

    public static T Load<T>(string key, T defaultValue) { return Load(key, DefaultFile, defaultValue); }

    public static T Load<T>(string key, string filePath, T defaultValue)
    {
        lock (objLock)
        {
            JObject root = ReadFile(filePath);
            if (!(root[key] is JObject entry)) return defaultValue;
            Type saved = ToType((string)entry["__type"]);
            Type type = saved != null && typeof(T).IsAssignableFrom(saved) ? saved : typeof(T);
            return (T)entry["value"].ToObject(type, serializer);
        }
    }

    public static void Save<T>(string key, T value) { Save(key, value, DefaultFile); }

    public static void Save<T>(string key, T value, string filePath)
    {
        lock (objLock)
        {
            JObject root = ReadFile(filePath);
            Type type = value == null ? typeof(T) : value.GetType();
            root[key] = new JObject
            {
                ["__type"] = ToName(type),
                ["value"] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer),
            };
            File.WriteAllText(FullPath(filePath), root.ToString(Formatting.Indented));
        }
    }

    static string FullPath(string filePath)
    {
        string path = Path.Combine(Application.persistentDataPath, filePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        return path;
    }

    static JObject ReadFile(string filePath)
    {
        string path = FullPath(filePath);
        if (!File.Exists(path)) return new JObject();
        // Strings that look like dates stay strings until a value's own type reads them.
        using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
            return JObject.Load(reader);
    }

    // Core types by their full name, others with their assembly's simple name, so Type.GetType finds them.
    static string ToName(Type type)
    {
        return type.Assembly == typeof(object).Assembly ? type.FullName : type.FullName + ", " + type.Assembly.GetName().Name;
    }

    static Type ToType(string name)
    {
        return string.IsNullOrEmpty(name) ? null : Type.GetType(name, false);
    }
}
