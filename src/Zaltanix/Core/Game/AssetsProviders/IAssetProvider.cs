using System;

namespace Zaltanix.Core.Game.AssetsProviders
{
    /// <summary>Gives the game's resources by name from the bundles that hold them; disposing it unloads them all.</summary>
    public interface IAssetProvider : IDisposable
    {
        /// <summary>The resource of that name as the type asked (a new instance of a prefab when instantiate is set), or null when no bundle holds it.</summary>
        T ProvideResourceByName<T>(string name, bool instantiate = false, CleanType cleanType = CleanType.ON_EXIT_SCENE) where T : UnityEngine.Object;

        /// <summary>Unloads the bundle that holds the resource, with what was loaded from it.</summary>
        void UnloadResource(string name);
    }
}
