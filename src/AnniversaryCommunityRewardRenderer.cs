/*
 * Fills one reward slot with an item's icon, count and rarity background, and shows that item's
 * tip on press or click. SetData must run before the tip handlers so itemId is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnniversaryCommunityRewardRenderer : MonoBehaviour 
{
	public UILabel itemCount;
	public UITexture itemTexture;
	public UITexture border;
    private int itemId;

	public void SetData(AnniversaryCommunityRewardInfo rewardInfo)
	{
		List<Reward.RewardsValuePair> itemInfos = rewardInfo.Rewards.GetRewards();
		// Only a reward with exactly one item is drawn. Otherwise the label and textures keep
		// whatever they showed before.
		if(null != itemInfos && itemInfos.Count == 1)
		{
			itemId = itemInfos[0].internalID;
			itemCount.text = itemInfos[0].value.ToString ();
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);

            if (itemInfo != null)
            {
				BuilderFactory.Instance.Build(itemTexture, itemInfo.ImagePath);
				Utils.SetItemBackground(border, itemInfo.internalId);
			}
		}		
	}

	public void Release()
	{
		BuilderFactory.Instance.Release(itemTexture);
	}

    //Item Tip
    public void OnClickHandler()
    {
        Utils.ShowItemTip(itemId, border.transform);
    }

    public void OnReleaseHandler()
    {
        Utils.StopShowItemTip();
    }

    public void OnPressHandler()
    {
        Utils.DelayShowTip(itemId, border.transform);
    }
}
