// Stand-in for the FunPlus platform SDK (namespace Funplus): in-app payment. It answers unpaid.
// The stand-in store is reachable and lists the products in FunplusPayment.StoreProducts, which
// is empty (the game registers no product for this platform): StartHelper reports that list. A
// purchase always ends in OnPurchaseError ("cancelled"), unless a test of its own sets
// FunplusPayment.TestPurchasesSucceed (nothing in the game or the example sets it) and the
// product is listed. Answers go back on the engine's main loop through the game's delegate.
using System;
using System.Collections.Generic;

namespace Funplus
{
    public class FunplusProduct
    {
        readonly string productId;
        readonly long priceMicros;
        readonly string currencyCode;
        readonly string formattedPrice;

        public FunplusProduct(string productId, long priceMicros, string currencyCode, string formattedPrice)
        {
            this.productId = productId;
            this.priceMicros = priceMicros;
            this.currencyCode = currencyCode;
            this.formattedPrice = formattedPrice;
        }

        /// <summary>The price in millionths of the currency unit, as the stores give it.</summary>
        public long Price { get { return priceMicros; } }

        public string PriceCurrencyCode { get { return currencyCode; } }

        public string GetProductId() { return productId; }

        public string GetPriceCurrencyCode() { return currencyCode; }

        public string GetFormattedPrice() { return formattedPrice; }
    }

    public class FunplusPayment
    {
        const int ErrorPurchaseCancelled = 2102;

        public interface IDelegate
        {
            void OnInitializeSuccess(List<FunplusProduct> products);
            void OnInitializeError(FunplusError error);
            void OnPurchaseSuccess(string productId, string throughCargo);
            void OnPurchaseError(FunplusError error);
        }

        /// <summary>The products the stand-in store lists: none unless a test adds some.</summary>
        public static readonly List<FunplusProduct> StoreProducts = new List<FunplusProduct>();

        /// <summary>
        /// Test-only switch: when a test sets it, a purchase of a listed product succeeds. Nothing
        /// in the game or the example sets it, so purchases there always fail.
        /// </summary>
        public static bool TestPurchasesSucceed;

        static readonly FunplusPayment instance = new FunplusPayment();
        public static FunplusPayment Instance { get { return instance; } }

        IDelegate paymentDelegate;

        public void SetDelegate(IDelegate paymentDelegate)
        {
            this.paymentDelegate = paymentDelegate;
        }

        public void SetCurrencyWhitelist(string whitelist)
        {
            Internal.FunplusCallLog.Record("FunplusPayment.SetCurrencyWhitelist", whitelist);
        }

        /// <summary>Asks the store for its products.</summary>
        public void StartHelper()
        {
            List<FunplusProduct> listed;
            lock (StoreProducts) listed = new List<FunplusProduct>(StoreProducts);
            Answer(d => d.OnInitializeSuccess(listed));
        }

        public void Buy(string productId, string serverId, string throughCargo)
        {
            Internal.FunplusCallLog.Record("FunplusPayment.Buy", productId, serverId, throughCargo);
            if (TestPurchasesSucceed && IsListed(productId))
            {
                Answer(d => d.OnPurchaseSuccess(productId, throughCargo));
                return;
            }
            FunplusError error = new FunplusError(ErrorPurchaseCancelled, "purchase cancelled: " + productId, "The purchase was cancelled.");
            Answer(d => d.OnPurchaseError(error));
        }

        static bool IsListed(string productId)
        {
            lock (StoreProducts) return StoreProducts.Exists(p => p.GetProductId() == productId);
        }

        void Answer(Action<IDelegate> answer)
        {
            Internal.FunplusMainLoop.Post(() =>
            {
                if (paymentDelegate != null) answer(paymentDelegate);
            });
        }
    }

    /// <summary>
    /// Third-party (web) payment: the payment page cannot be shown here, so nothing is bought and
    /// no purchase is reported.
    /// </summary>
    public class FunplusThirdPartyPayment
    {
        public interface IDelegate
        {
            void onPurchaseFinished(string throughCargo);
            void onPendingPurchaseFound(string throughCargo);
        }

        static readonly FunplusThirdPartyPayment instance = new FunplusThirdPartyPayment();
        public static FunplusThirdPartyPayment Instance { get { return instance; } }

        IDelegate paymentDelegate;

        public void SetDelegate(IDelegate paymentDelegate)
        {
            this.paymentDelegate = paymentDelegate;
        }

        public void Show(string throughCargo)
        {
            Internal.FunplusCallLog.Record("FunplusThirdPartyPayment.Show", throughCargo);
        }
    }
}
