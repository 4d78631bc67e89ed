/*
 * Runs a OneStore in-app purchase from the game side, talking to an Android Java request adapter
 * and to a payment server over HTTP. A product info request comes back through CommandResponse,
 * which fills the product cache and broadcasts the product list to the target game object. A
 * purchase first posts to the server to get a transaction id (tid), then calls the adapter's
 * payment request and records the tid with its product and cargo in a pending map that is saved to
 * a JSON file. After PaymentResponse or PaymentError, every pending tid is sent to the server for
 * confirmation, and each tid the server reports is broadcast as success or error and then dropped.
 * Awake must run before any request, because it creates the adapter and reloads tids left pending
 * by an earlier run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// One store IAP helper.
/// </summary>
public class OneStoreIapHelper : MonoBehaviour {
	/// <summary>
	/// These are method names invoked through BroadcastMessage on the target game object, so any
	/// receiver must declare methods with exactly these names.
	/// </summary>
	public const string FUNC_PAYMENT_INITIALIZE_SUCCESS = "OnPaymentInitializeSuccess";
	public const string FUNC_PAYMENT_INITIALIZE_ERROR = "OnPaymentInitializeError";
	public const string FUNC_NAME_PURCHASE_ERROR = "OnPaymentPurchaseError";
	public const string FUNC_NAME_PAYMENT_PURCHASE_SUCCESS = "OnPaymentPurchaseSuccess";
	/// <summary>
	/// Every error broadcast in this class sends this same fixed payload, so receivers never learn
	/// the actual server or store error code.
	/// </summary>
	public const string ERROR_MESSAGE = "{errorCode:9999, errorMsg:\"\", errorLocalizedMsg:\"\"}";
	private const string PLUGIN_VERSION = "1.0";
	private const string KOREA_COUNTRY_CODE = "KR";
	/// <summary>
	/// This app id is passed to every adapter call, both the product info request and the payment
	/// request.
	/// </summary>
	private string ONESTORE_AID = "YOUR_ONESTORE_AID";
	private AndroidJavaClass unityPlayerClass;
	private AndroidJavaObject currentActivity;
	/// <summary>
	/// This stays null when Awake finds no current activity, so every call made through it depends
	/// on Awake having succeeded.
	/// </summary>
	private AndroidJavaObject iapRequestAdapter;

	/// <summary>
	/// Holds the products from the latest successful product info reply, keyed by product id. Until
	/// that reply arrives the map is empty, and purchases fall back to the unpriced fake path.
	/// </summary>
	private Dictionary<string, IapResponse.Product> _productDict = new Dictionary<string, IapResponse.Product>();
	/// <summary>
	/// Maps each pending tid to its product and cargo. An entry is added after a payment request
	/// and removed once the confirm reply lists that tid. The file copy is rewritten on each
	/// change.
	/// </summary>
	private Dictionary<string, ProductParams> _unconfirmedRequestedProducts = new Dictionary<string, ProductParams>();

	private string CurrecyCode {
		get {
			// The country is fixed to KR, so this always resolves to the Korean currency code. It
			// is sent with the init-tid request and with the BI payment event.
			return GlobalizationCodeConverter.CountryCodeToCurrencyCode(KOREA_COUNTRY_CODE);
		}
	}

	/// <summary>
	/// Returns null for an unknown id, and also for any id before product info has arrived.
	/// </summary>
	private IapResponse.Product GetProductData(string productId)
	{
		if (_productDict.ContainsKey(productId)) {
			return _productDict [productId];
		}
		return null;
	}

	/// <summary>
	/// Stores the per-tid data needed to broadcast success later. Its public fields are what get
	/// written to and read back from the cache file.
	/// </summary>
	class ProductParams {
		public string productId;
		public string throughCargo;
	}

	// Use this for initialization
	void Awake () {

		unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		if (currentActivity != null) {
			// The first argument names the GameObject the Java side replies to. It matches the
			// object that OneStorePayAndroid creates with this same name.
			iapRequestAdapter = new AndroidJavaObject("com.onestore.iap.unity.RequestAdapter",
				"OneStoreIapHelper", currentActivity, false);	// here false applied for !!!REAL!!! service
		} else {
			OneStorePayAndroid.OneStoreLog("Init onestore error!!!");
		}

		// Reloading here lets the startup confirm request settle orders that were paid but never
		// confirmed in an earlier session.
		LoadUnconfirmedRequestedProducts ();
	}

	// File path to save requested products	
	private string RequestedProductsCacheFilePath{
		get{
			// The cache is kept under persistentDataPath so pending tids survive an app restart.
			return Path.Combine (Application.persistentDataPath, "onestore.json");
		}
	}

	// Add a unconfirmed order to cache
	// Request OrderConfirmNotice with them later.
	private void AddUnconfirmedRequestedProduct(string tid, ProductParams param){

		// A duplicate tid keeps its first entry and skips the file write.
		if (_unconfirmedRequestedProducts.ContainsKey (tid)) {
			return;
		}
		_unconfirmedRequestedProducts.Add (tid, param);
		SaveUnconfirmedRequestedProducts ();
	}

	// Romove a unconfirmed order from cache
	private void RemoveUnconfirmedRequestedProduct(string tid){
		// Removing an unknown tid does nothing and writes no file.
		if (_unconfirmedRequestedProducts.ContainsKey (tid)) {
			_unconfirmedRequestedProducts.Remove (tid);
			SaveUnconfirmedRequestedProducts ();
		}
	}

	private void LoadUnconfirmedRequestedProducts(){
		if (File.Exists (RequestedProductsCacheFilePath)) {
			string json = File.ReadAllText (RequestedProductsCacheFilePath);
			OneStorePayAndroid.OneStoreLog (string.Format("LoadPendingRequestProducts {0}", json));
			// Replaces the whole map with the file contents. If no file exists, the map stays
			// empty.
			_unconfirmedRequestedProducts = JsonReader.Deserialize<Dictionary<string, ProductParams>> (json);
		}
	}

	private void SaveUnconfirmedRequestedProducts(){
		// The whole map is written out each time, so the file always mirrors the in-memory state.
		string json = Utils.Object2Json (_unconfirmedRequestedProducts);
		File.WriteAllText (RequestedProductsCacheFilePath, json);
	}

	/// <summary>
	/// Request Product Info from OneStore
	/// </summary>
	public void RequestProductInfo () {
		// when first param is false, it is the test mode.
		iapRequestAdapter.Call ("requestProductInfo", true, ONESTORE_AID);
	}

	/// <summary>
	/// 1) Request transaction id (tid)
	/// </summary>
	public void RequestInitTid(string productId, Hashtable initParams) {
		OneStorePayAndroid.OneStoreLog (string.Format("RequestInitTid, productId {0}", productId));
		// Each request creates a new persistent GameObject to host its HTTP post component.
		GameObject gameObject = new GameObject ();
		DontDestroyOnLoad (gameObject);
		HttpPostProcessor processor = gameObject.AddComponent<HttpPostProcessor> ();

		IapResponse.Product product = GetProductData (productId);
		// An unknown product skips the server and calls the adapter's payment with fixed "fake_"
		// strings. No tid is recorded, so the confirm step never sees this order.
		if (product == null) {
			DoFakePaymentReqeust (productId);
			return;
		}

		// Adds the price and the fixed Korean country and currency codes to the caller's table,
		// which already holds product_id and through_cargo from Buy.
		initParams ["amount"] = product.price;
		initParams ["country_code"] = KOREA_COUNTRY_CODE;
		initParams ["currency_code"] = CurrecyCode;
		initParams ["plugion_version"] = PLUGIN_VERSION;

		// The same table goes out as form data and comes back as userData. That is how
		// OnInitTidCallback recovers product_id and through_cargo.
		processor.DoPost (InitTidUrl, initParams, initParams, OnInitTidCallback);
	}

	private void DoFakePaymentReqeust(string productId){
		// do FAKE payment.
		iapRequestAdapter.Call ("requestPayment", ONESTORE_AID, productId, "fake_product", "fake_tid", "fake_bpinfo");
	}


	/// <summary>
	/// 2) called back by RequestInitTid
	/// </summary>
	private void OnInitTidCallback(bool result, Hashtable data, Hashtable userData){
		OneStorePayAndroid.OneStoreLog (string.Format("OnInitTidCallback {0} {1} {2}", result,
			data!=null? Utils.Object2Json(data):"null",
			userData!=null? Utils.Object2Json(userData):"null"));
		if (result) {
			// get product_id
			string productId = string.Empty;
			// Missing product_id, through_cargo or tid ends the purchase with only a log line, and
			// nothing is broadcast to the game.
			if (userData.ContainsKey ("product_id") && userData ["product_id"] != null ) {
				productId = userData ["product_id"].ToString ();
			} else {
				OneStorePayAndroid.OneStoreLog ("InitTidCallback fetch product_id failed");
				return;
			}
			// get through_cargo
			string throughCargo = string.Empty;
			if (userData.ContainsKey ("through_cargo") && userData ["through_cargo"] != null ) {
				throughCargo = userData ["through_cargo"].ToString ();
			} else {
				OneStorePayAndroid.OneStoreLog ("InitTidCallback fetch through_cargo failed");
				return;
			}
			//get tid
			Hashtable paymentData = null;
			// The server reply is expected to look like {data: {tid: ...}}.
			if (data.ContainsKey ("data")) {
				paymentData = data ["data"] as Hashtable;
			}

			if (paymentData != null) {
				string tidStr = string.Empty;
				if (paymentData.ContainsKey ("tid") && paymentData ["tid"] != null ) {
					tidStr = paymentData ["tid"].ToString ();
				} else {
					OneStorePayAndroid.OneStoreLog ("InitTidCallback fetch tid failed");
					return;
				}
				// From here RequestPayment opens the store payment and records the tid as pending.
				RequestPayment (productId, tidStr, throughCargo);

			} else {
				OneStorePayAndroid.OneStoreLog ("InitTidCallback fetch response_data failed");
				return;
			}
		} else {
			OneStorePayAndroid.OneStoreLog ("InitTidCallback failed");
		}
	}

	/// <summary>
	/// 3) Request order confirm notice , receive unconfirmed successful orders
	/// </summary>
	public void RequestOrderConfirm() {
		// Sends every pending tid in one post, joined with '|'. For example, tids A and B become
		// "A|B". An empty map returns without any request.
		List<string> tids = new List<string> ();
		foreach (var keyValue in _unconfirmedRequestedProducts) {
			tids.Add (keyValue.Key);
		}

		if (tids.Count == 0) {
			OneStorePayAndroid.OneStoreLog (string.Format("RequestOrderConfirm, unconfirmed tids is 0"));
			return;
		}

		string tidsStr = string.Join ("|", tids.ToArray ());

		OneStorePayAndroid.OneStoreLog (string.Format("RequestOrderConfirm, tids[{0}]", tidsStr));
		GameObject gameObject = new GameObject ();
		DontDestroyOnLoad (gameObject);
		HttpPostProcessor processor = gameObject.AddComponent<HttpPostProcessor> ();
		Hashtable param = new Hashtable ();
		param.Add ("tids", tidsStr);

		processor.DoPost (CallbackUrl, param, param, OnOrderConfirmCallback);
	}

	/// <summary>
	/// 4) On order confirm api result.
	/// </summary>
	private void OnOrderConfirmCallback(bool result, Hashtable data, Hashtable userData){
		OneStorePayAndroid.OneStoreLog (string.Format("OnOrderConfirmCallback {0} {1} {2}", result,
			data!=null? Utils.Object2Json(data):"null",
			userData!=null? Utils.Object2Json(userData):"null"));
		if (result) {
			if (data.ContainsKey ("data") && data["data"] != null) {
				Hashtable tidsResult = data["data"] as Hashtable;
				// tids_ok is split on '|'. A tid missing from the pending map is skipped, so a
				// repeated reply for an already granted order does not broadcast success twice.
				if (tidsResult.ContainsKey ("tids_ok")) {
					string tidsOkStr = tidsResult["tids_ok"].ToString();
					string[] tids_ok = tidsOkStr.Split('|');
					foreach(string tid in tids_ok){
						if (!_unconfirmedRequestedProducts.ContainsKey (tid)) {
							continue;
						}
						ProductParams param = _unconfirmedRequestedProducts [tid];

						Dictionary<string,object> dic = new Dictionary<string, object> ();
						dic.Add ("product_id", param.productId);
						dic.Add ("through_cargo", param.throughCargo);

						// The success payload is JSON holding product_id and through_cargo, taken
						// from the pending entry.
						OneStorePayAndroid.Instance.TargetGameObject.BroadcastMessage (
							FUNC_NAME_PAYMENT_PURCHASE_SUCCESS, HSMiniJSON.Json.Serialize (dic));
						// Trace BI event
						TracePaymentBIEvent (tid, param.productId);

						// Remove from unconfirmed list
						RemoveUnconfirmedRequestedProduct(tid);
						OneStorePayAndroid.OneStoreLog (string.Format("Confirmed succuess order {0}", tid));
					}
				}

				// Every tid in tids_fail gets the generic error broadcast and is removed from the
				// pending map.
				if (tidsResult.ContainsKey ("tids_fail")) {
					string tidsOkStr = tidsResult["tids_fail"].ToString();
					string[] tidsFail = tidsOkStr.Split('|');
					foreach(string tid in tidsFail){
						//An error occurs while processing the approved order. 
						//Retry the order confirmation notice request or the refund API.
						OneStorePayAndroid.Instance.TargetGameObject.BroadcastMessage (
							FUNC_NAME_PURCHASE_ERROR, ERROR_MESSAGE);
						// Remove from unconfirmed list
						RemoveUnconfirmedRequestedProduct(tid);
						OneStorePayAndroid.OneStoreLog (string.Format("Confirmed failed order {0}", tid));
					}
				}
			}
		} else {
			OneStorePayAndroid.OneStoreLog ("OnOrderConfirmCallback failed");
		}
	}

	/// <summary>
	/// 1-1) Request cargo_code(tid) from your server
	/// </summary>
	private string InitTidUrl {
		get {
			// Only the exact string "sandbox" selects the sandbox server; any other environment
			// value uses production.
			if (Ixnelix.IxnelixSdk.Instance.Environment == "sandbox") {
				return "https://payment-sandbox.game.example/payment/onestore_init_tid/";
			} else {
				return "https://payment.game.example/payment/onestore_init_tid/";
			}
		}
	}

	/// <summary>
	/// 3-1) Request Order confirm from your server
	/// </summary>
	private string CallbackUrl {
		get {
			if (Ixnelix.IxnelixSdk.Instance.Environment == "sandbox") {
				return "https://payment-sandbox.game.example/callback/onestore/";
			} else {
				return "https://payment.game.example/callback/onestore/";
			}
		}
	}

	/// <summary>
	/// Request Product Info successful callback
	/// </summary>
	public void CommandResponse(string response) {

		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");
		OneStorePayAndroid.OneStoreLog ("[UNITY] CommandResponse >>> " + response);
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");
		IapResponse.Response jsonResponse =
			JsonReader.Deserialize<IapResponse.Response> (response);

		OneStorePayAndroid.OneStoreLog (">>> " + jsonResponse.ToString ());
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");

		// Only request_product_info is handled. Replies for any other method are logged and
		// ignored.
		switch (jsonResponse.method) {
		case "request_product_info":
			HandleProductList (jsonResponse.result);
			break;
		}
	}

	private void HandleProductList(IapResponse.Result result) {
		OneStorePayAndroid.OneStoreLog (string.Format("HandleProductList: {0}", result.ToString()));
		string callCode = result.code;
		// "0000" is the only code treated as success.
		if (callCode.Equals("0000")) { // success
			List<IapResponse.Product> productList = result.product;
			List<Dictionary<string,object>> plist = new List<Dictionary<string, object>> ();

			_productDict.Clear ();
			foreach (var product in productList) {
				// Micros come from the price times one million. For example, 5500 becomes
				// 5,500,000,000. The display strings truncate to whole won, giving "₩5,500" under
				// comma grouping.
				double d = (double)product.price;
				long amountMicros = (long)( d * 1000000l);
				Dictionary<string, object> pDict = new Dictionary<string, object>() {
					{"productId", product.id} ,
					{"title", product.name},
					{"description", product.name},
					{"price_currency_code", "₩"},
					{"price", string.Format("₩{0:N0}", (int)d)},
					{"price_amount", string.Format("{0:N0}", (int)d)},
					{"price_amount_micros", amountMicros}
				};
				plist.Add (pDict);

				// The dictionary was cleared above, so only the latest reply's products stay. An
				// id repeated within a single reply makes Add throw.
				_productDict.Add (product.id, product);
			}
				
			string s = HSMiniJSON.Json.Serialize(plist);
			OneStorePayAndroid.Instance.TargetGameObject.BroadcastMessage(FUNC_PAYMENT_INITIALIZE_SUCCESS, s);						
			OneStorePayAndroid.OneStoreLog("onestore product list: " + s);
		} else {
			OneStorePayAndroid.Instance.TargetGameObject.BroadcastMessage (FUNC_PAYMENT_INITIALIZE_ERROR, ERROR_MESSAGE);

			OneStorePayAndroid.OneStoreLog("get onestore product data failed error " +  callCode );
			// The store's message is kept on the wrapper, since the broadcast payload carries only
			// the fixed error.
			OneStorePayAndroid.Instance.NoProductListErrorMessage = result.message;
		}
	}


	/// <summary>
	/// Request Product Info error callback
	/// </summary>
	public void CommandError(string message) {
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");
		OneStorePayAndroid.OneStoreLog ("[UNITY] CommandError >>> " + message);
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");
		// This only parses and logs the error. Nothing is broadcast, so the game gets no error
		// callback here.
		IapError.Error jsonError =
			JsonReader.Deserialize<IapError.Error> (message);

		OneStorePayAndroid.OneStoreLog (">>> " + jsonError.ToString ());
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");

	}

	/// <summary>
	/// Request Payment by tid
	/// </summary>
	public void RequestPayment(string productId, string tid, string throughCargo) {

		IapResponse.Product productData = GetProductData (productId);
		// The product name comes from the cache, so payment requires product info to have arrived.
		// Without it the tid is never recorded.
		if (productData == null) {
			OneStorePayAndroid.OneStoreLog ("not install onestore app. Cant get product data.");
			return;
		}

		iapRequestAdapter.Call ("requestPayment",
			ONESTORE_AID, productId, productData.name, tid, throughCargo);

		OneStorePayAndroid.OneStoreLog (string.Format("RequestPayment: appId[{0}], productId[{1}], productName[{2}], tid[{3}], bpInfo[{4}]", 
			ONESTORE_AID, productId, productData.name, tid, throughCargo));

		ProductParams param = new ProductParams ();
		param.productId = productId;
		param.throughCargo = throughCargo;
		// The tid is recorded after the adapter call, so it is already pending when
		// PaymentResponse or PaymentError triggers the confirm request.
		AddUnconfirmedRequestedProduct (tid, param);
	}

	/// <summary>
	/// Payment response callback
	/// </summary>
	public void PaymentResponse(string response) {
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");
		OneStorePayAndroid.OneStoreLog ("[UNITY] PaymentResponse >>> " + response);
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");
		IapResponse.Response jsonResponse = JsonReader.Deserialize<IapResponse.Response> (response);

		OneStorePayAndroid.OneStoreLog (">>> " + jsonResponse.ToString ());
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");

		switch (jsonResponse.method) {
		case "purchase":
			HandlePaymentResult (jsonResponse.result);
			break;
		}

		// Confirmation runs whatever the reply contains. Goods are granted only in
		// OnOrderConfirmCallback.
		RequestOrderConfirm ();
	}

	private void HandlePaymentResult(IapResponse.Result result) {
		OneStorePayAndroid.OneStoreLog (string.Format("HandlePaymentResult: {0}", result.ToString()));

		// When purchase is successfully, we cant return close payment pop-up. We must request confirm to server.
	}

	/// <summary>
	/// Payment error callback
	/// </summary>
	public void PaymentError(string message) {
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");
		OneStorePayAndroid.OneStoreLog ("[UNITY] PaymentError >>> " + message);
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");

		IapError.Error jsonError = JsonReader.Deserialize<IapError.Error> (message);

		OneStorePayAndroid.OneStoreLog (">>> " + jsonError.ToString ());
		OneStorePayAndroid.OneStoreLog ("--------------------------------------------------------");


		// Confirming after an error lets an order the server has marked complete still be granted
		// from the pending map.
		RequestOrderConfirm ();
	}

	/// <summary>
	/// Send BI event
	/// </summary>
	private void TracePaymentBIEvent(string tid, string productId)
	{
		// Any exception is caught and logged, so a BI failure cannot stop the confirm loop from
		// removing the tid.
		try
		{
			if (Ixnelix.IxnelixSdk.Instance.IsSdkInstalled())
			{
				Dictionary<string, object> dic = new Dictionary<string, object>();

				IapResponse.Product productData = GetProductData (productId);
				// An unknown product skips the event entirely.
				if (productData == null) {
					OneStorePayAndroid.OneStoreLog ("not install onestore app. Cant get product data.");
					return;
				}
				dic.Add("amount", productData.price.ToString());
				dic.Add("currency", CurrecyCode);
				dic.Add("iap_product_id", productId);
				dic.Add("iap_product_name", productData.name);
				dic.Add("transaction_id", tid);
				dic.Add("payment_processor", "onestoreiap");
				dic.Add("d_currency_received_type", "point");
				
				OneStorePayAndroid.OneStoreLog(string.Format("TracePaymentBIEvent"));

				Ixnelix.IxnelixBi.Instance.TraceEvent("payment", HSMiniJSON.Json.Serialize(dic));
			}
			else
			{
				OneStorePayAndroid.OneStoreLog(string.Format("TracePaymentBIEvent exception: {0}", "IxnelixSdk.Instance.IsSdkInstalled() == false"));
			}
		}
		catch (System.Exception ex)
		{
			OneStorePayAndroid.OneStoreLog(string.Format("TracePaymentBIEvent exception: {0}", string.IsNullOrEmpty(ex.Message) ? "unknow" : ex.Message));
		}
	}

}
