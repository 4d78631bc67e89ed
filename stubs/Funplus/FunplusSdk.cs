// Stand-in for the FunPlus platform SDK (namespace Funplus): the SDK's entry point. It counts as
// installed once the game has handed it its configuration; the settings it is given are kept and
// recorded, and nothing is sent anywhere.
namespace Funplus
{
    public class FunplusSdk
    {
        static readonly FunplusSdk instance = new FunplusSdk();
        public static FunplusSdk Instance { get { return instance; } }

        bool installed;

        public string Environment { get { return Internal.FunplusSettings.Environment; } }

        public bool IsSdkInstalled()
        {
            return installed;
        }

        public void FunplusSDKInit(string config, string time)
        {
            Internal.FunplusCallLog.Record("FunplusSdk.FunplusSDKInit", config, time);
            installed = true;
        }

        public void setGamePackageChannel(string channel)
        {
            Internal.FunplusCallLog.Record("FunplusSdk.setGamePackageChannel", channel);
        }

        public void setConfigServerEndpoint(string endpoint)
        {
            Internal.FunplusCallLog.Record("FunplusSdk.setConfigServerEndpoint", endpoint);
        }

        public void setPaymentServerEndpoint(string endpoint)
        {
            Internal.FunplusCallLog.Record("FunplusSdk.setPaymentServerEndpoint", endpoint);
        }

        public void setPassportServerEndpoint(string endpoint)
        {
            Internal.FunplusCallLog.Record("FunplusSdk.setPassportServerEndpoint", endpoint);
        }

        public void setGameLanguage(FunplusLanguage language)
        {
            Internal.FunplusCallLog.Record("FunplusSdk.setGameLanguage", language);
        }

        public void LogNewUser(string uid)
        {
            Internal.FunplusCallLog.Record("FunplusSdk.LogNewUser", uid);
        }

        public void LogUserLogin(string uid)
        {
            Internal.FunplusCallLog.Record("FunplusSdk.LogUserLogin", uid);
        }
    }
}
