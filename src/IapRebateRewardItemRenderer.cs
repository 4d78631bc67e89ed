/*
 * One reward row. SetData stores an item id and count, looks the item up in the items table, and
 * fills the name, the thousands-formatted count, the icon and the background. The press, click and
 * release handlers show a delayed tip, show a tip at once, or stop the tip for the looked-up item
 * next to the border.
 */
using UnityEngine;

public class IapRebateRewardItemRenderer : MonoBehaviour
{
    public UILabel itemName;
    public UILabel itemCount;
    public UITexture itemTexture;
    public UITexture border;
    int itemId;
    private IapRebateRewards.RewardItemInfo rewardItemInfo;

    public void SetData(IapRebateRewards.RewardItemInfo rewardItemInfo)
    {
        this.rewardItemInfo = rewardItemInfo;
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (rewardItemInfo == null)
        {
            return;
        }
        // An unknown id leaves the labels untouched and itemId unchanged, so tips then use the
        // previous id or the default 0.
        var itemContainer = ConfigManager.inst.DB_Items.GetItem(rewardItemInfo.rewardItemId);
        if (itemContainer != null)
        {
            Utils.SetItemName(itemName, itemContainer.internalId);
            itemCount.text = Utils.FormatThousands(rewardItemInfo.rewardItemCount.ToString());
            itemId = itemContainer.internalId;
            BuilderFactory.Instance.HandyBuild(itemTexture, itemContainer.ImagePath);
            Utils.SetItemBackground(border, rewardItemInfo.rewardItemId);
        }
    }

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
