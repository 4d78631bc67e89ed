/*
 * Confirms a reward the timed chest has already granted: OnShow draws the item's icon, localized
 * name, description and count from the parameter, and OnButtonClick plays the collect animation
 * and sound before closing.
 */
using UI;
using UnityEngine;

public class TimerChestConfirmPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int itemId;
        public int itemCount;
    }

    public UITexture TT_Item;
    public UILabel LB_Count;
    public UILabel LB_Name;
    public UILabel LB_Discription;

    private ItemStaticInfo itemInfo;
    private int itemCount;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param == null)
        {
            return;
        }

        this.itemInfo = ConfigManager.inst.DB_Items.GetItem(param.itemId);
        this.itemCount = param.itemCount;
        if (itemInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(TT_Item, itemInfo.ImagePath, null);
            LB_Name.text = itemInfo.LocName;
            LB_Discription.text = itemInfo.LocDescription;
        }

        LB_Count.text = string.Format("X {0}", itemCount);
    }

    public void OnButtonClick()
    {
        // Skips the animation when the item was not found, but the sound and close still happen,
        // so the popup can always be dismissed.
        ItemStaticInfo info = itemInfo == null ? null : ConfigManager.inst.DB_Items.GetItem(itemInfo.internalId);
        if (info != null)
        {
            ItemRewardInfo.Data tmp = new ItemRewardInfo.Data();
            tmp.count = itemCount;
            tmp.icon = info.ImagePath;
            // Clearing first makes the animator show only this one item.
            RewardsCollectionAnimator.Instance.Clear();
            RewardsCollectionAnimator.Instance.items.Add(tmp);
            RewardsCollectionAnimator.Instance.CollectItems(true);
        }
        AudioManager.Instance.PlaySound("sfx_harvest_timed_chest", false);
        UIManager.inst.ClosePopup(ID);
    }
}
