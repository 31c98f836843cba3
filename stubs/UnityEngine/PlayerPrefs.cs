// Stand-in for the Unity engine's PlayerPrefs: ints, floats and strings kept in a text file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal const string FileName = "PlayerPrefs.txt";

        private enum Kind
        {
            Int,
            Float,
            String
        }

        private struct Entry
        {
            internal Kind kind;
            internal int intValue;
            internal float floatValue;
            internal string stringValue;
        }

        // Keys in the order they were first set, so the file is stable.
        private static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private static readonly List<string> order = new List<string>();
        private static readonly object gate = new object();
        private static string loadedFrom;

        internal static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        // Re-reads the file at the current Application.persistentDataPath (the host calls this after changing the path).
        internal static void Reload()
        {
            lock (gate)
            {
                Load(FilePath);
            }
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                EnsureLoaded();
                return key != null && entries.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                EnsureLoaded();
                if (key != null && entries.Remove(key))
                {
                    order.Remove(key);
                }
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                EnsureLoaded();
                entries.Clear();
                order.Clear();
                Save();
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        internal static int GetInt(string key, int defaultValue)
        {
            lock (gate)
            {
                EnsureLoaded();
                Entry e;
                if (key != null && entries.TryGetValue(key, out e) && e.kind == Kind.Int)
                {
                    return e.intValue;
                }
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, new Entry { kind = Kind.Int, intValue = value });
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        internal static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                EnsureLoaded();
                Entry e;
                if (key != null && entries.TryGetValue(key, out e) && e.kind == Kind.String)
                {
                    return e.stringValue;
                }
                return defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            Set(key, new Entry { kind = Kind.String, stringValue = value ?? "" });
        }

        private static void Set(string key, Entry entry)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (gate)
            {
                EnsureLoaded();
                if (!entries.ContainsKey(key))
                {
                    order.Add(key);
                }
                entries[key] = entry;
                // Every change is written to disk at once, through a temporary file moved over the
                // old one. Unity instead writes PlayerPrefs to disk on PlayerPrefs.Save or when
                // the application quits.
                Save();
            }
        }

        private static void EnsureLoaded()
        {
            string path = FilePath;
            // Unity's PlayerPrefs storage does not depend on Application.persistentDataPath. Here,
            // a changed path makes the next call drop the loaded keys and read the file at the new
            // path instead.
            if (loadedFrom != path)
            {
                Load(path);
            }
        }

        private static void Load(string path)
        {
            entries.Clear();
            order.Clear();
            loadedFrom = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                if (line.Length == 0)
                {
                    continue;
                }
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string text = parts[2];
                Entry e = new Entry();
                switch (parts[0])
                {
                    case "i":
                        e.kind = Kind.Int;
                        if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out e.intValue))
                        {
                            continue;
                        }
                        break;
                    case "f":
                        e.kind = Kind.Float;
                        if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out e.floatValue))
                        {
                            continue;
                        }
                        break;
                    case "s":
                        e.kind = Kind.String;
                        e.stringValue = Unescape(text);
                        break;
                    default:
                        continue;
                }
                if (!entries.ContainsKey(key))
                {
                    order.Add(key);
                }
                entries[key] = e;
            }
        }

        private static void Save()
        {
            string path = FilePath;
            StringBuilder sb = new StringBuilder();
            foreach (string key in order)
            {
                Entry e = entries[key];
                switch (e.kind)
                {
                    case Kind.Int:
                        sb.Append("i\t").Append(Escape(key)).Append('\t')
                            .Append(e.intValue.ToString(CultureInfo.InvariantCulture));
                        break;
                    case Kind.Float:
                        sb.Append("f\t").Append(Escape(key)).Append('\t')
                            .Append(e.floatValue.ToString("R", CultureInfo.InvariantCulture));
                        break;
                    default:
                        sb.Append("s\t").Append(Escape(key)).Append('\t').Append(Escape(e.stringValue));
                        break;
                }
                sb.Append('\n');
            }
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string temp = path + ".tmp";
            File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
            File.Move(temp, path, true);
            loadedFrom = path;
        }

        private static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    switch (s[i])
                    {
                        case 't': sb.Append('\t'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        default: sb.Append(s[i]); break;
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
