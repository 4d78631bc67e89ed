/*
 * Bridges Unity to an Android Java facade for in-app purchases, following the payment-wrapper base
 * class. StartHelper asks the facade to initialise and fetch the item list. The item-list callback
 * caches ItemVo entries, broadcasts the catalogue to the game object, then queries the inbox of
 * recent purchases so any orders still unconfirmed are re-sent to the payment server. Buy stores
 * the pass-through cargo per product and starts a purchase, and the purchase callback posts an
 * order for confirmation and persists the payment id with its cargo. The confirm callback reports
 * paid orders to the game, traces a BI event, drops the record and stores the date that later
 * bounds the inbox query.
 */
using UnityEngine;
using System;
using System.Collections; 
using System.Collections.Generic;
using Funplus;
using Funplus.Abstract;
using Pathfinding.Serialization.JsonFx;
using SamsungIap;
using SamsungIap.Model;
using HSMiniJSON;

/// <summary>
/// Android端的SamsungIap封装
/// </summary>
public class SamsungIapAndroid : BasePaymentWrapper
{
	/// <summary>
	/// Names of methods invoked on the target game object through BroadcastMessage, so the game
	/// must define receivers with exactly these names.
	/// </summary>
	private const string FUNC_PAYMENT_INITIALIZE_SUCCESS = "OnPaymentInitializeSuccess";
	private const string FUNC_PAYMENT_INITIALIZE_ERROR = "OnPaymentInitializeError";
	private const string FUNC_NAME_PURCHASE_ERROR = "OnPaymentPurchaseError";
	private const string FUNC_NAME_PAYMENT_PURCHASE_SUCCESS = "OnPaymentPurchaseSuccess";
	/// <summary>
	/// Fixed payload sent with every error broadcast in this class; only the code is set and both
	/// messages are empty.
	/// </summary>
	private const string ERROR_MESSAGE = "{errorCode:9999, errorMsg:\"\", errorLocalizedMsg:\"\"}";

	// -1 : Test error
	//  0 : Real mode
	//  1 : Test success
	private const int IAP_MODE_TEST_SUCCESS = 1;
	/// <summary>
	/// Of the three modes, only IAP_MODE_COMMERCIAL is passed to the facade's init.
	/// </summary>
	private const int IAP_MODE_TEST_FAIL = -1;
	private const int IAP_MODE_COMMERCIAL = 0;

	/// <summary>
	/// Item positions 1 to 10 are requested from the inbox in each query.
	/// </summary>
	private const int CONSULT_START_NUM = 1;
	private const int CONSULT_END_NUM = 10;

	// 上次成功支付的时间
	private string _lastPurchasedDate = null;
	/// <summary>
	/// Holds the whole contents of samsungiap_last_purchase.json; loading replaces it, so keys
	/// other than the date survive the next save.
	/// </summary>
	private Dictionary<string, string> _localSavedData = new Dictionary<string, string>();

	// 正在支付时，需要一个记录，用于confirm
	private Dictionary<string,string> _unconfirmedPaymentRecord = new Dictionary<string,string>();

	// 任务接收类
	private SamsungIapAndroidMonoHelper _monoHelper; 
	// 产品列表
	private Dictionary<string, ItemVo> _allItemVo = new Dictionary<string, SamsungIap.Model.ItemVo>();

	// 单例
	private static SamsungIapAndroid _instance = null;
	/// <summary>
	/// Lock object used only around constructing the singleton.
	/// </summary>
	private static readonly object locker = new object ();

	// 游戏收到消息消息的GameObject
	private string _targetGameObjectName = null;
	/// <summary>
	/// Cached lookup; Unity's overloaded bool makes a destroyed object count as missing, so it is
	/// found again by name.
	/// </summary>
	private GameObject _targetGameObject = null;

	/// <summary>
	/// 咨询时间的起始时间
	/// </summary>
	private string ConsultStartDate
	{
		get {
			// With no stored date the window starts seven days before today in local time,
			// formatted yyyyMMdd like the stored value.
			if(this._lastPurchasedDate == null)
			{
				DateTime time = DateTime.Now.AddDays(-7);
				return time.ToString("yyyyMMdd");
			}
			// The stored value is the day of the last confirmed or failed order, so the inbox
			// query covers that whole day again up to today.
			return this._lastPurchasedDate;
		}
	}
	/// <summary>
	/// 咨询时间的结束时间
	/// </summary>
	private string ConsultEndDate
	{
		// Uses local time, matching the start date and the saved date.
		get { return DateTime.Now.ToString("yyyyMMdd"); }
	}

