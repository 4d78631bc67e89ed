/*
 * A singleton that drives in-app purchases through a payment SDK agent and a server check of which
 * purchases are permitted. Initialize registers the agent and starts fetching products, and the
 * checkShieldingPay response fills HasWhiteList, the permitted product ids, the forbidden channels
 * and the refresh and update flags. BuyProduct and BuyIapProduct refuse to start when no products
 * are loaded or an update is required, record analytics, reject forbidden purchases, and otherwise
 * call Buy. Buy either purchases at once or queues the purchase, refetches products, rechecks with
 * the server and resumes. Only one purchase is tracked at a time, through callBack and productId,
 * which OnBuyCallback reads when the SDK reports the outcome.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Funplus;
using System.Collections;
using DB;
using I2.Loc;
using UI;

public class PaymentManager
{
    public const float PURCHASE_LOCK_TIME = 1f;
    private FunplusPaymentAgent payment;
    private bool init = false;

    /// <summary>
    /// productId and callBack belong to the latest purchase only; starting another purchase before
    /// the SDK answers replaces both.
    /// </summary>
    private string productId = string.Empty;
    private Action<bool> callBack;

    /// <summary>
    /// fbParam is cleared and refilled for each purchase and is passed with the price when the
    /// purchase succeeds.
    /// </summary>
    private Dictionary<string, object> fbParam = new Dictionary<string, object>();
    private Dictionary<string, Action<bool>> infos = new Dictionary<string, Action<bool>>();

    /// <summary>
    /// _permitlist holds store product ids resolved from the server entries; while HasWhiteList is
    /// true, only these can be bought.
    /// </summary>
    private List<string> _permitlist = new List<string>();
    /// <summary>
    /// _backPlatform holds channel names from "forbidden_platform". A match on the current IAP
    /// channel blocks every purchase.
    /// </summary>
    private List<string> _backPlatform = new List<string>();

	/// <summary>
	/// This is set when refresh_product_list is "1", and it makes Buy refetch products and recheck
	/// with the server before buying.
	/// </summary>
	private bool 	              _needFetchProductList;
	/// <summary>
	/// This is set when recharge_limit is "0", and it makes both buy methods show the update dialog
	/// instead of buying.
	/// </summary>
	private bool                  _needUpdateClient;
    /// <summary>
    /// Buy pushes onto _records, and OnWhiteListRequestCallBack pops the most recent record and
    /// clears the stack after buying it.
    /// </summary>
    private Stack<PurchaseRecord> _records = new Stack<PurchaseRecord>();
    /// <summary>
    /// This holds the 10-second fallback timer started by BlockBuyProduct.
    /// </summary>
    private Coroutine m_Coroutine;
    private Action OnPurchaseFinished;
    #region INITIAL
    private PaymentManager() { }

    private static PaymentManager _instance = null;
    public static PaymentManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PaymentManager();
            }
            return _instance;
        }
    }

    public bool HasWhiteList { get; set; }

    /// <summary>
    /// The list is replaced, not merged. Input that is not an ArrayList leaves it empty, and null
    /// entries and duplicates are skipped.
    /// </summary>
    public void SetPlatformlist(object org)
    {
        _backPlatform.Clear();
        ArrayList list = org as ArrayList;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    string str = list[i].ToString();
                    if (!_backPlatform.Contains(str))
                    {
                        _backPlatform.Add(str);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each entry is looked up in DB_IAPPlatform for the running platform, and the configured
    /// product_id is stored instead of the raw entry. Entries with no config row are dropped.
    /// </summary>
    public void SetPermitlist(object org)
    {
        _permitlist.Clear();
        ArrayList list = org as ArrayList;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    string str = list[i].ToString();
                    IAPPlatformInfo platformInfo = ConfigManager.inst.DB_IAPPlatform.Get(Application.platform, str); 
                    if (platformInfo != null && !_permitlist.Contains(platformInfo.product_id))
                    {
                        _permitlist.Add(platformInfo.product_id);
                    }
                }
            }
        }
    }

    private string paymentServerId = string.Empty;
    public string PaymentServerId
    {
        get
        {
            return paymentServerId;
        }
        set
        {
            paymentServerId = value;
        }
    }

    /// <summary>
    /// Does nothing in the editor or when IsMyCardDefine is false.
    /// </summary>
    public void ShowMyCard()
    {
        if (Application.isEditor) { return; }
        if (CustomDefine.IsMyCardDefine())
            FunplusThirdPartyPayment.Instance.Show(string.Empty);
    }

    /// <summary>
    /// The agent is created and OnBuyCallback subscribed only on the first call, so repeated calls
    /// do not double the callback; the delegates and the product fetch are redone on every call.
    /// </summary>
    public void Initialize()
    {
        if (!init)
        {
            init = true;
            payment = new FunplusPaymentAgent();
            payment.OnBuyCallBack += OnBuyCallback;
        }
        FunplusPayment.Instance.SetDelegate(payment);
        if (CustomDefine.IsMyCardDefine())
            FunplusThirdPartyPayment.Instance.SetDelegate(payment);
        GetProductList();
    }

    /// <summary>
    /// Sends the uid and the first loaded product's currency code, which is empty before products
    /// arrive, and handles the reply in OnWhiteListCallBack.
    /// </summary>
    public void GetPayStatus()
    {
        RequestManager.inst.SendLoader("player:checkShieldingPay", Utils.Hash(
                   "uid", PlayerData.inst.uid,
                   "currency_code", GetCurrencyCode()), OnWhiteListCallBack);
    }

    /// <summary>
    /// A failed request leaves every flag unchanged. On success the three flags are reset to false
    /// first, so a missing key counts as off, and each value is compared after ToString and Trim;
    /// for example, a status of " 1 " sets HasWhiteList. The permit and forbidden lists are
    /// replaced only when their keys are present; otherwise the previous lists stay.
    /// </summary>
    private void OnWhiteListCallBack(bool success, object result)
    {
        if (success)
        {
            Hashtable table = result as Hashtable;
          
            HasWhiteList = false;
			_needFetchProductList = false;
			_needUpdateClient = false;
            if (table != null && table.ContainsKey("status") && table["status"] != null)
            {
                string str = table["status"].ToString();
                str = str.Trim();
                HasWhiteList = (str == "1");
            }
			if (table != null && table.ContainsKey("refresh_product_list") && table["refresh_product_list"] != null)
			{
				string str = table["refresh_product_list"].ToString();
				str = str.Trim();
				_needFetchProductList = (str == "1");
			}

            if (table != null && table.ContainsKey("permitlist") && table["permitlist"] != null)
            {
                SetPermitlist(table["permitlist"]);
            }

            if (table != null && table.ContainsKey("forbidden_platform") && table["forbidden_platform"] != null)
            {
                SetPlatformlist(table["forbidden_platform"]);
            }

			if (table != null && table.ContainsKey("recharge_limit") && table["recharge_limit"] != null)
			{
				string str = table["recharge_limit"].ToString();
				str = str.Trim();
				_needUpdateClient = (str == "0");
			}
        }
    }

    public void GetProductList()
    {
        FunplusPayment.Instance.StartHelper();
    }

    /// <summary>
    /// OnFetchFinish is subscribed before the fetch starts, so finishing the fetch triggers a fresh
    /// server check.
    /// </summary>
    private void FetchProductList()
	{
		payment.OnFetchProductListFinish += OnFetchFinish;
        GetProductList();
    }

	/// <summary>
	/// The handler unsubscribes itself so it runs once per fetch. If the engine is not ready it
	/// returns early and queued records stay on the stack.
	/// </summary>
	private void OnFetchFinish()
	{
        payment.OnFetchProductListFinish -= OnFetchFinish;

        if (!GameEngine.IsReady())
        {
            return;
        }
		RequestManager.inst.SendRequest("player:checkShieldingPay", Utils.Hash(
            "uid", PlayerData.inst.uid,
            "currency_code", GetCurrencyCode()), OnWhiteListRequestCallBack);
    }

    /// <summary>
    /// After the server state is refreshed, the most recent queued purchase is checked again
    /// against the new lists. The alert uses the violation text whichever rule matched.
    /// </summary>
    private void OnWhiteListRequestCallBack(bool success, object result)
    {
        OnWhiteListCallBack(success, result);
        if (_records.Count > 0)
        {
            PurchaseRecord record = _records.Pop();
            string contentKey = string.Empty;
            if (IsForbiddenBuy(record.ProductId, ref contentKey))
            {
                string title = ScriptLocalization.Get("iap_payment_3rdparty_cancel_title", true);
                contentKey = "iap_payment_3rdparty_violation_description";
                string content = ScriptLocalization.Get(contentKey, true);
                FunplusSdkUtils.Instance.ShowAlert(title, content, "OK");
                if (callBack != null)
                {
                    callBack(false);
                }
				callBack = null;
                return;
            }
            FunplusPayment.Instance.Buy(record.ProductId, record.ServerId, record.ThroughCargo);
            _records.Clear();
        }
    }
    #endregion

    #region PAYMENT_FUNCTIONS
    /// <summary>
    /// On an iPhone failure an alert is shown before the stored callback runs. On success the price
    /// and currency are looked up by the stored productId with an empty payId, so a product missing
    /// from the loaded list falls back to the config price for that empty id.
    /// </summary>
    private void OnBuyCallback(bool success)
    {
        if (!success && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string title = ScriptLocalization.Get("iap_payment_3rdparty_cancel_title", true);
            string contentKey = "account_apple_payment_failed_description";
            string content = ScriptLocalization.Get(contentKey, true);
            FunplusSdkUtils.Instance.ShowAlert(title, content, "OK");
        }
        if (callBack != null)
        {
			callBack(success);
			if (success)
			{
				TrackEvent.Instance.Trace("purchase", TrackEvent.Type.Adjust);
				double p = GetRealPrice(productId, string.Empty);
				string c = GetCurrencyCode(productId, string.Empty);
				TrackEvent.Instance.TracePurchaseToFB((float)p, c, fbParam);
			}
            
        }
    }

    /// <summary>
    /// Returns the product's currency code, or "$" when the product is not in the loaded list.
    /// </summary>
    public string GetCurrencyCode(string productId, string payId)
    {
        FunplusProduct product = Instance.GetProduct(productId);
        if (product != null)
        {   
            return product.PriceCurrencyCode;
        }
        return "$";
    }

    /// <summary>
    /// The SDK price is divided by 1,000,000, so 4990000 becomes 4.99. Without a loaded product it
    /// uses the configured price for payId, or 0 when none exists.
    /// </summary>
    public double GetRealPrice(string productId, string payId)
    {
        FunplusProduct product = Instance.GetProduct(productId);
        if (product != null)
        {
            return ((double)product.Price / 1000000);
        }
        ConfigIAPFakePriceInfo info = ConfigManager.inst.DB_IAPPrice.Get(payId);
        if (info != null)
        {
            return info.price;
        }
        else
        {
            return 0d;
        }
    }

    /// <summary>
    /// AED is built by hand from the same division, so 3690000 becomes "AED3.69"; other currencies
    /// use the SDK's formatted string. Without a loaded product it returns the configured price as
    /// "$" plus two decimals, or "N/A".
    /// </summary>
    public string GetFormattedPrice(string productId, string payId)
    {
        FunplusProduct product = Instance.GetProduct(productId);
        if (product != null)
        {
            if (product.GetPriceCurrencyCode() == "AED")
            {
                return "AED" + ((double)product.Price / 1000000).ToString("f2");
            }
            else
            {
                return product.GetFormattedPrice();
            }
        }
        ConfigIAPFakePriceInfo info = ConfigManager.inst.DB_IAPPrice.Get(payId);
        if (info != null)
        {
            return "$" + info.price.ToString("f2");
        }
        else
        {
            return "N/A";
        }
    }

    /// <summary>
    /// Initialize must have run first, because payment is dereferenced without a null check.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return payment.Products != null;
        }
    }

    /// <summary>
    /// This is null before Initialize and whenever the agent has no product list yet.
    /// </summary>
    public List<FunplusProduct> ProductList
    {
        get
        {
            if (payment != null)
                return payment.Products;
            return null;
        }
    }

    /// <summary>
    /// The loop returns on its first pass, so this is the first product's currency code; it is
    /// empty when the list is null or empty.
    /// </summary>
    public string GetCurrencyCode()
    {
        List<FunplusProduct> products = ProductList;
        if (products != null)
        {
            for (int i = 0; i < products.Count; ++i)
            {
                return products[i].PriceCurrencyCode;
            }
            
        }
        return string.Empty;
    }

    /// <summary>
    /// A linear search that returns the first product whose id matches, or null.
    /// </summary>
    public FunplusProduct GetProduct(string id)
    {
        List<FunplusProduct> products = ProductList;
        if (products != null)
        {
            for (int i = 0; i < products.Count; ++i)
            {
                if (products[i].GetProductId() == id)
                {
                    return products[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A player counts as paid when the "pay_count" stat exists and is above zero.
    /// </summary>
    public bool IsPaidUser
    {
        get
        {
            StatsData data = DBManager.inst.DB_Stats.Get("pay_count");
            if (data != null && data.count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Logs "payment_start" with the product id and the "group:package" name, only when the SDK is
    /// installed.
    /// </summary>
    protected void PushBI(string pruductId, string productName)
    {
        if (FunplusSdk.Instance.IsSdkInstalled())
        {
            BIStep step1 = new BIStep();
            step1.value = pruductId;
            step1.key = "product_id";
            BIStep step2 = new BIStep();
            step2.value = productName;
            step2.key = "product_name";
            BIDataFormat data = new BIDataFormat();
            data.d_c1 = step1;
            data.d_c2 = step2;
            string json = Utils.Object2Json(data);
            FunplusBi.Instance.TraceEvent("payment_start", json);
        }
    }

    /// <summary>
    /// Shows a blocker, listens for the "payment_success" push and starts a 10-second timer. A
    /// push, a failed purchase or the timer all end in OnPushPaymentSuccess, which removes the
    /// blocker and calls finish; a successful purchase result alone leaves the blocker up until the
    /// push or the timer.
    /// </summary>
    public void BlockBuyProduct(string productId, string packageName, string groupName, Action<bool> callback, Action finish = null)
    {
        OnPurchaseFinished = finish;
        StartCoroutine();
        UIManager.inst.ShowManualBlocker();
        MessageHub.inst.GetPortByAction("payment_success").AddEvent(OnPushPaymentSuccess);
        Instance.BuyProduct(productId, packageName, groupName, string.Empty, callBack: (success) =>
        {
            if (!success)
            {
                OnPushPaymentSuccess(null);
            }
            if (callback != null)
            {
                callback(success);
            }
        });
    }

    /// <summary>
    /// The single teardown path: it unregisters the push, hides the blocker, stops the timer and
    /// then runs OnPurchaseFinished.
    /// </summary>
    private void OnPushPaymentSuccess(object result)
    {
        MessageHub.inst.GetPortByAction("payment_success").RemoveEvent(OnPushPaymentSuccess);
        UIManager.inst.HideManualBlocker();
        StopCoroutine();
        if (OnPurchaseFinished != null)
        {
            OnPurchaseFinished();
        }
    }

    /// <summary>
    /// Any earlier timer is stopped first, so only one timeout is pending.
    /// </summary>
    private void StartCoroutine()
    {
        StopCoroutine();
        m_Coroutine = Utils.ExecuteInSecs(10f, delegate()
        {
            OnPushPaymentSuccess(null);
        });
    }

    private void StopCoroutine()
    {
        if (m_Coroutine != null)
        {
            Utils.StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
    }

    /// <summary>
    /// Picks a localization key by channel, with a generic default. For Onestore the store's own
    /// message is used when it is not empty, and the chosen text is passed through
    /// ScriptLocalization.Get before returning.
    /// </summary>
    private string GetNoLoginDesc()
    {
        string desc = "account_googleplay_no_login_error";
        switch (CustomDefine.Channel)
        {
        case CustomDefine.ChannelEnum.Amazon:
            desc = "account_amazon_no_login_error";
            break;
        case CustomDefine.ChannelEnum.Onestore:
            if (OneStorePayAndroid.Instance.NoProductListErrorMessage != string.Empty)
            {
                desc = OneStorePayAndroid.Instance.NoProductListErrorMessage;
            }else
            {
                desc = ScriptLocalization.Get("account_onestore_no_login_error", true);              
            }
            break;
        case CustomDefine.ChannelEnum.Samsung:
            desc = "account_samsung_no_login_error";
            break;
        }

        return ScriptLocalization.Get(desc, true);
    }
    
    /// <summary>
    /// An empty or missing product list fails at once and, on Android, explains why in a dialog.
    /// Otherwise, in order: an update requirement fails with the update dialog, purchase state and
    /// analytics are recorded, a forbidden product or channel fails with an alert, and any
    /// remaining purchase goes through Buy.
    /// </summary>
    public void BuyProduct(string productId, string packageName = "", string groupName = "", string orderId = "", Action<bool> callBack = null)
    {
		if (ProductList == null || (ProductList != null && ProductList.Count == 0))
		{
            if (callBack != null)
            {
                callBack(false);
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                string content = GetNoLoginDesc();
                string title = ScriptLocalization.Get("account_warning_title", true);
                string okText = ScriptLocalization.Get("id_uppercase_okay", true);
                string cancelText = ScriptLocalization.Get("id_uppercase_cancel", true);
                UIManager.inst.ShowConfirmationBox(title, content, okText, cancelText, ChooseConfirmationBox.ButtonState.OK_CENTER, null, null, null);
            }
			return;
		}
		
		try
		{
			if (_needUpdateClient)
			{
				NeedUpdateHandler();
                if (callBack != null)
                {
                    callBack(false);
                }
				return;
			}

            // Dictionary.Add throws on a duplicate key, so the previous purchase's entries must be
            // cleared before the four keys are added again.
            fbParam.Clear();
            this.callBack = callBack;
            // With an empty orderId, uid 123, package "p", group "g" and server "s1", the cargo
            // string is "123|p|g|s1|".
            string param = PlayerData.inst.uid.ToString() + "|" + packageName + "|" + groupName + "|" + paymentServerId + "|" + orderId;
			PushBI(productId, groupName + ":" + packageName);
			fbParam.Add("fb_content_id", productId);
			fbParam.Add("Package Name", packageName);
            fbParam.Add("Group Name", groupName);
            fbParam.Add("Payment Server", paymentServerId);
							
			this.productId = productId;
            PushWhiteListBI(productId, packageName, param);
			string contentKey = string.Empty;
			if (IsForbiddenBuy(productId, ref contentKey))
			{
				string title = ScriptLocalization.Get("iap_payment_3rdparty_cancel_title", true);
				contentKey = "iap_payment_3rdparty_violation_description";
				string content = ScriptLocalization.Get(contentKey, true);
				FunplusSdkUtils.Instance.ShowAlert(title, content, "OK");
                if (callBack != null)
                {
                    callBack(false);
                }
				this.callBack = null;
				return;
			}
			Buy(productId, paymentServerId, param);
		}
		catch
		{
            
		}
	}

    /// <summary>
    /// All three button handlers open the update page, so closing the dialog by any route leads to
    /// the update.
    /// </summary>
    private void NeedUpdateHandler()
    {
		string content = ScriptLocalization.Get("account_temporary_unable_topup_update_description", true);
		string title = ScriptLocalization.Get("account_temporary_unable_topup_title", true);
		string btnText = ScriptLocalization.Get("id_uppercase_update", true);
		UIManager.inst.ShowConfirmationBox(title, content, btnText, btnText, ChooseConfirmationBox.ButtonState.OK_CENTER, HandleUpdateBtnClick, HandleUpdateBtnClick, HandleUpdateBtnClick);
    }

	/// <summary>
	/// Nothing happens when no update URL is set.
	/// </summary>
	private void HandleUpdateBtnClick()
	{
	    if (!string.IsNullOrEmpty(NetApi.inst.UpdateURL))
	        Application.OpenURL(NetApi.inst.UpdateURL);
	}

    /// <summary>
    /// With the refresh flag set, the purchase is queued and finished later by
    /// OnWhiteListRequestCallBack once products are refetched and the server is rechecked.
    /// </summary>
    private void Buy(string productId, string serverId, string param)
    {
        if (_needFetchProductList)
        {
            PurchaseRecord record = new PurchaseRecord(productId, paymentServerId, param);
            _records.Push(record);
            FetchProductList();
        }
        else
        {
		    FunplusPayment.Instance.Buy(productId, paymentServerId, param);
        }
    }

	/// <summary>
	/// Follows the same flow as BuyProduct, but the cargo string carries iapId: uid 123, iapId "x",
	/// group "g" gives "123|x|g".
	/// </summary>
	public void BuyIapProduct(string productId, string iapId, string packageName = "", string groupName = "", Action<bool> callBack = null)
	{
		if (ProductList == null || (ProductList != null && ProductList.Count == 0))
		{
            if (callBack != null)
            {
                callBack(false);
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                string content = GetNoLoginDesc();
                string title = ScriptLocalization.Get("account_warning_title", true);
                string okText = ScriptLocalization.Get("id_uppercase_okay", true);
                string cancelText = ScriptLocalization.Get("id_uppercase_cancel", true);
                
                UIManager.inst.ShowConfirmationBox(title, content, okText, cancelText, ChooseConfirmationBox.ButtonState.OK_CENTER, null, null, null);
            }
			return;
		}
		
		try
		{
			if (_needUpdateClient)
			{
				NeedUpdateHandler();
				return;
			}

            fbParam.Clear();
            this.callBack = callBack;
            string param = PlayerData.inst.uid.ToString() + "|" + iapId + "|" + groupName;
			PushBI(productId, groupName + ":" + packageName);
			fbParam.Add("fb_content_id", productId);
			fbParam.Add("Package Name", packageName);
            fbParam.Add("Group Name", groupName);
            fbParam.Add("Payment Server", paymentServerId);
							
			this.productId = productId;
            PushWhiteListBI(productId, packageName, param);
			string contentKey = string.Empty;
			if (IsForbiddenBuy(productId, ref contentKey))
			{
				string title = ScriptLocalization.Get("iap_payment_3rdparty_cancel_title", true);
				contentKey = "iap_payment_3rdparty_violation_description";
				string content = ScriptLocalization.Get(contentKey, true);
				FunplusSdkUtils.Instance.ShowAlert(title, content, "OK");
                if (callBack != null)
                {
                    callBack(false);
                }
				this.callBack = null;
				return;
			}
			Buy(productId, paymentServerId, param);
		}
		catch
		{
            
		}
	}

	/// <summary>
	/// The channel check runs first, then the whitelist. For example, with HasWhiteList true and a
	/// permit list of "a", product "b" is blocked with the sdk error key.
	/// </summary>
	private bool IsForbiddenBuy(string productId, ref string contentKey)
	{
		string currentPlatform = CustomDefine.GetIAPChannel();
		if (_backPlatform.Contains(currentPlatform))
		{
			contentKey = "account_channel_payment_error";
			return true;
		}

		if (HasWhiteList && !_permitlist.Contains(productId))
		{
			contentKey = "account_sdk_payment_error";
			return true;
		}
		return false;
	}

	/// <summary>
	/// Logs whenever a whitelist is active or the channel is listed, even if this product is
	/// allowed. The channel tag takes precedence over the general one, and the channel here comes
	/// from GetChannel while IsForbiddenBuy uses GetIAPChannel.
	/// </summary>
	private void PushWhiteListBI(string productId, string packageName, string throughCargo)
	{
        string pt = CustomDefine.GetChannel();
		if (HasWhiteList || _backPlatform.Contains(pt))
		{
			BIStep step1 = new BIStep();
			step1.value = productId;
			step1.key = "product_id";
			BIStep step2 = new BIStep();
			step2.value = GetCurrencyCode();
			step2.key = "currency_code";
			BIStep step3 = new BIStep();
			step3.value = throughCargo;
			step3.key = "through_cargo";
			BIDataFormat data = new BIDataFormat();
			data.d_c1 = step1;
			data.d_c2 = step2;
			data.d_c3 = step3;
			string json = Utils.Object2Json(data);
            string tag = "payment_forbidden";
            if (_backPlatform.Contains(pt))
            {
                tag = "payment_platform_forbidden";
            }
			FunplusBi.Instance.TraceEvent(tag, json);
		}
	}

    /// <summary>
    /// Maps the build channel to a package label; several payment channels share "official", and
    /// unlisted channels use the OS name from NativeManager.
    /// </summary>
    public string GetPackageType()
    {
        string pkType = string.Empty;
        switch (CustomDefine.Channel)
        {
        case CustomDefine.ChannelEnum.Amazon:
            pkType = "amazon";
            break;
        case CustomDefine.ChannelEnum.Samsung:
            pkType = "samsung";
            break;
        case CustomDefine.ChannelEnum.Onestore:
            pkType = "onestore";
            break;
        case CustomDefine.ChannelEnum.TORLAZO:
            pkType = "cn37";
            break;
        case CustomDefine.ChannelEnum.Mycard:
        case CustomDefine.ChannelEnum.ALIPAY:
        case CustomDefine.ChannelEnum.WECHAT:
        case CustomDefine.ChannelEnum.OFFICIAL:
            pkType = "official";
            break;
        default:
            pkType = NativeManager.inst.GetOS();
            break;
        }
        return pkType;
    }
    #endregion

    /// <summary>
    /// A read-only snapshot of a purchase deferred until the product list is refetched.
    /// </summary>
    private class PurchaseRecord
    {
        private string _productId = string.Empty;
        private string _serverId = string.Empty;
        private string _throughCargo = string.Empty;

        public PurchaseRecord(string productId, string serverId, string throughCargo)
        {
			_productId = productId;
			_serverId = serverId;
			_throughCargo = throughCargo;
        }

        public string ProductId
        {
            get { return _productId; }
        }

        public string ServerId
        {
            get { return _serverId; }
        }

        public string ThroughCargo
        {
            get { return _throughCargo; }
        }
    }

    public class BIStep
    {
        public string key;
        public string value;
    }
    /// <summary>
    /// These slots are serialized by Object2Json. PushBI fills the first two, and only
    /// PushWhiteListBI fills d_c3.
    /// </summary>
    public class BIDataFormat
    {
        public BIStep d_c1;
        public BIStep d_c2;
        public BIStep d_c3;
    }
}
