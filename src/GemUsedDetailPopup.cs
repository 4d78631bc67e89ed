/*
 * Popup shown for a used gem item, with its icon, name and count and a button that jumps to the
 * matching armory. OnOpen copies the item id and count from its Parameter and looks up the item
 * and gem configs. OnShow fills the labels from those configs, so OnOpen must run first. The gem's
 * slotType chooses the lord or dragon knight texts, the button's enabled state and which treasury
 * dialog opens.
 */
using UI;
using I2.Loc;
using UnityEngine;

public class GemUsedDetailPopup : Popup
{
    public UITexture _GemIcon;
    public UILabel _GemName;
    public UILabel _GemCount;
    public UILabel _ButtonDesc;
    public UILabel _Tips;
    public UIButton _ConfirmButton;
    
    public class Parameter : PopupParameter
    {
        public int itemId;
        public int itemCount;
    }

    /// <summary>
    /// Set in OnOpen and read later by InitUI and OnGoToArmoryClicked.
    /// </summary>
    private int itemId;
    private int itemCount;
    private ItemStaticInfo itemInfo;
    private ConfigEquipmentGemInfo gemConfig;

    public void OnGoToArmoryClicked()
    {
        // Lord gems open the hero treasury, and every other slot type opens the dragon knight
        // treasury, both with selectedGemId 0; the popup closes after either dialog opens.
        if (gemConfig.slotType == GemConstant.SlotType.lord)
        {
            EquipmentTreasuryDlg.Parameter parameter = new EquipmentTreasuryDlg.Parameter();
            parameter.bagType = BagType.Hero;
            parameter.selectedGemId = 0;
            UIManager.inst.OpenDlg("Equipment/EquipmentTreasuryDlg", parameter, true, true, true);
        }
        else
        {
            EquipmentTreasuryDlg.Parameter parameter = new EquipmentTreasuryDlg.Parameter();
            parameter.bagType = BagType.DragonKnight;
            parameter.selectedGemId = 0;
            UIManager.inst.OpenDlg("Equipment/DragonKnightEquipmentTreasuryDialog", parameter, true, true, true);
        }

        Close();
    }

    public void OnCloseClicked()
    {
        Close();
    }

    private void Close()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void InitUI() {
        BuilderFactory.Instance.HandyBuild(_GemIcon, gemConfig.IconPath, null, true);
        _GemName.text = itemInfo.LocName;
        _GemCount.text = itemCount.ToString();

        if (gemConfig.slotType == GemConstant.SlotType.lord)
        {
            _ButtonDesc.text = Utils.XLAT("forge_uppercase_go_to_armory_button");
            _Tips.text = Utils.XLAT("item_gemstone_lord_armory_description");
            // For lord gems the button is enabled only when the city has a forge building.
            _ConfirmButton.isEnabled =  CityManager.inst.GetBuildingFromType("forge") == null ? false : true;
        }
        else
        {
            _ButtonDesc.text = Utils.XLAT("dragon_knight_go_to_armory_button");
            _Tips.text = Utils.XLAT("item_runestone_dk_armory_description");
            // For other slot types it is enabled only when the player has dragon knight data.
            _ConfirmButton.isEnabled =  PlayerData.inst.dragonKnightData == null ? false : true;
        }
    }

    #region Override Functions
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        GemUsedDetailPopup.Parameter param = orgParam as GemUsedDetailPopup.Parameter;
        // A missing parameter is logged, and the item fields keep whatever values they held
        // before.
        if (param == null)
        {
            D.error("GemUsedDetailPopup.Parameter is null");
            return;
        }

        itemId = param.itemId;
        itemCount = param.itemCount;
        itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        gemConfig = ConfigManager.inst.DB_EquipmentGem.GetDataByItemId(itemId);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        InitUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }
    #endregion
}
