using UI;

/// <summary>
/// A piece of the hero's equipment at an enhance level, as another player shared it in chat: the
/// equipment and what it gives.
/// </summary>
public class EquipmentInfoPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int equipmenID;
        public int enhanceLevel;
    }

    public EquipmentComponent equipmentComponent;
    public EquipmentBenefits equipmentBenefits;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param == null)
            return;
        EquipmentComponentData data = new EquipmentComponentData(param.equipmenID, param.enhanceLevel, BagType.Hero);
        equipmentComponent.FeedData(data);
        if (data.equipmentPropertyInfo != null)
            equipmentBenefits.Init(data.equipmentPropertyInfo.benefits);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        equipmentComponent.Dispose();
        equipmentBenefits.Dispose();
    }

    public void OnCloseBtnClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
