/*
 * Runs WeChat purchases on Android as a BasePaymentWrapper, answering by BroadcastMessage to the
 * game object named in SetGameObject. StartHelper must run first: it creates the persistent helper
 * object the Java side answers to and builds the product list from the platform and price configs,
 * which Buy looks products up in. Buy posts the order to a signing server; a signed answer is
 * handed to the Java WeChat facade on the UI thread, and the facade's answer comes back through
 * OnCallWechatBuyCallback, which broadcasts either success with the order's product and cargo or a
 * fixed error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixnelix.Abstract;

/// <summary>
/// WeChat Pay on Android, the WeChat side of AlipayWechatAndroid and its Alipay sibling's twin:
/// the product list comes from the "wechat" rows of the platform config with their yuan prices;
/// a purchase asks the payment server to sign the order, hands the signed order to the WeChat
/// facade of the Android app, and reports the facade's answer (WechatAndroidMonoHelper receives
/// it by name) to the payment object as success or error.
/// </summary>
public class WechatPayAndroid : BasePaymentWrapper
{
    /// <summary>
    /// Names of the receivers BroadcastMessage calls on the target object and its children.
    /// </summary>
    const string FUNC_PAYMENT_INITIALIZE_SUCCESS = "OnPaymentInitializeSuccess";
    const string FUNC_NAME_PURCHASE_ERROR = "OnPaymentPurchaseError";
    const string FUNC_NAME_PAYMENT_PURCHASE_SUCCESS = "OnPaymentPurchaseSuccess";

    /// <summary>
    /// The same error payload is sent for every failure, so receivers cannot tell the causes apart.
    /// </summary>
    const string ERROR_MESSAGE = "{errorCode:9999, errorMsg:\"\", errorLocalizedMsg:\"\"}";

    static WechatPayAndroid _instance;
    static readonly object locker = new object();

    string _targetGameObjectName;
    GameObject _targetGameObject;
    WechatAndroidMonoHelper _monoHelper;

    /// <summary>
    /// Empty until StartHelper runs, so a purchase before it finds no product and fails.
    /// </summary>
    List<Dictionary<string, object>> _allProductData = new List<Dictionary<string, object>>();

    public static WechatPayAndroid Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (locker)
                {
                    _instance = new WechatPayAndroid();
                }
            }
            return _instance;
        }
    }

    string ReceiptRequestServerUrl
    {
        get
        {
            // The signing endpoint is chosen by the SDK's environment string: exactly "sandbox"
            // picks the test server, anything else the live one.
            if (Ixnelix.IxnelixSdk.Instance.Environment == "sandbox")
            {
                return "http://payment-sandbox.example/payment/wechat_sign_data/";
            }
            return "https://payment.example/payment/wechat_sign_data/";
        }
    }

    GameObject TargetGameObject
    {
        get
        {
            // Looked up by name on first use and again once the cached object has been destroyed,
            // since a destroyed Unity object tests false.
            if (!_targetGameObject)
            {
                _targetGameObject = GameObject.Find(_targetGameObjectName);
            }
            return _targetGameObject;
        }
    }

    void Log(string log)
    {
        Debug.Log(log);
    }

    Dictionary<string, object> GetProductData(string productId)
    {
        // Matches on the productId entry's string form; an unknown id gives null.
        return _allProductData.Find(data => data.ContainsKey("productId") && data["productId"].ToString() == productId);
    }

    public override void SetGameObject(string gameObjectName)
    {
        _targetGameObjectName = gameObjectName;
    }

    public override void SetCurrencyWhitelist(string whitelist)
    {
    }

    public override bool CanMakePurchases()
    {
        return true;
    }

    public override void StartHelper()
    {
        Log("WechatPay StartHelper");
        // The helper is created once and kept across scene loads, and its object name is what the
        // Java side answers to.
        if (_monoHelper == null)
        {
            var go = new GameObject("Instance_WechatAndroidMonoHelper");
            GameObject.DontDestroyOnLoad(go);
            _monoHelper = go.AddComponent<WechatAndroidMonoHelper>();
        }
        // Rebuilt on every call, then sent whole as JSON to the initialize-success receiver.
        BuildProductListFromConfigFiles();
        string json = HSMiniJSON.Json.Serialize(_allProductData);
        TargetGameObject.BroadcastMessage(FUNC_PAYMENT_INITIALIZE_SUCCESS, json);
        Log("wechat product list: " + json);
    }

    void BuildProductListFromConfigFiles()
    {
        _allProductData = new List<Dictionary<string, object>>();
        List<IAPPlatformInfo> infos = ConfigManager.inst.DB_IAPPlatform.GetAll("wechat");
        foreach (IAPPlatformInfo platInfo in infos)
        {
            var iapInfo = ConfigManager.inst.DB_IAPPrice.Get(platInfo.product_id);
            if (iapInfo == null)
            {
                D.error(string.Format("cannot find product default price : {0}", platInfo.product_id));
                // A product without a price row is left out of the list with an error logged.
                continue;
            }
            // Prices are in yuan: a cny of 6 gives "CNY 6", "6" and 6000000 micros.
            double price = iapInfo.cny;
            _allProductData.Add(new Dictionary<string, object>
            {
                {"productId", platInfo.product_id},
                {"title", string.Empty},
                {"description", string.Empty},
                {"price_currency_code", "CNY"},
                {"price", string.Format("CNY {0}", price)},
                {"price_amount", price.ToString()},
                {"price_amount_micros", (long)(1000000 * price)},
            });
        }
    }

    public override void Buy(string productId, string throughCargo)
    {
        D.error("have not implement");
    }

    public override void Buy(string productId, string serverId, string throughCargo)
    {
        Log(string.Format("WechatPay Buy {0} {1} {2}", productId, serverId, throughCargo));
        // The cargo must hold at least four '|'-separated parts; the fourth is sent as appservid.
        string[] items = throughCargo.Split('|');
        Dictionary<string, object> productData = GetProductData(productId);
        if (items.Length < 4 || productData == null)
        {
            D.error(string.Format("invalid wechat purchase: {0} {1}", productId, throughCargo));
            TargetGameObject.BroadcastMessage(FUNC_NAME_PURCHASE_ERROR, ERROR_MESSAGE);
            return;
        }
        // The post runs on a component of its own object, kept across scene loads so a scene
        // change does not end the request.
        var receiptDetailServer = new GameObject();
        GameObject.DontDestroyOnLoad(receiptDetailServer);
        HttpPostProcessor httpPostProcessor = receiptDetailServer.AddComponent<HttpPostProcessor>();
        // The amount is the product's price_amount text, e.g. "6"; postData also goes back to the
        // callback as user data, which is how the order's product and cargo reach the facade.
        Hashtable postData = new Hashtable{
            {"uid", AccountManager.Instance.IxnelixID},
            {"product_id", productId},
            {"through_cargo", throughCargo},
            {"amount", productData["price_amount"].ToString()},
            {"currency_code", "CNY"},
            {"country_code", "CN"},
            {"appservid", items[3]},
        };
        httpPostProcessor.DoPost(ReceiptRequestServerUrl, postData, postData, OnRequestReceiptDetailCallback);
    }

    void OnRequestReceiptDetailCallback(bool result, Hashtable data, Hashtable userData)
    {
        // Only a successful post whose status is "ok" goes on; its data entry is the signed order.
        if (result && data != null && data.ContainsKey("status") && data["status"].ToString() == "ok")
        {
            CallWechatBuy(data["data"].ToString(), Utils.Object2Json(userData));
        }
        else
        {
            TargetGameObject.BroadcastMessage(FUNC_NAME_PURCHASE_ERROR, ERROR_MESSAGE);
        }
    }

    void CallWechatBuy(string detailSigned, string jsonUserData)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The facade is told the helper object's name and the method to answer with.
        string objectName = _monoHelper.gameObject.name;
        // The facade call is made on the activity's UI thread through runOnUiThread.
        unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(delegate() {
            AndroidJavaClass facade = new AndroidJavaClass("com.ixnelix.kingofavalon.WechatFacade");
            facade.CallStatic("Pay", unityActivity, detailSigned, jsonUserData, objectName, "OnCallWechatBuyCallback");
        }));
    }

    public override bool GetSubsRenewing(string productId)
    {
        return false;
    }

    public override bool CanCheckSubs()
    {
        return false;
    }

    /// <summary>
    /// The facade's answer: status "1" and the order's user data on success.
    /// </summary>
    public void OnCallWechatBuyCallback(string result)
    {
        Log(string.Format("OnCallWechatBuyCallback({0})", result));
        Hashtable hashtable = Utils.Json2Object(result, true) as Hashtable;
        // Status "1" means paid; anything else, including unparsable JSON, broadcasts the fixed
        // error.
        if (hashtable != null && hashtable.ContainsKey("status") && hashtable["status"].ToString() == "1")
        {
            // user_data is the JSON of the postData built in Buy, so product_id and through_cargo
            // come back as they were sent.
            Hashtable userData = Utils.Json2Object(hashtable["user_data"].ToString(), true) as Hashtable;
            Dictionary<string, object> productData = new Dictionary<string, object>();
            productData.Add("product_id", userData["product_id"].ToString());
            productData.Add("through_cargo", userData["through_cargo"].ToString());
            TargetGameObject.BroadcastMessage(FUNC_NAME_PAYMENT_PURCHASE_SUCCESS, HSMiniJSON.Json.Serialize(productData));
        }
        else
        {
            TargetGameObject.BroadcastMessage(FUNC_NAME_PURCHASE_ERROR, ERROR_MESSAGE);
        }
    }
}
