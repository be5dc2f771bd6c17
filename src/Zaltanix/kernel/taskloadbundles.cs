/*
 * Startup task for asset bundles that completes as soon as it starts. Once caching is ready, the
 * DownloadBundles coroutine picks the Android bundles from the static model and orders them by
 * priority. It downloads each bundle whose saved hash differs, recording in PlayerPrefs the
 * bundle's hash and which bundle holds each asset. UpdateProgress shows a request's downloaded
 * bytes each frame until it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaltanix.core.utils;
using zaltanix.corebase;
using Zaltanix.Messaging;
using zaltanix.taskmanager;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using zaltanix.game.ui;

namespace zaltanix.kernel
{
    public class TaskLoadBundles : Task
    {
        #region FIELDS

        [Inject] private IGameStaticModel gameModel;
        [Inject] private IMessageBus bus;
        public SplashScreen splashScreen;
        private string platform = "android";

        #endregion


        protected override void DoStart()
        {
            Complete();
        }

        private IEnumerator DownloadBundles()
        {
            // Waits for Caching System activation before loading
            while (!Caching.ready)
            {
                yield return null;
            }

            List<BundleModel> bundles = new List<BundleModel>();

            foreach (string key in gameModel.Bundles)
            {
                var keyLowerCase = key.ToLower();
                // Keeps only keys ending with the platform name, compared in lower case, so
                // Foo_ANDROID is kept and Foo_ios is skipped.
                if (!keyLowerCase.EndsWith(platform))
                {
                    continue;
                }

                var bundleModel = gameModel.GetBundleModel(key);
                bundles.Add(bundleModel);
            }

            // Ascending priority: bundles with priorities 3, 1 and 2 are fetched in the order 1,
            // 2, 3.
            bundles.Sort((x, y) => x.priority - y.priority);

            foreach (var model in bundles)
            {
                // A bundle is downloaded only when the value saved under its name differs from its
                // current hash.
                var isSameVersion = PlayerPrefs.GetString(model.name, string.Empty).Equals(model.hash);
                if (!isSameVersion)
                {
                    UnityWebRequest request = null;
                    // A URL containing local, in any letter case, loads the bundle from the
                    // Bundles/Build/Android folder under the data path instead of the network.
                    if (model.URL.ToLower().Contains("local"))
                    {
                        var url = "file:///" + Application.dataPath + "/Bundles/Build/Android/" + model.name;
                        request = UnityWebRequestAssetBundle.GetAssetBundle(url, model.HASH, model.CRC);
                    }
                    else
                    {
                        request = UnityWebRequestAssetBundle.GetAssetBundle(model.URL, model.HASH, model.CRC);
                    }

                    yield return request.Send();

                    if (request.isNetworkError)
                    {
                        splashScreen.downloadingText.text = "Error " + request.error;
                        request.Dispose();
                        continue;
                    }
                    // The hash is saved only after a download without error, so a failed one is
                    // tried again next time.
                    PlayerPrefs.SetString(model.name, model.hash);


                    AssetBundle bundle = ((DownloadHandlerAssetBundle) request.downloadHandler).assetBundle;
                    string[] assets = bundle.GetAllAssetNames();
                    for (int i = 0; i < assets.Length; i++)
                    {
                        // Maps each asset's file name without its extension to this bundle's name,
                        // so a path like assets/ui/hero.prefab stores the key hero with the bundle
                        // name as its value.
                        string[] paths = assets[i].Split('/');
                        string assetName = paths[paths.Length - 1];
                        string assetKey = assetName.Substring(0, assetName.LastIndexOf('.'));

                        PlayerPrefs.SetString(assetKey, model.name);
                    }

                    // Unload(false) frees the bundle's data but leaves any objects already loaded
                    // from it.
                    bundle.Unload(false);
                    request.Dispose();
                }
            }

            Complete();
        }


        private IEnumerator UpdateProgress(string bundleName, UnityWebRequest request)
        {
            while (!request.isDone)
            {
                splashScreen.downloadingText.text = "Downloading: " + bundleName + " : " + request.downloadedBytes;
                yield return null;
            }
        }
    }
}
