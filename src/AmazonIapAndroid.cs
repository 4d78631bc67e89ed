/*
 * Connects Amazon in-app purchasing to a Unity GameObject and a receipt-processing server.
 * StartHelper requests data for a fixed SKU list, and the product-data callback parses prices,
 * broadcasts the product list, then asks Amazon for purchase updates so that pending receipts are
 * sent again. Buy stores the receipt parameters for a SKU in a JSON cache file, maps Amazon's
 * request id to the SKU, and starts the purchase. Successful purchases and updates post those
 * parameters to the server through HttpPostProcessor, and the server's answer leads to an Amazon
 * fulfillment notice and a success or error broadcast. SetGameObject must name the receiving
 * GameObject before any callback can broadcast.
 */
using UnityEngine;
using System;
using System.IO;
using com.amazon.device.iap.cpt;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Used as a singleton through Instance. The Amazon callbacks and the HTTP callback all share the
/// three maps below.
/// </summary>
public class AmazonIapAndroid : Ixnelix.Abstract.BasePaymentWrapper
{
	//消息回调  与Unity约定好的消息格式 不可修改
	const string FUNC_PAYMENT_INITIALIZE_SUCCESS = "OnPaymentInitializeSuccess";
	const string FUNC_PAYMENT_INITIALIZE_ERROR = "OnPaymentInitializeError";
	const string FUNC_NAME_PURCHASE_ERROR = "OnPaymentPurchaseError";
	const string FUNC_NAME_PAYMENT_PURCHASE_SUCCESS = "OnPaymentPurchaseSuccess";
	/// <summary>
	/// Fixed payload for every purchase error broadcast. The same code 9999 and empty messages are
	/// sent whatever the cause was.
	/// </summary>
	const string ERROR_MESSAGE = "{errorCode:9999, errorMsg:\"\", errorLocalizedMsg:\"\"}";
	/// <summary>
	/// Sent to the server in every receipt post under the "plugion_version" field.
	/// </summary>
	const string PLUGIN_VERSION = "1.1";

	private static AmazonIapAndroid _instance;
	/// <summary>
	/// Set on the first IapService access, which is also when the three response listeners are
	/// registered, so they are registered once.
	/// </summary>
	private IAmazonIapV2 _iapService=null;
	private string _targetGameObjectName;
	private GameObject _targetGameObject;

	/// <summary>
	/// Only these SKUs are sent to GetProductData in StartHelper.
	/// </summary>
	private List<string> _allProducts = new List<string>{
		"com.ixnelix.koa.month0",
		"com.ixnelix.koa.month1",
		"com.ixnelix.koa.month2",
		"com.ixnelix.koa.gold0",
		"com.ixnelix.koa.gold1",
		"com.ixnelix.koa.gold2",
		"com.ixnelix.koa.gold3",
		"com.ixnelix.koa.gold4",
		"com.ixnelix.koa.gold5",
	};

	/// <summary>
	/// Replaced on each successful product-data response. Each entry has the keys productId, title,
	/// description, price_currency_code, price, price_amount (a string) and price_amount_micros.
	/// </summary>
	private List<Dictionary<string,object>> _allProductData = new List<Dictionary<string, object>> ();

	//RequestId--ProductId 映射 当消费完Amazon Application SDK提供的是RequestId 但是上传收据需要ProductId 用于映射获取ProductId
	private Dictionary<string ,string> _allRequestProductId = new Dictionary<string, string>();

	//需要上传到后端服务器用来校验收据的参数 以ProductId为key
	//一旦购买成功Amazon Application SDK会调用OnPurchaseResponse回调次回调没有产品价格本地化参数等在查询过程中收集的信息 
	//所以需要在此处提取购买前收集的信息如ProductTitle/currency_code 以备后续使用 如添加BI事件
	private Hashtable _allReceiptParameters = new Hashtable();

    /// <summary>
    /// Digits and the dot. The first of these in a localized price marks where the amount starts,
    /// and the text before it is kept as the currency code.
    /// </summary>
    private char[] NumberCharArray = "0123456789.".ToCharArray ();

