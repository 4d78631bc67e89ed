/*
 * Implements the game's payment wrapper on top of an Android payment SDK: it publishes a product
 * catalogue and starts purchases through a server request and the native SDK. StartHelper fills
 * allProductData from two local config files and database tables, or from a hard-coded price table
 * when that yields nothing, then broadcasts the list as JSON to the object named through
 * SetGameObject. The three-argument Buy posts the order to a server that returns a transaction id,
 * and the callback hands that id, a price-based name and the player's details to
 * TorlaZoSdkManager.CallPay. Pay results come back through the scene helper object, whose handlers
 * only log and hide the UI blocker. Buy reads prices from allProductData, so StartHelper must run
 * first or the price sent is 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Ixnelix;
using Ixnelix.Abstract;

using I2.Loc;
using UI;

using UnityEngine;
using HSMiniJSON;
using DB;

public class TorlaZoIapAndroid : BasePaymentWrapper
{
	private const string FUNC_PAYMENT_INITIALIZE_SUCCESS = "OnPaymentInitializeSuccess";
	private const string FUNC_PAYMENT_INITIALIZE_ERROR   = "OnPaymentInitializeError";
	private const string FUNC_NAME_PURCHASE_ERROR        = "OnPaymentPurchaseError";
	private const string FUNC_NAME_PAYMENT_PURCHASE_SUCCESS = "OnPaymentPurchaseSuccess";

	private const string ERROR_MESSAGE = 
            "{errorCode:9999, errorMsg:\"\", errorLocalizedMsg:\"\"}";

    private const string PLUGIN_VERSION = "1.0";
    private const string COUNTRY_CODE = "CN";

    private static readonly object locker = new object();

    private static TorlaZoIapAndroid _instance;
	/// <summary>
	/// Created on the first read and returned on later reads; creation needs the helper object
	/// described at the constructor.
	/// </summary>
	public  static TorlaZoIapAndroid Instance
	{
		get
		{
			if (_instance == null) {
				lock (locker) {
					_instance = new TorlaZoIapAndroid();
				}
			}
			return _instance;
		}
	}

    /// <summary>
    /// Always false: this wrapper reports no renewing subscriptions, and CanCheckSubs below also
    /// returns false.
    /// </summary>
    public override bool GetSubsRenewing(string productId)
	{
		return false;
	}

    public override bool CanCheckSubs()
	{
		return false;
	}

	/// <summary>
	/// Catalogue shared by both builders and GetProductPrice; each entry holds productId, display
	/// price, price_amount as a whole-number string and price_amount_micros.
	/// </summary>
	private List<Dictionary<string, object>> allProductData = new List<Dictionary<string, object>>();

    #region Unity MonoBehavior

    private TorlaZoHelper _monoHelper;

    /// <summary>
    /// Requires a scene object named "TorlaZoHelper", which the TorlaZoSdkManager constructor creates.
    /// Touch TorlaZoSdkManager.Instance first, or Find returns null and this throws.
    /// </summary>
    public TorlaZoIapAndroid()
    {
        var sdkHelper = GameObject.Find("TorlaZoHelper");
        _monoHelper = sdkHelper.GetComponent<TorlaZoHelper>();
        // The helper calls these when a pay result arrives; both handlers only log and hide the
        // manual blocker.
        _monoHelper.PaymentFailureHandler = OnPaymentFailure;
        _monoHelper.PaymentSuccessHandler = OnPaymentSuccess;
    }

    #endregion

    #region Implement function of BasePaymentWrapper

	private  string _targetGameObjectName;
	private GameObject _targetGameObject;
	
	/// <summary>
	/// Resolved lazily by the name given to SetGameObject; Unity's bool test treats a destroyed
	/// object as missing, so a replacement with the same name is found again.
	/// </summary>
	public GameObject TargetGameObject {
		get {
			if (!_targetGameObject) {
				_targetGameObject = GameObject.Find(_targetGameObjectName);
			}
			return _targetGameObject;
		}
	}

	/// <summary>
	/// Only stores the name; the lookup waits for the first TargetGameObject read, so this must be
	/// called before StartHelper broadcasts.
	/// </summary>
	public override void SetGameObject(string gameObjectName)
	{
		_targetGameObjectName = gameObjectName;
	}
	
	public override bool CanMakePurchases()
	{
		return true;
	}
	
	/// <summary>
	/// Inits the payment.
	/// should not to pass any parameter from client
	/// </summary>
	public override void StartHelper()
	{
        TorlaZoSdkManager.Log("StartHelper");
        // The code table is the fallback when the config files are missing or give no priced
        // product; in the latter case the target first receives an empty list, then the code-built
        // one.
        if (!BuildProductListFromConfigFiles())
        {
            BuildProductListFromCode();
        }
   }

    private void BuildProductListFromCode()
    {
        TorlaZoSdkManager.Log("BuildProductListFromCode");
        allProductData.Clear();
        // Prices keyed by product id, e.g. gold1 at 30 becomes price "¥ 30", price_amount "30" and
        // price_amount_micros 30000000.
        var payIds = new Dictionary<string, double>
        {
            { "com.ixnelix.koa.month0", 30 },
            { "com.ixnelix.koa.month1", 68 },
            { "com.ixnelix.koa.month2", 128 },
            // gold
            { "com.ixnelix.koa.gold0", 6 },
            { "com.ixnelix.koa.gold1", 30 },
            { "com.ixnelix.koa.gold2", 68 },
            { "com.ixnelix.koa.gold3", 128 },
            { "com.ixnelix.koa.gold4", 328 },
            { "com.ixnelix.koa.gold5", 648 },
            { "com.ixnelix.koa.subscription0", 198 },
            // dailyrecharge
            { "com.ixnelix.koa.cn.dailyrecharge0", 30 },
            { "com.ixnelix.koa.cn.dailyrecharge1", 68 },
            { "com.ixnelix.koa.cn.dailyrecharge2", 128 }
        };
        foreach (var payIdPricePair in payIds)
        {
            var iapInfo = new Dictionary<string, object>
            {
                {"productId", payIdPricePair.Key},
                {"title", string.Empty},
                {"description", string.Empty},
                {"price_currency_code", "¥"},
                {"price", String.Format("¥ {0}", payIdPricePair.Value)},
                {"price_amount", payIdPricePair.Value.ToString()},
                {"price_amount_micros", (long)(payIdPricePair.Value * 1000000)},
            };
            allProductData.Add(iapInfo);
        }
        var productsDataJson = Json.Serialize(allProductData);

        // BroadcastMessage calls OnPaymentInitializeSuccess on the target and its children with
        // the JSON array as the argument.
        TargetGameObject.BroadcastMessage(FUNC_PAYMENT_INITIALIZE_SUCCESS, productsDataJson);
        TorlaZoSdkManager.Log("37wan product list(by code): " + productsDataJson);
    }

    private bool BuildProductListFromConfigFiles()
    {
        TorlaZoSdkManager.Log("BuildProductListFromConfigFiles");
        var platformFile = NetApi.inst.BuildLocalPath("iap_platform.json");
        var pricingFile = NetApi.inst.BuildLocalPath("iap_price_default.json");

        // Both files must exist; otherwise the list is left untouched and returning false sends
        // StartHelper to the code table.
        if (File.Exists(platformFile) && File.Exists(pricingFile))
        {
            allProductData.Clear();
            // Platform rows under "cn37" map a pay_id to the store product_id; prices come from a
            // second table keyed by pay_id, and rows without a price are logged and skipped.
            List<IAPPlatformInfo> iapInfos = ConfigManager.inst.DB_IAPPlatform.GetAll("cn37");
            TorlaZoSdkManager.Log("all 37wan platform info size: " + iapInfos.Count);
            foreach(var iapInfo in iapInfos)
            {
                var payIdInfo = ConfigManager.inst.DB_IAPPrice.Get(iapInfo.pay_id);
                if (payIdInfo == null)
                {
                    TorlaZoSdkManager.Log(string.Format("cannot find product default price : {0}", iapInfo.pay_id));
                    continue;
                }
                // If cny has a fraction, the display text and price_amount keep only the whole
                // part while micros keeps it, e.g. 6.5 gives "¥ 6", "6" and 6500000.
                var cnyPrice = payIdInfo.cny;
                var iapInfoDict = new Dictionary<string, object>
                {
                    {"productId", iapInfo.product_id},
                    {"title", string.Empty},
                    {"description", string.Empty},
                    {"price_currency_code", "¥"},
                    {"price", String.Format("¥ {0}", (int)cnyPrice)},
                    {"price_amount", String.Format("{0}", (int)cnyPrice)},
                    {"price_amount_micros", (long)(cnyPrice * 1000000)},
                };
                TorlaZoSdkManager.Log(string.Format("Add product data, curreny_code {0}, price {1}", iapInfoDict["price_currency_code"].ToString(), iapInfoDict["price"].ToString()));
                allProductData.Add(iapInfoDict);
            }
            var productsDataJson = Json.Serialize(allProductData);
            
            TargetGameObject.BroadcastMessage(FUNC_PAYMENT_INITIALIZE_SUCCESS, productsDataJson);
            TorlaZoSdkManager.Log("37wan product list(by config): " + productsDataJson);
            // False when every platform row lacked a price, which makes StartHelper fall back to
            // the code table.
            return allProductData.Count > 0;
        }
        return false;
    }

    public override void Buy(string productId, string throughCargo)
    {
        D.error("have not implement");
    }

    private string CurrecyCode
    {
        get { 
            return GlobalizationCodeConverter.CountryCodeToCurrencyCode(COUNTRY_CODE);
        }
    }

    /// <summary>
    /// Linear search by productId that parses price_amount back to an int; an unknown id, or a call
    /// before the list was filled, logs and returns 0.
    /// </summary>
    private int GetProductPrice(string productId)
    {
        foreach (var iapInfo in allProductData)
        {
            if (iapInfo["productId"].ToString() == productId)
            {
                return int.Parse(iapInfo["price_amount"] as string);
            }
        }
        TorlaZoSdkManager.Log(String.Format("The product id cannot find price, {0}", productId));
        return 0;
    }

    /// <summary>
    /// Inserts the price into a fixed text, so an unknown product gets a name containing 0.
    /// </summary>
    private string GetProductName(string productId)
    {
        return String.Format("{0}元的商品", GetProductPrice(productId));
    }

    public override void Buy(string productId, string serverId, string throughCargo)
    {
        TorlaZoSdkManager.Log(String.Format("Buy {0} {1} {2}", productId, serverId, throughCargo));
        RequestInitTid(productId, serverId, throughCargo);
    }

    private void RequestInitTid(string productId, string serverId, string throughCargo)
    {
        // Kept across scene loads so the HTTP component hosted on it is not destroyed by a scene
        // change while the post is pending.
        GameObject obj = new GameObject();
        GameObject.DontDestroyOnLoad(obj);
        
        HttpPostProcessor helper = obj.AddComponent<HttpPostProcessor>();
        
        Hashtable data = new Hashtable();
        data.Add("product_id", productId);
        data.Add("through_cargo", throughCargo);
        data.Add("appservid", serverId);
        data.Add("appid", AppId); 
        data["uid"] = PlayerData.inst.uid;
        data["amount"] = GetProductPrice(productId);
        data["country_code"] = COUNTRY_CODE;// default
        data["currency_code"] = CurrecyCode; // default
        data["plugion_version"] = PLUGIN_VERSION;
        
        // The same table is both the post body and the user data, so OnInitTidCallback can read
        // product_id back from userData.
        helper.DoPost(InitTidUrl, data, data, new HttpPostProcessor.PostResultCallback(OnInitTidCallback));
    }

    private void OnInitTidCallback(bool result, Hashtable data, Hashtable userData)
    {
        TorlaZoSdkManager.Log(String.Format("OnInitTidCallback {0} {1} {2}", result, (data != null) ? Utils.Object2Json(data): "null", (userData != null) ? Utils.Object2Json(userData): "null"));
        
        // Goes on only when the post succeeded and both tables exist; a missing status key leaves
        // resultStr empty, which takes the error branch.
        if (result && data != null && userData != null) {
            TorlaZoSdkManager.Log("OnInitTidCallback success");
            
            string resultStr = string.Empty;
            if (data.ContainsKey("status")) {
                resultStr = data["status"] as string;
            }
            
            if(resultStr == "OK") {
                string tid = string.Empty;
                if (data.ContainsKey("tid")) {
                    tid = data["tid"] as string;
                }
                TorlaZoSdkManager.Log("OnInitTidCallback status ok, tid: " + tid);
                
                string productId = string.Empty;
                if (userData.ContainsKey("product_id")) {
                    productId = userData["product_id"] as string;
                }
                // Passed positionally to CallPay: server tid, price-based name, fixed currency
                // label, world id as server id and inside the server name, empty extra field, uid,
                // user name, stronghold level and price.
                TorlaZoSdkManager.Instance.CallPay(tid,
                                                  GetProductName(productId),
                                                 "金币",
                                                 String.Format("{0}", PlayerData.inst.userData.world_id),
                                                 String.Format("王国：{0}", PlayerData.inst.userData.world_id),
                                                 string.Empty,
                                                 String.Format("{0}", PlayerData.inst.uid),
                                                 PlayerData.inst.userData.userName,
                                                 CityManager.inst.mStronghold.mLevel,
                                                 GetProductPrice(productId),
                                                 10);
            }else{
                string reason = string.Empty;
                if (data.ContainsKey("reason")) {
                    reason = data["reason"] as string;
                }
                
                TorlaZoSdkManager.Log("OnInitTidCallback status error, reason: " + reason);
            }
        } else {
            TorlaZoSdkManager.Log("OnInitTidCallback fail");
        }
    }

    private string Generate37OrderId()
    {
        return String.Format("{0}_{1}", PlayerData.inst.uid, NetServerTime.inst.LocalTimestamp);
    }

    #endregion

    #region Callback handler

    public void OnPaymentSuccess()
    {
        TorlaZoSdkManager.Log("Pay success");
        UIManager.inst.HideManualBlocker();
    }

    public void OnPaymentFailure()
    {
        TorlaZoSdkManager.Log("Pay failure");
        UIManager.inst.HideManualBlocker();
    }

    #endregion

    public override void SetCurrencyWhitelist(string whitelist)
    {
        // do nothing for CN37 payment.
    }

    #region Server Url

    /// <summary>
    /// Any Environment other than exactly "sandbox" selects the production app id; InitTidUrl
    /// follows the same rule.
    /// </summary>
    private string AppId
    {
        get
        {
            if (IxnelixSdk.Instance.Environment == "sandbox")
            {
                return "156";
            }
            else
            {
                return "10";
            }
        }
    }

    private string InitTidUrl
    {
        get {
            if (IxnelixSdk.Instance.Environment == "sandbox")
            {
                return "https://payment-sandbox.gamestudio.example/payment/cn37_init_tid/";
            }
            else
            {
                return "https://payment-cn.gamecorp.example/payment/cn37_init_tid/";
            }
        }
    }

    #endregion
}
