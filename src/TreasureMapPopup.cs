/*
 * Shows the treasure maps a player holds as one consumable item, one map at a time, with its
 * coordinates and a reward list. OnOpen loads the item's bag data, and every change of index
 * (opening, the arrows, a discard) goes through UpdateUI. UpdateUI may first ask the server to
 * open a map, then reads the map id from the item's properties and refreshes the labels, the
 * arrows and the reward grid. The popup closes itself when the bag holds none of the item, and
 * Goto moves the world view to the current map's tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

public class TreasureMapPopup : Popup
{
    public class Paramenter : Popup.PopupParameter
    {
        public ItemStaticInfo itemInfo;
    }

    public GameObject m_ItemPrefab;

    public UIButton m_ArrowLeft;
    public UIButton m_ArrowRight;
    public UILabel m_Location;
    public UILabel m_Title;

    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public UITexture m_Banner;
    
    /// <summary>
    /// Zero-based position within the item's quantity. The title shows it plus one, so index 1 of 3
    /// reads "(2/3)".
    /// </summary>
    private int _currentMapIndex = 0;
    private ItemStaticInfo _itemInfo;
    private DB.ConsumableItemData _itemData;
    private DB.TreasureMapData _mapData;

    static System.Action cmt;
    private List<TreasureItemRenderer> _itemList = new List<TreasureItemRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        Paramenter parameter = orgParam as Paramenter;

        _itemInfo = parameter.itemInfo;

        // Its quantity bounds the map index, and its properties list holds the map ids read in
        // UpdateUI.
        _itemData = DBManager.inst.DB_Item.Get(_itemInfo.internalId);

        UpdateUI();
    }
    
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }
    
    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnDiscardPressed()
    {
        MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
        parameter.title = Utils.XLAT("id_uppercase_warning");
        parameter.content = Utils.XLAT("kingdom_treasure_map_discard_confirm_description");
        parameter.yes = Utils.XLAT("id_uppercase_yes");
        parameter.no = Utils.XLAT("id_uppercase_no");
        // Runs only after the player confirms; the request names the map now on screen by its map
        // id.
        parameter.yesCallback = () =>
        {
            Hashtable postData = new Hashtable();
            postData["item_id"] = _itemInfo.internalId;
            postData["map_id"] = _mapData.MapId;
            MessageHub.inst.GetPortByAction("TreasureMap:discardTreasureMap").SendRequest(postData, (ret, data) =>
            {
                if (ret)
                {
                    // After a successful discard, the index is clamped into 0..quantity-1 and the
                    // view is reloaded; if none of the item is left, UpdateUI closes the popup.
                    _currentMapIndex = _currentMapIndex < 0 ? 0 : _currentMapIndex;
                    _currentMapIndex = _currentMapIndex >= _itemData.quantity ? _itemData.quantity -1 : _currentMapIndex;
                    UpdateUI();
                }
            });
        };
        parameter.noCallback = () =>
        {

        };
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
    }

    public void OnGotoPressed()
    {
        LPTile tile = new LPTile();
        // The kingdom comes from the player's own city, and only X and Y come from the map.
        tile.k = PlayerData.inst.playerCityData.cityLocation.K;
        tile.x = _mapData.MapX;
        tile.y = _mapData.MapY;
        tile.circle = true;
        LinkerHub.Instance.LHGotoTile(tile);
        
        OnClosePressed();
    }
    
    public void OnNextPressed()
    {
        _currentMapIndex++;
        // Clamped at the last map: with quantity 3, pressing next at index 2 gives 3, which falls
        // back to 2. UpdateMapUI also hides each arrow at its end.
        _currentMapIndex = _currentMapIndex >= _itemData.quantity ? _itemData.quantity -1 : _currentMapIndex;
        UpdateUI();
    }
    
    public void OnPrevPressed()
    {
        _currentMapIndex--;
        _currentMapIndex = _currentMapIndex < 0 ? 0 : _currentMapIndex;
        UpdateUI();
    }
    
    void UpdateUI()
    {
        BuilderFactory.Instance.HandyBuild(m_Banner, "Texture/GUI_Textures/treasure_map_image", null, true, true);
        
        RequestCurrentMap(() =>
        {
            // Checked on every refresh, so the popup closes once the last map is gone.
            int count = ItemBag.Instance.GetItemCount(_itemData.internalId);
            if (count == 0)
            {
                OnClosePressed();
                return;
            }
            long mapId = _itemData.properties[_currentMapIndex];
            _mapData = DBManager.inst.DB_Treasure.Get(mapId);
            
            UpdateMapUI();
        });
    }
    
    void UpdateMapUI()
    {
        string title = Utils.XLAT("kingdom_uppercase_treasure_map");
        
        m_Title.text = string.Format("{0} ({1}/{2})", title, (_currentMapIndex + 1), _itemData.quantity);
        m_Location.text = string.Format("X:{0} Y:{1}", _mapData.MapX, _mapData.MapY);
        
        m_ArrowLeft.gameObject.SetActive(_currentMapIndex > 0);
        m_ArrowRight.gameObject.SetActive(_currentMapIndex < _itemData.quantity - 1);
        
        UpdateList();
    }
    
    void ClearList()
    {
        foreach (TreasureItemRenderer item in _itemList)
        {
            item.gameObject.SetActive(false);
            // Destroy only takes effect at the end of the frame, so the cells are hidden and
            // unparented first, which keeps the grid's Reposition in this frame from counting
            // them.
            item.transform.parent = null;
            GameObject.Destroy(item.gameObject);
        }
        
        _itemList.Clear();
    }
    
    void UpdateList()
    {
        ClearList();
        
        // The rewards come from the item's Param1 config and not from the current map, so every
        // map of this item shows the same list.
        TreasureMapInfo mapInfo = ConfigManager.inst.DB_TreasureMap.Get(_itemInfo.Param1);
        
        List<DropMainData> list = ConfigManager.inst.DB_DropMain.GetDropMainDataListByDropGroupId(mapInfo.drop_id);
            
        for (int i = 0; i < list.Count; i++)
        {
            DropMainData data = list[i];
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(data.ItemId);

            GameObject item = Utils.DuplicateGOB(m_ItemPrefab, m_Grid.transform);
            item.SetActive(true);
            
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            
            TreasureItemRenderer itemRenderer = item.GetComponent<TreasureItemRenderer>();
            itemRenderer.SetData(data);
            
            _itemList.Add(itemRenderer);
        }
        
        // The children are ordered by OnCustomSort before layout, and then the scroll view goes
        // back to its start.
        m_Grid.sorting = UIGrid.Sorting.Custom;
        m_Grid.onCustomSort = OnCustomSort;
        m_Grid.Reposition();
        
        m_ScrollView.ResetPosition();
    }
    
    int OnCustomSort(Transform x, Transform y)
    {
        TreasureItemRenderer render1 = x.GetComponent<TreasureItemRenderer>();
        TreasureItemRenderer render2 = y.GetComponent<TreasureItemRenderer>();
        // Sorts by ascending priority: priorities 2 and 7 give -5, so the first item is placed
        // first.
        return render1.ItemInfo.Priority - render2.ItemInfo.Priority;
    }
    
    void RequestCurrentMap(System.Action callback)
    {
        // An index past the ids held in properties sends an openTreasureMap request, and the
        // callback runs only if that request succeeds. A known index runs the callback at once.
        if (_currentMapIndex >= _itemData.properties.Count)
        {
            Hashtable postData = new Hashtable();
            postData["item_id"] = _itemInfo.internalId;
            MessageHub.inst.GetPortByAction("TreasureMap:openTreasureMap").SendRequest(postData, (ret, data) =>
            {
                if (ret && callback != null)
                    callback();
            });
        }
        else
        {
            if (callback != null)
                callback();
        }
    }
}
