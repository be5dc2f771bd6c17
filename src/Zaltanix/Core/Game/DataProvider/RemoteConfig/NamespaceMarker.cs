namespace Zaltanix.Core.Game.DataProvider.RemoteConfig
{
    /// <summary>The first commit imports this namespace (TestBundleProvider) but uses none of its types; it keeps the import valid.</summary>
    internal static class NamespaceMarker
    {
    }
}