	public AmazonIapAndroid ()
	{
		// Loads parameters saved by an earlier session, so a receipt returned later by purchase
		// updates can still find its through_cargo and server id.
		LoadAllReceiptParam ();
	}

	//请求回来的所有商品需要记录下来 当商品购买成功的时候需要找到发票号对应的对象 并且抛出时间
	Dictionary<string, object> GetProductData(String productId)
	{
		// Linear search that returns the first entry with a matching productId. It returns null
		// before any product data has arrived, or when the SKU was not returned.
		foreach (Dictionary<string, object>  item in _allProductData) {
			if (item.ContainsKey ("productId") && item ["productId"].ToString () == productId) {
				return item;
			}
		}
		return null;
	}

	static readonly object locker = new object();  
	/// <summary>
	/// Created on first access, and creating it reads the receipt parameter cache from disk.
	/// </summary>
	public static AmazonIapAndroid Instance
	{
		get{
			if(_instance == null)
			{
				lock (locker)
				{  
					_instance= new AmazonIapAndroid();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Always false in this implementation.
	/// </summary>
	public override bool GetSubsRenewing(System.String productId)
	{
		//I don't think we can do that on Amazon Store.
		return false;
	}

	/// <summary>
	/// Reports that subscription status can't be checked in this implementation.
	/// </summary>
	public override bool CanCheckSubs()
	{
		return false;
	}


	#region NATIVE_PROPERTIES

	/// <summary>
	/// Holds _allReceiptParameters serialized as JSON. The whole file is rewritten on every save.
	/// </summary>
	string ReceiptParamCacheFilePath{
		get{
			return Path.Combine(Application.persistentDataPath, "amazon_cache.json");
		}
	}

	/// <summary>
	/// The environment value "sandbox" selects the test endpoint, and any other value selects
	/// production.
	/// </summary>
	private string ReceiptProcessServerUrl{  
		get{
			if (Ixnelix.IxnelixSdk.Instance.Environment == "sandbox") {
				return "https://payment-sandbox.example/callback/amazoniap/";
			}
			return "https://payment.example/callback/amazoniap/";
		}
	}

	/// <summary>
	/// Chosen by the same environment test as the server URL, and written into each receipt
	/// parameter table as "appid".
	/// </summary>
	private string AppId
	{
		get{
			if (Ixnelix.IxnelixSdk.Instance.Environment == "sandbox") {
				return "YOUR_SANDBOX_APP_ID";
			}
			return "YOUR_APP_ID";
		}
	}

	/// <summary>
	/// The first access registers the purchase, purchase-updates and product-data listeners.
	/// GetUnFinishedReceiptFromAmazon skips this property, but it is only reached from callbacks
	/// that exist because of that registration.
	/// </summary>
	private IAmazonIapV2 IapService{
		get{
			if(_iapService == null)
			{
				_iapService = AmazonIapV2Impl.Instance;

				_iapService.AddPurchaseResponseListener(new PurchaseResponseDelegate(OnPurchaseResponse));
				_iapService.AddGetPurchaseUpdatesResponseListener(new GetPurchaseUpdatesResponseDelegate(OnGetPurchaseUpdatesResponse));
				_iapService.AddGetProductDataResponseListener(new GetProductDataResponseDelegate(OnGetProductDataResponseDelegate));
			}
			return AmazonIapV2Impl.Instance;
		}
	}

	/// <summary>
	/// Cached lookup by the name given to SetGameObject. Unity's bool conversion treats a destroyed
	/// object as missing, so the object is then found by name again.
	/// </summary>
	private GameObject TargetGameObject{
		get{
			if (!_targetGameObject) 
			{
				_targetGameObject = GameObject.Find (_targetGameObjectName);
			}
			return _targetGameObject;
		}
	}

	#endregion


	#region RUNTIME_DATA_HANDLE

	/// <summary>
	/// Replaces any earlier mapping for the same request id instead of throwing on a duplicate key.
	/// </summary>
	void AddRequestProductId(string requestId, string productId)
	{
		AmazonLog (string.Format ("AddRequestProductId {0}={1}", requestId, productId));
		if (_allRequestProductId.ContainsKey (requestId)) {
			_allRequestProductId.Remove (requestId);
		}
		_allRequestProductId.Add (requestId, productId);
	}

	void RemoveRequestProductId(string requestId)
	{
		AmazonLog (string.Format ("RemoveRequestProductId {0}", requestId));
		if (_allRequestProductId.ContainsKey (requestId)) {
			_allRequestProductId.Remove (requestId);
		}
	}

	/// <summary>
	/// Does nothing, so no currency filtering is applied.
	/// </summary>
	public override void SetCurrencyWhitelist (string whitelist)
	{
	}

	/// <summary>
	/// Returns an empty string for an unknown request id.
	/// </summary>
	string GetRequestProductId(string requestId)
	{
		string productId = string.Empty;
		if (_allRequestProductId.ContainsKey (requestId)) {
			productId = _allRequestProductId [requestId];
		}
		AmazonLog (string.Format ("GetRequestProductId {0} = {1}", requestId , productId));
		return productId;
	}

	/// <summary>
	/// Returns the stored table itself, so later edits such as currency_code and receipt_id change
	/// the cached entry and are written out on the next save. When no entry exists, it builds a
	/// fallback with an empty through_cargo and appservid. That fallback is never added to
	/// _allReceiptParameters.
	/// </summary>
	Hashtable GetReceiptParamByProductId(string productId)
	{
		Hashtable param  = null;
		if (_allReceiptParameters.ContainsKey (productId)) {
			param = _allReceiptParameters [productId] as Hashtable;
		} else {
			D.error ("cache of receipt parameter already cleared.");
			param  = new Hashtable ();
			param.Add ("product_id", productId);
			param.Add ("through_cargo", string.Empty);
			param.Add ("appid", AppId);
			param.Add ("appservid", string.Empty);
			param.Add ("uid", AccountManager.Instance.IxnelixID);
			param.Add ("vcurrency_key", "point");
		}
		AmazonLog (string.Format ("GetReceiptParamByProductId {0} = {1}", productId, Utils.Object2Json (param)));
		return param;
	}

	/// <summary>
	/// Writes the whole cache to disk right away, so the entry survives a restart before Amazon's
	/// purchase callback arrives.
	/// </summary>
	void AddReceiptParam(string productId, Hashtable param)
	{
		AmazonLog (string.Format ("AddReceiptParam {0} = {1}", productId, Utils.Object2Json (param)));
		if (_allReceiptParameters.ContainsKey (productId)) {
			_allReceiptParameters.Remove (productId);
		}
		_allReceiptParameters.Add (productId, param);
		SaveAllReceiptParam ();
	}

	/// <summary>
	/// The cache is saved even when nothing was removed.
	/// </summary>
	void RemoveReceiptParam(string productId)
	{
		AmazonLog (string.Format ("RemoveReceiptParam {0}", productId));
		if (_allReceiptParameters.ContainsKey (productId)) {
			_allReceiptParameters.Remove (productId);
		}
		SaveAllReceiptParam ();
	}
		
	/// <summary>
	/// Keeps the current empty table when the file is missing or its JSON does not parse to a
	/// Hashtable.
	/// </summary>
	void LoadAllReceiptParam()
	{
		if (File.Exists (ReceiptParamCacheFilePath)) {
			string content = File.ReadAllText (ReceiptParamCacheFilePath);
			AmazonLog (string.Format ("LoadAllReceiptParam {0}", content));
			Hashtable table = Utils.Json2Object (content, true) as Hashtable;
			if (table != null) {
				_allReceiptParameters = table;
			}
		}
	}

	void SaveAllReceiptParam()
	{
		string content = Utils.Object2Json (_allReceiptParameters);
		File.WriteAllText (ReceiptParamCacheFilePath, content);
	}

	void ClearAllReceiptParam()
	{
		AmazonLog ("ClearAllReceiptParam");
		_allReceiptParameters.Clear ();
		SaveAllReceiptParam ();
	}

	int GetAllReceiptParamCount()
	{
		AmazonLog (string.Format("GetAllReceiptParamCount {0}", _allReceiptParameters.Count));
		return _allReceiptParameters.Count;
	}


	#endregion


	//这个回调的作用就是告诉底层当C#层抛出消息时将消息广播到那个Unity GameObject上 开发者需要实现该GameObject并挂接MonoBehavior脚本监听消息
	public override void SetGameObject(string gameObjectName)
	{
		_targetGameObjectName = gameObjectName;
	}

	//意义不明确 应该是检查该设备是否可以支持在store进行付费
	public override bool CanMakePurchases()
	{
		// Always true, with no device or store check.
		return true;
	}

	//请求商品列表并恢复未完成上报订单
	public override void StartHelper()
	{
		// The first IapService access here registers the listeners. The answer arrives
		// asynchronously in OnGetProductDataResponseDelegate, which then starts recovery of
		// pending receipts.
		AmazonLog (string.Format ("StartHelper"));
		SkusInput skuInput = new SkusInput ();
		skuInput.Skus = new List<string> ();
		foreach (string item in _allProducts) {
			skuInput.Skus.Add (item);
		}
		RequestOutput output = IapService.GetProductData (skuInput);
		AmazonLog (output.ToJson ());
	}

	public override void Buy(System.String productId, System.String throughCargo)
	{
		// This overload only logs an error. Purchases go through the three-argument Buy.
		D.error ("have not implement");
	}

	//尝试获取收据上传 当有可以获取的时候 上报给BI系统的provider_transaction_id 通过该方法获取
	void GetUnFinishedReceiptFromAmazon()
	{
		// Results arrive in OnGetPurchaseUpdatesResponse, and the returned RequestOutput is not
		// kept.
		AmazonLog (string.Format ("GetUnFinishedReceiptFromAmazon"));
		IAmazonIapV2 iapService = AmazonIapV2Impl.Instance;
		ResetInput resetInput = new ResetInput ();
		resetInput.Reset = true;
		RequestOutput output = iapService.GetPurchaseUpdates (resetInput);
	}

	/*
	 * through_cargo pattern:(民族+"|"+门派+"|"+lvl+"|"+玩家serverid+"|"+backend_env+"|"+device_code+"|"+my_unique_transaction_id&need_add_coin=&days=&sale_name=")
	*/
	Hashtable GetReceiptParamFromThroughCargon(string throughCargon)
	{
		// Needs at least four '|'-separated fields. For example "a|b|10|s7|x" gives uid "a" and
		// appservid "s7". With fewer fields it logs an error and returns an empty table.
		Hashtable param = new Hashtable ();
		string[] throughCargos = throughCargon.Split (new char[]{ '|' });
		if (throughCargos.Length >= 4) {
			param ["uid"] = throughCargos [0];
			param ["appservid"] = throughCargos [3];
		} else {
			D.error ("GetReceiptParamFromThroughCargon Error");
		}
		return param;
	}

	public override void Buy(System.String productId, System.String serverId, System.String throughCargo)
	{
		// Parameters are saved to disk before Purchase is called, so a purchase that completes
		// after a restart still finds them. Entries are keyed by SKU, so a second Buy of the same
		// SKU replaces the first one's parameters.
		AmazonLog (string.Format ("Buy {0} {1} {2}", productId, serverId, throughCargo));
		Hashtable receiptParam = GetReceiptParamFromThroughCargon (throughCargo);
		receiptParam ["through_cargo"] = throughCargo;
		receiptParam ["appid"] = AppId;
		// Overwrites the appservid and uid parsed from throughCargo with serverId and the current
		// account id.
		receiptParam ["appservid"] = serverId;
		receiptParam ["product_id"] = productId;
		receiptParam ["uid"] = AccountManager.Instance.IxnelixID;
		receiptParam ["vcurrency_key"] = "point";
		AddReceiptParam (productId, receiptParam);
		SkuInput skuInput = new SkuInput ();
		skuInput.Sku = productId;
		RequestOutput output = IapService.Purchase (skuInput);
		// The purchase callback reports a request id, and this mapping ties it back to the SKU.
		AddRequestProductId (output.RequestId, productId);
		AmazonLog (output.ToJson ());
	}


	//购买成功时 Amazon Application SDK 提供的回调
	void OnPurchaseResponse(PurchaseResponse purchaseResponse){
		// The receipt's Sku is used to look up the parameters saved by Buy.
		AmazonLog (string.Format ("OnPurchaseResponse {0}", purchaseResponse.ToJson ()));
		PurchaseReceipt receipt = purchaseResponse.PurchaseReceipt;
		// Any status other than the exact string "SUCCESSFUL" broadcasts the generic error, and
		// nothing is posted.
		if (purchaseResponse.Status == "SUCCESSFUL") {
			Hashtable param = GetReceiptParamByProductId (receipt.Sku);
            try
            {
                // The marketplace country code is turned into a currency code. Any exception,
                // including Hashtable.Add throwing when currency_code is already present, is
                // logged, and the receipt is still submitted below.
                string currencyCode = GlobalizationCodeConverter.CountryCodeToCurrencyCode(purchaseResponse.AmazonUserData.Marketplace);
                param.Add("currency_code", currencyCode);
                SaveAllReceiptParam();
                AmazonLog(string.Format("attach currency code to receipt parameters -> {0}", currencyCode));
            }
            catch (Exception e)
            {
                D.error("attach currency code failed with exception:" + (e.Message != null ? e.Message : "unkonw"));
            }
            RequestProcessReceipt(purchaseResponse.AmazonUserData.UserId, purchaseResponse.PurchaseReceipt.ReceiptId, param);
		} else {
			TargetGameObject.BroadcastMessage(FUNC_NAME_PURCHASE_ERROR, ERROR_MESSAGE);
			AmazonLog("amazon iap not success: " + purchaseResponse.Status);
		}
		// The mapping is dropped after both success and failure.
		RemoveRequestProductId (purchaseResponse.RequestId);
	}

	void OnGetPurchaseUpdatesResponse(GetPurchaseUpdatesResponse purchaseUpdatesResponse){
		// Each receipt in a successful update is submitted to the server again. If HasMore is
		// true, another update request is made.
		AmazonLog (string.Format ("OnGetPurchaseUpdatesResponse : {0}", purchaseUpdatesResponse.ToJson ()));
		if (purchaseUpdatesResponse.Status == "SUCCESSFUL") {
			var receipLists = purchaseUpdatesResponse.Receipts;
			if (receipLists != null && receipLists.Count > 0) {
				foreach (PurchaseReceipt receipt in receipLists) {
					Hashtable param = GetReceiptParamByProductId (receipt.Sku);
					if (!param.ContainsKey ("currency_code")) {
                        // Added only when missing. There is no try here, so a conversion exception
                        // leaves this callback.
                        param.Add ("currency_code", GlobalizationCodeConverter.CountryCodeToCurrencyCode (purchaseUpdatesResponse.AmazonUserData.Marketplace));
						SaveAllReceiptParam ();
					}
					RequestProcessReceipt (purchaseUpdatesResponse.AmazonUserData.UserId, receipt.ReceiptId, param);
				}
			}
			if (purchaseUpdatesResponse.HasMore) {
				GetUnFinishedReceiptFromAmazon ();
			}
		}
	}


	void RequestProcessReceipt(string amazonUserId, string receiptId, Hashtable receiptParams)
	{
		// Each post gets its own GameObject, and DontDestroyOnLoad keeps the coroutine alive
		// across scene loads. HttpPostProcessor destroys the object when it finishes. The same
		// table is sent as the form and as userData, so the callback can read receipt_id and
		// product_id.
		AmazonLog (string.Format ("RequestProcessReceipt : {0} {1} {2}", amazonUserId, receiptId, Utils.Object2Json (receiptParams)));
		GameObject httpPostGameObject = new GameObject ();
		GameObject.DontDestroyOnLoad (httpPostGameObject);
		HttpPostProcessor postHelper = httpPostGameObject.AddComponent<HttpPostProcessor> ();
		// These writes change the caller's table, which is often the cached entry.
		receiptParams ["amazon_user_id"] = amazonUserId;//platform_user_id
		receiptParams ["amazoniap_version"] = "2.0";
		receiptParams ["receipt_id"] = receiptId;
		receiptParams ["plugion_version"] = PLUGIN_VERSION;
		postHelper.DoPost (ReceiptProcessServerUrl, receiptParams, receiptParams, OnProcessReceiptCallback);
	}

	void OnProcessReceiptCallback(bool result, Hashtable data, Hashtable userData)
	{
		// Any HTTP success sends FULFILLED to Amazon whatever the server's status was. Only status
		// "1" broadcasts success, with every receipt parameter as JSON, and emits the BI event.
		// When the transport fails after the retries, an error is broadcast and no fulfillment is
		// sent.
		AmazonLog(string.Format ("OnProcessReceiptCallback {0} {1} {2}", result, data != null ? Utils.Object2Json (data) : "null", userData != null ? Utils.Object2Json (userData) : "null" ));
		if (result) {
			string receiptId = userData ["receipt_id"].ToString ();
			string productId = userData ["product_id"].ToString ();
			NotifyFulfillmentInput input = new NotifyFulfillmentInput();
			input.ReceiptId = receiptId;
			input.FulfillmentResult = "FULFILLED";
			IapService.NotifyFulfillment (input);
			if (data != null && data.ContainsKey ("status") && data ["status"].ToString () == "1") {
				Hashtable param = GetReceiptParamByProductId (productId);
				AmazonLog ("FUNC_NAME_PAYMENT_PURCHASE_SUCCESS");
				TracePaymentBIEvent (param);
				Dictionary<string, object> sendData = new Dictionary<string, object> ();
				// The parameters are copied into a Dictionary, and that Dictionary is what is
				// serialized for the broadcast.
				foreach (string key in param.Keys) {
					sendData.Add (key, param [key]);
				}
				TargetGameObject.BroadcastMessage (FUNC_NAME_PAYMENT_PURCHASE_SUCCESS, HSMiniJSON.Json.Serialize(sendData));
			} else {
				string reason = data != null && data.ContainsKey ("reason") ? data ["reason"].ToString () : "unknow";
				AmazonLog ( "receipt process failed: " + reason);
				AmazonLog ("FUNC_NAME_PURCHASE_ERROR");
				TargetGameObject.BroadcastMessage(FUNC_NAME_PURCHASE_ERROR, ERROR_MESSAGE); 
			}
		} else {
			D.error ("amazon iap: connect receipt process server failed");
			TargetGameObject.BroadcastMessage( FUNC_NAME_PURCHASE_ERROR, ERROR_MESSAGE);
		}
	}

	void TracePaymentBIEvent(Hashtable receiptParams)
	{
		// Amount and title come from the stored product data and stay empty strings if the SKU has
		// none. Currency prefers the receipt's currency_code and falls back to the product's. Any
		// exception is logged and swallowed.
		try
		{
			if (Ixnelix.IxnelixSdk.Instance.IsSdkInstalled())
			{
				Dictionary<string, object> paymentParams = new Dictionary<string, object>();
				string amount = string.Empty;
				string currencyCode = string.Empty;
				if (receiptParams.Contains("currency_code")) {
					currencyCode = receiptParams["currency_code"].ToString();
				}
				string productId = receiptParams["product_id"].ToString();
				string productTitle = string.Empty;
				string transactionId = receiptParams["receipt_id"].ToString();

				//使用记录的商品对象获取必须的BI信息
				Dictionary<string, object> productData = GetProductData(productId);
				if(productData != null)
				{
					amount = productData["price_amount"].ToString();
					productTitle = productData["title"].ToString();
                    //国家-货币Map有问题时使用商品对象获取必须的BI信息
                    if (string.IsNullOrEmpty(currencyCode))
                    {
                        D.error("cannot find currency code from receipt parameters, use product currency code instead.");
                        currencyCode = productData["price_currency_code"].ToString();
                    }
				}

				paymentParams.Add("amount", amount);
				paymentParams.Add("currency", currencyCode);
				paymentParams.Add("iap_product_id", productId);
				paymentParams.Add("iap_product_name", productTitle);
				paymentParams.Add("transaction_id", transactionId);
				paymentParams.Add("payment_processor", "amazoniap");
				paymentParams.Add("d_currency_received_type", "point");

				AmazonLog(string.Format("TracePaymentBIEvent"));
				Ixnelix.IxnelixBi.Instance.TraceEvent("payment", HSMiniJSON.Json.Serialize(paymentParams));
			}
			else
			{
				D.error(string.Format("TracePaymentBIEvent exception: {0}", "IxnelixSdk.Instance.IsSdkInstalled() == false"));                
			}
		}
		catch(Exception ex)
		{
			D.error(string.Format("TracePaymentBIEvent exception: {0}", !string.IsNullOrEmpty(ex.Message) ? ex.Message : "unknow"));
		}
	}

	void OnGetProductDataResponseDelegate(GetProductDataResponse productDataResponse){
		// Price parsing example: "US$12.30" finds '1' at index 3, which gives currency "US$",
		// price "12.30", amount 12.3 and micros of about 12300000. The cast to long truncates. If
		// TryParse fails, the amount stays 0.
		AmazonLog (String.Format ("OnGetProductDataResponseDelegate {0}", productDataResponse.ToJson ()));
		if (productDataResponse.Status == "SUCCESSFUL") { 
			// Replaced only on success. After a failed request the previous list stays.
			_allProductData = new List<Dictionary<string, object>> (); 
			if (productDataResponse.ProductDataMap != null) {
				foreach (KeyValuePair<String, ProductData> productData in productDataResponse.ProductDataMap) {
                    string localizedPrice = productData.Value.Price;
                    int nameIndex = localizedPrice.IndexOfAny (NumberCharArray);
                    string currencyCode = localizedPrice.Substring(0, nameIndex);
                    string price = localizedPrice.Substring(nameIndex);
                    double priceAmount = 0;
                    double.TryParse (price, out priceAmount);//12.3
                    long priceAmountMicros = (long)(priceAmount * 1000000);

                    Dictionary<string, object> item = new Dictionary<string, object>(){
                        {"productId", productData.Value.Sku},
                        {"title", productData.Value.Title},
                        {"description", productData.Value.Description},
                        {"price_currency_code", currencyCode},
                        {"price", localizedPrice},
                        {"price_amount", price},
                        {"price_amount_micros", priceAmountMicros},
					};
					_allProductData.Add (item);
				}

				string productInfoDataJson = HSMiniJSON.Json.Serialize(_allProductData);
				// Initialization success is broadcast only when ProductDataMap is not null, and
				// the product-data path never broadcasts an initialization error.
				TargetGameObject.BroadcastMessage (FUNC_PAYMENT_INITIALIZE_SUCCESS, productInfoDataJson);
				AmazonLog ("amazon product list: " + productInfoDataJson);
			}
			if (productDataResponse.UnavailableSkus != null) {
				foreach (String unAllowSkus in productDataResponse.UnavailableSkus) {
					D.error ("invalid amazon product id: " + unAllowSkus);
				}
			}
			// Because this runs after the product list is stored, TracePaymentBIEvent can find
			// price and title for recovered receipts.
			GetUnFinishedReceiptFromAmazon();
		} else {
			D.error ("get amazon product data failed");
		}
	}

	/// <summary>
	/// Every message gets the "AmazonLog:" prefix so it can be filtered in the Unity log.
	/// </summary>
	void AmazonLog(string logDetail)
	{
		UnityEngine.Debug.Log ("AmazonLog:" + logDetail);
	}
}
