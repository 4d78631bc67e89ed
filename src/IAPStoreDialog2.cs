/*
 * Builds the in-game purchase store dialog: one row holding every available package and one row
 * per configured gold offer, all placed in a scrolling table. On open it reads an optional group
 * id and entry source, subscribes to user-data, purchase and package-change events, and rebuilds
 * the list. Rebuilds only raise a flag, and LateUpdate then lays out the table and scrolls to the
 * remembered package or gold row. The purchase callbacks given to each row record which group or
 * gold offer was bought, so the next rebuild can scroll back to it. OnClose removes the rows,
 * drops the subscriptions and may show the account-bind prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
using I2.Loc;

public class IAPStoreDialog2 : Dialog
{
    public UILabel m_GoldCount;
    public GameObject m_SuitPrefab;
    public GameObject m_GoldPrefab;
    public UITable m_Table;
    public UIScrollView m_ScrollView;
    public UITexture m_BgTextrue;
    public UIButton myCard;

    /// <summary>
    /// Set after any successful payment; OnClose uses it to show the bind prompt once the dialog
    /// closes.
    /// </summary>
    private bool m_NeedToTip = false;
    /// <summary>
    /// Requests a layout and focus pass on the next LateUpdate; UpdateListUI sets it, LateUpdate
    /// clears it.
    /// </summary>
    private bool m_Reposition = false;
    /// <summary>
    /// Group to focus after a rebuild; it starts from the open parameter and is then replaced by
    /// purchase callbacks.
    /// </summary>
    private int m_GroupId = 0;
    private int m_GoldId = 0;

    /// <summary>
    /// Holds every instantiated row, the package row and the gold rows, so they can be refreshed,
    /// searched and destroyed together.
    /// </summary>
    private List<IAPStoreRenderer> m_ItemList = new List<IAPStoreRenderer>();
    /// <summary>
    /// Sent with payment analytics; it is never null because OnOpen turns a null source into an
    /// empty string.
    /// </summary>
    private string m_EnterSource = string.Empty;

    #region Unity/UIControler
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
		base.OnOpen(orgParam);

        IAPStoreDialog.Parameter param = orgParam as IAPStoreDialog.Parameter;

        if (param != null)
        {
            // If groupId does not parse, TryParse writes 0 into m_GroupId.
            int.TryParse(param.groupId, out m_GroupId);

            m_EnterSource = param.enterSource ?? string.Empty;
        }
        
        // Kept true only while the dialog is open; OnClose sets it back to false before any bind
        // prompt is shown.
        AccountManager.Instance.DelayShowBind = true;

        // These three subscriptions are removed in OnClose; without that, a closed dialog would
        // keep receiving events.
        DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
        IAPStorePackagePayload.Instance.OnPurchaseSucceed += OnPaymentSuccess;
        IAPStorePackagePayload.Instance.OnPackageDataChanged += OnPackageDataChanged;

        if (myCard != null)
        {
            NGUITools.SetActive(myCard.gameObject, CustomDefine.IsMyCardDefine());
        }
        
        UpdateListUI();
    }

    public void ShowMyCard()
    {
        PaymentManager.Instance.ShowMyCard();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
		base.OnClose(orgParam);

        // Rows are destroyed before unsubscribing, so no event arriving during the close refreshes
        // rows that are being removed.
        ClearItemList();
        
        DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
        IAPStorePackagePayload.Instance.OnPurchaseSucceed -= OnPaymentSuccess;
        IAPStorePackagePayload.Instance.OnPackageDataChanged -= OnPackageDataChanged;
        
        AccountManager.Instance.DelayShowBind = false;
        
        // The flag is cleared before the prompt is shown, so a payment causes at most one prompt
        // per close.
        if (m_NeedToTip)
        {
            m_NeedToTip = false;
            AccountManager.Instance.ShowBindPop();
        }
    }
    #endregion

    /// <summary>
    /// Layout runs here, after the rebuild in the same frame has parented the new rows. Focus runs
    /// in a fixed order: the package row first, then the gold row, so a matching gold row wins the
    /// final scroll position.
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

    /// <summary>
    /// Only the local player's changes update the gold label; other uids are ignored.
    /// </summary>
    private void OnUserDataChanged(long uid)
    {
        if (uid == PlayerData.inst.uid)
        {
            m_GoldCount.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
        }
    }

    #region UI
    private void UpdateListUI()
    {
        // Passes the local uid so the gold label is refreshed right away, before any change event
        // arrives.
        OnUserDataChanged(PlayerData.inst.uid);
        ClearItemList();
        UpdatePackage();
        UpdateGold();

        BuilderFactory.Instance.HandyBuild(m_BgTextrue, "Texture/IAP/bg_iap_package_1", null, false, true);

        // Layout and focus are deferred to LateUpdate instead of being done here.
        m_Reposition = true;
    }

    private void Reposition()
    {
        m_Table.Reposition();
        m_ScrollView.ResetPosition();
    }

    /// <summary>
    /// Rows are hidden and unparented before Destroy, because Destroy finishes only at the end of
    /// the frame. Otherwise a table reposition later in the same frame would still lay out the old
    /// rows.
    /// </summary>
    private void ClearItemList()
    {
        foreach (IAPStoreRenderer item in m_ItemList)
        {
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            GameObject.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    private void UpdatePackage()
    {
        //遍历获取所有礼包列表；
        List<IAPStorePackage> list = IAPStorePackagePayload.Instance.GetAvailablePackages();

        // All available packages share a single suit row, and the row is skipped when the list is
        // empty.
        if (list.Count > 0)
        {
            GameObject go = GameObject.Instantiate(m_SuitPrefab) as GameObject;
            go.SetActive(true);
            go.transform.parent = m_Table.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            IAPStorePackageSuit item = go.GetComponent<IAPStorePackageSuit>();
            item.SetData(list);
            item.OnPurchaseBegin = OnPurchaseBegin;
            item.OnPurchaseEnd = OnPurchasePackageEnd;
            m_ItemList.Add(item);
        }
    }

    /// <summary>
    /// Creates one row per gold config entry, in the order the config returns them.
    /// </summary>
    private void UpdateGold()
    {
        IAPGoldInfo[] datas = ConfigManager.inst.DB_IAPGold.GetDataList();

        foreach (IAPGoldInfo goldInfo in datas)
        {
            GameObject go = GameObject.Instantiate(m_GoldPrefab) as GameObject;
            go.SetActive(true);
            go.transform.parent = m_Table.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            IAPStoreGoldRenderer item = go.GetComponent<IAPStoreGoldRenderer>();
            item.SetData(goldInfo, OnPurchaseBegin, OnPurchaseGoldEnd);
            m_ItemList.Add(item);
        }
    }
    #endregion

    
    /// <summary>
    /// Sends the package-purchase analytics event. The JSON is built only when the result is a
    /// Hashtable with package_id, and in the editor the method returns at that point. Any other
    /// result sends the event with an empty payload.
    /// </summary>
    private void PushBIOnPaymentSuccess(object result)
    {
        Hashtable resultTable = result as Hashtable;

        IAPPackagePurchaseBIItem biItem = new IAPPackagePurchaseBIItem();
        string bi = string.Empty;

        if (resultTable!=null && resultTable.ContainsKey("package_id"))
        {
            biItem.d_c1 = new IAPPackagePurchaseBICell();
            biItem.d_c1.key = "package_id";
            biItem.d_c1.value = resultTable["package_id"].ToString();
            
            biItem.d_c2 = new IAPPackagePurchaseBICell();
            biItem.d_c2.key = "enterSource";
            biItem.d_c2.value = m_EnterSource;

            bi = Utils.Object2Json(biItem);

            if (UnityEngine.Application.isEditor)
            {
                return;
            }
        }
        
        if (Funplus.FunplusSdk.Instance.IsSdkInstalled())
        {
            Funplus.FunplusBi.Instance.TraceEvent("package_payment_success", bi);
        }
    }

    #region Events

    /// <summary>
    /// Refreshes every row in place instead of rebuilding, so no reposition or focus pass is
    /// triggered here.
    /// </summary>
    private void OnPaymentSuccess(object result)
    {
        foreach (IAPStoreRenderer item in m_ItemList)
        {
            item.UpdateUI();
        }

        m_NeedToTip = true;

        PushBIOnPaymentSuccess(result);
    }

    private void OnPackageDataChanged()
    {
        UpdateListUI();
    }
    #endregion

    #region Logic

    /// <summary>
    /// FindPackageSuit returns the first suit whatever the group id, so the view scrolls to the
    /// package row whenever one exists; the id only chooses the entry inside it.
    /// </summary>
    private void FocusPackage(int groupId)
    {
        IAPStorePackageSuit item = FindPackageSuit();

        if (item != null)
        {
            item.FocusPackage(groupId);
            FocusChild(item.transform);
        }
    }

    private void FocusGold(int goldId)
    {
        IAPStoreGoldRenderer item = FindGoldItem(goldId);

        if (item != null)
        {
            FocusChild(item.transform);
        }
    }

    /// <summary>
    /// Centres the row in the clipped panel. It converts the row position and the panel centre (the
    /// midpoint of corners 0 and 2) into panel space and takes their difference. It then moves the
    /// panel by minus that difference and the clip offset by plus it, so the content slides and the
    /// clip window stays in place on screen. Example: row at y -300 and centre at 0 give a diff of
    /// -300; the panel moves up 300 and the clip offset moves down 300.
    /// </summary>
    private void FocusChild(Transform t)
    {        
        Vector3[] panelCorners = m_ScrollView.panel.worldCorners;
        Vector3 panelCenterToWorld = (panelCorners[2] + panelCorners[0]) * 0.5f;
        Vector3 childToPanel = m_ScrollView.panel.transform.InverseTransformPoint(t.position);
        Vector3 panelCenterToPanel = m_ScrollView.panel.transform.InverseTransformPoint(panelCenterToWorld);
        Vector3 diff = childToPanel - panelCenterToPanel;

        // Move the panel to this calculated position
        m_ScrollView.panel.transform.localPosition -= diff;

        // Update the position of the scroll view
        Vector4 newPos = m_ScrollView.panel.clipOffset;
        newPos.x += diff.x;
        newPos.y += diff.y;
        m_ScrollView.panel.clipOffset = newPos;

        Bounds b = m_ScrollView.bounds;
        // Pulls the view back inside the content bounds, so rows near the ends are not scrolled
        // past the edge.
        Vector3 constraint = m_ScrollView.panel.CalculateConstrainOffset((Vector2)b.min, (Vector2)b.max);
        m_ScrollView.MoveRelative(constraint);
    }

    private IAPStorePackageSuit FindPackageSuit()
    {
        for (int i = 0; i < m_ItemList.Count; ++i)
        {
            IAPStorePackageSuit suit = m_ItemList[i] as IAPStorePackageSuit;

            if (suit != null)
            {
                return suit;
            }
        }

        return null;
    }

    /// <summary>
    /// Matches by internalId; returns null when no row has that id, including id 0.
    /// </summary>
    private IAPStoreGoldRenderer FindGoldItem(int goldId)
    {
        for (int i = 0; i < m_ItemList.Count; ++i)
        {
            IAPStoreGoldRenderer gold = m_ItemList[i] as IAPStoreGoldRenderer;

            if( gold != null)
            {
                IAPGoldInfo info = gold.GoldInfo;

                if( goldId == info.internalId)
                {
                    return gold;
                }
            }
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Clears both focus targets at the start of every purchase, so only the row bought last is
    /// remembered.
    /// </summary>
    private void OnPurchaseBegin()
    {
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
