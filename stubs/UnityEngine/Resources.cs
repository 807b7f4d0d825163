// Stand-in for Unity's UnityEngine.Resources and TextAsset: Load reads the files under the game's
// Resources folder (src/Resources, copied beside the program); a path is found with any extension.
// A file loads as a TextAsset, or, when a ScriptableObject type is asked for, a ".json" file loads
// as that asset: its serialized fields are read from the JSON object, as Unity's asset loader reads
// an asset's data.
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
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public static class Resources
    {
        /// <summary>Not Unity's: the folder that Load reads.</summary>
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        static string FindFile(string path)
        {
            var full = Path.Combine(folder, path.Replace('\\', '/'));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            var file = FindFile(path);
            if (file == null) return null;
            if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                var asset = (Object)AssetReader.Read(File.ReadAllBytes(file), type);
                asset.name = Path.GetFileNameWithoutExtension(file);
                return asset;
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    /// <summary>
    /// Not Unity's: reads an asset's serialized fields from JSON. A JSON object fills the fields of
    /// a class or struct by name (public fields, and private ones marked [SerializeField]; not static,
    /// readonly or [NonSerialized] ones); fields it does not name keep their initial values. Arrays
    /// and lists are read from JSON arrays; a dictionary (such as a SerializableDictionary) from a
    /// JSON object of its entries; an enum from its name or number. References to other assets are
    /// not read.
    /// </summary>
    static class AssetReader
    {
        internal static object Read(byte[] json, Type type)
        {
            using (var document = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                    throw new InvalidDataException("An asset's data must be a JSON object: " + type.Name);
                var asset = Activator.CreateInstance(type, true);
                Fill(asset, document.RootElement);
                return asset;
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) yield return field;
                }
            }
        }

        static void Fill(object target, JsonElement json)
        {
            var fields = SerializedFields(target.GetType()).ToList();
            foreach (var property in json.EnumerateObject())
            {
                var field = fields.FirstOrDefault(f => f.Name == property.Name);
                if (field != null) field.SetValue(target, Value(property.Value, field.FieldType));
            }
        }

        static object Value(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (type.IsEnum)
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogWarningFormat("Resources: a reference to another asset ({0}) is not read", type.Name);
                return null;
            }
            if (type.IsArray)
            {
                var element = type.GetElementType();
                var items = json.EnumerateArray().Select(item => Value(item, element)).ToArray();
                var array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            var dictionary = GenericBase(type, typeof(Dictionary<,>));
            if (dictionary != null)
            {
                var arguments = dictionary.GetGenericArguments();
                var result = (IDictionary)Activator.CreateInstance(type, true);
                foreach (var entry in json.EnumerateObject())
                    result[Key(entry.Name, arguments[0])] = Value(entry.Value, arguments[1]);
                return result;
            }
            var list = GenericBase(type, typeof(List<>));
            if (list != null)
            {
                var element = list.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(type, true);
                foreach (var item in json.EnumerateArray()) result.Add(Value(item, element));
                return result;
            }
            var value = Activator.CreateInstance(type, true);
            Fill(value, json);
            return value;
        }

        static object Key(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static Type GenericBase(Type type, Type definition)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == definition) return t;
            return null;
        }
    }
}
