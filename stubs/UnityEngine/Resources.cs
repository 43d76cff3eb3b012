// Stands in for the Unity engine's Resources, TextAsset and JsonUtility. Text assets are the files under the game's
// src/Resources folder (or a Resources folder beside the program); an engine asset that is not there (a prefab, a
// material) is a blank placeholder of the asked type: a prefab is an empty GameObject named after its file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { bytes = data; text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }

        public string text { get; }
        public byte[] bytes { get; }

        // The engine gives the asset's text here.
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static string root;
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The Resources folder: beside the program, or src/Resources in a folder above it.</summary>
        static string Root
        {
            get
            {
                if (root != null) return root;
                string local = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(local)) return root = local;
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return root = Path.Combine(d.FullName, "src", "Resources");
                return local;
            }
        }

        static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        static TextAsset ReadText(string file)
        {
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        // The same path gives the same asset, as in the engine.
        static Object LoadAs(string path, Type type)
        {
            Object found;
            string key = path + "|" + type.FullName;
            if (loaded.TryGetValue(key, out found) && found) return found;
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            // Every file found at the path comes back as a TextAsset, whether it is loaded by type
            // TextAsset or as a plain Object. In Unity, an image or other non-text asset loads as
            // its own asset type.
            if (file != null && (type == typeof(TextAsset) || type == typeof(Object))) found = ReadText(file);
            else if (type == typeof(TextAsset)) found = null;
            else if (type == typeof(GameObject)) found = Engine.Asset(name);
            else if (typeof(Component).IsAssignableFrom(type)) found = type.IsAbstract ? null : Engine.Asset(name).AddComponent(type);
            else if (!type.IsAbstract) { found = (Object)Activator.CreateInstance(type, true); found.name = name; }
            if (found != null) loaded[key] = found;
            return found;
        }

        // Without a type, a missing asset under Materials/ is a material and anything else a prefab.
        public static Object Load(string path)
        {
            if (FindFile(path) != null) return LoadAs(path, typeof(Object));
            return LoadAs(path, path.StartsWith("Materials/", StringComparison.Ordinal) ? typeof(Material) : typeof(GameObject));
        }

        public static T Load<T>(string path) where T : Object { return LoadAs(path, typeof(T)) as T; }

        // Every text asset in the folder and below it.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            // Only TextAsset is supported; any other T gives an empty array. Unity's LoadAll
            // returns every asset of type T at the path.
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (T)(Object)ReadText(f)).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded. The operation is returned already done, so its completed event
            // fires before any caller can subscribe. In Unity the operation finishes on a later
            // frame.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    // Unity's rules: public fields and [SerializeField] ones of [Serializable] types, arrays and lists; no properties,
    // no dictionaries; keys missing from the text leave the field as constructed.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsPrimitive || type == typeof(string) || type.IsArray || type.IsAbstract)
                throw new ArgumentException("JSON must represent an object type.");
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                object target = Activator.CreateInstance(type, true);
                Fill(target, doc.RootElement);
                return target;
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
        }

        static void Fill(object target, JsonElement e)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JsonElement v;
                if (!e.TryGetProperty(f.Name, out v) || !Serializable(f.FieldType)) continue;
                f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || typeof(IDictionary).IsAssignableFrom(t)) return false;
            if (typeof(Object).IsAssignableFrom(t)) return false;
            return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object Read(JsonElement v, Type t, object current)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? "" : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return Enum.ToObject(t, (long)Number(v));
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (t == typeof(char)) return v.ValueKind == JsonValueKind.String && v.GetString().Length > 0 ? v.GetString()[0] : (char)Number(v);
                double d = Number(v);
                if (t != typeof(float) && t != typeof(double) && t != typeof(decimal)) d = Math.Truncate(d);
                return Convert.ChangeType(d, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in v.EnumerateArray()) list.Add(Read(x, item, null));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(item, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            // A nested object is never null in the engine's serializer.
            object o = current ?? Activator.CreateInstance(t, true);
            if (v.ValueKind == JsonValueKind.Object) Fill(o, v);
            return o;
        }

        static double Number(JsonElement v)
        {
            double d;
            if (v.ValueKind == JsonValueKind.Number) return v.GetDouble();
            if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return d;
            return 0;
        }
    }
}
