/*
 * Shows the scroll that a chip combine just produced. From here the user can view that scroll,
 * close, or combine one more from the same chips. OnShow copies the parameter fields into private
 * state before Init uses them. A further successful combine closes this popup and opens a fresh
 * one with the new result, forwarding the same chip info and view callback.
 */
using UnityEngine;
using System.Collections;
using UI;

public class ScrollChipSynthesizeSuccessfullyPopup : Popup {
    public class Parameter : PopupParameter {
        public ConfigEquipmentScrollInfo scrollInfo;
        public ConfigEquipmentScrollChipInfo scrollChipInfo;
        public System.Action<int> OnViewScroll;

        public BagType bagType;
    }

    public EquipmentScrollComponent scrollComponent;
    public UIButton synthesizeBtn;
    
    private ConfigEquipmentScrollInfo info;
    private ConfigEquipmentScrollChipInfo chipInfo;
    private System.Action<int> OnViewScroll;

    private BagType bagType;

    private void Init() {
        scrollComponent.FeedData(new EquipmentScrollComponetData(info, bagType));

        // Combine again is enabled only when the owned chips cover the requirement. For example,
        // 10 needed and 7 owned disables it.
        int targetNum = chipInfo.combineReqValue;
        var currentNum = ItemBag.Instance.GetItemCount(chipInfo.itemID);
        synthesizeBtn.isEnabled = targetNum <= currentNum;
    }

    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        // A parameter of another type makes each `as` return null, and the field reads then throw.
        info = (orgParam as Parameter).scrollInfo;
        chipInfo = (orgParam as Parameter).scrollChipInfo;
        OnViewScroll = (orgParam as Parameter).OnViewScroll;
        bagType = (orgParam as Parameter).bagType;

        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam) {
        base.OnHide(orgParam);
    }

    public void OnCloseBtnClick() {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnViewBtnClick() {
        // The popup is closed before the callback runs, and the callback receives the scroll's id.
        UIManager.inst.ClosePopup(ID);
        if (OnViewScroll != null) {
            OnViewScroll.Invoke(info.internalId);
        }
    }

    public void OnSynthesizeClick() {
        // Requests exactly one combine of this chip.
        EquipmentManager.Instance.CombinScroll(this.bagType, chipInfo.internalId, 1, (ret, data) => {
            if (ret) {
                // 关闭当前界面
                UIManager.inst.ClosePopup(ID);
                var hashtable = data as Hashtable;
                var scrollInfoId = System.Int32.Parse(hashtable["item_property_id"].ToString());
                var scrollInfo = ConfigManager.inst.GetEquipmentScroll(bagType).GetData(scrollInfoId);
                // 打开新界面
                UIManager.inst.OpenPopup("Equipment/SynthesizeSuccessfullyPopup", new ScrollChipSynthesizeSuccessfullyPopup.Parameter {
                    bagType = this.bagType,
                    scrollInfo = scrollInfo,
                    scrollChipInfo = chipInfo,
                    OnViewScroll = this.OnViewScroll
                });
            }
        });
    }
}
