// Stand-in for WellFired's shared library: the first commit only imports its namespace.
namespace WellFired.Shared
{
    internal static class NamespaceMarker { }
}