	/// <summary>
	/// 从文件中加载支付时间
	/// </summary>
	private void LoadLastPurchasedDate()
	{
		// A missing file leaves the defaults in place: a null date and an empty dictionary.
		if(System.IO.File.Exists(this.LastPurchasedCacheFilePath))
		{
			string result = System.IO.File.ReadAllText(this.LastPurchasedCacheFilePath);
			SamsungIapLog(string.Format("LoadLastPurchasedDate {0}",result));
			// Any other keys in the file stay in the dictionary and are written back by
			// SaveLastPurchasedDate.
			this._localSavedData = JsonReader.Deserialize<Dictionary<string,string>>(result);
			if(this._localSavedData.ContainsKey("last_purchase_date"))
			{
				this._lastPurchasedDate = this._localSavedData["last_purchase_date"];
			}
		}
	}

	/// <summary>
	/// 将支付时间保存到文件中
	/// </summary>
	private void SaveLastPurchasedDate()
	{
		// Runs for each order whose confirm status is 1 or 2 and rewrites the file each time.
		this._lastPurchasedDate = System.DateTime.Now.ToString("yyyyMMdd");
		this._localSavedData["last_purchase_date"] = this._lastPurchasedDate;
		// 转换成json字符串
		string json = Utils.Object2Json(this._localSavedData);
		SamsungIapLog(string.Format("Save local data: {0}",json));
		System.IO.File.WriteAllText(this.LastPurchasedCacheFilePath, json);
	}

	/// <summary>
	/// 本地存储的文件路径
	/// </summary>
	private string LastPurchasedCacheFilePath
	{
		get {
			// Stored under persistentDataPath so the date survives app restarts.
			return System.IO.Path.Combine(Application.persistentDataPath, "samsungiap_last_purchase.json");
		}
	}

	/// <summary>
	/// 添加未确认支付id
	/// </summary>
	/// <param name="paymentId">Payment identifier.</param>
	/// <param name="throughCargo">Through cargo.</param>
	private void AddUnconfirmedPaymentRecord(string paymentId,string throughCargo)
	{
		// A duplicate payment id keeps the first cargo and skips the file write.
		if(this._unconfirmedPaymentRecord.ContainsKey(paymentId))
		{
			return;
		}
		this._unconfirmedPaymentRecord.Add(paymentId,throughCargo);
		// Written to disk on every change so a record outlives an app exit before confirmation and
		// can be matched to inbox entries later.
		this.SaveUnconfirmedPaymentRecords();
	}

	/// <summary>
	/// 移除已经确认过的支付id
	/// </summary>
	/// <param name="paymentId">Payment identifier.</param>
	private void RemoveUnconfirmedPaymentRecord(string paymentId)
	{
		// Unknown ids are ignored without touching the file.
		if(this._unconfirmedPaymentRecord.ContainsKey(paymentId))
		{
			this._unconfirmedPaymentRecord.Remove(paymentId);
			this.SaveUnconfirmedPaymentRecords();
		}
	}

	/// <summary>
	/// 加载未确认的支付id
	/// </summary>
	private void LoadUnconfirmedPaymentRecords()
	{
		if(System.IO.File.Exists(this.UnconfirmPaymentsCacheFilePath))
		{
			string result = System.IO.File.ReadAllText(this.UnconfirmPaymentsCacheFilePath);
			SamsungIapLog(string.Format("LoadUnconfirmedRequestedProducts {0}",result));
			// Replaces the in-memory records; called from the constructor before any purchase can
			// be recorded.
			this._unconfirmedPaymentRecord = JsonReader.Deserialize<Dictionary<string,string>>(result);
		}
	}

	/// <summary>
	/// 保存未确认支付id
	/// </summary>
	private void SaveUnconfirmedPaymentRecords()
	{
		// 转换成json字符串
		string json = Utils.Object2Json(this._unconfirmedPaymentRecord);
		// Each save rewrites the whole file from the current dictionary.
		System.IO.File.WriteAllText(this.UnconfirmPaymentsCacheFilePath, json);
	}

