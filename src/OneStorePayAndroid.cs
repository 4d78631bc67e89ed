/*
 * Exposes OneStore purchasing through the BasePaymentWrapper interface as a lazily created
 * singleton. Its constructor spawns a persistent GameObject carrying OneStoreIapHelper.
 * StartHelper first broadcasts a provisional product list, built from local config files or, when
 * those yield nothing, from a built-in price table. It then has the helper confirm pending orders
 * and fetch real product info, whose reply is broadcast again. Buy fills the request table the
 * helper posts to get a tid. All results reach the game by BroadcastMessage on the object named
 * through SetGameObject, which must be set before StartHelper.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ixnelix.Abstract;
using Pathfinding.Serialization.JsonFx;

public class OneStorePayAndroid : BasePaymentWrapper {
	private OneStoreIapHelper iapHelper;
	private static OneStorePayAndroid _instance;
	private static readonly object locker = new object();
	

	private string _targetGameObjectName = null;
	private GameObject _targetGameObject = null;

	public string NoProductListErrorMessage = string.Empty;

	public OneStorePayAndroid()
	{
		InitOneStoreObjects();
	}

	/// <summary>
	/// The first access builds the helper GameObject, so it must happen on Unity's main thread.
	/// </summary>
	public static OneStorePayAndroid Instance
	{
		get
		{
			if (_instance == null) 
			{
				lock(locker)
				{
					_instance = new OneStorePayAndroid();
				}
			}
			
			return _instance;
		}
	}

	public override bool GetSubsRenewing(string productId)
	{
		return false;
	}

	public override bool CanCheckSubs()
	{
		return false;
	}

	private void InitOneStoreObjects(){
		GameObject gameObject = new GameObject ("OneStoreIapHelper");
		GameObject.DontDestroyOnLoad (gameObject);
		iapHelper = gameObject.AddComponent<OneStoreIapHelper> ();
	}

	public GameObject TargetGameObject {
		get 
		{
			// Uses Unity's object null check, so the object is looked up again by name if the
			// cached one was destroyed.
			if (!_targetGameObject) 
			{
				_targetGameObject = GameObject.Find (_targetGameObjectName);
			}
			return _targetGameObject;
		}
	}

	public override void SetGameObject(string gameObjectName) 
	{
		_targetGameObjectName = gameObjectName;
	}

	public override bool CanMakePurchases() {
		return true;
	}

	public override void StartHelper() {
		OneStoreLog (string.Format("StartHelper"));
		// The config list counts as built only when it held at least one priced product. Otherwise
		// the built-in table is broadcast as well.
		if (!BuildProductListFromConfigFiles ()) {
			BuildProductListFromCode ();
		}
		// Request purchase confirm, in case may be some missing confirmed orders.
		iapHelper.RequestOrderConfirm();
		// Query ProductList from OneStore
		iapHelper.RequestProductInfo();
	}

	void BuildProductListFromCode()
	{
		OneStoreLog ("BuildProductListFromCode");
		List<Dictionary<string,object>> plist = new List<Dictionary<string, object>> ();
		// Prices are in won per product id. For example, 5500 gives "₩5,500" and 5,500,000,000
		// micros.
		Dictionary<string, double> productMap = new Dictionary<string, double>() {
			{ "0910070403", 1200 },
			{ "0910070404", 5500 },
			{ "0910070405", 12000 },
			{ "0910070406", 24000 },
			{ "0910070407", 59000 },
			{ "0910070408", 120000 }, 
			{ "0910070409", 5500 },
			{ "0910070410", 12000 },
			{ "0910070411", 24000 },
			{ "0910080686", 5500 },
			{ "0910080687", 12000 },
			{ "0910080688", 24000 }
		};
		
		foreach (var keyvalue in productMap) {
			
			Dictionary<string, object> pdata = new Dictionary<string, object>() {
				{"productId", keyvalue.Key},
				{"title", string.Empty},
				{"description", string.Empty},
				{"price_currency_code", "₩"},
				{"price", string.Format("₩{0:N0}", keyvalue.Value)},
				{"price_amount", string.Format("{0:N0}", keyvalue.Value)}, //raw ksp
				{"price_amount_micros", (long)( 1000000l * keyvalue.Value)}  // raw ksp * 1000000
			};
			plist.Add (pdata);
		}

		string s = HSMiniJSON.Json.Serialize(plist);
		TargetGameObject.BroadcastMessage(OneStoreIapHelper.FUNC_PAYMENT_INITIALIZE_SUCCESS, s);						
		OneStoreLog("onestore product list: " + s );
	}

	bool BuildProductListFromConfigFiles()
	{
		OneStoreLog ("BuildProductListFromConfigFiles");
		// Both files must exist. A platform entry without a default price is logged and left out.
		if (File.Exists (NetApi.inst.BuildLocalPath ("iap_platform.json")) &&
			File.Exists (NetApi.inst.BuildLocalPath ("iap_price_default.json"))) {

			List<Dictionary<string,object>> plist = new List<Dictionary<string, object>> ();
			List<IAPPlatformInfo> allIapPlatformInfo = ConfigManager.inst.DB_IAPPlatform.GetAll ("onestore");
			OneStoreLog("allIapPlatformInfo size: "+allIapPlatformInfo.Count);
			foreach (IAPPlatformInfo info in allIapPlatformInfo) {
				
				ConfigIAPFakePriceInfo priceInfo = ConfigManager.inst.DB_IAPPrice.Get(info.pay_id);
				if (priceInfo == null) {
					OneStoreLog (string.Format("cannot find product default price : {0}", info.pay_id));
					continue;
				}
				double d = priceInfo.krw; 
				long amountMicros = (long)( d * 1000000l);
				Dictionary<string, object> pdata = new Dictionary<string, object>() {
					{"productId", info.product_id} ,
					{"title", string.Empty},
					{"description", string.Empty},
					{"price_currency_code", "₩"},
					{"price", string.Format("₩{0:N0}", (int)d)},
					{"price_amount", string.Format("{0:N0}", (int)d)}, //raw ksp
					{"price_amount_micros", amountMicros}
				};
				OneStoreLog(string.Format("Add product data, curreny_code {0}, price {1}", 
					pdata["price_currency_code"].ToString(), 
					pdata["price"].ToString()));
				
				plist.Add (pdata);
			}

			string s = HSMiniJSON.Json.Serialize(plist);
			TargetGameObject.BroadcastMessage(OneStoreIapHelper.FUNC_PAYMENT_INITIALIZE_SUCCESS, s);						
			OneStoreLog("onestore product list: " + s );
			return plist.Count > 0;
		}
		return false;
	}

	public override void Buy(string productId, string throughCargo) {
		D.error ("have not implement");
	}
	
	public override void Buy(string productId, string serverId, string throughCargo) {
		OneStoreLog (string.Format ("Buy {0} {1} {2}", productId, serverId, throughCargo));

		Hashtable param = new Hashtable ();

		// OnInitTidCallback reads product_id and through_cargo back from this table, so the
		// purchase stops if either is missing.
		param["through_cargo"] = throughCargo;
		param["appid"] = AppId;
		param["appservid"] = serverId;
		param["product_id"] = productId;
		param["uid"] = AccountManager.Instance.IxnelixID;

		param["vcurrency_key"] = "point";

		iapHelper.RequestInitTid (productId, param);
	}
		
	public override void SetCurrencyWhitelist (string whitelist)
	{
		// We do not need this now
	}

	private string AppId {
		get {
			// Same switch as the helper's URLs: only "sandbox" selects the sandbox id.
			if (Ixnelix.IxnelixSdk.Instance.Environment == "sandbox") {
				return "YOUR_SANDBOX_APP_ID";
			} else {
				return "YOUR_APP_ID";
			}
		}
	}

	public static void OneStoreLog(string logDetail)
	{
		UnityEngine.Debug.Log("OneStoreLog:" + logDetail);
	}	

}
