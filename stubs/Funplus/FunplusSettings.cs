// Stand-in for the FunPlus platform SDK (namespace Funplus.Internal): the SDK's build settings.
// A stand-in is never the production service, so the environment is "sandbox".
namespace Funplus.Internal
{
    public static class FunplusSettings
    {
        public static string Environment = "sandbox";
    }
}
