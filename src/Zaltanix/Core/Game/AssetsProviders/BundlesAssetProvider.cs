/*
 * Loads assets by name from bundles on the device and unloads them again. A name is lowered and
 * looked up in PlayerPrefs to get its bundle's name, the bundle's model comes from the injected
 * static model, and its URL becomes a file path for AssetBundle.LoadFromFile. Loaded bundles are
 * cached by name. Each bundle handed out is marked either to be freed on scene unload or to be
 * kept until asked, and a scene unload frees only the bundles no manual request marked. Dispose
 * drops the sceneUnloaded handler the constructor adds and unloads every cached bundle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Core.Game.AssetsProviders
{
    /// <summary>
    /// Finds a resource's bundle through the index the bundle downloads leave in PlayerPrefs (an
    /// asset's name in lower case, as Unity lists it, to its bundle's name), and the bundle in the
    /// static data's bundles. A bundle loads from the device: a file:// URL, or a "local" one from
    /// the project's Android bundles folder (as TaskLoadBundles has it); a remote bundle is only
    /// downloaded by the tasks and repositories, so its resources are not given here.
    /// </summary>
    public class BundlesAssetProvider : IAssetProvider
    {
        private const string LocalBundlesFolder = "/Bundles/Build/Android/";

        private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
        private readonly HashSet<string> _sceneBundles = new HashSet<string>();
        private readonly HashSet<string> _manualBundles = new HashSet<string>();

        [Inject] private IGameStaticModel _gameStaticModel;

        public BundlesAssetProvider()
        {
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        public T ProvideResourceByName<T>(string name, bool instantiate = false, CleanType cleanType = CleanType.ON_EXIT_SCENE) where T : Object
        {
            string bundleName = BundleOf(name);
            AssetBundle bundle = bundleName == null ? null : Bundle(bundleName);
            if (bundle == null)
            {
                return null;
            }
            (cleanType == CleanType.ON_EXIT_SCENE ? _sceneBundles : _manualBundles).Add(bundleName);
            T resource = bundle.LoadAsset<T>(name);
            return instantiate && resource != null ? Object.Instantiate(resource) : resource;
        }

        public void UnloadResource(string name)
        {
            string bundleName = BundleOf(name);
            if (bundleName != null)
            {
                // This frees the whole bundle with Unload(true), so other assets loaded from the
                // same bundle are destroyed too.
                Unload(bundleName);
            }
        }

        public void Dispose()
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            // The keys are copied because Unload removes entries from _bundles while the loop
            // runs.
            foreach (string bundleName in new List<string>(_bundles.Keys))
            {
                Unload(bundleName);
            }
        }

        private static string BundleOf(string name)
        {
            string bundleName = string.IsNullOrEmpty(name) ? string.Empty : PlayerPrefs.GetString(name.ToLowerInvariant(), string.Empty);
            return bundleName.Length == 0 ? null : bundleName;
        }

        private AssetBundle Bundle(string bundleName)
        {
            // Only bundles that loaded are cached. A bundle that is not on the device, or fails to
            // load, is tried again on every request.
            if (_bundles.TryGetValue(bundleName, out AssetBundle loaded))
            {
                return loaded;
            }
            BundleModel model = _gameStaticModel.GetBundleModel(bundleName);
            string path = model == null ? null : LocalPath(model);
            if (path == null)
            {
                Debug.LogWarning("BundlesAssetProvider: the bundle " + bundleName + " is not on the device");
                return null;
            }
            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            if (bundle != null)
            {
                _bundles[bundleName] = bundle;
            }
            return bundle;
        }

        private static string LocalPath(BundleModel model)
        {
            string url = model.URL ?? string.Empty;
            if (url.StartsWith("file:"))
            {
                string path = System.Uri.UnescapeDataString(url.Substring("file:".Length));
                while (path.StartsWith("//"))
                {
                    path = path.Substring(1);
                }
                return path;
            }
            // Any other URL containing local, in any case, maps to the data path plus
            // /Bundles/Build/Android/ plus the bundle's name; every other URL gives null.
            return url.ToLower().Contains("local") ? Application.dataPath + LocalBundlesFolder + model.name : null;
        }

        private void Unload(string bundleName)
        {
            if (_bundles.TryGetValue(bundleName, out AssetBundle bundle))
            {
                bundle.Unload(true);
                _bundles.Remove(bundleName);
            }
            _sceneBundles.Remove(bundleName);
            _manualBundles.Remove(bundleName);
        }

        private void OnSceneUnloaded(Scene scene)
        {
            // The set is copied for the same reason as in Dispose. Bundles that are also in the
            // manual set stay loaded.
            foreach (string bundleName in new List<string>(_sceneBundles))
            {
                if (!_manualBundles.Contains(bundleName))
                {
                    Unload(bundleName);
                }
            }
        }
    }
}
