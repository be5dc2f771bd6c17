// Stand-in for Unity's asset bundles (AssetBundle, Hash128, Caching, UnityWebRequestAssetBundle,
// DownloadHandlerAssetBundle): a stand-in bundle is a text file of asset paths, one a line.
using System;
using System.Linq;
using System.Text;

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

    /// <summary>A stand-in bundle: the downloaded text, one asset path a line (e.g. "Assets/Icons/GoldIcon.prefab");
    /// its hash and CRC are not checked.</summary>
    public sealed class AssetBundle : Object
    {
        readonly string[] _assetNames;
        bool _unloaded;

        internal AssetBundle(string name, string[] assetNames)
        {
            this.name = name;
            _assetNames = assetNames;
        }

        /// <summary>The asset paths in the bundle, in lower case as Unity gives them.</summary>
        public string[] GetAllAssetNames()
        {
            if (_unloaded) Debug.LogError("AssetBundle " + name + " was unloaded");
            return _unloaded ? new string[0] : _assetNames.Select(n => n.ToLowerInvariant()).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects) => _unloaded = true;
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

        internal DownloadHandlerAssetBundle(string uri) { _name = uri.TrimEnd('/').Split('/').Last(); }

        /// <summary>The bundle read from the downloaded text; null until the request has an answer.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle == null && data != null)
                    _bundle = new AssetBundle(_name, Encoding.UTF8.GetString(data).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray());
                return _bundle;
            }
        }
    }
}
