/*
 * Shows one store package. The package goes to the IAPStorePackagePanel together with the purchase
 * begin and end callbacks, and the grid fills with reward item views from its personal and
 * alliance reward groups. UpdateUI destroys the previous item views before rebuilding, so it can
 * run again on the same package.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IAPStorePackageRenderer : IAPStoreRenderer
{
    public GameObject m_ItemPrefab;

    public IAPStorePackagePanel m_Panel;
    public UIGrid m_Grid;

    IAPStorePackage m_StorePackage;
    /// <summary>
    /// Keys are display slots 0, 1, 2, and the count also enforces the three-item cap across both
    /// reward groups.
    /// </summary>
    private Dictionary<int, IAPStoreContentRenderer> m_ItemList = new Dictionary<int, IAPStoreContentRenderer>();

    public void SetData(IAPStorePackage storePackage, Action onPurchaseBegin, Action<int> onPurchaseEnd)
    {
        m_StorePackage = storePackage;
        m_Panel.OnPurchaseBegin = onPurchaseBegin;
        m_Panel.OnPurchaseEnd = onPurchaseEnd;

        UpdateUI();
    }

    public override void UpdateUI()
    {
        m_Panel.SetData(m_StorePackage);

        IAPPackageInfo packageInfo = m_StorePackage.package;

        IAPRewardInfo rewardInfo = ConfigManager.inst.DB_IAPRewards.Get(packageInfo.reward_group_id);
        IAPRewardInfo allianceRewardInfo = ConfigManager.inst.DB_IAPRewards.Get(packageInfo.alliance_reward_group);

        ClearData();
        UpdateData(rewardInfo);
        UpdateData(allianceRewardInfo);
        m_Grid.Reposition();
    }

    public IAPStorePackage Package
    {
        get
        {
            return m_StorePackage;
        }
    }

    private void UpdateData(IAPRewardInfo rewardInfo)
    {
        if (rewardInfo == null || rewardInfo.Rewards == null)
            return;

        List<Reward.RewardsValuePair> rewardItemList = rewardInfo.GetRewards();

        rewardItemList.Sort(Compare);

        // The Count < 3 check spans both UpdateData calls. Three personal rewards leave no room
        // for alliance rewards, and two personal rewards leave room for just one alliance reward.
        for (int i = 0; i < rewardItemList.Count && m_ItemList.Count < 3; i++)
        {
            Reward.RewardsValuePair item = rewardItemList[i];
            int internalId = item.internalID;
            int value = item.value;
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(internalId);

            GameObject itemObj = UnityEngine.Object.Instantiate<GameObject>(m_ItemPrefab);
            itemObj.SetActive(true);
            itemObj.transform.parent = m_Grid.transform;
            itemObj.transform.localScale = Vector3.one;
            IAPStoreContentRenderer storeRenderer = itemObj.GetComponent<IAPStoreContentRenderer>();
            storeRenderer.SetData(itemInfo, value);
            // Keyed by display slot, so the same item may appear in both groups.
            m_ItemList.Add(m_ItemList.Count, storeRenderer);
        }
    }

    private void ClearData()
    {
        foreach (IAPStoreContentRenderer item in m_ItemList.Values)
        {
            item.gameObject.SetActive(false);
            // Each view is detached from the grid before Destroy, because Destroy only takes
            // effect at the end of the frame and Reposition would otherwise still lay out the
            // dying children.
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }

        m_ItemList.Clear();
    }

    /// <summary>
    /// Sorts by ascending item Priority, so the lowest Priority values take the limited slots.
    /// </summary>
    static int Compare(Reward.RewardsValuePair x, Reward.RewardsValuePair y)
    {
        ItemStaticInfo infoX = ConfigManager.inst.DB_Items.GetItem(x.internalID);
        ItemStaticInfo infoY = ConfigManager.inst.DB_Items.GetItem(y.internalID);

        return infoX.Priority - infoY.Priority;
    }
}
