// Stand-in for Vectrosity (plug-in): the files use none of its types, only `using Vectrosity;`, so the namespace holds one hidden marker.
namespace Vectrosity
{
    internal static class NamespaceMarker
    {
    }
}
