/*
 * Integration test for BundleRepository that loads the same named bundle twice. The first load
 * comes from a file URL under the project's data folder; the second, after clearing Unity's cache,
 * comes from a remote URL. Each load builds a RepositoryConfig with an expected hash and CRC and
 * an error callback that fails the test. After initialization it loads the redGoldIcon prefab and
 * checks its sprite name. The local load frees its resources and starts the remote one only when
 * the check holds, so Pass is reached only after both succeed.
 */
using Zaltanix.Core.Game.Bundles;
using UnityEngine;
using static IntegrationTest;

[Timeout(30f)]
[DynamicTestAttribute("TestBundles")]
public class TestBundles : MonoBehaviour
{
    void Start()
    {
        RunTestOnLocalPath();
    }

    void RunTestOnLocalPath()
    {
        // monoB hands this component to the repository, and hash and crc are passed as the
        // bundle's expected values.
        RepositoryConfig config = new RepositoryConfig()
        {
            bundleName = "demobundle-editor",
            monoB = this,
            url = "file:///" + Application.dataPath + "/Bundles/Build/Editor/demobundle-editor",
            hash = Hash128.Parse("fe509e3bc2a8197b7d94d4fb1a0ae9d7"),
            crc = (uint)1901227268,
            taskOnError = delegate (object data)
            {
                IntegrationTest.Fail();
            }
        };

        BundleRepository repo = new BundleRepository(config);

        // Then chains the asset check after repository initialization, and Run starts the chain.
        repo.InitializeRepositoryTask().Then(delegate ()
        {
            string[] assetNames = repo.GetAssetNames();
            // The prefab is requested as redGoldIcon while its sprite must be named GoldIcon; any
            // other name fails.
            GameObject icon = repo.GetResourceByName("redGoldIcon");
            string name = icon.GetComponent<SpriteRenderer>().sprite.name;

            if (name.Equals("GoldIcon"))
            {
                // Resources are released before the remote load fetches the same bundle name
                // again.
                repo.FreeResources();
                RunTestOnRemotePath();
            }
            else
            {
                IntegrationTest.Fail();
            }
        }).Run();
    }

    void RunTestOnRemotePath()
    {
        // Clearing the cache keeps the remote load from reusing a copy cached during the local
        // run.
        Caching.ClearCache();

        RepositoryConfig config = new RepositoryConfig()
        {
            bundleName = "demobundle-editor",
            monoB = this,
            url = "http://bundles.example/demobundle-editor",
            hash = Hash128.Parse("4c0b6cf91124fa0ba1d8098fcc1ac919"),
            crc = 2292324145,
            taskOnError = delegate (object data)
            {
                IntegrationTest.Fail();
            }
        };

        BundleRepository repo = new BundleRepository(config);

        repo.InitializeRepositoryTask().Then(delegate ()
        {
            string[] assetNames = repo.GetAssetNames();
            GameObject icon = repo.GetResourceByName("redGoldIcon");
            string name = icon.GetComponent<SpriteRenderer>().sprite.name;

            if (name.Equals("GoldIcon"))
            {
                IntegrationTest.Pass();
            }
            else
            {
                IntegrationTest.Fail();
            }
        }).Run();
    }
}
