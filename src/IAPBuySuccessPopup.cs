/*
 * Popup shown after a successful purchase, either of a regular store package or of an anniversary
 * package. When annvIapMainInfo is set it takes precedence and supplies the gold amount, the
 * poster image and the package whose reward groups are listed. Otherwise these come from the store
 * package and its group. Reward tiles are then built, sorted and laid out the same way as in the
 * purchase confirmation popup, and destroyed on close.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class IAPBuySuccessPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public IAPStorePackage package;
        /// <summary>
        /// When non-null, selects the anniversary branch in UpdateUI and UpdateData.
        /// </summary>
        public AnniversaryIapMainInfo annvIapMainInfo;
    }

    public UITexture m_Post;
    public UILabel m_GoldCount;
    public GameObject m_ItemPrefab;

    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    private Parameter m_Parameter;
    private Dictionary<int, IAPStoreContentRenderer> m_ItemList = new Dictionary<int, IAPStoreContentRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ClearData();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateUI()
    {
        //原有礼包支付成功
        if (m_Parameter.annvIapMainInfo == null)
        {
            // The label is the localized Gold text, then " +", then the package's gold amount
            // formatted by FormatThousands.
            m_GoldCount.text = ScriptLocalization.Get("Gold", true) + " +" + Utils.FormatThousands(m_Parameter.package.package.gold.ToString());
            // The regular branch uses the group's GraphPath as the poster.
            BuilderFactory.Instance.HandyBuild(m_Post, m_Parameter.package.group.GraphPath);
        }
        //周年礼包支付成功
        else
        {
            // If the anniversary package info is null, the gold label and poster keep whatever
            // they showed before.
            if (m_Parameter.annvIapMainInfo.IapPackageInfo != null)
            {
                m_GoldCount.text = ScriptLocalization.Get("Gold", true) + " +" + Utils.FormatThousands(m_Parameter.annvIapMainInfo.IapPackageInfo.gold.ToString());
                // The anniversary branch uses IconPath rather than a group graph.
                BuilderFactory.Instance.HandyBuild(m_Post, m_Parameter.annvIapMainInfo.IconPath);
            }
        }

        UpdateData();
    }

    private void ClearData()
    {
        foreach (var kv in m_ItemList)
        {
            var item = kv.Value;
            // Tiles are detached before Destroy, which is deferred to the end of the frame, so the
            // Reposition in UpdateData does not lay them out.
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    private void UpdateData()
    {
        ClearData();

        IAPPackageInfo package = null;
        //原有礼包支付成功
        if (m_Parameter.annvIapMainInfo == null)
        {
            package = m_Parameter.package.package;
        }
        //周年礼包支付成功
        else
        {
            package = m_Parameter.annvIapMainInfo.IapPackageInfo;
        }

        // If annvIapMainInfo is set but its IapPackageInfo is null, package is null here and no
        // rewards are listed.
        var rewardInfo = package != null ? ConfigManager.inst.DB_IAPRewards.Get(package.reward_group_id) : null;
        // The alliance group is read from the same package as the player's own group.
        var allianceRewardInfo = package != null ? ConfigManager.inst.DB_IAPRewards.Get(package.alliance_reward_group) : null;

        UpdateData(rewardInfo);
        UpdateData(allianceRewardInfo);

        // Lays out both groups at once and scrolls back to the top.
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void UpdateData(IAPRewardInfo rewardInfo)
    {
        // Only a null group is skipped; GetRewards is called on any group that is not null.
        if (rewardInfo == null) return;

        var rewardValuePairs = rewardInfo.GetRewards();
        // Ascending item Priority within this group only; alliance rewards follow the player's own
        // rewards.
        rewardValuePairs.Sort(Compare);
        
        for (var i = 0; i < rewardValuePairs.Count; ++i)
        {
            var pair = rewardValuePairs[i];
            var itemId = pair.internalID;
            var itemCount = pair.value;
            var itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
            var item = UnityEngine.Object.Instantiate(m_ItemPrefab) as GameObject;
            item.SetActive(true);
            item.transform.parent = m_Grid.transform;
            item.transform.localScale = Vector3.one;
            var content = item.GetComponent<IAPStoreContentRenderer>();
            content.SetData(itemInfo, itemCount);
            // Keyed by display slot, so an item may appear in both reward groups.
            m_ItemList.Add(m_ItemList.Count, content);
        }
    }

    private static int Compare(Reward.RewardsValuePair x, Reward.RewardsValuePair y)
    {
        var xItem = ConfigManager.inst.DB_Items.GetItem(x.internalID);
        var yItem = ConfigManager.inst.DB_Items.GetItem(y.internalID);
        // Negative when x has the lower Priority, so lower values come first.
        return xItem.Priority - yItem.Priority;
    }
}
