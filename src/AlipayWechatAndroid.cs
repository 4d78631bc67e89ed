/*
 * Lets the player choose between Alipay and WeChat Pay for each purchase on Android. Setup calls
 * go to both wrappers so either one can serve a purchase. Buy opens a payment mode popup, and its
 * callback sends the request to the chosen wrapper or broadcasts an error when none is chosen.
 */
using System;
using UnityEngine;
using Ixnelix.Abstract;

public class AlipayWechatAndroid : BasePaymentWrapper
{
    const string FUNC_PAYMENT_INITIALIZE_SUCCESS = "OnPaymentInitializeSuccess";
    const string FUNC_PAYMENT_INITIALIZE_ERROR = "OnPaymentInitializeError";
    const string FUNC_NAME_PURCHASE_ERROR = "OnPaymentPurchaseError";
    const string FUNC_NAME_PAYMENT_PURCHASE_SUCCESS = "OnPaymentPurchaseSuccess";

    static AlipayWechatAndroid _instance;

    string _targetGameObjectName;
    GameObject _targetGameObject;

    public AlipayWechatAndroid()
    {
    }

    static readonly object locker = new object();

    public static AlipayWechatAndroid Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (locker)
                {
                    _instance = new AlipayWechatAndroid();
                }
            }
            return _instance;
        }
    }

    GameObject TargetGameObject
    {
        get
        {
            if (!_targetGameObject)
            {
                _targetGameObject = GameObject.Find(_targetGameObjectName);
            }
            return _targetGameObject;
        }
    }

    #region PaymentWrapperInterface implementation
    /// <summary>
    /// Both wrappers get the same target name, so their success and error broadcasts reach the same
    /// receiver.
    /// </summary>
    public override void SetGameObject(string gameObjectName)
    {
        _targetGameObjectName = gameObjectName;
        AlipayAndroid.Instance.SetGameObject(gameObjectName);
        WechatPayAndroid.Instance.SetGameObject(gameObjectName);
    }

    public override void SetCurrencyWhitelist(string whitelist)
    {
    }

    #endregion

    #region EntitlementWrapperInterface implementation
    public override bool GetSubsRenewing(string productId)
    {
        return false;
    }
    public override bool CanCheckSubs()
    {
        return false;
    }
    #endregion

    public override bool CanMakePurchases()
    {
        return true;
    }

    /// <summary>
    /// Both wrappers are started here, so each has built its own state before a purchase is sent to
    /// it.
    /// </summary>
    public override void StartHelper()
    {
        AlipayAndroid.Instance.StartHelper();
        WechatPayAndroid.Instance.StartHelper();
    }

    public override void Buy(string productId, string throughCargo)
    {
        D.error("have not implement");
    }

    public override void Buy(string productId, string serverId, string throughCargo)
    {
        // The manual blocker is hidden while the popup waits for a choice and shown again once the
        // player picks, before the purchase is routed.
        UI.UIManager.inst.HideManualBlocker();

        IapPaymentModePopup.Parameter param = new IapPaymentModePopup.Parameter();
        param.Callback = new Action<IapPaymentModePopup.PaymentMode>((IapPaymentModePopup.PaymentMode paymentMode) =>
        {
            UI.UIManager.inst.ShowManualBlocker();
            switch (paymentMode)
            {
                case IapPaymentModePopup.PaymentMode.Alipay:
                AlipayAndroid.Instance.Buy(productId, serverId, throughCargo);
                break;
                case IapPaymentModePopup.PaymentMode.Wechat:
                WechatPayAndroid.Instance.Buy(productId, serverId, throughCargo);
                break;
                // Choosing none broadcasts the purchase error with an empty message, not the fixed
                // payload that AlipayAndroid sends.
                case IapPaymentModePopup.PaymentMode.None:
                TargetGameObject.BroadcastMessage(FUNC_NAME_PURCHASE_ERROR, string.Empty);
                break;
            }
        });
        UI.UIManager.inst.OpenPopup("IAP/IAPPaymentModePopup", param);
    }
}
