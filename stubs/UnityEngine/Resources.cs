// Stand-in for the Unity engine's Resources and TextAsset: shipped .txt/.json/.png/.mat/.wav files, host prefabs, blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string textValue;

        internal TextAsset(string text)
        {
            textValue = text ?? "";
        }

        public string text
        {
            get { return textValue; }
        }

        public override string ToString()
        {
            return textValue;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] allExtensions = { ".txt", ".json", ".png", ".mat", ".wav" };
        private static string rootOverride;

        // <AppContext.BaseDirectory>/Resources unless the host points elsewhere.
        internal static string Root
        {
            get { return rootOverride ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { rootOverride = value; }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = Normalize(path);
            Object asset = LoadShipped(key, type);
            if ((object)asset != null)
            {
                return asset;
            }
            GameObject prefab;
            if (Prefabs.TryGetValue(key, out prefab) && !Object.IsNull(prefab))
            {
                asset = FromPrefab(prefab, type);
                if ((object)asset != null)
                {
                    return asset;
                }
            }
            // A path with no shipped file and no registered prefab gives a blank placeholder of
            // the requested type in this stub, cached so that later loads of the same path and
            // type return the same object. Unity's Resources.Load gives null in that case. A type
            // with no placeholder case, such as an abstract class or one that cannot be
            // constructed, still yields null here.
            return Blank(key, type);
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = Normalize(path);
            SortedDictionary<string, Object> found = new SortedDictionary<string, Object>(StringComparer.Ordinal);
            string dir = Resolve(key, "");
            if (dir != null && Directory.Exists(dir))
            {
                foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string ext = Path.GetExtension(file).ToLowerInvariant();
                    if (Array.IndexOf(allExtensions, ext) < 0)
                    {
                        continue;
                    }
                    string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                    rel = rel.Substring(0, rel.Length - ext.Length);
                    Object asset = LoadShipped(rel, type);
                    if ((object)asset != null && !found.ContainsKey(rel.ToLowerInvariant()))
                    {
                        found[rel.ToLowerInvariant()] = asset;
                    }
                }
            }
            Object single = LoadShipped(key, type);
            if ((object)single != null)
            {
                found[key.ToLowerInvariant()] = single;
            }
            foreach (KeyValuePair<string, GameObject> pair in Prefabs)
            {
                bool under = key.Length == 0 || pair.Key.Equals(key, StringComparison.OrdinalIgnoreCase) ||
                    pair.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase);
                if (under && !Object.IsNull(pair.Value) && !found.ContainsKey(pair.Key.ToLowerInvariant()))
                {
                    Object asset = FromPrefab(pair.Value, type);
                    if ((object)asset != null)
                    {
                        found[pair.Key.ToLowerInvariant()] = asset;
                    }
                }
            }
            return new List<Object>(found.Values).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // This stub frees nothing and returns an operation that is already done, with progress
            // at 1. Unity's UnloadUnusedAssets runs asynchronously and unloads assets that nothing
            // references.
            AsyncOperation op = new AsyncOperation();
            op.doneFlag = true;
            op.progressValue = 1f;
            return op;
        }

        internal static void Clear()
        {
            foreach (Object o in cache.Values)
            {
                EngineLoop.DestroyNow(o);
            }
            cache.Clear();
            Prefabs.Clear();
        }

        internal static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim().Trim('/');
        }

        private static string LastSegment(string key)
        {
            int slash = key.LastIndexOf('/');
            return slash < 0 ? key : key.Substring(slash + 1);
        }

        private static string[] ExtensionsFor(Type type)
        {
            if (type == typeof(Object))
            {
                return allExtensions;
            }
            if (type == typeof(TextAsset))
            {
                // Only .txt and .json files become text assets in this stub. Unity also imports
                // other text extensions, such as .bytes, .csv, .xml and .yaml, as TextAsset.
                return new[] { ".txt", ".json" };
            }
            if (typeof(Texture).IsAssignableFrom(type))
            {
                // Only .png files are found for texture types in this stub. Unity also imports
                // other image formats, such as .jpg, .tga and .psd, as textures.
                return new[] { ".png" };
            }
            if (type == typeof(Material))
            {
                return new[] { ".mat" };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return new[] { ".json" };
            }
            if (type == typeof(AudioClip))
            {
                // Only .wav files are found for audio clips in this stub. Unity also imports
                // formats such as .ogg and .mp3 as AudioClip.
                return new[] { ".wav" };
            }
            return new string[0];
        }

        // A shipped file for this path and type, loaded once and cached.
        private static Object LoadShipped(string key, Type type)
        {
            foreach (string ext in ExtensionsFor(type))
            {
                string file = Resolve(key, ext);
                if (file == null || !File.Exists(file))
                {
                    continue;
                }
                bool asText = ext == ".json" && type == typeof(TextAsset);
                string cacheKey = "file|" + key + ext + (asText ? "|text" : "");
                Object asset;
                if (!cache.TryGetValue(cacheKey, out asset) || Object.IsNull(asset))
                {
                    asset = ReadFile(file, ext, asText, type, LastSegment(key));
                    if ((object)asset == null)
                    {
                        continue;
                    }
                    cache[cacheKey] = asset;
                }
                if (type.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            return null;
        }

        private static Object ReadFile(string file, string ext, bool asText, Type type, string name)
        {
            Object asset = null;
            try
            {
                if (ext == ".txt" || asText)
                {
                    asset = new TextAsset(File.ReadAllText(file));
                }
                else if (ext == ".json")
                {
                    asset = JsonAssets.Read(File.ReadAllText(file), type, name);
                }
                else if (ext == ".png")
                {
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(file));
                    asset = texture;
                }
                else if (ext == ".mat")
                {
                    // The contents of the .mat file are ignored in this stub. Each material gets
                    // the "Diffuse" shader and default properties, whereas Unity loads a material
                    // asset with its saved shader and property values.
                    asset = new Material(Shader.Find("Diffuse"));
                }
                else if (ext == ".wav")
                {
                    // The clip is built from a name and a length read out of the file header.
                    // Unity decodes the audio itself when it imports the clip.
                    asset = new AudioClip(name, WavLength(File.ReadAllBytes(file)));
                }
            }
            catch (Exception e)
            {
                EngineLoop.ReportError(e, "Resources.Load(" + file + ")");
                return null;
            }
            if ((object)asset != null)
            {
                asset.name = name;
            }
            return asset;
        }

        // Seconds of a PCM .wav: the data chunk's size over the byte rate; 0 (unknown) when unreadable.
        private static float WavLength(byte[] wav)
        {
            if (wav.Length < 44)
            {
                return 0f;
            }
            int byteRate = BitConverter.ToInt32(wav, 28);
            int dataSize = BitConverter.ToInt32(wav, 40);
            return byteRate > 0 ? (float)dataSize / byteRate : 0f;
        }

        private static Object FromPrefab(GameObject prefab, Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return prefab.GetComponent(type);
            }
            return null;
        }

        // Missing art is a blank placeholder of the asked type, the same one on each load.
        private static Object Blank(string key, Type type)
        {
            string cacheKey = "blank|" + type.FullName + "|" + key;
            Object asset;
            if (cache.TryGetValue(cacheKey, out asset) && !Object.IsNull(asset))
            {
                return asset;
            }
            string name = LastSegment(key);
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                asset = new GameObject(name, true);
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                asset = new GameObject(name, true).AddComponent(type);
            }
            else if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                asset = new Texture2D(4, 4);
            }
            else if (type == typeof(Material))
            {
                asset = new Material(Shader.Find("Diffuse"));
            }
            else if (type == typeof(TextAsset))
            {
                asset = new TextAsset("");
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                asset = ScriptableObject.CreateInstance(type);
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                try
                {
                    asset = (Object)Activator.CreateInstance(type, true);
                }
                catch (Exception)
                {
                    asset = null;
                }
            }
            if ((object)asset == null)
            {
                return null;
            }
            asset.name = name;
            cache[cacheKey] = asset;
            return asset;
        }

        // The file (or folder when ext is "") for a resource path, matching names without regard to case.
        private static string Resolve(string key, string ext)
        {
            string root = Root;
            string exact = Path.Combine(root, key + ext);
            if (ext.Length > 0 ? File.Exists(exact) : Directory.Exists(exact))
            {
                return exact;
            }
            if (!Directory.Exists(root))
            {
                return null;
            }
            string current = root;
            string[] parts = key.Length == 0 ? new string[0] : key.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                string wanted = last ? parts[i] + ext : parts[i];
                string match = null;
                IEnumerable<string> entries = last && ext.Length > 0 ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), wanted, StringComparison.OrdinalIgnoreCase))
                    {
                        match = entry;
                        break;
                    }
                }
                if (match == null)
                {
                    return null;
                }
                current = match;
            }
            return current;
        }
    }

    // Reads a ScriptableObject from JSON: "class" names its class, the other properties fill its fields.
    internal static class JsonAssets
    {
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        private static readonly Dictionary<string, MemberInfo> memberCache = new Dictionary<string, MemberInfo>();

        internal static Object Read(string json, Type requested, string name)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                JsonElement root = doc.RootElement;
                Type type = null;
                JsonElement cls;
                if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("class", out cls) && cls.ValueKind == JsonValueKind.String)
                {
                    type = FindType(cls.GetString());
                    if (type == null)
                    {
                        throw new InvalidDataException("No ScriptableObject class named '" + cls.GetString() + "'.");
                    }
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(requested) && requested != typeof(ScriptableObject) && !requested.IsAbstract)
                {
                    type = requested;
                }
                if (type == null)
                {
                    return new TextAsset(json);
                }
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                if (root.ValueKind == JsonValueKind.Object)
                {
                    Fill(so, root);
                }
                EngineLoop.SendMessage(so, "OnEnable");
                return so;
            }
        }

        private static Type FindType(string name)
        {
            Type found;
            if (typeCache.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Type t in types)
                {
                    if (t != null && (t.FullName == name || t.Name == name) && typeof(ScriptableObject).IsAssignableFrom(t))
                    {
                        found = t;
                        if (t.FullName == name)
                        {
                            break;
                        }
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            if (found != null)
            {
                typeCache[name] = found;
            }
            return found;
        }

        private static void Fill(object target, JsonElement obj)
        {
            foreach (JsonProperty prop in obj.EnumerateObject())
            {
                if (prop.Name == "class" && target is ScriptableObject)
                {
                    continue;
                }
                MemberInfo member = FindMember(target.GetType(), prop.Name);
                FieldInfo f = member as FieldInfo;
                PropertyInfo p = member as PropertyInfo;
                if (f != null)
                {
                    f.SetValue(target, ReadValue(prop.Value, f.FieldType));
                }
                else if (p != null)
                {
                    p.SetValue(target, ReadValue(prop.Value, p.PropertyType));
                }
            }
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(ScriptableObject) ||
                t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        private static string Bare(string name)
        {
            string n = name.StartsWith("m_") ? name.Substring(2) : name;
            return n.TrimStart('_').ToLowerInvariant();
        }

        // A field (any visibility, up the class chain) or settable property by name; loosely as a fallback.
        private static MemberInfo FindMember(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            MemberInfo found;
            if (memberCache.TryGetValue(key, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                for (Type t = type; t != null && !IsEngineBase(t) && found == null; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(flags))
                    {
                        if (pass == 0 ? f.Name == name : Bare(f.Name) == Bare(name))
                        {
                            found = f;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                    foreach (PropertyInfo p in t.GetProperties(flags))
                    {
                        if (p.CanWrite && p.GetIndexParameters().Length == 0 &&
                            (pass == 0 ? p.Name == name : Bare(p.Name) == Bare(name)))
                        {
                            found = p;
                            break;
                        }
                    }
                }
            }
            memberCache[key] = found;
            return found;
        }

        private static object ReadValue(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (t == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    return bool.Parse(e.GetString());
                }
                return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.ValueKind == JsonValueKind.True;
            }
            if (t.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            }
            if (t == typeof(float) || t == typeof(double))
            {
                double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                object number = e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.GetDecimal();
                return Convert.ChangeType(number, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (e.ValueKind == JsonValueKind.Object && typeof(ScriptableObject).IsAssignableFrom(t))
                {
                    Object inline = Read(e.GetRawText(), t, t.Name);
                    return t.IsInstanceOfType(inline) ? inline : null;
                }
                return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), t) : null;
            }
            if (t.IsArray)
            {
                Type element = t.GetElementType();
                List<object> items = ReadItems(e, element);
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in ReadItems(e, t.GetGenericArguments()[0]))
                {
                    list.Add(item);
                }
                return list;
            }
            object value = t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t);
            if (e.ValueKind == JsonValueKind.Object)
            {
                Fill(value, e);
            }
            else if (e.ValueKind == JsonValueKind.Array)
            {
                List<double> numbers = new List<double>();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    numbers.Add(item.GetDouble());
                }
                FillInOrder(value, numbers);
            }
            else if (e.ValueKind == JsonValueKind.String && e.GetString().StartsWith("#"))
            {
                // A colour as "#RRGGBB" or "#RRGGBBAA".
                string hex = e.GetString().Substring(1);
                List<double> numbers = new List<double>();
                for (int i = 0; i + 1 < hex.Length; i += 2)
                {
                    numbers.Add(int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255.0);
                }
                if (numbers.Count == 3)
                {
                    numbers.Add(1.0);
                }
                FillInOrder(value, numbers);
            }
            return value;
        }

        private static List<object> ReadItems(JsonElement e, Type element)
        {
            List<object> items = new List<object>();
            if (e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in e.EnumerateArray())
                {
                    items.Add(ReadValue(item, element));
                }
            }
            else
            {
                items.Add(ReadValue(e, element));
            }
            return items;
        }

        // Numbers into the first numeric fields in declaration order (x, y, z / r, g, b, a).
        private static void FillInOrder(object target, List<double> numbers)
        {
            int i = 0;
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (i >= numbers.Count)
                {
                    break;
                }
                if (f.FieldType == typeof(float) || f.FieldType == typeof(double) || f.FieldType == typeof(int) || f.FieldType == typeof(byte))
                {
                    f.SetValue(target, Convert.ChangeType(numbers[i++], f.FieldType, CultureInfo.InvariantCulture));
                }
            }
        }

        private static object CreateInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
