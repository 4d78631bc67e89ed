/*
 * Confirmation popup for one IAP store package. Opening stores the Parameter, fills the package
 * panel and rebuilds a grid of reward tiles from the package's own and alliance reward groups.
 * Tiles are instantiated from m_ItemPrefab and destroyed on close or before each rebuild. OnBuy
 * starts the purchase and closes the popup at once, without waiting for a result.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class IAPBuyConfirmPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public IAPStorePackage package;
    }

    public GameObject m_ItemPrefab;
    public IAPStorePackagePanel m_PackagePanel;

    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    private Parameter m_Parameter;
    /// <summary>
    /// Keys are insertion indexes 0, 1, 2, ..., taken from the current Count.
    /// </summary>
    private Dictionary<int, IAPStoreContentRenderer> m_ItemList = new Dictionary<int, IAPStoreContentRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // The parameter must be a Parameter with a package, because UpdateUI dereferences it
        // without checks.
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

    public void OnBuy()
    {
        // Sends the inner package's productId together with the store package id and group id.
        IAPStorePackagePayload.Instance.BuyProduct(m_Parameter.package.package.productId, m_Parameter.package.id, m_Parameter.package.group_id);
        OnClosePressed();
    }

    private void UpdateUI()
    {
        m_PackagePanel.SetData(m_Parameter.package);
        UpdateData();
    }

    private void ClearData()
    {
        foreach (var kv in m_ItemList)
        {
            var item = kv.Value;
            // Destroy only takes effect at the end of the frame, so the tile is hidden and
            // detached first to keep the grid from laying it out in this frame.
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    private void UpdateData()
    {
        ClearData();
        var package = m_Parameter.package.package;

        // Either lookup may return null; UpdateData skips null groups.
        var rewardInfo = ConfigManager.inst.DB_IAPRewards.Get(package.reward_group_id);
        var allianceRewardInfo = ConfigManager.inst.DB_IAPRewards.Get(package.alliance_reward_group);

        UpdateData(rewardInfo);
        UpdateData(allianceRewardInfo);

        // Runs once, after both groups are added, so the layout covers every tile; ResetPosition
        // then scrolls back to the start.
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void UpdateData(IAPRewardInfo rewardInfo)
    {
        if (rewardInfo == null || rewardInfo.Rewards == null) return;

        var rewardValuePairs = rewardInfo.GetRewards();
        // Sorted by item Priority, lowest first: priorities 5 and 2 put the priority 2 item first.
        // Each group is sorted on its own, so alliance rewards always come after the player's own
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
            // Scale is reset after reparenting so the tile keeps its prefab size under the grid.
            item.transform.localScale = Vector3.one;
            var content = item.GetComponent<IAPStoreContentRenderer>();
            content.SetData(itemInfo, itemCount);
            // Keyed by display slot, so the same item may appear in both the own and the alliance
            // rewards.
            m_ItemList.Add(m_ItemList.Count, content);
        }
    }

    private static int Compare(Reward.RewardsValuePair x, Reward.RewardsValuePair y)
    {
        var xItem = ConfigManager.inst.DB_Items.GetItem(x.internalID);
        var yItem = ConfigManager.inst.DB_Items.GetItem(y.internalID);
        // Subtraction comparator, giving ascending Priority.
        return xItem.Priority - yItem.Priority;
    }
}
