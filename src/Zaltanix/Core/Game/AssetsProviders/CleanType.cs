namespace Zaltanix.Core.Game.AssetsProviders
{
    /// <summary>When a provided resource's bundle is unloaded: when a scene is left (unless a resource of it was asked MANUAL), or only when asked (UnloadResource, Dispose).</summary>
    public enum CleanType
    {
        ON_EXIT_SCENE,
        MANUAL,
    }
}
