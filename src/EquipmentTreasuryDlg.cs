/*
 * Dialog with five tabs over one bag type: scroll chips, scrolls, equipment, gems and materials.
 * OnShow copies the bag type and preselected ids from its Parameter, and Init picks the starting
 * tab from them. HandleTabSelected hides and disposes every content before showing and
 * initialising only the chosen one. While shown, the tab bar's selection is routed to
 * HandleTabSelected, and OnHide disposes all contents and detaches the handlers.
 */
using UnityEngine;

public class EquipmentTreasuryDlg : UI.Dialog
{
    public EquipmentTreasuryTabBar tabBar;
    public EquipmentContent equipmentContent;
    public ScrollContent scrollContent;
    public ScrollChipContent scrollChipContent;
    public MaterialContent materialContent;
    public GemContent gemContent;

    public UIButton gemHandbookBtn;
    public UILabel gemHandbookLabel;
    public class Parameter : UI.Dialog.DialogParameter
    {
        public BagType bagType;

        /// <summary>
        /// -1 means nothing is preselected for that tab.
        /// </summary>
        public int selcetedChipInfoID = -1;
        public int selectedEquipmentID = -1;
        public int selectedGemId = -1;
    }

    private int currentSelectedIndex;

    BagType bagType;
    int selcetedChipInfoID = -1;
    int selectedEquipmentID = -1;
    int selectedGemId = -1;

    public void Init()
    {
        // A preselected equipment wins over a gem; with neither, currentSelectedIndex keeps its
        // last value, which starts at 0, the chip tab.
        if (selectedEquipmentID != -1)
        {
            currentSelectedIndex = 2;
        }
        else if (selectedGemId != -1)
        {
            currentSelectedIndex = 3;
        }

        // Handlers are attached only after this, so if the bar raises a selection for this
        // assignment it does not reach HandleTabSelected, which is called once below.
        tabBar.SelectedIndex = currentSelectedIndex;
        UpdateHandbookBtnLabel();
        HandleTabSelected(currentSelectedIndex);
        AddEventHandler();
    }

    /// <summary>
    /// gemContent is disposed here too, so its gem handlers do not outlive the hidden dialog.
    /// </summary>
    public void Dispose()
    {
        RemoveEventHandler();
        equipmentContent.Dispose();
        scrollContent.Dispose();
        scrollChipContent.Dispose();
        materialContent.Dispose();
        gemContent.Dispose();
    }

    private void HandleTabSelected(int index)
    {
        currentSelectedIndex = index;
        equipmentContent.gameObject.SetActive(false);
        scrollContent.gameObject.SetActive(false);
        scrollChipContent.gameObject.SetActive(false);
        materialContent.gameObject.SetActive(false);
        gemContent.gameObject.SetActive(false);
        
        gemHandbookBtn.gameObject.SetActive(false);

        // Every content is disposed, not just the last one shown, so only the tab about to be
        // initialised holds live state.
        equipmentContent.Dispose();
        scrollContent.Dispose();
        scrollChipContent.Dispose();
        materialContent.Dispose();
        gemContent.Dispose();
        switch (index)
        {
            case 0:
                scrollChipContent.gameObject.SetActive(true);
                scrollChipContent.Init(bagType, selcetedChipInfoID);
                break;
            case 1:
                scrollContent.gameObject.SetActive(true);
                scrollContent.Init(bagType);
                break;
            case 2:
                equipmentContent.gameObject.SetActive(true);
                equipmentContent.Init(bagType,selectedEquipmentID);
                break;

            case 3:
                gemContent.gameObject.SetActive(true);
                gemContent.Init(bagType,selectedGemId);

                // The handbook button is visible only on the gem tab.
                gemHandbookBtn.gameObject.SetActive(true);
                break;
            case 4:
                materialContent.gameObject.SetActive(true);
                materialContent.Init(bagType);
                break;
        }
    }

    private void AddEventHandler()
    {
        // Assigned rather than added, and the item event subscription is paired with the removal
        // in RemoveEventHandler, so repeated show and hide does not stack handlers.
        tabBar.OnSelectedHandler = HandleTabSelected;
        DB.DBManager.inst.DB_Item.onDataChanged += OnConsumableCountChanged;
    }

    private void RemoveEventHandler()
    {
        tabBar.OnSelectedHandler = null;
        DB.DBManager.inst.DB_Item.onDataChanged -= OnConsumableCountChanged;
    }

    private void OnConsumableCountChanged(int itemId)
    {
        
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Without a parameter, the previous bag type and selections stay in force.
        if (orgParam != null)
        {
            selcetedChipInfoID = (orgParam as Parameter).selcetedChipInfoID;
            selectedEquipmentID = (orgParam as Parameter).selectedEquipmentID;
            selectedGemId = (orgParam as Parameter).selectedGemId;
            bagType = (orgParam as Parameter).bagType;
        }
        Init();
    }

    private void UpdateHandbookBtnLabel()
    {
        if (null != gemHandbookLabel)
        {
            switch (bagType)
            {
                // Other bag types leave the label text unchanged.
                case BagType.Hero:
                    gemHandbookLabel.text = Utils.XLAT("forge_armory_gemstone_display_title");
                    break;

                case BagType.DragonKnight:
                    gemHandbookLabel.text = Utils.XLAT("forge_armory_dk_runestone_display_title");
                    break;
            }
        }

    }
    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        Dispose();
        base.OnHide(orgParam);
    }

    public void ViewScroll(int targetSelectInfoID)
    {
        // Switches to the scroll tab, then calls scrollContent.ViewScroll 0.1 seconds later
        // through Utils.ExecuteInSecs.
        tabBar.SelectedIndex = 1;
        Utils.ExecuteInSecs(0.1f, () =>
        {
            scrollContent.ViewScroll(targetSelectInfoID);
        });
    }

    public void OnGemHandbookBtnClicked()
    {
        EquipmentGemHandbookPopup.Parameter param = new EquipmentGemHandbookPopup.Parameter();
        // Hero maps to the lord slot and DragonKnight to dragon_knight; any other bag type leaves
        // slotType at its default value.
        switch (bagType)
        {
            case BagType.Hero:
                param.slotType = GemConstant.SlotType.lord;
                break;

            case BagType.DragonKnight:
                param.slotType = GemConstant.SlotType.dragon_knight;
                break;
            default:
                break;
        }
        UI.UIManager.inst.OpenPopup("Gem/EquipGemHandbookPopup", param);
    }
}
