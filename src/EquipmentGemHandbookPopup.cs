/*
 * Popup that shows either the gemstone or the runestone handbook. OnShow takes the slot type from
 * its Parameter, and UpdateUI hides both contents, then sets the title and shows only the one
 * matching that slot. OnHide hides both again.
 */
using UnityEngine;
using UI;

public class EquipmentGemHandbookPopup : Popup
{
    public UILabel title;

    public GemHandbookContent gemhandbookContent;
    public RuneHandbookContent runeHandbookContent;

    private GemConstant.SlotType slotType;

    public class Parameter : Popup.PopupParameter
    {
        public GemConstant.SlotType slotType;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var param = orgParam as Parameter;
        if (null == param)
        {
            // With no parameter, slotType keeps its earlier value, and UpdateUI still runs with
            // it.
            D.error("Parameter of EquipmentGemHandbookPopup can not be null !");
        }
        else
        {
            slotType = param.slotType;
        }
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        HideAllContent();
    }

    private void UpdateUI()
    {
        HideAllContent();
        // Any slot type other than lord or dragon_knight leaves both contents hidden and the title
        // as it was.
        switch (slotType)
        {
            case GemConstant.SlotType.lord:
                title.text = Utils.XLAT("forge_armory_gemstone_display_title");
                gemhandbookContent.Show(slotType);
                break;

            case GemConstant.SlotType.dragon_knight:
                title.text = Utils.XLAT("forge_armory_dk_runestone_display_title");
                runeHandbookContent.Show(slotType);
                break;
        }
    }

    private void HideAllContent()
    {
        // Each content is null-checked, so a popup wired with only one of them still works.
        if (null != gemhandbookContent)
        {
            gemhandbookContent.Hide();
        }

        if (null != runeHandbookContent)
        {
            runeHandbookContent.Hide();
        }
    }

    public void OnCloseBtnClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
