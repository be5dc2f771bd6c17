using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Zaltanix.Core.Game.Bundles
{
    /// <summary>
    /// The assets of one bundle: its task downloads the bundle the configuration names, after which
    /// the bundle's asset names and prefabs can be read; FreeResources unloads it with what was loaded
    /// from it.
    /// </summary>
    public class BundleRepository
    {
        private readonly RepositoryConfig _config;
        private AssetBundle _bundle;

        public BundleRepository(RepositoryConfig config)
        {
            _config = config;
        }

        public RepositoryTask InitializeRepositoryTask()
        {
            return new RepositoryTask(_config.monoB, Download, _config.taskOnError);
        }

        public string[] GetAssetNames()
        {
            return _bundle == null ? new string[0] : _bundle.GetAllAssetNames();
        }

        /// <summary>The bundle's prefab of that name, or null.</summary>
        public GameObject GetResourceByName(string name)
        {
            return _bundle == null ? null : _bundle.LoadAsset<GameObject>(name);
        }

        public void FreeResources()
        {
            if (_bundle != null)
            {
                _bundle.Unload(true);
                _bundle = null;
            }
        }

        private IEnumerator Download(System.Action<object> fail)
        {
            while (!Caching.ready)
            {
                yield return null;
            }
            UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(_config.url, _config.hash, _config.crc);
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                fail("Bundle " + _config.bundleName + " from " + _config.url + ": " + request.error);
                yield break;
            }
            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
            if (bundle == null || bundle.name != _config.bundleName)
            {
                bundle?.Unload(true);
                fail("Bundle " + _config.bundleName + " from " + _config.url + ": not the bundle " + _config.bundleName);
                yield break;
            }
            _bundle = bundle;
        }
    }
}
