// Stand-in for Unity's UnityEngine.Assertions and UnityEngine.Windows namespaces: the first commit
// only imports them, so each holds just an internal type that makes the namespace exist.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Windows
{
    internal static class NamespaceMarker { }
}
