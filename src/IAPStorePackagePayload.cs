/*
 * Keeps the client's store package list in a lazily created singleton, refreshed from the
 * Player:getIapPackage request and decoded into m_Packages in priority order. Initialize does the
 * first fetch through the loader path and listens for the payment_success and anniversary_package
 * pushes; Dispose removes those listeners and clears subscribers. BuyProduct asks the server to
 * validate and create an order, hands the purchase to PaymentManager and arms a one-second timer
 * that refetches data. The stored OnPurchaseFinished callback is invoked and cleared by the first
 * path reaching PublishPurchaseFinished: push, timer, failed purchase callback or the editor
 * shortcut.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using DB;
using I2.Loc;
using UI;

public class IAPStorePackagePayload
{
    private static IAPStorePackagePayload m_Instance = null;

    /// <summary>
    /// Rebuilt from scratch on every Decode and sorted by Compare; callers filter it through
    /// CanPurchase.
    /// </summary>
    private List<IAPStorePackage> m_Packages = new List<IAPStorePackage>();
    /// <summary>
    /// Pending one-second fallback timer from a purchase. At most one is kept; StopCoroutine
    /// cancels and clears it.
    /// </summary>
    private Coroutine m_Coroutine;
    /// <summary>
    /// Holds a single completion callback. A new BuyProduct or BuySpecialProduct overwrites one
    /// that has not fired yet.
    /// </summary>
    private Action OnPurchaseFinished;
    private int _policy;
    private IAPStorePackage _recommendedPackage;
    private string _showBtn = "1";
    /// <summary>
    /// Unlike show_btn, this keeps its previous value when a later payload has no top7.
    /// </summary>
    private string _topSeven = string.Empty;

    public event Action<object> OnPurchaseSucceed;
    public event Action OnPackageDataChanged;

    public int Policy
    {
        get { return _policy; }
    }


    public string TopSeven
    {
        get { return _topSeven; }
    }

    public IAPStorePackage RecommendedPackage
    {
        get { return _recommendedPackage; }

        set
        {
            _recommendedPackage = value;
        }
    }

    /// <summary>
    /// Created on first access. Nothing here sets m_Instance back to null, so after Dispose the
    /// same object is returned again.
    /// </summary>
    public static IAPStorePackagePayload Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new IAPStorePackagePayload();

            return m_Instance;
        }
    }

    public void Initialize()
    {
        RequestServerData(null, true);
        // Both pushes count as a finished payment and go to the same handler.
        MessageHub.inst.GetPortByAction("payment_success").AddEvent(OnPushPaymentSuccess);
        MessageHub.inst.GetPortByAction("anniversary_package").AddEvent(OnPushPaymentSuccess);
    }

    public void Dispose()
    {
        MessageHub.inst.GetPortByAction("payment_success").RemoveEvent(OnPushPaymentSuccess);
        MessageHub.inst.GetPortByAction("anniversary_package").RemoveEvent(OnPushPaymentSuccess);

        // Clearing both events drops every subscriber, so listeners must subscribe again after a
        // later Initialize.
        OnPurchaseSucceed = null;
        OnPackageDataChanged = null;
        _recommendedPackage = null;
    }

    /// <summary>
    /// Raises OnPurchaseSucceed with the push payload, then refetches package data. After that
    /// reply, whether it succeeded or not, it fires the completion callback, hides the blocker and
    /// cancels the timer.
    /// </summary>
    private void OnPushPaymentSuccess(object result)
    {
        if (OnPurchaseSucceed != null)
        {
            OnPurchaseSucceed(result);
        }

        RequestServerData(delegate (bool a, object b)
        {
            PublishPurchaseFinished();
            UIManager.inst.HideManualBlocker();
            StopCoroutine();
        });
    }

    /// <summary>
    /// The list is cleared before the input is checked. A payload that is not a Hashtable leaves no
    /// packages and raises no event. A payload without a content array still updates show_btn and
    /// iap_policy, but also returns before OnPackageDataChanged.
    /// </summary>
    public void Decode(object orgData)
    {
        m_Packages.Clear();

        Hashtable data = orgData as Hashtable;
        if (data == null)
            return;

        if(data.Contains("show_btn"))
        {
            _showBtn = data["show_btn"].ToString();
        }
        else
        {
            _showBtn = "1";
        }

        DatabaseTools.UpdateData(data, "iap_policy", ref _policy);

        ArrayList contents = null;
        if (data.Contains("content"))
            contents = data["content"] as ArrayList;

        if (contents == null)
            return;

        for (int i = 0; i < contents.Count; i++)
        {
            Hashtable packageOrgData = contents[i] as Hashtable;
            IAPStorePackage package = new IAPStorePackage();
            package.Decode(packageOrgData);
            m_Packages.Add(package);
        }

        m_Packages.Sort(Compare);

        if (data.Contains("lucky"))
        {
            MarksmanPayload.Instance.Decode(data["lucky"] as Hashtable);
        }

        if(data.Contains("top7"))
        {
            _topSeven = data["top7"].ToString();
        }

        if (OnPackageDataChanged != null)
            OnPackageDataChanged();
    }

    public void PushPackageDataChanged()
    {
        if (OnPackageDataChanged != null)
            OnPackageDataChanged();
    }

    /// <summary>
    /// Sorts by CalculatePriority, highest first. On a tie, group type 5 sorts by ascending price
    /// and other types by descending paymentLevel. Example: priorities 3 for x and 7 for y give
    /// Sign(7 - 3) = 1, so y comes first.
    /// </summary>
    private static int Compare(IAPStorePackage x, IAPStorePackage y)
    {
        if (x.CalculatePriority(x.group.type) == y.CalculatePriority(y.group.type))
        {
            if (x.group.type == 5)
            {
                return Math.Sign(x.priceInfo.price - y.priceInfo.price);
            }
            else
            {
                return Math.Sign(y.paymentLevel - x.paymentLevel); 
            }
        }
        else
            return Math.Sign(y.CalculatePriority(y.group.type) - x.CalculatePriority(x.group.type));
    }

    /// <summary>
    /// Returns a new list in sorted order with only packages whose CanPurchase is true. The list is
    /// empty if none qualify.
    /// </summary>
    public List<IAPStorePackage> GetAvailablePackages()
    {
        List<IAPStorePackage> packages = new List<IAPStorePackage>();
        for (int i = 0; i < m_Packages.Count; i++)
        {
            if (!m_Packages[i].CanPurchase) 
                continue;

            packages.Add(m_Packages[i]);
        }

        return packages;
    }

    /// <summary>
    /// Returns the highest-ranked purchasable package in sorted order, or null.
    /// </summary>
    public IAPStorePackage GetFirstAvailablePackage()
    {
        for (int i = 0; i < m_Packages.Count; i++)
        {
            if (m_Packages[i].CanPurchase)
                return m_Packages[i];
        }
        return null;
    }

    public string GetShowBtnState()
    {
        return _showBtn;
    }

    /// <summary>
    /// The platform purchase starts only when the validation reply succeeds and can_buy is 1. If
    /// the request fails, nothing else runs and finish is not called.
    /// </summary>
    public void BuyProduct(string productId, string packageId, string groupId, Action finish = null)
    {
        OnPurchaseFinished = finish;

        Hashtable hashData = new Hashtable();
        hashData["package_id"] = packageId;
        hashData["group_id"] = groupId;

        MessageHub.inst.GetPortByAction("player:validateAndCreateOrder").SendRequest(hashData,
            delegate(bool ret, object data)
            {
                if (ret)
                {
                    Hashtable resData = data as Hashtable;
                    int canBuy = 0;
                    DatabaseTools.UpdateData(resData, "can_buy", ref canBuy);
                    if (canBuy == 1)
                    {
                        string orderId = string.Empty;
                        DatabaseTools.UpdateData(resData, "order_id", ref orderId);
                        // No store purchase is made in the editor: data is refetched and the
                        // callback fired directly.
                        if (Application.isEditor)
                        {
                            RequestServerData(delegate (bool a, object b)
                            {
                                PublishPurchaseFinished();
                            });
                        }
                        else
                        {
                            // The blocker stays up until a failed purchase callback, the push
                            // handler or the timer's refetch hides it.
                            UIManager.inst.ShowManualBlocker();
                            PaymentManager.Instance.BuyProduct(productId, packageId, groupId, orderId, OnPurchaseCallback);
                            // Any earlier timer is cancelled before a new one is stored, so only
                            // one fallback refetch is pending.
                            StopCoroutine();
                            // After one second the data is refetched whatever the purchase
                            // outcome. Of this path and the push, the first to call
                            // PublishPurchaseFinished fires the callback; the other finds it null.
                            m_Coroutine = Utils.ExecuteInSecs(1f, delegate
                            {
                                RequestServerData(delegate (bool a, object b)
                                {
                                    PublishPurchaseFinished();
                                    UIManager.inst.HideManualBlocker();
                                    StopCoroutine();
                                });
                            });
                        }
                    }
                    else
                    {
                        // When can_buy is not 1, a sold-out toast is shown, data is refetched, and
                        // then the callback fires.
                        UIManager.inst.toast.Show(Utils.XLAT("iap_package_1_year_celebration_sold_out_notice"), null, 4f, false);
                        RequestServerData(delegate (bool a, object b)
                        {
                            PublishPurchaseFinished();
                        });
                    }
                }
            }, true);
    }

    /// <summary>
    /// Follows the same blocker and timer flow as BuyProduct, but without server order validation
    /// and without refetching package data when the timer fires.
    /// </summary>
    public void BuySpecialProduct(int iapId, string productId, string packageName, string groupName, Action finish = null)
    {
        OnPurchaseFinished = finish;

        if (Application.isEditor)
        {
            PublishPurchaseFinished();
        }
        else
        {
            UIManager.inst.ShowManualBlocker();
            PaymentManager.Instance.BuyIapProduct(productId, iapId.ToString(), packageName, groupName, OnPurchaseCallback);
            StopCoroutine();
            m_Coroutine = Utils.ExecuteInSecs(1f, delegate
            {
                PublishPurchaseFinished();
                UIManager.inst.HideManualBlocker();
                StopCoroutine();
            });
        }
    }

    private void PublishPurchaseFinished()
    {
        if(OnPurchaseFinished != null)
        {
            OnPurchaseFinished();
            OnPurchaseFinished = null;
        }
    }

    /// <summary>
    /// Only failure is handled here; a successful purchase waits for the push or the one-second
    /// timer.
    /// </summary>
    void OnPurchaseCallback(bool success)
    {
        if (!success)
        {
            PublishPurchaseFinished();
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

    /// <summary>
    /// Both branches decode the reply on success and call callback whether or not the request
    /// succeeded. loader=true, which Initialize uses, goes through SendLoader; other calls use
    /// SendRequest.
    /// </summary>
    void RequestServerData(Action<bool, object> callback, bool loader = false)
    {
        if(loader)
        {
            MessageHub.inst.GetPortByAction("Player:getIapPackage").SendLoader(null, delegate (bool ret, object data) {
                if (ret)
                {
                    Decode(data);
                }

                if (callback != null)
                    callback(ret, data);
            }, false, false);
        }
        else
        {
            MessageHub.inst.GetPortByAction("Player:getIapPackage").SendRequest((Hashtable)null, delegate (bool ret, object data) {
                if (ret)
                {
                    Decode(data);
                }

                if (callback != null)
                    callback(ret, data);
            }, true);
        }
    }
}