	/// <summary>
	/// 未确认支付id保存路径
	/// </summary>
	private string UnconfirmPaymentsCacheFilePath
	{
		get {
			// Kept in a separate file from the last-purchase date.
			return System.IO.Path.Combine(Application.persistentDataPath, "samsungiap.json");
		}
	}

	/// <summary>
	/// Returns null until OnGetItemListCallback has cached the product.
	/// </summary>
	private ItemVo GetItemVo(string productId)
	{
		// 如果存在就直接返回
		if(this._allItemVo.ContainsKey(productId))
		{
			return this._allItemVo[productId];
		}
		return null;
	}

	// 透传参数保存
	private Dictionary<string,string> productId2ThroughCargoDict = new Dictionary<string, string>();

	/// <summary>
	/// The helper object's name matches the string passed to the facade's init, which is where Java
	/// results are delivered; it is kept across scene loads, then both disk caches are restored.
	/// </summary>
	public SamsungIapAndroid():base()
	{
		GameObject go = new GameObject ("SamsungIapAndroidMonoHelper");
		GameObject.DontDestroyOnLoad (go);
		this._monoHelper = go.AddComponent<SamsungIapAndroidMonoHelper> ();

		LoadLastPurchasedDate();
		LoadUnconfirmedPaymentRecords();
	}

