/*
 * Shows a popup listing the marches stationed at a wonder, wonder tower or city tile, or a
 * caller-supplied set of marches when no tile is given. OnShow copies the Parameter into private
 * fields, prepares a pooled row template, subscribes to march, wonder and tower database events
 * and builds the UI. OnHide unsubscribes and returns every row to the pool. UpdateUI fills the
 * header with a capped current/capacity count and rebuilds one MarchTroopContainer row per march,
 * creating the captain's row first. Database events either rebuild the rows or close the popup
 * when the garrison empties, and a recalled march closes it unless it was a wonder reinforcement.
 */
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class KingdomWarMarchPopup : Popup
{
    /// <summary>
    /// Input for OnShow. ShowTroopsDetail passes each value of troops to DB_March.Get, so the
    /// values serve as march ids. troops and marchCaptainId are read only when tileData is null,
    /// and troopCount is read only for a City tile.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        /// <summary>
        /// An empty titleKey makes ShowTitleInfo fall back to the default troop-details title key.
        /// </summary>
        public string titleKey = string.Empty;
        public TileData tileData;
        public long troopCapacity;
        public long troopCount;
        public long marchCaptainId;
        public Dictionary<long, long> troops;
    }

    public UILabel panelTitle;
    public UILabel totalTroopsCount;

    public MarchTroopContainer troopPrefab;
    public UIScrollView scrollView;
    public UITable table;

    /// <summary>
    /// Holds the rows currently shown, keyed by the troops key. ClearData unsubscribes each row's
    /// recall handler and releases the row to itemPool. A key cannot repeat, because the keys come
    /// from a dictionary.
    /// </summary>
    private Dictionary<long, MarchTroopContainer> itemDict = new Dictionary<long, MarchTroopContainer>();
    private GameObjectPool itemPool = new GameObjectPool();

    private string titleKey;
    private TileData tileData;
    private long troopCapacity;
    private long troopCount;
    private Dictionary<long, long> _troops;
    private long _marchCaptainId;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        var param = orgParam as Parameter;
        // A null or foreign parameter leaves the fields from the previous show in place, because
        // ClearData does not reset them.
        if (param != null)
        {
            titleKey = param.titleKey;
            tileData = param.tileData;
            troopCapacity = param.troopCapacity;
            troopCount = param.troopCount;
            _troops = param.troops;
            _marchCaptainId = param.marchCaptainId;
        }

        // The pool must be initialised with the row template before UpdateUI, because
        // CreateItemRenderer takes every row from it and parents the row under the table.
        itemPool.Initialize(troopPrefab.gameObject, table.gameObject);

        // Handlers are attached before the first build, so a march removal or wonder update that
        // arrives while the popup is open triggers a rebuild.
        AddEventHandler();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        // Unsubscribing before ClearData keeps database events from rebuilding rows on a hidden
        // popup.
        RemoveEventHandler();

        ClearData();
    }

    #region Event Handler
    /// <summary>
    /// The database and recall handlers below also call this to close the popup.
    /// </summary>
    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
    #endregion

    #region UI Relative
    private void UpdateUI()
    {
        ShowTitleInfo();
        ShowTroopsDetail();
    }

    /// <summary>
    /// For a Wonder or WonderTower tile, the count comes from its data, or 0 if the data is
    /// missing. For a City tile it comes from the passed troopCount, and any other tile type leaves
    /// it at 0. Without a tile, the count is the sum of the troops dictionary's values.
    /// </summary>
    private void ShowTitleInfo()
    {
        panelTitle.text = Utils.XLAT(!string.IsNullOrEmpty(titleKey) ? titleKey : "id_uppercase_troop_details");

        long currentTroopCount = 0;
        if (tileData != null)
        {
            switch (tileData.TileType)
            {
                case TileType.Wonder:
                    var wonderData = tileData.WonderData;
                    currentTroopCount = wonderData != null ? wonderData.CurrentTroopsCount : 0;
                    break;
                case TileType.WonderTower:
                    var wonderTowerData = tileData.WonderTowerData;
                    currentTroopCount = wonderTowerData != null ? wonderTowerData.CurrentTroopsCount : 0;
                    break;
                case TileType.City:
                    currentTroopCount = troopCount;
                    break;
            }
        }
        else if (_troops != null && _troops.Count > 0)
        {
            foreach (var value in _troops.Values)
            {
                currentTroopCount += value;
            }
        }
        // The count is capped at capacity, so 12500 with capacity 10000 shows 10000 over 10000
        // before thousands formatting. Mathf.Min works on floats, so both values pass through
        // float before the cast back to long.
        currentTroopCount = (long)UnityEngine.Mathf.Min(currentTroopCount, troopCapacity);

        totalTroopsCount.text = Utils.FormatThousands(currentTroopCount.ToString()) + "/" + Utils.FormatThousands(troopCapacity.ToString());
    }

    /// <summary>
    /// Rebuilds all rows from scratch. ClearData runs first to return the previous rows, because
    /// this method runs again on every relevant database event.
    /// </summary>
    private void ShowTroopsDetail()
    {
        ClearData();

        // Missing wonder or tower data sets troops to null, which skips the row-building block
        // below and leaves the table empty.
        var troops = new Dictionary<long, long>();
        long capitainId = 0;
        if (tileData != null)
        {
            switch (tileData.TileType)
            {
                case TileType.Wonder:
                    var wonderData = tileData.WonderData;
                    troops = wonderData != null ? wonderData.Troops : null;
                    capitainId = wonderData != null ? wonderData.OWNER_UID : 0;
                    break;
                case TileType.WonderTower:
                    var wonderTowerData = tileData.WonderTowerData;
                    troops = wonderTowerData != null ? wonderTowerData.Troops : null;
                    capitainId = wonderTowerData != null ? wonderTowerData.OWNER_UID : 0;
                    break;
                case TileType.City:
                    // For a city, each reinforcement march for the tile owner is keyed by the
                    // march's owner uid, and only the first march per owner is kept. capitainId
                    // stays 0 here, so no row is created first unless a key is 0.
                    var marches = DBManager.inst.DB_March.GetReinforceByUid(tileData.OwnerID);
                    if (marches != null)
                    {
                        for (int i = 0 ; i < marches.Count ; i++)
                            if (!troops.ContainsKey(marches[i].ownerUid))
                                troops.Add(marches[i].ownerUid, marches[i].marchId);
                    }
                    break;
            }
        }
        else
        {
            // Without a tile, the caller's dictionary and captain id are used directly.
            troops = _troops;
            capitainId = _marchCaptainId;
        }

        // 最高指挥官
        if (troops != null)
        {
            // The captain's row is created before the others. The loop below skips that key so it
            // is not added to itemDict twice, since Dictionary.Add throws on a duplicate key.
            if (troops.ContainsKey(capitainId))
            {
                var marchData = DBManager.inst.DB_March.Get(troops[capitainId]);
                if (marchData != null)
                {
                    var item = CreateItemRenderer(marchData);
                    itemDict.Add(capitainId, item);
                }
            }

            // Troops List
            foreach (var id in troops.Keys)
            {
                if (capitainId == id)
                    continue;

                var marchData = DBManager.inst.DB_March.Get(troops[id]);
                // A march missing from the march database gets no row.
                if (marchData != null)
                {
                    var item = CreateItemRenderer(marchData);
                    itemDict.Add(id, item);
                }
            }
        }
        Utils.ExecuteInSecs(0.05f, () =>
        {
            Reposition();
        });
    }

    /// <summary>
    /// Takes a row from the pool and shows either the NoDragon placeholder or the DragonUIInfo,
    /// depending on withDragon. If either child is absent from the row, it is simply skipped.
    /// </summary>
    private MarchTroopContainer CreateItemRenderer(MarchData marchData)
    {
        var itemObj = itemPool.AddChild(table.gameObject);
        itemObj.SetActive(true);

        var item = itemObj.GetComponent<MarchTroopContainer>();

        var noDragon = itemObj.transform.Find("Table/NoDragon");
        var dragonUIInfo = itemObj.GetComponentInChildren<DragonUIInfo>();
        if (noDragon != null)
        {
            NGUITools.SetActive(noDragon.gameObject, !marchData.withDragon);
        }
        if (dragonUIInfo != null)
        {
            NGUITools.SetActive(dragonUIInfo.gameObject, marchData.withDragon);
        }

        // The march type picks the dragon's action string. Gather marches use gather, monster and
        // world-boss attacks use attack_monster, and reinforce uses defend. Every other type,
        // listed or not, uses attack.
        if (marchData.withDragon)
        {
            var actionType = string.Empty;
            switch (marchData.type)
            {
                case MarchData.MarchType.gather:
                    actionType = "gather";
                    break;
                case MarchData.MarchType.encamp:
                case MarchData.MarchType.city_attack:
                case MarchData.MarchType.encamp_attack:
                case MarchData.MarchType.gather_attack:
                case MarchData.MarchType.wonder_attack:
                case MarchData.MarchType.rally_attack:
                case MarchData.MarchType.rally:
                    actionType = "attack";
                    break;
                case MarchData.MarchType.monster_attack:
                case MarchData.MarchType.world_boss_attack:
                    actionType = "attack_monster";
                    break;
                case MarchData.MarchType.reinforce:
                    actionType = "defend";
                    break;
                default:
                    actionType = "attack";
                    break;
            }

            if (dragonUIInfo != null)
            {
                dragonUIInfo.SetDragonOwnerData(marchData.marchId);
                dragonUIInfo.SetDragon(marchData.dragonId, actionType, (int)marchData.dragon.tendency, (int)marchData.dragon.level);
            }
        }

        // useTileData tells the row whether the popup was opened from a map tile or from a
        // caller-supplied troop set.
        item.useTileData = tileData != null;
        item.SetData(TroopType.invalid, marchData.marchId, !marchData.withDragon, true);
        // ClearData undoes this subscription, so a pooled row that is reused later does not call
        // OnMarchRecalled twice.
        item.onMarchRecalled += OnMarchRecalled;

        return item;
    }

    /// <summary>
    /// Clears each row, drops its recall handler and returns it to itemPool, then empties itemDict.
    /// Runs before each rebuild and on hide.
    /// </summary>
    private void ClearData()
    {
        foreach (var item in itemDict)
        {
            item.Value.Clear();
            item.Value.onMarchRecalled -= OnMarchRecalled;

            GameObject itemObj = item.Value.gameObject;
            itemObj.SetActive(false);
            itemPool.Release(itemObj);
        }
        itemDict.Clear();
        itemPool.Clear();
    }

    /// <summary>
    /// Lays out the table, snaps the scroll view back to its start, then switches the scroll view
    /// object off and on again.
    /// </summary>
    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();

        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }
    #endregion

    #region Data Process
    /// <summary>
    /// Recalling any march closes the popup, except a wonder_reinforce recall, which leaves it
    /// open.
    /// </summary>
    private void OnMarchRecalled(MarchData.MarchType marchType)
    {
        if (marchType != MarchData.MarchType.wonder_reinforce)
        {
            OnCloseBtnPressed();
        }
    }

    /// <summary>
    /// Removing any march from the database rebuilds the header and the rows.
    /// </summary>
    private void OnMarchDataRemoved()
    {
        UpdateUI();
    }

    /// <summary>
    /// Reacts to an update of any wonder while the tile is a Wonder. A troop count of 0 or less
    /// closes the popup; otherwise the UI is rebuilt.
    /// </summary>
    private void OnWonderDataUpdated(DB.WonderData wonderData)
    {
        if (tileData != null && wonderData != null && tileData.TileType == TileType.Wonder)
        {
            if (wonderData.CurrentTroopsCount <= 0)
            {
                OnCloseBtnPressed();
                return;
            }

            UpdateUI();
        }
    }

    private void OnWonderTowerDataUpdated(WonderTowerData wonderTowerData)
    {
        // Unlike the wonder handler, this one also requires the updated object to be the same
        // instance as the tile's tower data.
        if (tileData != null && wonderTowerData != null && tileData.TileType == TileType.WonderTower && tileData.WonderTowerData == wonderTowerData)
        {
            if (wonderTowerData.CurrentTroopsCount <= 0)
            {
                OnCloseBtnPressed();
                return;
            }

            UpdateUI();
        }
    }

    /// <summary>
    /// Must be paired with RemoveEventHandler. OnShow and OnHide each call one of them once.
    /// </summary>
    private void AddEventHandler()
    {
        DBManager.inst.DB_March.onDataRemoved += OnMarchDataRemoved;
        DBManager.inst.DB_Wonder.onDataUpdate += OnWonderDataUpdated;
        DBManager.inst.DB_WonderTower.onDataUpdate += OnWonderTowerDataUpdated;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_March.onDataRemoved -= OnMarchDataRemoved;
        DBManager.inst.DB_Wonder.onDataUpdate -= OnWonderDataUpdated;
        DBManager.inst.DB_WonderTower.onDataUpdate -= OnWonderTowerDataUpdated;
    }
    #endregion
}
