// Stand-in for the Ixnelix platform SDK (namespaces Ixnelix.Payment, Ixnelix.Vfx): the game
// imports these namespaces and uses nothing from them; these empty markers make them exist.
namespace Ixnelix.Payment
{
    internal static class NamespaceMarker
    {
    }
}

namespace Ixnelix.Vfx
{
    internal static class NamespaceMarker
    {
    }
}
