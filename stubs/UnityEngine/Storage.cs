// Stand-in for Unity's PlayerPrefs (kept in a file under Application.persistentDataPath), Resources
// and TextAsset. Resources.Load gives what the program registered, else a file under
// dataPath/Resources, else a blank placeholder named after the path (missing art).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length == 2) _values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                    }
                return _values;
            }
        }

        /// <summary>
        /// Every Set rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit.
        /// </summary>
        static void Set(string key, string typed)
        {
            Values[key] = typed;
            Save();
        }

        static string Get(string key, char type) => Values.TryGetValue(key, out string v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;

        public static void SetInt(string key, int value) => Set(key, "i" + value);

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v) : defaultValue;

        public static void SetString(string key, string value) => Set(key, "s" + value);

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));

        /// <summary>Forgets the values read, so that the next call reads the file again (not Unity's).</summary>
        public static void Reload() => _values = null;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Func<Object>> registered = new Dictionary<string, Func<Object>>();

        /// <summary>What the program's scene code gives for a path (not Unity's: it stands for the assets in Resources folders).</summary>
        public static void Register(string path, Func<Object> load) => registered[path] = load;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Func<Object> load)) return load();
            string folder = Path.Combine(Application.dataPath, "Resources");
            string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(folder, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(folder, path)), Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"))
                : null;
            // Any file with that name is read as text whatever its extension, whereas Unity gives
            // a TextAsset only for text formats.
            if (file != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            // Unity gives null for a missing asset; here null comes only when the type is
            // abstract, is not an Object, or has no public parameterless constructor.
            if (type == typeof(GameObject) || type == typeof(Object)) return Placeholder(path);
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                Object blank = (Object)Activator.CreateInstance(type);
                blank.name = Path.GetFileName(path);
                return blank;
            }
            return null;
        }

        static GameObject Placeholder(string path)
        {
            GameObject blank = null;
            StandIn.Engine.Suspended(() => blank = new GameObject(Path.GetFileName(path)));
            return StandIn.Engine.MakePrefab(blank);
        }
    }
}
