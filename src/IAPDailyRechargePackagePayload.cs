/*
 * Keeps the client-side state of the daily recharge packages: the package list fetched from the
 * server, today's purchase status, and the purchase flow. IAPDailyRechargePackage and
 * IAPDialyRechargePackageState turn server hashtables into typed fields. The singleton payload
 * owns one package list and one state object, and the popup reads both. RequestServerData feeds
 * Decode, which rebuilds and sorts the list and raises onPackageDataReady; RequestPurchaseState
 * feeds ParsePurchaseState. A purchase runs through BuyProduct; afterwards a failure callback, a
 * payment_success push or a 60-second timer refreshes the status and fires the stored finish
 * callback at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IAPDailyRechargePackage
{
    private const string GOOGLE_CHANEL = "google";
    public int internalID;
    public string id;
    public int type;
    public string pay_id;
    public long discount;
    public int start_time;
    public int end_time;
    public string reward_group_id;
    public string sub_reward_group_id;
    public IAPDailyPackageRewardsInfo rewards;
    public IAPDailyPackageRewardsInfo sub_rewards;

    /// <summary>
    /// Looks up the store product id for the running platform from the pay_id mapping. When this
    /// platform and pay_id have no mapping, it yields an empty string rather than null.
    /// </summary>
    public string productId
    {
        get
        {
            IAPPlatformInfo info = ConfigManager.inst.DB_IAPPlatform.Get(Application.platform, pay_id);
            if (info != null)
            {
                return info.product_id;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Copies the plain fields through UpdateData, then builds the typed reward objects. Rewards
    /// arrive as nested hashtables, so they are serialized back to JSON and read again as
    /// IAPDailyPackageRewardsInfo. ResortRewards then applies the id list that carries their order.
    /// </summary>
    public void Decode(Hashtable data)
    {
        DB.DatabaseTools.UpdateData(data, "id", ref id);
        DB.DatabaseTools.UpdateData(data, "Internal_ID", ref internalID);
        DB.DatabaseTools.UpdateData(data, "type", ref type);
        DB.DatabaseTools.UpdateData(data, "pay_id", ref pay_id);
        DB.DatabaseTools.UpdateData(data, "start_time", ref start_time);
        DB.DatabaseTools.UpdateData(data, "end_time", ref end_time);
        DB.DatabaseTools.UpdateData(data, "discount", ref discount);
        DB.DatabaseTools.UpdateData(data, "reward_group_id", ref reward_group_id);
        DB.DatabaseTools.UpdateData(data, "sub_reward_group_id", ref sub_reward_group_id);

        if (data.ContainsKey("rewards"))
        {
            string rewardJson = Utils.Object2Json(data["rewards"]);
            rewards = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<IAPDailyPackageRewardsInfo>(rewardJson);
            ResortRewards(data, rewards, "reward_ids");
        }
        // Sub rewards are decoded only on the google channel, on iPhone and in the editors;
        // elsewhere sub_rewards stays null. The popup checks the same condition before it shows or
        // collects them.
        if (CustomDefine.GetChannel() == GOOGLE_CHANEL || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (data.ContainsKey("sub_rewards"))
            {
                string subRewardJson = Utils.Object2Json(data["sub_rewards"]);
                sub_rewards = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<IAPDailyPackageRewardsInfo>(subRewardJson);
                ResortRewards(data, sub_rewards, "sub_reward_ids");
            }
        }
	}
    /// <summary>
    /// Replaces info.Rewards with a new dictionary filled in the order of the ids listed under key.
    /// For example, rewards {a:5, b:2, c:1} with list [c, a] give {c:1, a:5}. Listed ids with no
    /// reward are skipped and rewards not in the list are dropped. A repeated id would make
    /// Dictionary.Add throw. If the key is absent, the rewards stay as decoded.
    /// </summary>
    private void ResortRewards(Hashtable data, IAPDailyPackageRewardsInfo info, string key)
    {
        if (data.ContainsKey(key))
        {
            ArrayList indexArray = data[key] as ArrayList;
            Dictionary<string, int> sortRewards = new Dictionary<string, int>();
            for (int i = 0; i < indexArray.Count; i++)
            {
                if (info.Rewards.ContainsKey(indexArray[i].ToString()))
                {
                    sortRewards.Add(indexArray[i].ToString(), info.Rewards[indexArray[i].ToString()]);
                }
            }
            info.Rewards = null;
            info.Rewards = sortRewards;
        }
    }
}

/// <summary>
/// Today's purchase status. all is the server's flag for every package being bought. bought holds
/// package ids, which are matched against IAPDailyRechargePackage.internalID by parsing their
/// string form.
/// </summary>
public class IAPDialyRechargePackageState
{
    public bool all;
    /// <summary>
    /// purchased packages
    /// </summary>
    public ArrayList bought;

    /// <summary>
    /// Keys missing from data leave the current values unchanged, so bought stays null unless the
    /// server sends it.
    /// </summary>
    public void Decode(Hashtable data)
    {
        DB.DatabaseTools.UpdateData(data, "all", ref all);
        if (data.Contains("bought"))
        {
            bought = data["bought"] as ArrayList;
        }
    }
}

public class IAPDailyRechargePackagePayload {

    private static IAPDailyRechargePackagePayload m_Instance;
    private List<IAPDailyRechargePackage> m_DailyPackages = new List<IAPDailyRechargePackage>();
    public List<int> popupIDs = new List<int>();
    private IAPDialyRechargePackageState m_purchasedPackageState;
    /// <summary>
    /// Package chosen in the popup. After a payment_success push, it is checked against the
    /// refreshed bought list before onPackagePurchased is raised.
    /// </summary>
    private IAPDailyRechargePackage m_cachedPurchasedPackage;
    /// <summary>
    /// Starts true, so the feature counts as off until ParsePurchaseState sees a reply without a
    /// ret key.
    /// </summary>
    private bool m_isSwitchOff = true;
    /// <summary>
    /// Server time at which today's packages expire, which the popup reads to decide whether to
    /// refetch. Stays 0 until a reply carries expires.
    /// </summary>
    private int m_expires;
    private bool m_hasRequested = false;
    /// <summary>
    /// Set by the popup before a purchase. OnPushPaymentSuccess reacts only while it is true and
    /// then resets it, so pushes for other purchases are ignored.
    /// </summary>
    private bool m_buyThroughDailyPackage = false;
    /// <summary>
    /// Timer started by BuyProduct that refreshes the status after 60 seconds; StopCoroutine
    /// cancels it.
    /// </summary>
    private Coroutine m_Coroutine;
    /// <summary>
    /// Finish callback passed to BuyProduct; PublishPurchaseFinished invokes and clears it.
    /// </summary>
    private Action OnPurchaseFinished;

    public event Action onPackageDataReady;
    public event Action onPackagePurchased;

    public static IAPDailyRechargePackagePayload Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new IAPDailyRechargePackagePayload();
            }
            return m_Instance;
        }
    }

    public bool IsSwitchOff
    {
        get { return m_isSwitchOff; }
    }

    public int Expire
    {
        get { return m_expires; }
    }

    public bool HasRequested 
    { 
        get { return m_hasRequested; }
        set { m_hasRequested = value;}
    }

    public bool BuyThroughDailyPackage 
    { 
        get { return m_buyThroughDailyPackage; }
        set { m_buyThroughDailyPackage = value;}
    }

    public IAPDialyRechargePackageState PurchasedPackageState { get { return m_purchasedPackageState; } }
    public IAPDailyRechargePackage CachedPurchasedPackage 
    { 
        get { return m_cachedPurchasedPackage;} 
        set { m_cachedPurchasedPackage = value;}
    }

    /// <summary>
    /// Fetches the purchase status with the loader and subscribes to payment_success pushes;
    /// Dispose removes that subscription.
    /// </summary>
    public void Initialize()
    {
        RequestPurchaseState(null, true);
        MessageHub.inst.GetPortByAction("payment_success").AddEvent(OnPushPaymentSuccess);
    }

    public void Dispose()
    {
        MessageHub.inst.GetPortByAction("payment_success").RemoveEvent(OnPushPaymentSuccess);
    }

    /// <summary>
    /// Handles the server push after a successful payment. The status is refetched first, so
    /// IsActuallyBought checks the new bought list. Then the finish callback fires, and
    /// onPackagePurchased fires only if the cached package appears in that list.
    /// </summary>
    private void OnPushPaymentSuccess(object result)
    {
        if (m_buyThroughDailyPackage)
        {
            m_buyThroughDailyPackage = false;
            RequestPurchaseState((bool ret, object data) => {
                PublishPurchaseFinished();
                if (IsActuallyBought(m_cachedPurchasedPackage))
                {
                    if (onPackagePurchased != null)
                    {
                        onPackagePurchased();
                    }
                }
            }, true);
        }
    }

    /// <summary>
    /// Linear scan of the bought ids. Returns false when the package, the state or its bought list
    /// is null.
    /// </summary>
    private bool IsActuallyBought(IAPDailyRechargePackage package)
    {
        bool isBought = false;
        if (package != null && m_purchasedPackageState != null && m_purchasedPackageState.bought != null)
        {
            for (int i = 0; i < m_purchasedPackageState.bought.Count; i++)
            {
                if (int.Parse(m_purchasedPackageState.bought[i].ToString()) == package.internalID)
                {
                    isBought = true;
                    break;
                }
            }
        }
        return isBought;
    }

    /// <summary>
    /// Invokes and clears the finish callback. Whichever of the failure, push or timeout paths gets
    /// here first fires it, and later calls do nothing.
    /// </summary>
    private void PublishPurchaseFinished()
    {
        if (OnPurchaseFinished != null)
        {
            OnPurchaseFinished();
            OnPurchaseFinished = null;
        }
    }

    /// <summary>
    /// Only failure is handled here: the status is refetched, the blocker is hidden and the timeout
    /// is cancelled. Success is left to the payment_success push.
    /// </summary>
    private void OnPurchaseCallback(bool success)
    {
        if (!success)
        {
            RequestPurchaseState((bool ret, object data) =>{
                PublishPurchaseFinished();
            }, false);
            UIManager.inst.HideManualBlocker();
            StopCoroutine();
        }
    }

    private void StopCoroutine()
    {
        if (m_Coroutine != null)
        {
            Utils.StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
    }

    public void Decode(object orgData)
    {
        // The list is cleared first, so a null reply or one without packages leaves it empty.
        m_DailyPackages.Clear();
        Hashtable hashData = orgData as Hashtable;
        if(hashData == null)
        {
            return;
        }
        if (hashData.Contains("expires"))
        {
            m_expires = int.Parse(hashData["expires"].ToString());
        }
        if (hashData.Contains("packages"))
        {
            Hashtable packagesArray = hashData["packages"] as Hashtable;
            if(packagesArray == null)
            {
                return;
            }

            ArrayList listArray = new ArrayList();
            // packages is a hashtable keyed by string whose values are the package tables. Its
            // enumeration order has no meaning, which is why the list is sorted by type
            // afterwards.
            foreach (string key in packagesArray.Keys)
            {
                listArray.Add(packagesArray[key]);
            }
            // An empty packages table returns here, so onPackageDataReady fires only when it has
            // at least one entry.
            if (listArray != null && listArray.Count == 0)
            {
                return;
            }
            else
            {
                for (int i = 0; i < listArray.Count; i++)
                {
                    IAPDailyRechargePackage package = new IAPDailyRechargePackage();
                    // Entries that are not hashtables are skipped without error.
                    Hashtable sceneInfo = listArray[i] as Hashtable;
                    if (sceneInfo != null)
                    {
                        package.Decode(sceneInfo);
                        m_DailyPackages.Add(package);
                    }
                }
                // For example, types 3, 1, 2 become 1, 2, 3. The popup relies on this order
                // matching its buttons.
                m_DailyPackages.Sort(Compare);
                if (onPackageDataReady != null)
                {
                    onPackageDataReady();
                }
            }
        }
    }

    /// <summary>
    /// A ret key with a null value turns the switch off, and a reply without ret turns it on. A
    /// non-null ret leaves the switch as it was. A fresh state object is decoded only while the
    /// switch is on; otherwise the previous state is kept.
    /// </summary>
    public void ParsePurchaseState(object orgData)
    {
        Hashtable hashData = orgData as Hashtable;
        if (hashData == null)
        {
            return;
        }
        if (hashData.ContainsKey("ret"))
        {
            //switch is off
            if (hashData["ret"] == null)
            {
                m_isSwitchOff = true;
            }
        }
        else
        {
            m_isSwitchOff = false;
        }

        if (!m_isSwitchOff)
        {
            m_purchasedPackageState = null;
            m_purchasedPackageState = new IAPDialyRechargePackageState();
            m_purchasedPackageState.Decode(hashData);
        }
    }

    /// <summary>
    /// Reports the server's all flag, or false before any state has been parsed.
    /// </summary>
    public bool AreAllPackagesPurchased()
    {
        bool isAllPackagesPurchased = false;
        if (m_purchasedPackageState != null)
        {
            if (m_purchasedPackageState.all)
            {
                isAllPackagesPurchased = true;
            }
            else
            {
                isAllPackagesPurchased = false;
            }
        }
        return isAllPackagesPurchased;
    }

    /// <summary>
    /// Math.Sign reduces the type difference to -1, 0 or 1; for example, types 1 and 3 give -1.
    /// List.Sort is not stable, so packages with equal type have no fixed order.
    /// </summary>
    private int Compare(IAPDailyRechargePackage x, IAPDailyRechargePackage y)
    {
        return Math.Sign(x.type - y.type);
    }

    /// <summary>
    /// Returns a new list holding the same package objects. Callers can reorder or clear it without
    /// touching m_DailyPackages, but changes to a package are shared.
    /// </summary>
    public List<IAPDailyRechargePackage> GetDailyRechargePackages()
    {
        List<IAPDailyRechargePackage> orderPackages = new List<IAPDailyRechargePackage>();
        for (int i = 0; i < m_DailyPackages.Count; i++)
        {
            orderPackages.Add(m_DailyPackages[i]);
        }
        return orderPackages;
    }

    /// <summary>
    /// In the editor no payment is made: the status is refetched, and once it returns, the finish
    /// callback and onPackagePurchased fire. On device the manual blocker is shown and the payment
    /// starts with OnPurchaseCallback. A fresh 60-second timer then refreshes the status and hides
    /// the blocker if no other path has finished first.
    /// </summary>
    public void BuyProduct(string productId, string packageId, string groupId, Action finish = null)
    {
        OnPurchaseFinished = finish;
        if (Application.isEditor)
        {
            RequestPurchaseState((bool ret, object data) => {
                PublishPurchaseFinished();
                if (onPackagePurchased != null)
                {
                    onPackagePurchased();
                }
            });
        }
        else
        {
            UIManager.inst.ShowManualBlocker();
            PaymentManager.Instance.BuyProduct(productId, packageId, groupId, string.Empty, OnPurchaseCallback);
            // Cancels any timer from an earlier purchase, so only one timeout is pending.
            StopCoroutine();
            m_Coroutine = Utils.ExecuteInSecs(60f, () =>
            {
                RequestPurchaseState((bool ret, object data) => {
                    PublishPurchaseFinished();
                    UIManager.inst.HideManualBlocker();
                    StopCoroutine();
                });
            });
        }
    }

    /// <summary>
    /// loader chooses SendLoader over SendRequest. Decode runs only on success, while the callback
    /// always receives the result flag and raw data.
    /// </summary>
    public void RequestServerData(System.Action<bool, object> callback, bool loader = false)
    {
        if (loader)
        {
            MessageHub.inst.GetPortByAction("DailyPackage:getDailyPackages").SendLoader(null, delegate (bool ret, object data)
            {
                if (ret)
                {
                    Decode(data);
                }
                if (callback != null)
                {
                    callback(ret, data);
                }
            }, false, false);
        }
        else
        {
            MessageHub.inst.GetPortByAction("DailyPackage:getDailyPackages").SendRequest(null, delegate (bool ret, object data)
            {
                if (ret)
                {
                    Decode(data);
                }
                if (callback != null)
                {
                    callback(ret, data);
                }
            }, true);
        }
    }

    /// <summary>
    /// Same pattern as RequestServerData, but against the status endpoint, with ParsePurchaseState
    /// on success.
    /// </summary>
    public void RequestPurchaseState(System.Action<bool, object> callback, bool loader = false)
    {
        if (loader)
        {
            MessageHub.inst.GetPortByAction("DailyPackage:getStatusOfToday").SendLoader(null, delegate (bool ret, object data)
            {
                if (ret)
                {
                    ParsePurchaseState(data);
                }
                if (callback != null)
                {
                    callback(ret, data);
                }
            }, false, false);
        }
        else
        {
            MessageHub.inst.GetPortByAction("DailyPackage:getStatusOfToday").SendRequest(null, delegate (bool ret, object data)
            {
                if (ret)
                {
                    ParsePurchaseState(data);
                }
                if (callback != null)
                {
                    callback(ret, data);
                }
            }, true);
        }
    }
}
