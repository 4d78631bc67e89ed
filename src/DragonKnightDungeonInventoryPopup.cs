/*
 * Shows the dungeon bag as a grid of reusable cells, five per row, with an info panel inserted
 * after the row of the selected cell. InitUI reads the bag size and capacity from the knight
 * record and the items from the dungeon record, grows the cell list as needed, feeds each cell,
 * and updates the count and capacity labels. It runs again while the popup is shown whenever the
 * dungeon record changes or is removed. Clicking a cell deselects the previous one and moves the
 * info panel.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using DB;

public class DragonKnightDungeonInventoryPopup : Popup
{
    /// <summary>
    /// Cells per row, used both to round the cell count and to place the info panel.
    /// </summary>
    private const int ITEM_COUNT = 5;
    public const string POPUP_TYPE = "DragonKnight/DragonKnightDungeonInventoryPopup";

    public DungenItemRender itemRender;

    public DungenItemInfo info;

    public UIDiv div;

    public UILabel bagCount;
    public UILabel capacityLabel;

    private DungenItemRender selectedRender;
    /// <summary>
    /// Cells are reused across InitUI calls and are only ever added, never removed.
    /// </summary>
    private List<DungenItemRender> displayList = new List<DungenItemRender>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        
        InitUI();

        DBManager.inst.DB_DragonKnightDungeon.onDataChanged += OnDungeonChanged;
        DBManager.inst.DB_DragonKnightDungeon.onDataRemove += OnDungeonChanged;
    }

    private void OnDungeonChanged(DragonKnightDungeonData dungeonData)
    {
        InitUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        
        DBManager.inst.DB_DragonKnightDungeon.onDataChanged -= OnDungeonChanged;
        DBManager.inst.DB_DragonKnightDungeon.onDataRemove -= OnDungeonChanged;
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void InitUI()
    {
        // The knight and dungeon records at key 0 must exist, because their properties are read
        // here without null checks.
        int bagSize = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0).BagAmount;
        long maxCapacity = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0).Capacity;

        info.gameObject.SetActive(false);

        Dictionary<int, DragonKnightDungeonData.BagInfo> bagData = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0).BagData;

        // Rounds down to whole rows, then adds two more rows. For example, bag size 12 with 3
        // items gives (12/5+2)*5 = 20 cells, and bag size 10 also gives 20.
        int cellCount = (Mathf.Max(bagSize, bagData.Count) / ITEM_COUNT + 2) * ITEM_COUNT;

        List<DragonKnightDungeonData.BagInfo> bagItems = new List<DragonKnightDungeonData.BagInfo>();

        // Items fill cells in the dictionary's enumeration order, and the keys play no part in
        // placement.
        foreach (var kvp in bagData)
        {
            bagItems.Add(kvp.Value);
        }
        
        for (int i = 0; i < cellCount; i++)
        {
            DungenItemRender render;
            DragonKnightDungeonData.BagInfo data = (i < bagItems.Count) ? bagItems[i] : null;

            if (i >= displayList.Count)
            {
                GameObject go = NGUITools.AddChild(div.gameObject, itemRender.gameObject);
                go.SetActive(true);
                render = go.GetComponent<DungenItemRender>();
                displayList.Add(render);
            }
            else
            {
                render = displayList[i];
            }
            
            // The delegate is assigned rather than added, so reused cells never gain duplicate
            // handlers.
            render.OnSelectedItemDelegate = OnItemClickHandler;
            
            DungenItemRenderData renderData;

            // The flag is true only for empty cells at or past the bag size. With bag size 12,
            // empty cells 12 to 19 get true.
            if (data == null && i >= bagSize)
            {                
                renderData = new DungenItemRenderData(data, i, true);
            }
            else
            {
                renderData = new DungenItemRenderData(data, i, false);
            }
            
            render.FeedData(renderData);

            // Every cell starts deselected to match the info panel, which was hidden above.
            render.Selected = false;
            render.index = i;
        }

        div.Reposition();

        int currentAmount = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0).CurrentBagCount;
        bagCount.text = Utils.FormatThousands(currentAmount.ToString())
            + "/" + Utils.FormatThousands(bagSize.ToString());
        // Each label turns red once the current value reaches its limit.
        bagCount.color = currentAmount >= bagSize ? Color.red : Color.white;
        
        int currentCapacity = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0).CurrentBagCapacity;

        capacityLabel.text = Utils.FormatThousands(currentCapacity.ToString()) + "/" + Utils.FormatThousands(maxCapacity.ToString());
        capacityLabel.color = currentCapacity >= maxCapacity ? Color.red : Color.white;
    }

    private void OnItemClickHandler(DungenItemRender select)
    {
        if (select.Selected)
        {
            if (selectedRender != null && select.index != selectedRender.index)
            {
                selectedRender.Selected = false;
            }

            selectedRender = select;
            info.gameObject.SetActive(true);

            // With more than five cells, the panel goes after the selected row. For example, index
            // 7 gives (7/5+1)*5 = 10. With five or fewer cells, it goes at index Count. The column
            // passed on is 7%5 = 2.
            int index = displayList.Count > ITEM_COUNT ? (selectedRender.index / ITEM_COUNT + 1) * ITEM_COUNT : displayList.Count;
            info.transform.SetSiblingIndex(index);
            info.InitUI(selectedRender.renderData.bagInfo, (selectedRender.index % ITEM_COUNT));
        }
        else
        {
            info.gameObject.SetActive(false);
        }
        div.Reposition();
    }
}
