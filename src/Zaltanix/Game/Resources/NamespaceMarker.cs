namespace Zaltanix.Game.Resources
{
    /// <summary>The first commit imports this namespace (QuestView) but uses none of its types; it keeps the import valid.</summary>
    internal static class NamespaceMarker
    {
    }
}
