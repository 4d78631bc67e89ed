/*
 * Fills one row of reward slots and hides the slots it does not use. The popup creates one row per
 * group of up to three rewards.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPDailyRewardItemGroupRender : MonoBehaviour {

    public IAPDailyRewardItemRender[] itemRender;
    private int index;
    private List<IAPDailyRewardItemRender> itemList = new List<IAPDailyRewardItemRender>();

    /// <summary>
    /// Reward i goes to itemRender[i], so the list must not be longer than itemRender. index counts
    /// the filled slots, and every slot from index onward is hidden; for example, two rewards with
    /// three slots hide itemRender[2]. Each filled slot's drag component points at the scroll view.
    /// </summary>
    public void SeedData(List<Reward.RewardsValuePair> rewardList, UIScrollView scrollView)
    {
        for (int i = 0; i < rewardList.Count; i++)
        {
            int internalID = rewardList[i].internalID;
            int value = rewardList[i].value;
            ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(internalID);
            itemRender[i].SetData(staticInfo, value);
            itemList.Add(itemRender[i]);
            UIDragScrollView drag = itemRender[i].gameObject.GetComponentInChildren<UIDragScrollView>();
            drag.scrollView = scrollView;
            index++;
        }
        for (int i = index; i < itemRender.Length; i++)
        {
           NGUITools.SetActive(itemRender[i].gameObject, false);
        }
    }

    /// <summary>
    /// Releases textures only for the slots that SeedData filled.
    /// </summary>
    public void Release()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].Release();
        }
        itemList.Clear();
    }
}
