/*
 * Full IAP store dialog. It lists the available packages followed by the gold offers in a UITable,
 * shows the player's gold, and scrolls to the item from the latest purchase. On open it subscribes
 * to user data changes, purchase success and package data changes, and it unsubscribes on close.
 * During a purchase, a renderer calls OnPurchaseBegin, which clears both focus ids, and then an
 * end callback records the group or gold id. A later package data change rebuilds the list and
 * sets m_Reposition, so the next LateUpdate lays out the table and focuses that item. A successful
 * payment also defers the account bind prompt until the dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class IAPStoreDialog : Dialog
{
    public class Parameter : DialogParameter
    {
        /// <summary>
        /// Parsed as an int in OnOpen to choose the package to focus first.
        /// </summary>
        public string groupId;
        public string enterSource;
    }

    public UILabel m_GoldCount;
    public GameObject m_PackagePrefab;
    public GameObject m_GoldPrefab;

    public UITable m_Table;
    public UIScrollView m_ScrollView;

    public UITexture m_BgTextrue;

    public UIButton myCard; //中国-myCard


    /// <summary>
    /// Set by a successful payment and consumed in OnClose to show the bind popup.
    /// </summary>
    private bool m_NeedToTip;
    /// <summary>
    /// Defers layout and focusing to LateUpdate, after the frame in which tiles were created.
    /// </summary>
    private bool m_Reposition;
    /// <summary>
    /// Group id of the package to focus; OnPurchaseBegin resets it to 0 and OnPurchasePackageEnd
    /// sets it.
    /// </summary>
    private int m_GroupId;
    /// <summary>
    /// Gold offer id to focus; OnPurchaseBegin resets it to 0 and OnPurchaseGoldEnd sets it.
    /// </summary>
    private int m_GoldId;

    private List<IAPStoreRenderer> m_ItemList = new List<IAPStoreRenderer>();
    private string m_EnterSource = string.Empty;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        var param = orgParam as Parameter;
        if (param != null)
        {
            // A failed parse leaves 0: "12" gives 12, "abc" gives 0.
            int.TryParse(param.groupId, out m_GroupId);
            // A null source is stored as an empty string, so the BI cell always has a value.
            m_EnterSource = (param.enterSource != null)? param.enterSource: String.Empty;
        }
        // Holds back the account bind popup while the store is open; OnClose resets it and shows
        // the popup if a payment succeeded.
        AccountManager.Instance.DelayShowBind = true;
        DB.DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
        IAPStorePackagePayload.Instance.OnPurchaseSucceed += OnPaymentSuccess;
        IAPStorePackagePayload.Instance.OnPackageDataChanged += OnPackageDataChanged;

        if (myCard != null)
        {
            // The myCard button shows only when CustomDefine.IsMyCardDefine() is true.
            NGUITools.SetActive(myCard.gameObject, CustomDefine.IsMyCardDefine());
        }

        UpdateListUI();
    }

    //中国-myCard
    public void ShowMyCard()
    {
        PaymentManager.Instance.ShowMyCard();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ClearItemList();
        DB.DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
        IAPStorePackagePayload.Instance.OnPurchaseSucceed -= OnPaymentSuccess;
        IAPStorePackagePayload.Instance.OnPackageDataChanged -= OnPackageDataChanged;
        AccountManager.Instance.DelayShowBind = false;

        // Runs after DelayShowBind is reset, so the bind popup is no longer held back.
        if (m_NeedToTip)
        {
            m_NeedToTip = false;
            AccountManager.Instance.ShowBindPop();
        }

    }

    /// <summary>
    /// Layout runs in LateUpdate, after the frame's tiles exist. Focusing must follow Reposition
    /// because FocusChild reads tile positions. Both focus calls run; if both ids match items, the
    /// gold focus is applied last and wins.
    /// </summary>
    private void LateUpdate()
    {
        if (m_Reposition)
        {
            m_Reposition = false;
            Reposition();
            FocusPackage(m_GroupId);
            FocusGold(m_GoldId);
        }
    }

    private void OnUserDataChanged(long uid)
    {
        // Changes for other users do not touch the label.
        if (uid == PlayerData.inst.uid)
        {
            m_GoldCount.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
        }
    }

    private void UpdateListUI()
    {
        // Fills the gold label at once instead of waiting for a data change event.
        OnUserDataChanged(PlayerData.inst.uid);

        ClearItemList();
        // Packages are added before gold offers, which sets their order in the table.
        UpdatePackage();
        UpdateGold();

        BuilderFactory.Instance.HandyBuild(m_BgTextrue, "Texture/IAP/bg_iap_package_1", null, false, true);

        // Layout and focusing happen in the next LateUpdate.
        m_Reposition = true;
    }

    private void Reposition()
    {
        m_Table.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void ClearItemList()
    {
        foreach (var item in m_ItemList)
        {
            // Hidden and detached first because Destroy is deferred, so the table does not lay out
            // stale tiles.
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    private void UpdatePackage()
    {
        List<IAPStorePackage> packages = IAPStorePackagePayload.Instance.GetAvailablePackages();

        for (var i = 0; i < packages.Count; ++i)
        {
            var package = packages[i];
            var item = UnityEngine.Object.Instantiate(m_PackagePrefab) as GameObject;
            item.SetActive(true);
            item.transform.parent = m_Table.transform;
            // Each tile starts at the table origin and is placed by the next Reposition.
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            var renderer = item.GetComponent<IAPStorePackageRenderer>();
            renderer.SetData(package, OnPurchaseBegin, OnPurchasePackageEnd);
            m_ItemList.Add(renderer);
        }
    }

    private void UpdateGold()
    {
        var goldInfos = ConfigManager.inst.DB_IAPGold.GetDataList();
        foreach (var goldInfo in goldInfos)
        {
            var item = UnityEngine.Object.Instantiate(m_GoldPrefab) as GameObject;
            item.SetActive(true);
            item.transform.parent = m_Table.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            var renderer = item.GetComponent<IAPStoreGoldRenderer>();
            renderer.SetData(goldInfo, OnPurchaseBegin, OnPurchaseGoldEnd);
            m_ItemList.Add(renderer);
        }
    }

    private void PushBIOnPaymentSuccess(object result) {
        Hashtable resultTable = result as Hashtable;
        IAPPackagePurchaseBIItem biItem = new IAPPackagePurchaseBIItem();
        String paramJson = string.Empty;
        // The BI item is filled only when the result is a Hashtable with "package_id"; otherwise
        // paramJson stays empty and the event is still traced with it.
        if (resultTable != null && resultTable.ContainsKey("package_id")) {
            biItem.d_c1 = new IAPPackagePurchaseBICell();
            biItem.d_c1.key = "package_id";
            biItem.d_c1.value = resultTable["package_id"].ToString();
            biItem.d_c2 = new IAPPackagePurchaseBICell();
            biItem.d_c2.key = "enterSource";
            biItem.d_c2.value = m_EnterSource;
            paramJson = Utils.Object2Json(biItem);
            // Inside the editor, this return skips the trace when a package id was found.
            if (Application.isEditor) return;
        }
        // The event is traced only when the SDK reports it is installed.
        if (Ixnelix.IxnelixSdk.Instance.IsSdkInstalled())
            Ixnelix.IxnelixBi.Instance.TraceEvent("package_payment_success", paramJson);
    }

    private void OnPaymentSuccess(object result)
    {
	    // Existing tiles refresh in place; the list is not rebuilt here.
	    foreach (var renderer in m_ItemList)
		{
			renderer.UpdateUI();
		}
        m_NeedToTip = true;
        PushBIOnPaymentSuccess(result);
    }

    private void OnPackageDataChanged()
    {
        UpdateListUI();
    }

    private void FocusPackage(int groupId)
    {
        var item = FindPackageItem(groupId);
        if (item != null)
        {
            FocusChild(item.transform);
        }
    }

    private void FocusGold(int goldId)
    {
        var item = FindGoldItem(goldId);
        if (item != null)
        {
            FocusChild(item.transform);
        }
    }

    /// <summary>
    /// Scrolls so the child's center lines up with the panel's center. The panel center is the
    /// midpoint of world corners 0 and 2, and both points are converted into the panel's local
    /// space. Moving the panel by -offset while adding offset to clipOffset scrolls the content and
    /// leaves the visible window where it is. Example: child y -300, center y -100 gives offset.y
    /// -200, so localPosition.y rises by 200 and clipOffset.y falls by 200.
    /// </summary>
    private void FocusChild(Transform t)
    {
        var worldCorners = m_ScrollView.panel.worldCorners;
        var panelCenter = (worldCorners[2] + worldCorners[0]) * 0.5f;
        var childCenter = m_ScrollView.panel.transform.InverseTransformPoint(t.position);
        var newCenter = m_ScrollView.panel.transform.InverseTransformPoint(panelCenter);
        var offset = childCenter - newCenter;
        m_ScrollView.panel.transform.localPosition -= offset;
        var clipOffset = (Vector4)m_ScrollView.panel.clipOffset;
        clipOffset.x += offset.x;
        clipOffset.y += offset.y;
        m_ScrollView.panel.clipOffset = clipOffset;

        var bounds = m_ScrollView.bounds;
        // Clamps the scroll back inside the content bounds when centering would overscroll near
        // either end.
        var constraint = m_ScrollView.panel.CalculateConstrainOffset(bounds.min, bounds.max);
        m_ScrollView.MoveRelative(constraint);
    }

    private IAPStorePackageRenderer FindPackageItem(int groupId)
    {
        for (var i = 0; i < m_ItemList.Count; ++i)
        {
            // The as-cast skips gold tiles, which share the list.
            var item = m_ItemList[i] as IAPStorePackageRenderer;
            if (item != null)
            {
                var package = item.Package;
                // Returns the first tile whose package group internalId matches.
                if (groupId == package.group.internalId)
                {
                    return item;
                }
            }
        }
        return null;
    }

    private IAPStoreGoldRenderer FindGoldItem(int goldId)
    {
        for (var i = 0; i < m_ItemList.Count; ++i)
        {
            // The as-cast skips package tiles.
            var item = m_ItemList[i] as IAPStoreGoldRenderer;
            if (item != null)
            {
                var goldInfo = item.GoldInfo;
                if (goldId == goldInfo.internalId)
                {
                    return item;
                }
            }
        }
        return null;
    }

    private void OnPurchaseBegin()
    {
        // Clears both ids so only the item from the latest purchase gets focus.
        m_GroupId = 0;
        m_GoldId = 0;
    }

    private void OnPurchasePackageEnd(int groupId)
    {
        m_GroupId = groupId;
    }

    private void OnPurchaseGoldEnd(int goldId)
    {
        m_GoldId = goldId;
    }
}

/// <summary>
/// Key and value pair serialized into the BI event payload.
/// </summary>
public class IAPPackagePurchaseBICell
{
    public string key;
    public string value;
}

/// <summary>
/// d_c1 carries the package id and d_c2 the enter source; both are set only when the result
/// contains a package id.
/// </summary>
public class IAPPackagePurchaseBIItem
{
    public IAPPackagePurchaseBICell d_c1;
    public IAPPackagePurchaseBICell d_c2;
}
