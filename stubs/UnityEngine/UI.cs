// Stand-in for the Unity engine (UnityEngine): the UI and EventSystems namespaces, which the files only import.
namespace UnityEngine.UI
{
    // A namespace exists in an assembly only through a type in it.
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.EventSystems
{
    internal static class NamespaceMarker
    {
    }
}
