/*
 * Shows one row of consumable items, up to the number of item renderers, with a detail panel for
 * the one the player selects. SetData binds each item to a renderer and indexes it by item id. A
 * renderer click runs OnItemClickHandler, which deselects the other renderers and calls Open to
 * fill in the name, description, hint text and buttons. Open reports back through OnOpenHandler so
 * the owner can collapse other rows, and OnUseItem or OnComposeItem then act on the selected id.
 * Item data updates are queued by OnItemDataChange and redrawn in Update, while UpdateItemCd is
 * driven from outside once per tick.
 */
using System;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

/// <summary>
/// Item group renderer.
/// </summary>
public class ItemGroupRenderer : MonoBehaviour
{
    /// <summary>
    /// Background highlights, one per renderer slot; Open shows only the one at the selected item's
    /// position.
    /// </summary>
    public UISprite[] bgs;
    public ItemRenderer[] itemRenderers;
    public UIButton useBt;
    public UIButton composeBt;
    public UILabel itemName;
    public UILabel itemDesc;
    public GameObject detailContent;
    public UILabel require;
    public UILabel normalTip;
    public UILabel useMethod;

    /// <summary>
    /// When set, OnUseItem hands the selected id here instead of using the item directly.
    /// </summary>
    public Action<int> OnItemUseHandler;
    /// <summary>
    /// Called at the end of Open so the owner can react, for instance by collapsing other rows.
    /// </summary>
    public Action<ItemGroupRenderer> OnOpenHandler;
    public Action OnRepositionComplete;

    /// <summary>
    /// Maps each item id to its renderer, for the items bound by SetData.
    /// </summary>
    private Dictionary<int, ItemRenderer> dict = new Dictionary<int, ItemRenderer>();
    /// <summary>
    /// Item ids in binding order, so an id's position here matches its renderer slot, its
    /// background in bgs and its entry in _itemDataList.
    /// </summary>
    private List<int> indexs = new List<int>();
    /// <summary>
    /// Ids whose data changed since the last frame; Update redraws them and then empties the list.
    /// </summary>
    private List<int> refreshList = new List<int>();
    private List<ConsumableItemData> _itemDataList;
    /// <summary>
    /// Id last passed to Open; Close does not reset it, so UpdateItemCd keeps refreshing that
    /// item's cooldown text.
    /// </summary>
    private int itemId;

