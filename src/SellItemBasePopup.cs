/*
 * Base popup for selling a stack of one item. OnShow reads the item and bag type from the
 * parameter, then Init shows the owned count, sets the picker range to 1..owned, and loads the
 * item image and name. Subclasses add pricing by overriding UpdateUI and OnProgressValueChanged.
 */
using UnityEngine;
using UI;

public class SellItemBasePopup : UI.Popup {
    public class Parameter : PopupParameter {
        public ItemStaticInfo itemInfo;
        public BagType bagType;
    }

    public StandardProgressBar progress;
    public UILabel ownLabel;
    public UITexture image;
    public UILabel itemNameLabel;
    public UIButton sellBtn;

    public ItemStaticInfo itemInfo;
    public BagType bagType;

    private void Init() {
        var count = ItemBag.Instance.GetItemCount(itemInfo.internalId);
		ownLabel.text = "/" + count; 
        // The picker runs from 1 up to the owned count.
        progress.Init(1, count);
        BuilderFactory.Instance.Build(image, itemInfo.ImagePath);
        Utils.SetItemName(itemNameLabel, itemInfo.internalId);

        // Picker changes route to the virtual handler, so subclass overrides receive them.
        progress.onValueChanged += OnProgressValueChanged;

        UpdateUI();
        // Selling is allowed only with a positive selected count.
        sellBtn.isEnabled = progress.CurrentCount > 0;
    }

    public virtual void UpdateUI() {
    }

    public virtual void OnProgressValueChanged(int count) {
		sellBtn.isEnabled = progress.CurrentCount > 0;
    }

    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        itemInfo = (orgParam as Parameter).itemInfo;
        bagType = (orgParam as Parameter).bagType;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam) {
        // Releases the texture built into image in Init.
        BuilderFactory.Instance.Release(image);
        base.OnHide(orgParam);
    }

    public void OnCloseBtnClick() {
        UIManager.inst.ClosePopup(ID);
    }
}
