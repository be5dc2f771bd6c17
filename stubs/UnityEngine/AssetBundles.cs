// Stand-in for Unity's asset bundles (AssetBundle, Hash128, Caching, UnityWebRequestAssetBundle,
// DownloadHandlerAssetBundle): a stand-in bundle is a text file of its assets, one a line: the asset's
// path, then, for a prefab, the components of its root with the fields set on them
// ("Assets/Icons/redGoldIcon.prefab SpriteRenderer.sprite=GoldIcon"); the art is a blank placeholder
// named as written. Lines starting with # are comments. Its hash and CRC are not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct Hash128
    {
        string _hex;

        public static Hash128 Parse(string hashString) => new Hash128 { _hex = hashString.ToLowerInvariant() };

        public override string ToString() => _hex ?? new string('0', 32);
    }

    /// <summary>There is no cache: each request downloads.</summary>
    public static class Caching
    {
        public static bool ready => true;

        /// <summary>The stand-in keeps no cache, so there is nothing to clear.</summary>
        public static bool ClearCache() => true;
    }

    /// <summary>
    /// A loaded stand-in bundle. As in Unity, a bundle cannot be loaded while another of the same name
    /// is (the load logs an error and gives null); Unload lets it be loaded again, and Unload(true)
    /// also destroys the assets loaded from it.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> _loaded = new Dictionary<string, AssetBundle>();

        readonly (string path, string[] fields)[] _assets;
        readonly Dictionary<string, Object> _objects = new Dictionary<string, Object>();
        bool _unloaded;

        static AssetBundle() => Engine.Resetting += () => _loaded.Clear();

        AssetBundle(string name, (string, string[])[] assets)
        {
            this.name = name;
            _assets = assets;
        }

        /// <summary>Reads a stand-in bundle's text; null, with an error logged, while a bundle of that name is loaded.</summary>
        internal static AssetBundle Read(string name, string text)
        {
            if (_loaded.ContainsKey(name))
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var assets = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Select(w => (w[0], w.Skip(1).ToArray())).ToArray();
            return _loaded[name] = new AssetBundle(name, assets);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Read(Path.GetFileName(path), File.ReadAllText(path));
        }

        /// <summary>The asset paths in the bundle, in lower case as Unity gives them.</summary>
        public string[] GetAllAssetNames()
        {
            if (_unloaded) Debug.LogError("AssetBundle " + name + " was unloaded");
            return _unloaded ? new string[0] : _assets.Select(a => a.path.ToLowerInvariant()).ToArray();
        }

        public bool Contains(string assetName) => !_unloaded && Find(assetName).path != null;

        public T LoadAsset<T>(string assetName) where T : Object => LoadAsset(assetName, typeof(T)) as T;

        /// <summary>The asset of that path or file name (any letter case), as the type asked; null when the bundle has none.</summary>
        public Object LoadAsset(string assetName, Type type)
        {
            if (_unloaded)
            {
                Debug.LogError("AssetBundle " + name + " was unloaded");
                return null;
            }
            var asset = Find(assetName);
            if (asset.path == null) return null;
            bool prefab = asset.path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase);
            if (!_objects.TryGetValue(asset.path, out Object loaded) || loaded == null)
                _objects[asset.path] = loaded = prefab ? Prefab(asset.path, asset.fields) : Blank(asset.path, type);
            if (loaded is GameObject go)
            {
                if (type == typeof(GameObject) || type == typeof(Object)) return go;
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            }
            return loaded != null && type.IsInstanceOfType(loaded) ? loaded : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (_loaded.TryGetValue(name, out AssetBundle held) && held == this) _loaded.Remove(name);
            _unloaded = true;
            if (unloadAllLoadedObjects)
                foreach (Object loaded in _objects.Values) Engine.DestroyNow(loaded);
            _objects.Clear();
        }

        (string path, string[] fields) Find(string assetName) =>
            _assets.FirstOrDefault(a => string.Equals(a.path, assetName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(a.path), assetName, StringComparison.OrdinalIgnoreCase));

        static Object Blank(string path, Type type)
        {
            if (type.IsAbstract || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)
                || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            Object blank = (Object)Activator.CreateInstance(type);
            blank.name = Path.GetFileNameWithoutExtension(path);
            return blank;
        }

        /// <summary>The prefab: a GameObject of the file's name with the components the line gives, their fields set.</summary>
        static GameObject Prefab(string path, string[] fields)
        {
            GameObject go = null;
            Engine.Suspended(() =>
            {
                go = new GameObject(Path.GetFileNameWithoutExtension(path));
                foreach (string field in fields)
                {
                    string[] parts = field.Split(new[] { '=' }, 2);
                    string[] member = parts[0].Split('.');
                    Type type = ComponentType(member[0]);
                    Component component = go.GetComponent(type) ?? go.AddComponent(type);
                    if (member.Length > 1 && parts.Length > 1) SetField(component, member[1], parts[1]);
                }
            });
            return Engine.MakePrefab(go);
        }

        static Type ComponentType(string typeName) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
                .Where(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t))
                .OrderBy(t => t.Namespace == "UnityEngine" ? 0 : 1).FirstOrDefault()
            ?? throw new ArgumentException("Stand-in bundle: no component type " + typeName);

        static void SetField(Component component, string member, string value)
        {
            PropertyInfo property = component.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Public);
            if (property == null) throw new ArgumentException("Stand-in bundle: " + component.GetType().Name + " has no property " + member);
            Type type = property.PropertyType;
            object converted;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object blank = (Object)Activator.CreateInstance(type);
                blank.name = value;
                converted = blank;
            }
            else
            {
                converted = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            property.SetValue(component, converted);
        }
    }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(uri) };
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string _name;
        AssetBundle _bundle;
        bool _read;

        internal DownloadHandlerAssetBundle(string uri) { _name = uri.TrimEnd('/').Split('/').Last(); }

        /// <summary>The bundle read from the downloaded text (named after the URL's last part); null until the request has an answer.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!_read && data != null)
                {
                    _read = true;
                    _bundle = AssetBundle.Read(_name, Encoding.UTF8.GetString(data));
                }
                return _bundle;
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }
}
