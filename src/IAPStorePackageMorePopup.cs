/*
 * Opens a detail popup for one package, passed in through Parameter along with the purchase
 * callbacks. It shows the package name, two prices, a live countdown and a grid of reward items.
 * The rewards come from the package's reward group and its alliance reward group, each sorted by
 * item priority. Buying starts the purchase through the package payload, passes the group's
 * internalId to the end callback, and closes the popup at once. Closing destroys the reward rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class IAPStorePackageMorePopup : Popup
{
    /// <summary>
    /// Filled by the opener, which passes the package together with the panel's purchase callbacks.
    /// </summary>
    public class Parameter : PopupParameter
    {
        public IAPStorePackage package;
        public Action OnPurchaseBegin;
        public Action<int> OnPurchaseEnd;
    }
    
    public UILabel m_PackageName;
    public UILabel m_Price1;
    public UILabel m_Price2;
    public UILabel m_Duration;
    public GameObject m_ItemPrefab;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    
    private Parameter m_Parameter;
    private List<IAPStoreContentRenderer> m_ItemList = new List<IAPStoreContentRenderer>();

    #region Unity/UIControler
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
		base.OnOpen(orgParam);

        // Any parameter that is not this Parameter type becomes null; UpdateUI reads it without a
        // check.
        m_Parameter = orgParam as Parameter;

        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
		base.OnClose(orgParam);
		
        ClearData();
    }
    #endregion

    public void OnClosePressed()
    {
		UIManager.inst.ClosePopup(ID);
    }

    public void OnBuy()
    {
        if (m_Parameter.OnPurchaseBegin != null)
        {
            m_Parameter.OnPurchaseBegin.Invoke();
        }

        // The popup closes right after the purchase is requested, without waiting for the
        // callback. That callback still reports the group's internalId to the dialog afterwards.
        IAPStorePackagePayload.Instance.BuyProduct(m_Parameter.package.package.productId, m_Parameter.package.id, m_Parameter.package.group_id, () =>
        {
            if (m_Parameter.OnPurchaseEnd != null)
            {
                m_Parameter.OnPurchaseEnd.Invoke(m_Parameter.package.group.internalId);
            }
        });

        OnClosePressed();
    }

    private void UpdateUI()
    {
        IAPStorePackage package = m_Parameter.package;
        m_PackageName.text = ScriptLocalization.Get(package.group.name);

        //原价
        double realPrice = PaymentManager.Instance.GetRealPrice (m_Parameter.package.package.productId, m_Parameter.package.package.pay_id) ;
        // The discount value scales the real price. For example, a real price of 9.99 with
        // discount 300 gives 29.97, shown with two decimals and the currency code in front.
        double price2 = realPrice * package.package.discount / 100 ;
        //货币类型
        string currency = PaymentManager.Instance.GetCurrencyCode (m_Parameter.package.package.productId, m_Parameter.package.package.pay_id);

        m_Price1.text = currency + Utils.FormatThousands(price2.ToString("f2"));
        m_Price2.text = PaymentManager.Instance.GetFormattedPrice(m_Parameter.package.package.productId, m_Parameter.package.package.pay_id);
        
        UpdateData();
    }

    private void ClearData()
    {
        foreach (IAPStoreContentRenderer item in m_ItemList)
        {
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            GameObject.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    /// <summary>
    /// Clears old rows first, so reopening or rebuilding never doubles the grid. Normal rewards are
    /// added before alliance rewards, and the layout runs once after both are added.
    /// </summary>
    private void UpdateData()
    {
        ClearData();

        IAPPackageInfo info = m_Parameter.package.package;
        IAPRewardInfo reward = ConfigManager.inst.DB_IAPRewards.Get(info.reward_group_id);
        IAPRewardInfo allianceReward = ConfigManager.inst.DB_IAPRewards.Get(info.alliance_reward_group);

        UpdateData(reward);
        UpdateData(allianceReward);

        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void UpdateData(IAPRewardInfo rewardInfo)
    {
        // A missing reward group, or one without rewards, adds nothing. For example, a package
        // with no alliance reward group shows only its normal rewards.
        if (rewardInfo == null || rewardInfo.Rewards == null)
            return;

        List<Reward.RewardsValuePair> rewards = rewardInfo.GetRewards();
        // Sorts by item priority, lowest first, using Compare.
        rewards.Sort(Compare);

        for (int i = 0; i < rewards.Count; ++i)
        {
            Reward.RewardsValuePair pair = rewards[i];
            int itemId = pair.internalID;
            int value = pair.value;
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
            GameObject go = GameObject.Instantiate(m_ItemPrefab) as GameObject;
            go.SetActive(true);
            go.transform.parent = m_Grid.transform;
            go.transform.localScale = Vector3.one;
            IAPStoreContentRenderer item = go.GetComponent<IAPStoreContentRenderer>();
            item.SetData(info, value);
            m_ItemList.Add(item);
        }
    }

    private void Update()
    {
        if (m_Parameter == null || m_Parameter.package == null)
            return;

        // endTime is narrowed to int before the current server time is subtracted. A passed end
        // time shows a zero countdown instead of a negative one.
        int duration = (int)m_Parameter.package.endTime - NetServerTime.inst.ServerTimestamp;

        if (duration > 0)
        {
            m_Duration.text = Utils.FormatTime(duration);
        }
        else
        {
            m_Duration.text = Utils.FormatTime(0);
        }
    }

    /// <summary>
    /// Orders rewards by their item's Priority, ascending. It looks up both items, so each reward
    /// id must exist in the item config.
    /// </summary>
    private static int Compare(Reward.RewardsValuePair x, Reward.RewardsValuePair y)
    {
        ItemStaticInfo X = ConfigManager.inst.DB_Items.GetItem(x.internalID);
        ItemStaticInfo Y = ConfigManager.inst.DB_Items.GetItem(y.internalID);

        return X.Priority - Y.Priority;
    }
}
