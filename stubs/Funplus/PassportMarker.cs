// Stand-in for the FunPlus platform SDK (namespace Funplus.Passport.ChineseSocialFeature): the
// game imports this namespace and uses nothing from it; this empty marker makes it exist.
namespace Funplus.Passport.ChineseSocialFeature
{
    internal static class NamespaceMarker
    {
    }
}
