// Stand-in for the FunPlus platform SDK (namespace Funplus.Abstract): the base the game's
// per-store payment wrappers (Samsung, OneStore, Alipay, Amazon, ...) derive from. The SDK only
// declares what a wrapper must do; the wrappers are the game's.
namespace Funplus.Abstract
{
    public abstract class BasePaymentWrapper
    {
        public abstract void SetGameObject(string gameObjectName);

        public abstract bool CanMakePurchases();

        public abstract void StartHelper();

        public abstract void Buy(string productId, string throughCargo);

        public abstract void Buy(string productId, string serverId, string throughCargo);

        public abstract void SetCurrencyWhitelist(string whitelist);

        public abstract bool GetSubsRenewing(string productId);

        public abstract bool CanCheckSubs();
    }
}
