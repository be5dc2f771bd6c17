// Stand-in for the UIWhiteBorder asset: the first commit only imports its namespace.
namespace UIWhiteBorder
{
    internal static class NamespaceMarker { }
}