    public bool Contains(int item_id)
    {
        return dict.ContainsKey(item_id);
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="items">Items.</param>
    public void SetData(List<ConsumableItemData> items)
    {
        // n counts the bound renderers, so the second loop hides only the unused slots.
        int n = 0;
        dict.Clear();
        indexs.Clear();
        // Item i goes to renderer i, so there must be no more items than itemRenderers; for
        // example, 3 items with 4 renderers bind slots 0 to 2 and hide slot 3.
        for (int i = 0; i < items.Count; i++)
        {
            ItemRenderer renderer = itemRenderers[i];
            ++n;
            NGUITools.SetActive(renderer.gameObject, true);
            renderer.StopAutoFillName();
            renderer.FeedData(GetIconData(items[i].internalId));
            renderer.OnSelectedItemDelegate = this.OnItemClickHandler;
            // Dictionary.Add throws on a repeated key, so each item id may appear only once in a
            // group.
            dict.Add(renderer.ItemID, renderer);
            indexs.Add(renderer.ItemID);
        }
        for (int i = n; i < itemRenderers.Length; i++)
        {
            ItemRenderer renderer = itemRenderers[i];
            NGUITools.SetActive(renderer.gameObject, false);
        }
        // Kept by reference for Open, which reads freeze state by slot index.
        _itemDataList = items;
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        // Drops the owner callbacks and bindings and unsubscribes from item updates, leaving the
        // row ready for pooling and a later SetData.
        OnOpenHandler = null;
        OnRepositionComplete = null;
        Close();
        dict.Clear();
        indexs.Clear();
        RemoveEventHandler();
    }

    /// <summary>
    /// Dispose this instance.
    /// </summary>
    public void Dispose()
    {
        // Dispose and Clear perform the same teardown.
        Clear();
    }

    /// <summary>
    /// Raises the item click handler event.
    /// </summary>
    /// <param name="item_id">Item id.</param>
    private void OnItemClickHandler(int item_id)
    {
        // Every other renderer is deselected; the clicked one has already toggled its own Selected
        // before calling here, so Open sees the new state.
        foreach (var key in dict.Keys) {
            if (key != item_id) {
                dict[key].Selected = false;
            }
        }
        Open(item_id);
    }

    public int SelectedItemId
    {
        get { return this._selectedItemId; }
    }

    /// <summary>
    /// -1 means nothing is selected; the use and compose actions require a positive id.
    /// </summary>
    private int _selectedItemId;

    /// <summary>
    /// Raises the on use item event.
    /// </summary>
    public void OnUseItem()
    {
        if (_selectedItemId > 0)
        {
            if (this.OnItemUseHandler != null)
            {
                this.OnItemUseHandler(_selectedItemId);
            }
            else
            {
                // Without a handler, the item is used through whatever ItemBaseUse instance Create
                // returns for this id.
                var itemBaseUse = ItemBaseUse.Create(_selectedItemId);
                itemBaseUse.UseItem();
            }
        }
    }

    public void OnComposeItem()
    {
        if (_selectedItemId > 0)
        {
            // The item's Param1 is the key into the compose table, and the popup receives the
            // compose entry's own internalId.
            ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(_selectedItemId);
            ItemComposeInfo itemComposeInfo = ConfigManager.inst.DB_ItemCompose.GetItemComposeInfo(itemStaticInfo.Param1);
            var id = itemComposeInfo.internalId;
            UIManager.inst.OpenPopup("ItemComposePopup", new ItemComposePopup.Parameter { itemcomposeid =  id});
        }
    }

    private void OnEnable()
    {
        if (GameEngine.IsAvailable)
        {
            // Removing first keeps a re-enable from subscribing the same handler twice; removing a
            // handler that is not subscribed does nothing for a C# event.
            RemoveEventHandler();
            AddEventHandler();
        }
    }


    void Update ()
    {
        // Redrawing here rather than in OnItemDataChange batches updates once per frame; an id
        // queued several times is redrawn once per entry.
        if (dict.Count > 0 && refreshList.Count > 0)
        {
            for (int i = 0; i < refreshList.Count; i++)
            {
                int id = refreshList[i];
                if (dict.ContainsKey(id))
                {
                    dict[id].FeedData(GetIconData(id));
                }
            }
            refreshList.Clear();
        }
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Open the specified item_id.
    /// </summary>
    /// <param name="item_id">Item identifier.</param>
    private void Open(int item_id)
    {
        // item_id must have been bound by SetData, since dict[item_id] below throws otherwise.
        var staticInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
        itemId = item_id;
        Utils.SetItemName(itemName, staticInfo.internalId);
        itemDesc.text = staticInfo.LocDescription;

        // The use button starts out visible only for items usable in the bag, and enabled only
        // when their cooldown is over; the block below narrows visibility further.
        NGUITools.SetActive(useBt.gameObject, ItemBag.CanUseInItemBag(item_id));
        useBt.isEnabled = ItemBag.GetItemLeftCdTime(item_id) <= 0;

        if (ItemBag.CanUseInItemBag(item_id))
        {
            // Both dragon checks and CheckCanUse must pass for the button to stay shown.
            var state = ItemBag.IsDragonItemUse(item_id) && ItemBag.IsDragonKnightItemUse(item_id);
            NGUITools.SetActive(useBt.gameObject, state);
            if (state)
            {
                NGUITools.SetActive(useBt.gameObject, ItemBag.Instance.CheckCanUse(item_id));
            }
        }

        // Hides every background, then shows the one at this slot only if the item is now
        // selected.
        int index = indexs.IndexOf(item_id);
        ItemRenderer renderer = dict[item_id];
        for (int i = 0; i < bgs.Length; i++)
        {
            NGUITools.SetActive(bgs[i].gameObject, false);
        }
        NGUITools.SetActive(bgs[index].gameObject, renderer.Selected);

        // The three optional labels are hidden first; at most one of require or useMethod is shown
        // again below.
        if(normalTip != null)
        {
            NGUITools.SetActive(normalTip.gameObject, false);
        }

        if (require != null)
        {
            NGUITools.SetActive(require.gameObject, false);
        }

        if (useMethod != null)
        {
            NGUITools.SetActive(useMethod.gameObject, false);
        }


        // Precedence for the hint: level requirement, then cooldown, then not usable yet, then the
        // use method text.
        if (!ItemBag.Instance.CheckCanUse(item_id))
        {
            var p = new Dictionary<string, string>();
            // "num" fills in the required level; for example, RequireLev 15 gives the value "15".
            p.Add("num", staticInfo.RequireLev.ToString());
            if (require != null)
            {
                require.text = ScriptLocalization.GetWithPara("item_requirement_description", p );
                NGUITools.SetActive(require.gameObject, true);
            }

        }
        else
        {
            if (!string.IsNullOrEmpty(staticInfo.CDGroup))
            {
                var tid = "item_use_cooldown_num_description";
                var p = new Dictionary<string, string>();
                // Without a running cooldown the text states the group's cooldown length in hours,
                // e.g. CDTime 8 gives "8H"; with time remaining, the parameters are replaced by
                // the formatted remaining time under a different key.
                p.Add("0", staticInfo.CDTime + "H");
                if (staticInfo.RemainTime > 0)
                {
                    p.Clear();
                    p.Add("1", Utils.FormatTime(staticInfo.RemainTime, true, false));
                    tid = "item_use_cooldown_num";
                }

                if (require != null)
                {
                    NGUITools.SetActive(require.gameObject, true);
                    require.text = ScriptLocalization.GetWithPara(tid, p);
                }
            }
            else if (!ItemBag.IsDragonItemUse(item_id) || !ItemBag.IsDragonKnightItemUse(item_id))
            {
                if (require != null)
                {
                    NGUITools.SetActive(require.gameObject, true);
                    require.text = ScriptLocalization.Get("item_cannot_use_yet_description", true);
                }
            }
            else if (!ItemBag.CanUseInItemBag(item_id) && !string.IsNullOrEmpty(staticInfo.UseMethod) && useMethod != null)
            {
                NGUITools.SetActive(useMethod.gameObject, true);
                useMethod.text = ScriptLocalization.Get(staticInfo.UseMethod, true);
            }

            // Freeze state is looked up by slot index, and the hint is appended in red using NGUI
            // color markup.
            if (_itemDataList != null && index < _itemDataList.Count && _itemDataList[index].IsFreeze)
            {
                itemDesc.text = staticInfo.LocDescription + "\n" + "[FF0000]" + _itemDataList[index].FreezeHint + "[-]";
            }

           
        }

        // The renderer's selection state decides whether this call opened or collapsed the row.
        if(renderer.Selected){
            _selectedItemId = item_id;
        }else{
            _selectedItemId = -1;
        }

        // The detail panel follows the selection; the compose button follows whether the item can
        // be built.
        NGUITools.SetActive(detailContent, renderer.Selected);
        bool canBuild = staticInfo.CanBuild;

        if (composeBt != null)
        {
            NGUITools.SetActive(composeBt.gameObject, canBuild);
        }

        // Also fires on collapse, when SelectedItemId is -1.
        if (OnOpenHandler != null)
        {
            OnOpenHandler(this);
        }
        NGUITools.SetDirty(this.gameObject);
    }

    /// <summary>
    /// delta is not used; each active renderer re-reads its own cooldown.
    /// </summary>
    public void UpdateItemCd(int delta)
    {
        foreach (var renderer in itemRenderers) {
            if(renderer.gameObject.activeInHierarchy){
                int cd = renderer.UpdateLeftCdTime();
                if(_selectedItemId == renderer.ItemID){
                    // Only the selected item's cooldown controls whether the use button is
                    // enabled.
                    useBt.isEnabled = cd <= 0;
                }
            }
        }
        // Repeats the cooldown text from Open for the last opened item, so the remaining time
        // counts down on each tick.
        var staticInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (staticInfo != null && !string.IsNullOrEmpty(staticInfo.CDGroup))
        {
            var tid = "item_use_cooldown_num_description";
            var p = new Dictionary<string, string>();
            p.Add("0", staticInfo.CDTime + "H");
            if (staticInfo.RemainTime > 0)
            {
                p.Clear();
                p.Add("1", Utils.FormatTime(staticInfo.RemainTime, true, false));
                tid = "item_use_cooldown_num";
            }

            if (require != null)
            {
                NGUITools.SetActive(require.gameObject, true);
                require.text = ScriptLocalization.GetWithPara(tid, p);
            }
        }
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        // Collapses the row without calling OnOpenHandler.
        NGUITools.SetActive(detailContent, false);
        foreach (var renderer in dict.Values) {
            renderer.Selected = false;
        }
        _selectedItemId = -1;
    }

    /// <summary>
    /// Adds the event handler.
    /// </summary>
    private void AddEventHandler()
    {
        // Only updates are watched here; item creation and removal are handled by ItemStoreDlg,
        // which rebuilds the rows.
        DB.DBManager.inst.DB_Item.onDataUpdated += this.OnItemDataChange;
    }

    /// <summary>
    /// Removes the event handler.
    /// </summary>
    private void RemoveEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataUpdated -= this.OnItemDataChange;
    }

    /// <summary>
    /// Raises the item data change event.
    /// </summary>
    /// <param name="item_id">Item identifier.</param>
    private void OnItemDataChange(int item_id)
    {
        // Changes to items that are not in this row are ignored.
        if (dict.ContainsKey(item_id))
        {
            refreshList.Add(item_id);
        }
    }

    /// <summary>
    /// Gets the icon data.
    /// </summary>
    /// <returns>The icon data.</returns>
    /// <param name="item_id">Item identifier.</param>
    private IconData GetIconData(int item_id)
    {
        // contents[0] is the owned count and contents[1] the localized level requirement; Data
        // carries the id that ItemRenderer.ItemID reads back.
        int count = ItemBag.Instance.GetItemCount(item_id);
        var item_info = ConfigManager.inst.DB_Items.GetItem(item_id);
        IconData data = new IconData();
        data.image = item_info.ImagePath;
        data.Data = item_id;
        data.contents = new string[2];
        data.contents[0] = count.ToString();
        var p = new Dictionary<string, string>();
        p.Add("num", item_info.RequireLev.ToString());
        data.contents[1] = ScriptLocalization.GetWithPara("item_requirement_name", p );
        return data;
    }
}
