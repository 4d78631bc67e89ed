/*
 * Sells scroll chips for wood. The displayed wood is sellWood times the picker count and updates
 * on every picker change. Selling adds that amount to the reward animator, then sells through the
 * bag and closes on success.
 */
using UnityEngine;
using UI;

public class SellScrollChipPopup : SellItemBasePopup {
    public UITexture background;
    public UILabel woodLabel;

    private ConfigEquipmentScrollChipInfo info;

    public override void OnProgressValueChanged(int count) {
        base.OnProgressValueChanged(count);
        // For example, sellWood 20 with 3 selected shows 60.
        woodLabel.text = (info.sellWood * count).ToString();
    }

    public void UpdateScrollChipInfo(ConfigEquipmentScrollChipInfo info) {
        this.info = info;
        Utils.SetItemNormalBackground(background, itemInfo.Quality);
        // Needs itemInfo and progress from OnShow, so it is called after the popup opens.
        woodLabel.text = (info.sellWood * progress.CurrentCount).ToString();
    }

    public override void OnHide(UIControler.UIParameter orgParam) {
        BuilderFactory.Instance.Release(background);
        base.OnHide(orgParam);
    }

    public void OnSellClick() {
        ResRewardsInfo.Data res = new ResRewardsInfo.Data();
        res.rt = ResRewardsInfo.ResType.Wood;
        // The reward amount is parsed back from the label, so it matches the displayed total.
        res.count = int.Parse(woodLabel.text);
        RewardsCollectionAnimator.Instance.Ress.Add(res);

        // Looks the chip config up again by item id to get the chip's internal id to sell.
        var info = ConfigManager.inst.GetEquipmentScrollChip(bagType).GetDataByItemID(itemInfo.internalId);
		ItemBag.Instance.SellItem (info.internalId, progress.CurrentCount, (arg1, arg2) => {
            if (arg1) {
                // The reward animation and close run only when the sale reports success.
                RewardsCollectionAnimator.Instance.CollectResource(false);
                UIManager.inst.ClosePopup(ID);
            }
        });
    }
}
