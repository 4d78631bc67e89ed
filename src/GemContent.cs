/*
 * Builds the gem list from the gem DB for the bag's slot type: bag gems are stacked into wrappers
 * by GemManager, each inlaid gem gets a wrapper of count one, and all are sorted and cloned from a
 * hidden template into the grid. One cell is selected at a time and feeds the detail panel. Init
 * subscribes to gem changes and removals so any change for the player redraws the whole list;
 * Dispose unsubscribes and destroys the cells.
 */
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

/// <summary>
/// The gem tab of the treasury: the player's gems of the bag's slot type (the bag's gems stacked
/// by gem, each inlaid gem on its own), how full the gem bag is, and the picked gem's level,
/// benefits and experience, with the way to refine it.
/// </summary>
public class GemContent : MonoBehaviour
{
    public GameObject empty;
    public GameObject leftInfo;
    public UIGrid grid;
    public UIScrollView scrollView;
    public EquipmentGemComponent template;

    public UITexture gemIcon;
    public UILabel gemName;
    public UILabel gemLevel;
    public UILabel gemBenefits;
    public UISlider expProgress;
    public UILabel expValue;
    public UILabel capacity;
    public UIButton refineBtn;

    private List<EquipmentGemComponent> contentList = new List<EquipmentGemComponent>();
    private EquipmentGemComponent current;
    /// <summary>
    /// Remembered across redraws by gem ID so a data change keeps the same gem picked; -1 means no
    /// pick yet.
    /// </summary>
    private long currentSelectGemId = -1;
    private BagType bagType;

    private GemConstant.SlotType SlotType
    {
        get { return bagType == BagType.DragonKnight ? GemConstant.SlotType.dragon_knight : GemConstant.SlotType.lord; }
    }

    /// <summary>
    /// Passing -1 keeps the previous pick; a pick no longer held falls back to the first cell.
    /// </summary>
    public void Init(BagType bagType, int selectedGemId = -1)
    {
        this.bagType = bagType;
        if (selectedGemId != -1)
            currentSelectGemId = selectedGemId;
        Draw();
        // Removed before added so calling Init again never subscribes twice.
        DBManager.inst.DB_Gems.onDataChanged -= OnGemDataChanged;
        DBManager.inst.DB_Gems.onDataChanged += OnGemDataChanged;
        DBManager.inst.DB_Gems.onDataRemoved -= OnGemDataChanged;
        DBManager.inst.DB_Gems.onDataRemoved += OnGemDataChanged;
    }

    public void Dispose()
    {
        DBManager.inst.DB_Gems.onDataChanged -= OnGemDataChanged;
        DBManager.inst.DB_Gems.onDataRemoved -= OnGemDataChanged;
        ClearGrid();
        if (gemIcon != null)
            BuilderFactory.Instance.Release(gemIcon);
    }

    private void OnGemDataChanged(long uid, long gemId)
    {
        // Changes to other players' gems are ignored.
        if (uid == PlayerData.inst.uid)
            Draw();
    }

