/*
 * Runs Alipay purchases on Android for a Unity game. StartHelper creates a persistent helper
 * object, builds the product list from local config tables or from a fixed table in code, and
 * broadcasts that list as JSON to the target object. Buy takes the app server id from the
 * pipe-separated cargo, posts the order to a signing server, and passes the signed order to the
 * Java payment facade on the Android UI thread. The facade sends its result back to the helper's
 * game object by name. After a two-second delay, that result becomes a success or error broadcast.
 * StartHelper must run before Buy, because the helper and the product list are created there.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Ixnelix.Abstract;

public class AlipayAndroid : BasePaymentWrapper
{
    /// <summary>
    /// These are the method names BroadcastMessage invokes on the target object and its children,
    /// so they must exactly match the method names in the receiving scripts.
    /// </summary>
    const string FUNC_PAYMENT_INITIALIZE_SUCCESS                 = "OnPaymentInitializeSuccess";
    const string FUNC_PAYMENT_INITIALIZE_ERROR                   = "OnPaymentInitializeError";
    const string FUNC_NAME_PURCHASE_ERROR                   = "OnPaymentPurchaseError";
    const string FUNC_NAME_PAYMENT_PURCHASE_SUCCESS         = "OnPaymentPurchaseSuccess";

    /// <summary>
    /// This fixed payload is broadcast with the purchase error message whenever the Alipay result
    /// status is anything other than "1".
    /// </summary>
    const string ERROR_MESSAGE = "{errorCode:9999, errorMsg:\"\", errorLocalizedMsg:\"\"}";
    
    static AlipayAndroid _instance;

    /// <summary>
    /// SetGameObject stores only the name here; TargetGameObject looks the object up lazily and
    /// caches it.
    /// </summary>
    string _targetGameObjectName;
    GameObject _targetGameObject;
    /// <summary>
    /// StartHelper creates this once and it is reused afterwards; its game object name is passed to
    /// Java so the payment result can come back to it, and it runs the delay coroutine.
    /// </summary>
    AlipayAndroidMonoHelper _monoHelper;
    
    /// <summary>
    /// Holds one dictionary per product with the keys productId, title, description,
    /// price_currency_code, price, price_amount and price_amount_micros; each build method replaces
    /// it wholesale.
    /// </summary>
    List<Dictionary<string, object>> _allProductData = new List<Dictionary<string, object>>();

    public AlipayAndroid()
    {
    }

    static readonly object locker = new object();
    private void Log(string log)
    {
        Debug.Log(log);
    }
    /// <summary>
    /// Searches linearly on the productId key and returns null when nothing matches, which includes
    /// the case where StartHelper has not filled the list yet.
    /// </summary>
    private Dictionary<string, object> GetProductData(string productId)
    {
        foreach (var data in _allProductData)
        {
            if (data.ContainsKey("productId") && data["productId"].ToString() == productId)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Creates the shared instance on first access; the helper callback and the combined wrapper
    /// both reach this class through it.
    /// </summary>
    public static AlipayAndroid Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (locker)
                {
                    _instance = new AlipayAndroid();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The signing endpoint follows the SDK environment: exactly "sandbox" selects the sandbox
    /// server, and any other value selects the live one.
    /// </summary>
    string ReceiptRequestServerUrl
    {
        get
        {
            if (Ixnelix.IxnelixSdk.Instance.Environment == "sandbox")
            {
                return "http://payment-sandbox.example/payment/alipay_sign_data/";
            }
            else
            {
                return "https://payment.example/payment/alipay_sign_data/";
            }
        }
    }
    /// <summary>
    /// Uses the same environment test as the endpoint; this value is sent as appid in the order
    /// post.
    /// </summary>
    string AppId
    {
        get
        {
            if (Ixnelix.IxnelixSdk.Instance.Environment == "sandbox")
            {
                return "<SANDBOX_APP_ID>";
            }
            else
            {
                return "<APP_ID>";
            }
        }
    }

    /// <summary>
    /// Unity's bool test treats a destroyed object as false, so a destroyed target is found again
    /// by name; Find returns null if no object has that name.
    /// </summary>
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
        Log(string.Format("StartHelper"));

		// Initialize the alipay helper instance before using it
		if (_monoHelper == null)
        {
            var go = new GameObject("Instance_AlipayAndroidMonoHelper");
            GameObject.DontDestroyOnLoad(go);
            _monoHelper = go.AddComponent<AlipayAndroidMonoHelper>();
        }

        // Config tables take priority; the code table is used when either config file is missing
        // or no alipay product had a price.
        if (!BuildProductListFromConfigFiles())
        {
            BuildProductListFromCode();
        }
        string json = HSMiniJSON.Json.Serialize(_allProductData);
        // Every call broadcasts initialize success with the list to the target and all its
        // children, whichever source filled the list.
        TargetGameObject.BroadcastMessage(FUNC_PAYMENT_INITIALIZE_SUCCESS, json);
        Log("alipay product list: " + json);
    }

    bool BuildProductListFromConfigFiles()
    {
        Log("BuildProductListFromConfigFiles");

        // Both local files must exist before the config tables are read.
        if (System.IO.File.Exists(NetApi.inst.BuildLocalPath("iap_platform.json")) && System.IO.File.Exists(NetApi.inst.BuildLocalPath("iap_price_default.json")))
        {
            // The list is reset here, so a repeated build replaces the old entries rather than
            // appending to them.
            _allProductData = new List<Dictionary<string, object>>();
            List<IAPPlatformInfo> infos = ConfigManager.inst.DB_IAPPlatform.GetAll("alipay");
            foreach (IAPPlatformInfo platInfo in infos)
            {
                var iapInfo = ConfigManager.inst.DB_IAPPrice.Get(platInfo.product_id);
                // A product with no price entry is logged and skipped, and the rest of the build
                // continues.
                if (iapInfo == null)
                {
                    D.error(string.Format("cannot find product default price : {0}", platInfo.product_id));
                    continue;
                }
                double price = iapInfo.cny;
                // For example, a cny price of 6 gives 6 * 1000000 = 6000000; the cast truncates
                // any fraction below one micro unit.
                long micros = (long)(1000000 * price);
                // price is a display string such as "CNY 30", while price_amount is the bare
                // number as text, such as "30"; both are formatted with the current culture.
                Dictionary<string, object> dic = new Dictionary<string, object>
                { 
                    {"productId", platInfo.product_id},
                    {"title", string.Empty},
                    {"description", string.Empty},
                    {"price_currency_code", "CNY"},
                    {"price", string.Format("CNY {0}", price)},
                    {"price_amount", price.ToString().ToString()},
                    {"price_amount_micros", micros}, 
                };
                _allProductData.Add(dic);
            }
            // Returning false here sends StartHelper to the code table.
            return _allProductData.Count > 0;
        }
        return false;
    }
    void BuildProductListFromCode()
    {
        Log("BuildProductListFromCode");
        _allProductData = new List<Dictionary<string, object>>();
        // Fallback prices are in CNY, keyed by product id, and produce entries of the same shape
        // as the config build.
        Dictionary<string, double> productId2Price = new Dictionary<string, double>
        {
            // koa default
            {"com.ixnelix.koa.gold0",6},
            {"com.ixnelix.koa.gold1",30},
            {"com.ixnelix.koa.gold2",68},
            {"com.ixnelix.koa.gold3",128},
            {"com.ixnelix.koa.gold4",328},
            {"com.ixnelix.koa.gold5",648},
            {"com.ixnelix.koa.month0",30},
            {"com.ixnelix.koa.month1",68},
            {"com.ixnelix.koa.month2",128},

			// daily recharge pack
            {"com.ixnelix.koa.dailyrecharge0",30},
            {"com.ixnelix.koa.dailyrecharge1",68},
            {"com.ixnelix.koa.dailyrecharge2",128},
			};

        foreach (var productIdToPrice in productId2Price)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>
            { 
                {"productId", productIdToPrice.Key},
                {"title", string.Empty},
                {"description", string.Empty},
                {"price_currency_code", "CNY"},
                {"price", string.Format("CNY {0}", productIdToPrice.Value)},
                {"price_amount", productIdToPrice.Value.ToString().ToString()},
                {"price_amount_micros", (long)(1000000 * productIdToPrice.Value)}, 
            };
            _allProductData.Add(dic);
        }
    }
    
    public override void Buy(string productId, string throughCargo)
    {
        D.error("have not implement");
    }
    /// <summary>
    /// The cargo is split on '|' and index 3 is taken as the app server id, so "a|b|c|42" gives
    /// "42"; serverId itself is only logged.
    /// </summary>
    public override void Buy(string productId, string serverId, string throughCargo)
    {
        Log(string.Format("Buy {0} {1} {2}", productId, serverId, throughCargo));
        string[] items = throughCargo.Split('|');
        if (items.Length >=4)
        {
            // The uid comes from the account manager, not from the cargo.
            string uid = AccountManager.Instance.IxnelixID;
            string appServerId = items[3];
            RequestReceiptDetail(uid,  appServerId, productId, throughCargo);
        }
        else
        {
            D.error(string.Format("invalid throughcargo: {0}", throughCargo));
        }
    }

    /// <summary>
    /// The same table is passed as both the post body and the user data, so the callback gets
    /// product_id and through_cargo back for the success broadcast.
    /// </summary>
    void RequestReceiptDetail(string uid, string appServerId, string productId, string throughCargo)
    {
        // The full-screen blocker is shown only when the engine is ready, and the callback hides
        // it under the same check.
        if (GameEngine.IsReady())
		{
			UI.UIManager.inst.ShowSystemBlocker("FullScreenWait");
        }
        Log(string.Format("RequestReceiptDetail({0},{1},{2},{3})", uid, appServerId, productId, throughCargo));
        // A new persistent GameObject hosts the HTTP component for this request.
        var receiptDetailServer = new GameObject();
        GameObject.DontDestroyOnLoad(receiptDetailServer);
        HttpPostProcessor httpPostProcessor = receiptDetailServer.AddComponent<HttpPostProcessor>();
        Dictionary<string, object> productData = GetProductData(productId);
        // amount is read from the cached price_amount of the product, so the product has to be in
        // _allProductData.
        Hashtable postData = new Hashtable{
                        {"uid", uid},
                        {"appid", AppId},
                        {"product_id", productId},
                        {"through_cargo", throughCargo},
                        {"amount", productData["price_amount"].ToString()},
                        {"currency_code", "CNY"},
                        {"country_code", "CN"},
                        {"appservid", appServerId},
        };
        httpPostProcessor.DoPost(ReceiptRequestServerUrl, postData, postData, OnRequestReceiptDetailCallback);
    }
    /// <summary>
    /// The flow continues only when the request succeeds and the response status is "ok", in which
    /// case data holds the signed order string. Any other outcome just hides the blocker, with no
    /// broadcast.
    /// </summary>
    void OnRequestReceiptDetailCallback(bool result, Hashtable data, Hashtable userData)
    {
        if (GameEngine.IsReady())
		{
			UI.UIManager.inst.HideSystemBlocker("FullScreenWait");
        }
        Log(string.Format("OnRequestReceiptDetailCallback({0},{1},{2})", result, Utils.Object2Json(data), Utils.Object2Json(userData)));
        if (result && data != null &&  data.ContainsKey("status") && data["status"].ToString() == "ok")
        {
            string detailSigned = data["data"].ToString();
            // userData is serialized to JSON so it can pass through Java and come back inside the
            // result as user_data.
            CallAlipayBuy(detailSigned, Utils.Object2Json(userData));
        }
    }

    /// <summary>
    /// Logs the Alipay result and goes straight to the success handler with result true and no
    /// data.
    /// </summary>
    void RequestProcessReceipt(string aliPayResult, Hashtable userData)
    {
        Log(string.Format("RequestProcessReceipt : {0}", aliPayResult));
        OnRequestProcessReceiptCallback(true, null, userData);
    }
    /// <summary>
    /// Builds the success payload from userData, for example
    /// {"product_id":"com.ixnelix.koa.gold0","through_cargo":"..."}.
    /// </summary>
    void OnRequestProcessReceiptCallback(bool result, Hashtable data, Hashtable userData)
    {
        if (result)
        {
            Dictionary<string, object> productData = new Dictionary<string, object>();
            productData.Add("product_id", userData["product_id"].ToString());
            productData.Add("through_cargo", userData["through_cargo"].ToString());
            string json = HSMiniJSON.Json.Serialize(productData);
            
            TargetGameObject.BroadcastMessage(FUNC_NAME_PAYMENT_PURCHASE_SUCCESS, json);
            Log(string.Format("BroadcastMessage Success: {0}", json));
        }
    }
    void CallAlipaySetSandBox()
    {
        Log("CallAlipaySetSandBox");
        AndroidJavaClass jc = new AndroidJavaClass("com.ixnelix.kingofavalon.AlipayFacade");
        jc.CallStatic("SetSandBoxMode");
    }
    /// <summary>
    /// Pay receives the current activity, the signed order, the user data JSON, the helper object's
    /// name and the method name to call on it with the result.
    /// </summary>
    void CallAlipayBuy(string detailSigned, string jsonUserData)
	{
        Log(string.Format("CallAlipayBuy({0},{1})", detailSigned, jsonUserData));
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The name is read before the closure so the result can be sent back to the helper object
        // by name.
        string ojectName = _monoHelper.gameObject.name;
		// The Java call is posted to the Android UI thread through runOnUiThread.
		unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(delegate() {
            AndroidJavaClass jc2 = new AndroidJavaClass("com.ixnelix.kingofavalon.AlipayFacade");
            jc2.CallStatic("Pay", unityActivity, detailSigned, jsonUserData, ojectName, "OnCallAlipayBuyCallback");
		}));
	}
    #endregion
    #region EntitlementWrapperInterface implementation
    /// <summary>
    /// Subscriptions are not supported, so both entitlement checks return false.
    /// </summary>
    public override bool GetSubsRenewing(string productId)
    {
        return false;
    }
    public override bool CanCheckSubs()
    {
        return false;
    }
    #endregion

    /// <summary>
    /// The helper calls this; the work is deferred two seconds in a coroutine on the helper. A
    /// status of "1" is the only success: user_data is parsed back into the table built in
    /// RequestReceiptDetail, and alipay_result is re-serialized as JSON. Any other status, or a
    /// result that does not parse, broadcasts the error payload.
    /// </summary>
    public void OnCallAlipayBuyCallback(string result)
    {
        Log(string.Format("OnCallAlipayBuyCallback({0})", result));
        _monoHelper.StartCoroutine(DelayCall(2, delegate
        { 
            Hashtable hashtable = Utils.Json2Object(result, true) as Hashtable;
            if (hashtable != null && hashtable.ContainsKey("status") && hashtable["status"].ToString() == "1")
            {
                Hashtable userData = Utils.Json2Object(hashtable["user_data"].ToString(), true) as Hashtable;
                RequestProcessReceipt(Utils.Object2Json(hashtable["alipay_result"]), userData);
            }
            else
            {
                TargetGameObject.BroadcastMessage(FUNC_NAME_PURCHASE_ERROR, ERROR_MESSAGE);
                Log("aplipay not success");
            }
        }));
    }

    /// <summary>
    /// Waits delayTime seconds of scaled game time, then runs the callback if one was given.
    /// </summary>
    IEnumerator DelayCall(float delayTime, Action callback)
    {
        yield return new WaitForSeconds(delayTime);
        if (callback != null)
        {
            callback();
        }
    }
}
