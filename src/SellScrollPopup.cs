/*
 * Sells scrolls for wood, working the same way as the chip sell popup. It also builds its own
 * background texture and replaces the base image with the scroll's image for the bag type. Both
 * textures are released on hide. The wood total is sellWood times the picker count, recomputed on
 * each picker change.
 */
using UnityEngine;
using UI;

public class SellScrollPopup : SellItemBasePopup {
    public UITexture background;
    public UILabel woodLabel;

    private ConfigEquipmentScrollInfo info;

    public override void OnProgressValueChanged(int count) {
        base.OnProgressValueChanged(count);
        woodLabel.text = (info.sellWood * count).ToString();
    }

    public void UpdateScrollInfo(ConfigEquipmentScrollInfo info) {
        this.info = info;
        BuilderFactory.Instance.Build(background, info.QualityImagePath);
        // Replaces the image that the base Init built from the item's image path.
        BuilderFactory.Instance.Build(image, info.ImagePath(bagType));

        var itemInfo = ConfigManager.inst.DB_Items.GetItem(info.itemID);
        // Takes the quality from the scroll's item record to set the background.
        Utils.SetItemNormalBackground(background, itemInfo.Quality);
        // For example, sellWood 15 with 4 selected shows 60.
        woodLabel.text = (info.sellWood * progress.CurrentCount).ToString();
    }

    public override void OnHide(UIControler.UIParameter orgParam) {
        BuilderFactory.Instance.Release(background);
        // Releases both textures built in UpdateScrollInfo before the base releases image.
        BuilderFactory.Instance.Release(image);
        base.OnHide(orgParam);
    }

    public void OnSellClick() {
        ResRewardsInfo.Data res = new ResRewardsInfo.Data();
        res.rt = ResRewardsInfo.ResType.Wood;
        // The sale amount is parsed back from the label, so it matches what the player saw.
        res.count = int.Parse(woodLabel.text);
        RewardsCollectionAnimator.Instance.Ress.Add(res);

        var info = ConfigManager.inst.GetEquipmentScroll(bagType).GetDataByItemID(itemInfo.internalId);

        // The internal id of the scroll config, not the item id, is what gets sold.
        ItemBag.Instance.SellItem(info.internalId, progress.CurrentCount, (arg1, arg2) => {
            if (arg1) {
                RewardsCollectionAnimator.Instance.CollectResource(false);
                UIManager.inst.ClosePopup(ID);
            }
        });
    }
}