    private void Draw()
    {
        ClearGrid();
        // The old cells were just destroyed, so the pick is found again among the new ones.
        current = null;
        List<GemData> gems = DBManager.inst.DB_Gems.GetGemDatasBySlotType(SlotType);
        List<GemData> inBag = gems.FindAll(gem => !gem.Inlaid);
        List<GemData> inlaid = gems.FindAll(gem => gem.Inlaid);
        List<GemDataWrapper> wrappers = GemManager.Instance.GetGemDataWrapper(inBag);
        // Inlaid gems are never merged: each stays its own cell with count 1.
        wrappers.AddRange(inlaid.ConvertAll(gem => new GemDataWrapper(gem, 1)));
        wrappers.Sort(CompareWrapper);

        NGUITools.SetActive(empty, wrappers.Count == 0);
        NGUITools.SetActive(leftInfo, wrappers.Count > 0);
        if (template != null)
            template.gameObject.SetActive(false);
        for (int i = 0; i < wrappers.Count; i++)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template.gameObject);
            go.SetActive(true);
            EquipmentGemComponent component = go.GetComponent<EquipmentGemComponent>();
            component.OnSelectedHandler = OnSelectedHandler;
            component.FeedData(new EquipmentGemComponentData(wrappers[i]));
            contentList.Add(component);
            // The first cell whose wrapped gem ID matches the remembered pick becomes current.
            if (current == null && wrappers[i].GemData.ID == currentSelectGemId)
                current = component;
        }
        // When the remembered gem is gone, the first cell is picked instead.
        if (current == null && contentList.Count > 0)
            current = contentList[0];
        if (current != null)
        {
            current.Select = true;
            FeedCurrent();
        }
        UpdateCapacity();
        grid.repositionNow = true;
        grid.Reposition();
        if (scrollView != null)
            scrollView.ResetPosition();
    }

    /// <summary>
    /// Higher level first, then by gem config.
    /// </summary>
    private static int CompareWrapper(GemDataWrapper x, GemDataWrapper y)
    {
        int levelX = x.GemData.Level;
        int levelY = y.GemData.Level;
        // Levels 3 and 5 put the level 5 gem first; at equal level the lower ConfigId comes first,
        // then the lower ID, so the order is the same on every redraw.
        if (levelX != levelY)
            return levelY.CompareTo(levelX);
        if (x.GemData.ConfigId != y.GemData.ConfigId)
            return x.GemData.ConfigId.CompareTo(y.GemData.ConfigId);
        return x.GemData.ID.CompareTo(y.GemData.ID);
    }

    private void OnSelectedHandler(EquipmentGemComponent selected)
    {
        // Picking the current cell again does nothing.
        if (current == selected)
            return;
        if (current != null)
            current.Select = false;
        current = selected;
        current.Select = true;
        FeedCurrent();
    }

    private void FeedCurrent()
    {
        GemData gem = current.gemDataWrapper.GemData;
        // Stored so the next redraw keeps this gem picked.
        currentSelectGemId = gem.ID;
        ConfigEquipmentGemInfo config = ConfigManager.inst.DB_EquipmentGem.GetData(gem.ConfigId);
        if (config == null)
            return;
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(config.itemID);
        if (gemIcon != null)
            BuilderFactory.Instance.HandyBuild(gemIcon, config.IconPath);
        if (gemName != null)
            gemName.text = item == null ? string.Empty : item.LocName;
        if (gemLevel != null)
            gemLevel.text = Utils.XLAT("id_lv") + " " + config.level;
        if (gemBenefits != null)
            gemBenefits.text = GemManager.Instance.GetGemBenefitsDescription(config.benefits);
        bool maxLevel = GemManager.Instance.IsGemMaxLevel(gem.ConfigId);
        if (expProgress != null)
            expProgress.value = maxLevel || config.expReqToNext <= 0 ? 1f : Mathf.Clamp01((float)gem.Exp / config.expReqToNext);
        if (expValue != null)
            expValue.text = maxLevel ? Utils.XLAT("id_uppercase_maxed") : string.Format("{0}/{1}", gem.Exp, config.expReqToNext);
        if (refineBtn != null)
            refineBtn.isEnabled = !maxLevel && !GemManager.Instance.IsExpGem(gem);
    }

    private void UpdateCapacity()
    {
        if (capacity == null)
            return;
        int total = GemManager.Instance.GetGemBagCapacity();
        // Used is the total minus what is left for this slot type: a total of 200 with 150 left
        // shows 50/200.
        int used = total - GemManager.Instance.GetGemBagLeftCapacity(SlotType);
        capacity.text = string.Format("{0}/{1}", used, total);
    }

    public void OnRefineClick()
    {
        if (current == null)
            return;
        EquipmentGemRefineDlg.Parameter parameter = new EquipmentGemRefineDlg.Parameter();
        parameter.gemId = current.gemDataWrapper.GemData.ID;
        parameter.slotType = SlotType;
        UIManager.inst.OpenDlg("Gem/EquipmentGemRefineDlg", parameter);
    }

    private void ClearGrid()
    {
        for (int i = 0; i < contentList.Count; i++)
        {
            // Each cell is disposed, then detached so the grid does not count it while it waits
            // for end-of-frame destruction.
            contentList[i].Dispose();
            contentList[i].transform.parent = null;
            Destroy(contentList[i].gameObject);
        }
        contentList.Clear();
    }
}
