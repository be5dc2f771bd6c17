/*
 * Integration test for the asset provider's bundle lookup. It registers a user, downloads two
 * Android demo bundles from file URLs, records which bundle holds each asset, and then requests
 * assets by name. The bundle map built during download is written into the static game model's
 * bundles field. Each asset's file name without its extension is stored in PlayerPrefs, with its
 * bundle name as the value. DoTest expects redGoldIcon to come back null while goldIcon and
 * Slime_Blue load, then disposes the provider and passes.
 */
using System.Collections;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Bundles;
using zaltanix.game;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using Zaltanix.Game;
using Zaltanix.Core.Game.DataProvider.RemoteConfig;
using System.Collections.Generic;
using static IntegrationTest;

namespace Zaltanix.Assets.Tests.Bundles
{
    /// <summary>
    /// Shares the TestBundles dynamic test name with the other bundle test and has a 30-second
    /// limit.
    /// </summary>
    [DynamicTest("TestBundles")]
    [Timeout(30f)]
    public class TestBundleProvider : MonoBehaviour
    {
        private DiContainer _container;
        private IAssetProvider assetProvider;
        private IGameStaticModel gameModel;

        private void Start()
        {
            SceneContext scene = UnityEngine.Object.FindObjectOfType<SceneContext>();
            _container = scene.Container;

            // The provider and static model are resolved at Start, before login, and used only
            // after both downloads.
            this.assetProvider = _container.Resolve<IAssetProvider>();
            this.gameModel = _container.Resolve<IGameStaticModel>();

            TestRegister();
        }

        private void TestRegister()
        {
            CallUserRegister login = _container.Resolve<CallUserRegister>();
            login.device = "EDITOR TEST DEVICE-" + System.DateTime.UtcNow;
            login.Call(delegate (CallBase callObject)
            {
                StartCoroutine(DownloadBundles());
            }, delegate (CallBase callObject)
            {
                IntegrationTest.Fail("Login error");
            });
        }

        private IEnumerator DownloadBundles()
        {
            // Waits for Unity's cache system to be ready before the hash-based downloads that rely
            // on it.
            while(!Caching.ready)
            {
                yield return null;
            }

            Dictionary<string, BundleModel> assetsDB = new Dictionary<string, BundleModel>();

            TestBundleModel demoModel1 = new TestBundleModel("demobundle-android", "file:///" + Application.dataPath + "/Bundles/Build/Android/demobundle-android", "4d80bd3d9dd35a86144d4dab0464f5c1", "1124090874");
            // Each request passes the model's URL, HASH and CRC, and yielding on Send waits until
            // the download finishes.
            UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(demoModel1.URL, demoModel1.HASH, demoModel1.CRC);
            yield return request.Send();
            AssetBundle bundle = ((DownloadHandlerAssetBundle)request.downloadHandler).assetBundle;

            // Asset names are read before Unload(true), which also destroys objects loaded from
            // the bundle; the request is disposed afterwards.
            LoadNames(assetsDB, bundle, demoModel1);

            bundle.Unload(true);
            request.Dispose();

            TestBundleModel demoModel2 = new TestBundleModel("demobundle2-android", "file:///" + Application.dataPath + "/Bundles/Build/Android/demobundle2-android", "59237829249dde59242c8d490272419f", "2707450591");
            request = UnityWebRequestAssetBundle.GetAssetBundle(demoModel2.URL, demoModel2.HASH, demoModel2.CRC);
            yield return request.Send();
            bundle = ((DownloadHandlerAssetBundle)request.downloadHandler).assetBundle;

            LoadNames(assetsDB, bundle, demoModel2);

            bundle.Unload(true);
            request.Dispose();

            ((GameStaticModel)gameModel).bundles = assetsDB;

            // Runs once the map has been assigned to the model's bundles field; that cast requires
            // the resolved model to be a GameStaticModel.
            DoTest();
        }

        /// <summary>
        /// GetAllAssetNames returns full lower-case paths. For each path, this keeps the part after
        /// the last '/' and drops the extension: "assets/icons/goldicon.prefab" becomes key
        /// "goldicon". A name without a '.' makes LastIndexOf return -1, and Substring then throws.
        /// If an asset name occurs in both bundles, the later SetString overwrites the earlier one.
        /// The model is then added under its name, and Dictionary.Add throws if that name is
        /// already present.
        /// </summary>
        private void LoadNames(Dictionary<string, BundleModel> assetsDB, AssetBundle bundle, BundleModel model)
        {
            var keys = bundle.GetAllAssetNames();

            for (int i = 0; i < keys.Length; i++)
            {
                string[] paths = keys[i].Split('/');
                string assetName = paths[paths.Length - 1];
                string assetKey = assetName.Substring(0, assetName.LastIndexOf('.'));

                PlayerPrefs.SetString(assetKey, model.name);
            }

            assetsDB.Add(model.name, model);
        }

        private void DoTest()
        {
            GameObject redGoldIcon = assetProvider.ProvideResourceByName<GameObject>("redGoldIcon", false, CleanType.ON_EXIT_SCENE);
            GameObject slimeBlue = assetProvider.ProvideResourceByName<GameObject>("Slime_Blue", false, CleanType.ON_EXIT_SCENE);

            GameObject gold = assetProvider.ProvideResourceByName<GameObject>("goldIcon", false, CleanType.ON_EXIT_SCENE);

            assetProvider.UnloadResource("redgoldIcon");

            // Pass requires redGoldIcon to be null and the other two to be found. Only on that
            // path is the provider disposed through IDisposable, and that cast throws if the
            // provider does not implement it.
            if (redGoldIcon == null && gold != null && slimeBlue != null)
            {
                ((System.IDisposable)this.assetProvider).Dispose();
                IntegrationTest.Pass();
            }
            else
            {
                IntegrationTest.Fail();
            }
        }
    }

    /// <summary>
    /// Subclass that exposes BundleModel's constructor for the test and adds no members.
    /// </summary>
    class TestBundleModel : BundleModel
    {
        public TestBundleModel(string name, string url, string hash, string crc) : base (name, url, hash, crc)
        {
        }
    }
}
