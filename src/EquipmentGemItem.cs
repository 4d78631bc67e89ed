/*
 * Builds one cell per gem slot by cloning a hidden template under the grid, one for each slot
 * condition in the equipment config. Each SetData overload records the bag type, the inventory
 * piece (or null), whether clicks are allowed and the scroll view, then calls Draw, which always
 * clears the old cells first. Clickable cells open the remove or the inlay popup, both handed
 * Refresh as callback. Refresh reloads the piece from the inventory and runs SetData again, so the
 * cells match the gems after the change.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The gem slots of a piece of equipment, one cell a slot as the equipment's gem_slot_param lays
/// them out ("type#level": the gem type the slot takes and the enhance level that opens it). For
/// a piece in the player's bag the cells show the inlaid gems; when operable, a click on a gem
/// opens the remove popup and a click on an open empty slot the inlay popup. For an equipment or
/// a scroll alone the cells show the slots and what opens them.
/// </summary>
public class EquipmentGemItem : MonoBehaviour
{
    public UILabel title;
    public UIGrid grid;
    public GameObject slotTemplate;

    /// <summary>
    /// Owns the cloned cells so Clear can destroy them before each redraw.
    /// </summary>
    private readonly List<GameObject> _slots = new List<GameObject>();

    private BagType _bagType;
    private DB.InventoryItemData _inventoryData;
    private bool _canOperate;
    private UIScrollView _scrollView;

    public void SetData(DB.InventoryItemData inventoryData, bool canOperate, UIScrollView scrollView)
    {
        _inventoryData = inventoryData;
        _bagType = inventoryData.bagType;
        // Clicks are allowed only for the player's own piece; a piece owned by another uid stays
        // read-only whatever the caller passes.
        _canOperate = canOperate && inventoryData.uid == PlayerData.inst.uid;
        _scrollView = scrollView;
        Draw(inventoryData.internalId, inventoryData.enhanced, inventoryData.inlaidGems.GetAllGemData());
    }

    public void SetData(BagType bagType, int equipmentInternalId, UIScrollView scrollView)
    {
        // With no inventory piece, OnSlotClicked and Refresh both return at once.
        _inventoryData = null;
        _bagType = bagType;
        _canOperate = false;
        _scrollView = scrollView;
        Draw(equipmentInternalId, -1, null);
    }

    public void SetData(BagType bagType, ConfigEquipmentScrollInfo scrollInfo, UIScrollView scrollView)
    {
        // The scroll's equipmenID names the equipment config entry whose slots are drawn.
        SetData(bagType, scrollInfo.equipmenID, scrollView);
    }

    private GemConstant.SlotType SlotType
    {
        // Bag type DragonKnight maps to the dragon knight slot type and every other bag type to
        // lord; this picks the title text and the inlay popup's slot type.
        get { return _bagType == BagType.DragonKnight ? GemConstant.SlotType.dragon_knight : GemConstant.SlotType.lord; }
    }

    /// <summary>
    /// enhanced -1: no piece, every slot shows the level that opens it.
    /// </summary>
    private void Draw(int equipmentInternalId, int enhanced, List<DB.GemData> gems)
    {
        Clear();
        // The template stays hidden so only the clones show in the grid.
        if (slotTemplate != null)
            slotTemplate.SetActive(false);
        if (title != null)
            title.text = Utils.XLAT(SlotType == GemConstant.SlotType.dragon_knight ? "forge_armory_dk_runestone_display_title" : "forge_armory_gemstone_display_title");

        ConfigEquipmentMainInfo equipment = ConfigManager.inst.GetEquipmentMain(_bagType).GetData(equipmentInternalId);
        // With no config entry for the id, the grid is left empty after Clear.
        if (equipment == null)
            return;
        List<GemSlotConditions.Condition> conditions = equipment.GemSlotConditions.ConditionList;
        for (int i = 0; i < conditions.Count; i++)
        {
            // A slot's gem is the one whose slotId equals the slot's index in the condition list;
            // with no match the cell is empty.
            DB.GemData gem = gems == null ? null : gems.Find(g => g.slotId == i);
            // A slot is open once the enhance level reaches its requiredLv: requiredLv 5 is open
            // at enhanced 5 and closed at 4.
            bool open = enhanced >= conditions[i].requiredLv;
            // enhanced >= 0 tells AddSlot whether a real piece stands behind the cells, as the
            // equipment and scroll views pass -1.
            AddSlot(i, conditions[i], gem, open, enhanced >= 0);
        }
        if (grid != null)
        {
            grid.repositionNow = true;
            grid.Reposition();
        }
    }

    private void AddSlot(int slotIndex, GemSlotConditions.Condition condition, DB.GemData gem, bool open, bool hasPiece)
    {
        if (slotTemplate == null)
            return;
        // Cells go under the grid when there is one, otherwise under this object.
        GameObject slot = NGUITools.AddChild(grid != null ? grid.gameObject : gameObject, slotTemplate);
        slot.SetActive(true);
        _slots.Add(slot);

        UITexture icon = slot.GetComponentInChildren<UITexture>(true);
        UILabel label = slot.GetComponentInChildren<UILabel>(true);
        ConfigEquipmentGemInfo gemConfig = gem == null ? null : ConfigManager.inst.DB_EquipmentGem.GetData(gem.ConfigId);
        if (icon != null)
        {
            NGUITools.SetActive(icon.gameObject, gemConfig != null);
            if (gemConfig != null)
                BuilderFactory.Instance.HandyBuild(icon, gemConfig.IconPath);
        }
        // A gem shows its level as "+n"; a closed slot, or any slot when no piece is shown, shows
        // the level that opens it; an open empty slot of a piece is blank.
        if (label != null)
        {
            if (gemConfig != null)
                label.text = string.Format("+{0}", gemConfig.level);
            else if (!open || !hasPiece)
                label.text = Utils.XLAT("id_lv") + " " + condition.requiredLv;
            else
                label.text = string.Empty;
        }

        // The drag component lets a drag that starts on a cell still move the enclosing scroll
        // view.
        if (_scrollView != null)
        {
            UIDragScrollView drag = slot.GetComponent<UIDragScrollView>();
            if (drag == null)
                drag = slot.AddComponent<UIDragScrollView>();
            drag.scrollView = _scrollView;
        }

        // Only an inlaid gem or an open slot takes clicks, and only when operable; closed empty
        // slots get no button.
        if (_canOperate && (gem != null || open))
        {
            UIButton button = slot.GetComponent<UIButton>();
            if (button == null)
                button = slot.AddComponent<UIButton>();
            // Cleared first so handlers copied from the template along with its button do not fire
            // as well.
            button.onClick.Clear();
            DB.GemData slotGem = gem;
            GemConstant.GemType gemType = condition.gemType;
            EventDelegate.Add(button.onClick, () => OnSlotClicked(slotIndex, gemType, slotGem));
        }
    }

    private void OnSlotClicked(int slotIndex, GemConstant.GemType gemType, DB.GemData gem)
    {
        // Cells drawn without an inventory piece never open a popup.
        if (_inventoryData == null)
            return;
        // A filled slot opens the remove popup for its gem; an empty one opens the inlay popup
        // limited to the slot's gem type.
        if (gem != null)
        {
            EquipmentGemRemovePopup.Parameter parameter = new EquipmentGemRemovePopup.Parameter();
            parameter.gemData = gem;
            parameter.inventoryData = _inventoryData;
            parameter.slotIndex = slotIndex;
            parameter.callback = Refresh;
            UIManager.inst.OpenPopup("Gem/EquipmentGemRemovePopup", parameter);
        }
        else
        {
            EquipmentGemInsetPopup.Parameter parameter = new EquipmentGemInsetPopup.Parameter();
            parameter.slotType = SlotType;
            parameter.gemType = gemType;
            parameter.slotIndex = slotIndex;
            parameter.inventoryData = _inventoryData;
            parameter.callback = Refresh;
            UIManager.inst.OpenPopup("Gem/EquipmentGemInsetPopup", parameter);
        }
    }

    /// <summary>
    /// Redraws the piece's slots after a gem went in or out.
    /// </summary>
    private void Refresh()
    {
        // The popup may call back after this component was destroyed; Unity's overloaded equality
        // reports a destroyed object as null, so that case returns here.
        if (this == null || _inventoryData == null)
            return;
        // The piece is fetched again by owner uid and itemId because the stored data may predate
        // the gem change.
        DB.InventoryItemData current = DB.DBManager.inst.GetInventory(_bagType).GetByItemID(_inventoryData.uid, _inventoryData.itemId);
        if (current != null)
            SetData(current, _canOperate, _scrollView);
    }

    private void Clear()
    {
        for (int i = 0; i < _slots.Count; i++)
        {
            // Detached before Destroy, which only takes effect at the end of the frame, so the old
            // cells are no longer children when the grid repositions the new ones.
            _slots[i].transform.parent = null;
            Destroy(_slots[i]);
        }
        _slots.Clear();
    }
}