	/// <summary>
	/// First access constructs the instance, which creates the helper object and reads both cache
	/// files.
	/// </summary>
	public static SamsungIapAndroid Instance
	{
		get {
			if (_instance == null) {
				lock (locker) {
					_instance = new SamsungIapAndroid();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Subscriptions are not handled here, so both checks report false.
	/// </summary>
	public override bool GetSubsRenewing(string productId)
	{
		return false;
	}

	public override bool CanCheckSubs()
	{
		return false;
	}

	public GameObject TargetGameObject
	{
		get {
			if (!this._targetGameObject)
			{
				this._targetGameObject = GameObject.Find (this._targetGameObjectName);
			}
			return this._targetGameObject;
		}
	}

	/// <summary>
	/// Only stores the name; the lookup waits for the first use of TargetGameObject.
	/// </summary>
	public override void SetGameObject(string gameObjectName)
	{
		this._targetGameObjectName = gameObjectName;
	}

	public override bool CanMakePurchases()
	{
		return true;
	}

	/// <summary>
	/// Starts the whole startup chain: the item-list result in turn triggers the inbox query that
	/// reconfirms pending orders.
	/// </summary>
	public override void StartHelper(){

		// 打印日志
		SamsungIapLog("StartHelper");

		// called before module starts
		CallSamsungIapInit();

		// called each module initializes.
		CallInitItemList();
	}

	private void CallSamsungIapInit()
	{
		SamsungIapLog("CallSamsungIapInit");
		AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		// Facade calls are posted to the Android UI thread; the string names the GameObject for
		// callbacks and the integer selects commercial mode.
		unityActivity.Call("runOnUiThread", new AndroidJavaRunnable (() => 
		{
			AndroidJavaClass mJavaClass = new AndroidJavaClass("com.funplus.kingofavalon.SamsungIapFacade");
			mJavaClass.CallStatic("init",unityActivity,"SamsungIapAndroidMonoHelper",IAP_MODE_COMMERCIAL);
		}) );
	}

	private void CallInitItemList()
	{
		SamsungIapLog("CallIapItemList");
		
		// this should be run on UI thread!
		AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		unityActivity.Call("runOnUiThread", new AndroidJavaRunnable (() => 
		{
			AndroidJavaClass mJavaClass = new AndroidJavaClass("com.funplus.kingofavalon.SamsungIapFacade");
			// The result comes back through the helper to OnGetItemListCallback.
			mJavaClass.CallStatic("doGetItemList");
		}) );
	}

	private void CallGetInboxList()
	{
		SamsungIapLog("CallGetInboxList");
		
		// this should be run on UI thread!
		AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(()=>
		{
			AndroidJavaClass mJavaClass = new AndroidJavaClass("com.funplus.kingofavalon.SamsungIapFacade");
			// The date bounds are read when the runnable executes on the UI thread, not when it is
			// queued.
			mJavaClass.CallStatic("doGetInboxList",CONSULT_START_NUM, CONSULT_END_NUM,ConsultStartDate,ConsultEndDate);
		}) );
	}



	// 购买道具
	public override void Buy(string productId,string throughCargo)
	{
		D.error ("have not implement");
	}

	/// <summary>
	/// 通过透传参数返回订单确认参数
	/// </summary>
	/// <returns>The receipt parameter from through cargon.</returns>
	/// <param name="throughCargon">Through cargon.</param>
	private Hashtable GetReceiptParamFromThroughCargon(string throughCargon)
	{
		// Builds the common confirm parameters: the user id plus the fourth '|'-separated cargo
		// field as appservid; "a|b|c|42|x" gives "42", while an empty cargo splits into one field
		// and gives an empty appservid.
		Hashtable param = new Hashtable ();
		param ["uid"] = AccountManager.Instance.FunplusID;
		string[] sArray = throughCargon.Split('|');
		if (sArray.Length >= 4) 
		{
			param ["appservid"] = sArray [3];
		}
		else
		{
			D.error ("GetReceiptParamFromThroughCargon Error");
			param ["appservid"] = string.Empty;
		}
		return param;
	}

	// 购买道具
	public override void Buy(string productId,string serverId,string throughCargo)
	{
		// 打印日志
		SamsungIapLog(string.Format("Buy {0} {1} {2}",productId, serverId,throughCargo));
		// 先把透传参数保存一下
		productId2ThroughCargoDict [productId] = throughCargo;
		// The cargo is stored under the product id just above, so a second Buy of the same product
		// before its callback replaces the first cargo.
		CallPayment(productId);
	}

	private void RequestOrderConfirm(Hashtable param)
	{
		if (GameEngine.IsReady())
		{
			// The blocker is shown only when the engine is ready, and the callback hides it under
			// the same check.
			UI.UIManager.inst.ShowSystemBlocker("FullScreenWait");
		}

		// Each request gets its own persistent GameObject carrying the HttpPostProcessor; param is
		// sent as the body and also passed as user data.
		var asynURL = new GameObject();
		GameObject.DontDestroyOnLoad(asynURL);
		HttpPostProcessor httppre = asynURL.AddComponent<HttpPostProcessor>();   
		httppre.DoPost(PaymentConfirmUrl, param, param, OnOrderConfirmCallback);

	}

	private void OnOrderConfirmCallback(bool result,Hashtable data, Hashtable userData)
	{

		if (GameEngine.IsReady())
		{
			UI.UIManager.inst.HideSystemBlocker("FullScreenWait");
		}

		SamsungIapLog(string.Format("OnOrderConfirmCallback {0} {1} {2}",result,data != null?Utils.Object2Json(data):"null",userData!=null?Utils.Object2Json(userData):"null"));
		if(result)
		{
			// The response's data table maps each payment id to an order table carrying status and
			// product_id.
			if(data.ContainsKey("data") && data["data"] != null)
			{
				Hashtable dataDic = data["data"] as Hashtable;
				foreach (var item in dataDic.Keys)
				{
					string paymentId = item as string;
					Hashtable itemDic = dataDic[paymentId] as Hashtable;

					// 0:未付款 1:已付款 2:付款失败
					// 1就是已经付款
					if(itemDic.ContainsKey("status") && itemDic["status"].ToString() == "1")
					{
						string productId = itemDic["product_id"] as string;

						// 向游戏发消息
						Dictionary<string,object> dict = new Dictionary<string, object>();
						dict.Add("product_id",productId);

						// 获取透传参数
						string throughCargo = string.Empty;
						// Cargo comes from the persisted records and is empty when the payment id
						// has none.
						if(this._unconfirmedPaymentRecord.ContainsKey(paymentId))
						{
							throughCargo = this._unconfirmedPaymentRecord[paymentId];
						}
						dict.Add("through_cargo",throughCargo);
						TargetGameObject.BroadcastMessage (FUNC_NAME_PAYMENT_PURCHASE_SUCCESS,Json.Serialize(dict));

						// BI日志
						TracePaymentBIEvent(paymentId,productId);

						// The record is removed and the date saved only after the success
						// broadcast and BI trace.
						this.RemoveUnconfirmedPaymentRecord(paymentId);
						this.SaveLastPurchasedDate();
					}
					else if(itemDic.ContainsKey("status") && itemDic["status"].ToString() == "2")
					{
						// 付款失败，移除未确认记录
						this.RemoveUnconfirmedPaymentRecord(paymentId);

						// A failed payment also moves the inbox start date forward.
						this.SaveLastPurchasedDate();
					}
					else
					{
						// status = 0 表示未付款，等待下次确认
						TargetGameObject.BroadcastMessage (FUNC_NAME_PURCHASE_ERROR,ERROR_MESSAGE);

					}
				}
			}
		}
		else
		{
			// Records are left untouched on request failure, so the next inbox query can send them
			// again.
			SamsungIapLog("OnOrderConfirmCallback failed");
		}
	}

	/// <summary>
	/// 向GM后台push支付成功后的订单信息
	/// </summary>
	/// <param name="paymentId">Payment identifier.</param>
	/// <param name="productId">Product identifier.</param>
	private void TracePaymentBIEvent(string paymentId,string productId)
	{
		try{
			// When the product was never cached, GetItemVo returns null and the resulting
			// exception is caught and logged below.
			if(FunplusSdk.Instance.IsSdkInstalled())
			{
				Dictionary<string,object> parames = new Dictionary<string, object>();
				ItemVo item = this.GetItemVo (productId);
				parames.Add("amount",item.mItemPrice.ToString());
				parames.Add("currency",item.mCurrencyCode);
				parames.Add("iap_product_id",item.mItemId);
				parames.Add("iap_product_name",item.mItemName);
				parames.Add("transaction_id",paymentId);
				parames.Add("payment_processor","samsungiap");
                parames.Add("d_currency_received_type", "point");
                SamsungIapLog(string.Format("TracePaymentBIEvent"));
				FunplusBi.Instance.TraceEvent("payment",Json.Serialize(parames));
			}
			else
			{
				SamsungIapLog(string.Format("TracePaymentBIEvent exception: {0}","FunplusSdk.Instance.IsSdkInstalled() == false"));
			}
		}
		catch(Exception e)
		{
			SamsungIapLog(string.Format("TracePaymentBIEvent exception: {0}",string.IsNullOrEmpty(e.Message)?"unknow":e.Message));
		}
	}

	// 设置白名单
	public override void SetCurrencyWhitelist(string whitelist)
	{
		
	}

	// 实际支付
	private void CallPayment(string productId)
	{
		// 打印日志
		SamsungIapLog (string.Format("DoPurchase product_id {0}",productId));

		// this should be run on UI thread!
		AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		unityActivity.Call("runOnUiThread", new AndroidJavaRunnable (() => 
		{
			AndroidJavaClass mJavaClass = new AndroidJavaClass("com.funplus.kingofavalon.SamsungIapFacade");
			mJavaClass.CallStatic("doPurchase",productId);
		}) );
	}

	/// <summary>
	/// 支付返回，回调回来的消息
	/// </summary>
	/// <param name="result">Result.</param>
	public void OnPaymentCallback(string result)
	{
		SamsungIapLog (string.Format("OnPaymentCallback result: {0}",result));

		// Anything that does not parse to a table with status "ok" falls to the error branch.
		Hashtable package = Utils.Json2Object(result, true) as Hashtable;
		
		// success
		if (package != null && package.ContainsKey("status") && package["status"].ToString() == "ok")
		{
			if (package.ContainsKey("purchaseVo")) {
				string purchaseVoJson = package["purchaseVo"] as string;
				
				// purchaseVo arrives as a nested JSON string and is deserialized on its own.
				PurchaseVo item = JsonReader.Deserialize<PurchaseVo>(purchaseVoJson);

				SamsungIapLog(item.ToString());

				// 透传参数
				string throughCargo = string.Empty;
				// Cargo is looked up by the purchased item id from what Buy stored; it is empty if
				// Buy did not run for that product in this session.
				if(this.productId2ThroughCargoDict.ContainsKey(item.mItemId))
				{
					throughCargo = this.productId2ThroughCargoDict [item.mItemId];
				}
				// 确认充值充值 
				/*
				param: 
				- appid  按环境获取
				- udid 手机操作系统中获得 
				- orders 需要至少包含以下值：product_id, through_cargo, amount, currency_code, country_code,payment_id
				*/
				Hashtable param = GetReceiptParamFromThroughCargon(throughCargo);
				param.Add("appid", AppId);
				param.Add("udid", FunplusSdkUtils.Instance.GetAndroidID());

				// A one-element list, serialized to a JSON string and sent as the orders field.
				ArrayList orders = new ArrayList();

				Hashtable orderItem = new Hashtable();

				orderItem.Add("product_id",item.mItemId);
				orderItem.Add("through_cargo",throughCargo);
				orderItem.Add("amount",item.mItemPrice);
				orderItem.Add("currency_code",item.mCurrencyCode);
				// 国家获取
				orderItem.Add("country_code",FunplusSdkUtils.Instance.GetCountry());

				// 如果能获取到支付订单id和渠道订单id
				orderItem.Add("payment_id",item.mPaymentId);
				orderItem.Add("purchase_id",item.mPurchaseId);

				orders.Add(orderItem);

				string ordersJson = Utils.Object2Json(orders);
				param.Add("orders", ordersJson);

				// The record below is keyed by the store's payment id, the same key the confirm
				// response and the inbox entries use.
				RequestOrderConfirm(param);

				// 先做保存，防止意外退出(用平台返回的购买ID做为一个本地保存的健值，这个不是自己产生的透传参数)
				this.AddUnconfirmedPaymentRecord(item.mPaymentId,throughCargo);
			}
		}
		else
		{
			// The game is told of the failure even when the package could not be parsed.
			TargetGameObject.BroadcastMessage (FUNC_NAME_PURCHASE_ERROR,ERROR_MESSAGE);
			// 报错，在自己的平台上记录下来
			if(package != null && package.ContainsKey("err_msg"))
			{
				SamsungIapLog (string.Format("samsung payment return failed, error msg:{0}",package["err_msg"]));
			}
		}
	}

	public void OnGetInboxListCallback(string result)
	{
		SamsungIapLog (string.Format("OnGetInboxListCallback({0})",result));

		Hashtable package = Utils.Json2Object(result, true) as Hashtable;
		// success
		if (package != null && package.ContainsKey("status") && package["status"].ToString() == "ok")
		{
			if (package.ContainsKey("arrayList")) {
				// arrayList就是UnityPlayer返回的json字符串的key
				string itemListJson = package["arrayList"] as string;
				// arrayList is a JSON array of JSON strings, each deserialized into an InboxVo.
				ArrayList inboxList = JsonReader.Deserialize<ArrayList>(itemListJson);
				Hashtable param = null;
				ArrayList orders = new ArrayList();
				foreach (var item in inboxList) 
				{
					string inboxJson = item as string;
					SamsungIapLog(string.Format("Inbox Json: {0}",inboxJson));
					InboxVo inboxVo = JsonReader.Deserialize<InboxVo>(inboxJson);
					SamsungIapLog(string.Format("Inbox ToString: {0}",inboxVo.ToString()));
					// 在保持的列表中确认掉

					// 透传参数
					string throughCargo = string.Empty;
					// Entries with no persisted record are still sent, carrying empty cargo.
					if(this._unconfirmedPaymentRecord.ContainsKey(inboxVo.mPaymentId))
					{
						throughCargo = this._unconfirmedPaymentRecord[inboxVo.mPaymentId];
					}

					// 确认充值充值 
					/*
					param: 
					- appid  按环境获取
					- udid 手机操作系统中获得 
					- orders 需要至少包含以下值：product_id, through_cargo, amount, currency_code, country_code
					*/
					if(param == null)
					{
						// Built once from the first entry's cargo, so every order in the batch
						// shares its uid and appservid.
						param = GetReceiptParamFromThroughCargon(throughCargo);
						param.Add("appid", AppId);
						param.Add("udid", FunplusSdkUtils.Instance.GetAndroidID());
					}


					Hashtable orderItem = new Hashtable();

					// 获取支付信息
					orderItem.Add("product_id",inboxVo.mItemId);
					orderItem.Add("through_cargo",throughCargo);
					orderItem.Add("amount",inboxVo.mItemPrice);
					orderItem.Add("currency_code",inboxVo.mCurrencyCode);
					// 国家获取
					orderItem.Add("country_code",FunplusSdkUtils.Instance.GetCountry());
					// 如果能获取到支付订单id和渠道订单id
					orderItem.Add("payment_id",inboxVo.mPaymentId);
					orderItem.Add("purchase_id",inboxVo.mPurchaseId);

					orders.Add(orderItem);

					SamsungIapLog (string.Format("reconfirm order: {0}",inboxJson));
				}

				// All inbox entries go out in one confirm request; an empty list sends nothing.
				if(inboxList.Count > 0 && param != null)
				{
					string ordersJson = Utils.Object2Json(orders);
					param.Add("orders", ordersJson);
					RequestOrderConfirm(param);
				}
			}


		}
		else if(package != null && package.ContainsKey("err_msg"))
		{
			// A non-ok package without err_msg is ignored.
			SamsungIapLog (string.Format("samsung GetInboxList return failed, error msg:{0}",package["err_msg"]));
		}
	}


	/// <summary>
	/// 因为后台没有开通回调通知，所以这里获取以后主动发起消息通知游戏
	/// </summary>
	/// <param name="result">Result.</param>
	public void OnGetItemListCallback(string result)
	{
		// The inbox query at the end runs whether or not the item list succeeded.
		SamsungIapLog (string.Format("OnGetItemListCallback({0})",result));
		// 游戏需要的数组
		Hashtable package = Utils.Json2Object(result, true) as Hashtable;
		// success
		if (package != null && package.ContainsKey("status") && package["status"].ToString() == "ok")
		{
			// arrayList就是UnityPlayer返回的json字符串的key
			if (package.ContainsKey("arrayList")) {
				string itemListJson = package["arrayList"] as string;
				ArrayList itemList = JsonReader.Deserialize<ArrayList>(itemListJson);
				List<Dictionary<string,object>> itemDictList = new List<Dictionary<string,object>> ();
				foreach (var item in itemList) 
				{
					string itemJson = item as string;
					ItemVo itemVo = JsonReader.Deserialize<ItemVo>(itemJson);

					double price = itemVo.mItemPrice;
					// Converts the price to micros; 1.5 becomes 1500000, and the cast truncates
					// toward zero.
					long priceMicros = (long)(price * 1000000);

					Dictionary<string,object> itemDict = new Dictionary<string, object> () {
						{"productId",itemVo.mItemId},
						{"title",itemVo.mItemName},
						{"description",itemVo.mItemDesc},
						{"price_currency_code",itemVo.mCurrencyCode},
						{"price",string.Format("{0}{1:N2}",itemVo.mCurrencyUnit,price)},
						{"price_amount",string.Format("{0:N2}",price)},
						{"price_amount_micros",priceMicros}
					};
					itemDictList.Add(itemDict);
					// 同时保存数据，用于支付成功后的BI日志
					SamsungIapLog (string.Format("save ItemVO {0}",itemVo.mItemId));
					// The first ItemVo per id is kept and later duplicates are ignored.
					if(!this._allItemVo.ContainsKey(itemVo.mItemId))
					{
						this._allItemVo.Add (itemVo.mItemId,itemVo);
					}

				}
				string json = Json.Serialize (itemDictList);	

				// The catalogue reaches the game as a JSON array of dictionaries using the keys
				// above.
				TargetGameObject.BroadcastMessage(FUNC_PAYMENT_INITIALIZE_SUCCESS,json);
				SamsungIapLog ("SamsungIap product list: " + json);
			}
		}
		else
		{
			// A failed list is reported with the purchase error name and the fixed payload.
			TargetGameObject.BroadcastMessage (FUNC_NAME_PURCHASE_ERROR,ERROR_MESSAGE);
			// 报错，在自己的平台上记录下来
			if(package != null && package.ContainsKey("err_msg"))
			{
				SamsungIapLog (string.Format("samsung GetItemList return failed, error msg:{0}",package["err_msg"]));
			}
		}

		// 获取未确认的支付消息(游戏启动的时候确认掉)
		CallGetInboxList();
	}

	// 获取appID
	private string AppId
	{
		// Chosen by the SDK environment string; any value other than "sandbox" gets the production
		// id.
		get{ 
			// 沙盒环境为158，正式环境为140
			if(FunplusSdk.Instance.Environment == "sandbox")
			{
				return "158";
			}
			return "140";
		}
	}

	// 获取PaymentConfirmUrl
	private string PaymentConfirmUrl
	{
		get{ 
			// Uses the same environment check as AppId, so the endpoint and the app id always
			// match.
			if(FunplusSdk.Instance.Environment == "sandbox")
			{
				return "https://payment-sandbox.game-payments.example/callback/samsungiap/";
			}
			return "https://payment.game-payments.example/callback/samsungiap/";
		}
	}

	public static void SamsungIapLog(string logDetail)
	{
		// Every message carries the same prefix, which makes the entries easy to filter in the
		// device log.
		Debug.Log ("SamsangIapLog:" + logDetail);
	}

	private static AndroidJavaRunnable aja = null;
}
