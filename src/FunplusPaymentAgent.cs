/*
 * Implements the SDK's payment delegates. It stores the product list delivered on initialization
 * and signals OnFetchProductListFinish, and it reports each purchase success or error to
 * OnBuyCallBack as true or false.
 */
using System;
using System.Collections.Generic;
using Funplus;

public class FunplusPaymentAgent : FunplusPayment.IDelegate, FunplusThirdPartyPayment.IDelegate {

    private List<FunplusProduct> products;

    public event Action<bool> OnBuyCallBack;
    public event Action OnFetchProductListFinish;

    /// <summary>
    /// Null until OnInitializeSuccess has run.
    /// </summary>
    public List<FunplusProduct> Products {
        get {
            return products;
        }
    }

    public void OnInitializeSuccess(List<FunplusProduct> products) {
        this.products = products;
        if (OnFetchProductListFinish != null) {
            OnFetchProductListFinish();
        }
    }

    public void OnInitializeError(FunplusError error) {
    }

    /// <summary>
    /// The product ID and cargo are not forwarded, so subscribers only learn that a purchase
    /// succeeded.
    /// </summary>
    public void OnPurchaseSuccess(string productId, string throughCargo) {
        if (OnBuyCallBack != null) {
            OnBuyCallBack(true);
        }
    }

    public void OnPurchaseError(FunplusError error) {
        if (OnBuyCallBack != null) {
            OnBuyCallBack(false);
        }
    }

    public void onPurchaseFinished(string throughCargo) {
    }

    public void onPendingPurchaseFound(string throughCargo) {

    }
}
