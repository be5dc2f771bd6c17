/*
 * Loads the "TestBundles" scene, registers two local Android demo bundles in the static model, and
 * maps asset names to bundles through PlayerPrefs. The asset provider then loads named assets from
 * those bundles. The tests check that names with no bundle give null and that the clean type
 * decides whether an asset outlives the scene.
 */
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zaltanix.Core.Game.AssetsProviders;
using Zenject;
using zaltanix.corebase;

namespace Game.Tests
{
    public class BundleTests : PlayerTest
    {
        private readonly IAssetProvider _assets;

        /// <summary>The Android demo bundles shipped with the project ("local"), indexed as the bundle downloads leave them.</summary>
        public BundleTests()
        {
            DiContainer container = Scenes.LoadTestScene("TestBundles");
            Zaltanix.Game.GameStaticModel statics = (Zaltanix.Game.GameStaticModel)container.Resolve<IGameStaticModel>();
            // The bundle keys must match the PlayerPrefs values set below, which name the bundle
            // holding each asset.
            statics.bundles["demobundle-android"] = new BundleModel("demobundle-android", "local", "4d80bd3d9dd35a86144d4dab0464f5c1", "1124090874");
            statics.bundles["demobundle2-android"] = new BundleModel("demobundle2-android", "local", "59237829249dde59242c8d490272419f", "2707450591");
            // Keys are lower case while the tests ask for "Slime_Blue" and "SLIME_BLUE", so
            // lookups match names regardless of case.
            PlayerPrefs.SetString("slime_blue", "demobundle-android");
            PlayerPrefs.SetString("goldicon", "demobundle2-android");
            _assets = container.Resolve<IAssetProvider>();
        }

        [Fact]
        public void AnAssetNoBundleHoldsIsNull()
        {
            Assert.Equal("Slime_Blue", _assets.ProvideResourceByName<GameObject>("Slime_Blue").GetComponent<SpriteRenderer>().sprite.name);
            // No bundle is mapped for this name, so the provider returns null rather than
            // throwing.
            Assert.Null(_assets.ProvideResourceByName<GameObject>("redGoldIcon"));
        }

        [Fact]
        public void ResourcesAskedForTheSceneGoWhenTheSceneIsLeftAndManualOnesStay()
        {
            GameObject forScene = _assets.ProvideResourceByName<GameObject>("goldIcon");
            GameObject manual = _assets.ProvideResourceByName<GameObject>("Slime_Blue", false, CleanType.MANUAL);

            SceneManager.UnloadSceneAsync("TestBundles");

            // Unity's overloaded == reports destroyed objects as null, which is how the unload is
            // seen.
            Assert.True(forScene == null);
            Assert.True(manual != null);
            // A MANUAL asset stays until it is unloaded by name.
            _assets.UnloadResource("SLIME_BLUE");
            Assert.True(manual == null);
        }
    }
}
