/*
 * Runs the magic store dialog, which shows a list of goods slots, the player's holdings of each
 * cost item, a countdown to the next daily refresh and a paid or free manual refresh. OnOpen
 * computes the refresh time and builds the slots once, then subscribes to the per-second tick and
 * to item bag changes; OnClose unsubscribes and disposes the cost items. Replies from loadGoods,
 * buyGoods and refreshGoods all go into DB_Local_MagicStore first. RefreshDlg then replaces either
 * one slot or all of them with staggered animation. While a full replace runs, buy and refresh
 * buttons are blocked and mBlockFlag pauses the per-second price recolouring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class MagicStoreDlg : Dialog
{

    [Serializable]
    protected class Panel
    {
        // Header
        public UILabel leftDiscription;
        public UILabel resFood;					// Current food count.
        public UILabel resWood;					// Current wood count.
        public UILabel resOre;					// Current ore count.
        public UILabel resSilver;				// Current silver count.
        public UILabel refreshLeftTime;			// Panel refresh left time.
        // Bottom
        public Transform refreshCostContainer;	//消耗符文的容器
        public UILabel refreshCost;				// How much gold the manual refresh of all items costs.
        public UILabel refresh_free;			// The label about free refresh.
        public UIButton BT_refresh;				// The button refresh all items.
        // Right side
        public UITexture TT_PlayceHolder;		// 商人图片
        public MagicStoreItemSlot itemSlotOrg;	// The original template of a item slot.
        public UIScrollView scrollView;
        public UITable itemTabel;
        public List<MagicStoreItemSlot> items;	// The instance of the original.
        public UITable costItemsGrid;
        public MagicStoreCostItem costItemPrefab;
        public UILabel curGold;
        /// <summary>
        /// Cost item widgets keyed by item id; filled by GetCostItem and emptied in OnClose.
        /// </summary>
        public Dictionary<int, MagicStoreCostItem> costItems = new Dictionary<int, MagicStoreCostItem>();
    }


    /// <summary>
    /// Server timestamp of the next daily refresh; recomputed in OnOpen and UpdateData.
    /// </summary>
    int NextRefreshTime;
    /// <summary>
    /// True while a full replace runs; OnSecond skips price recolouring then.
    /// </summary>
    bool mBlockFlag = false;
    [SerializeField]
    Panel panel;

    /// <summary>
    /// Whether the slot list exists; slots are built once and afterwards only replaced.
    /// </summary>
    bool initialized = false;
    /// <summary>
    /// Seconds between successive slot replacements in ReplaceAll.
    /// </summary>
    float gap = 0.5f;

    

    void Start()
    {
        UIViewport uiViewPort = this.GetComponentInChildren<UIViewport>();
        if (null != uiViewPort)
        {
            // Points the viewport at the shared 2D UI camera.
            uiViewPort.sourceCamera = UIManager.inst.ui2DCamera;
        }
    }

    
    public void OpenMagicSelter()
    {
        UIManager.inst.OpenDlg("MagicSelterDlg", null, true, true, true);
    }    

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // 下一次刷新时间
        NextRefreshTime = PlayerData.inst.magicStoreUpdateTime / 24 / 3600 * 24 * 3600 + 24 * 3600;
        // 下次刷新距离现在经过的时间
        int left = NextRefreshTime - NetServerTime.inst.ServerTimestamp;

        // If the refresh time has already passed, nothing is built here; the first OnSecond tick
        // sees left <= 0 and calls Reload, whose reply builds the slots.
        if (left > 0)
        {
            UpdateData();
            if (!initialized)
            {
                InitItems();
            }
            initialized = true;
        }

        // 显示头像
        BuilderFactory.Instance.Build(panel.TT_PlayceHolder, "Texture/GUI_Textures/npc_store_character");

        // Added on every open and removed in OnClose, so each open/close pair leaves no handler
        // behind.
        AddEventHandler();
    }

    void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += this.OnSecond;
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChange;
        DBManager.inst.DB_Item.onDataRemoved += OnItemDataChange;
    }

    void OnItemDataChange(int itemid)
    {
        // Only items shown as cost items are refreshed; other bag changes are ignored.
        if (panel.costItems.ContainsKey(itemid))
        {
            panel.costItems[itemid].Refresh();
        }
    }

    void RemoveEventHandler()
    {
        // Avoids touching the Oscillator singleton when it is no longer available at close time.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= this.OnSecond;
        }
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChange;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChange;
    }

    void InitItems()
    {
        // A null goods list leaves the dialog without slots, and the caller still marks it
        // initialized.
        var items = DBManager.inst.DB_Local_MagicStore.GetGoods();
        if (items == null)
        {

            return;
        }

        for (int i = 0; i < items.Count; i++)
        {
            // Cloned from the template and named by position; the slot's index matches its
            // position in both the goods list and panel.items, which BuyItem and ReplaceItem rely
            // on.
            GameObject item_slot_instance = NGUITools.AddChild(panel.itemTabel.gameObject, panel.itemSlotOrg.gameObject);
            item_slot_instance.name = string.Format("item_slot_{0}", 100 + i);
            item_slot_instance.SetActive(true);
            MagicStoreItemSlot.Data data = new MagicStoreItemSlot.Data();
            data.itemInteranlId = items[i];
            data.inIndex = i;
            data.onBuyButtonClickEvent = OnBuyButtonClick;
            MagicStoreItemSlot slot = item_slot_instance.GetComponent<MagicStoreItemSlot>();
            slot.Init(data);
            panel.items.Add(slot);
        }
        panel.itemTabel.Reposition();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        BuilderFactory.Instance.Release(panel.TT_PlayceHolder);
        RemoveEventHandler();

        // Releases each cost widget's textures and empties the map, so the next open's
        // RefreshCostItems creates new entries.
        foreach (var cost in panel.costItems.Values)
        {
            if (cost != null) cost.Dispose();
        }
        panel.costItems.Clear();
    }

    /// <summary>
    /// Called every second with the server time. At or past zero the label shows zero and Reload is
    /// tried every tick; Reload itself decides whether a request is due.
    /// </summary>
    void OnSecond(int serverTime)
    {
        int left = NextRefreshTime - serverTime;
        if (left <= 0)
        {
            left = 0;
            Reload();
        }

        panel.refreshLeftTime.text = Utils.FormatTime(left, false);
        panel.curGold.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
        // Update buy button
        if (!mBlockFlag)
        {
            // Recolours each slot's price against the bag, except during a full replace while
            // slots are animating.
            for (int i = 0; i < panel.items.Count; i++)
            {
                panel.items[i].RefreshCost();
            }
        }
    }

    void UpdateData()
    {
        // Integer division floors the update timestamp to the start of its day, then one day is
        // added: for 90000, 90000 / 24 / 3600 = 1, so the result is 1 * 86400 + 86400 = 172800.
        NextRefreshTime = PlayerData.inst.magicStoreUpdateTime / 24 / 3600 * 24 * 3600 + 24 * 3600;

        int left = NextRefreshTime - NetServerTime.inst.ServerTimestamp;

        if (left <= 0)
        {
            left = 0;
        }

        panel.refreshLeftTime.text = Utils.FormatTime(left, false);
        panel.refreshLeftTime.text = Utils.FormatTime(left, false);

        panel.refreshLeftTime.text = Utils.FormatTime(NextRefreshTime - NetServerTime.inst.ServerTimestamp, false);

        // Cost item counts and the refresh price are redrawn on every data update, before any slot
        // replacement.
        RefreshCostItems();
        ResfreshCost();
    }

    /// <summary>
    /// index -1 replaces all slots; any other value replaces only that slot without blocking
    /// buttons.
    /// </summary>
    void RefreshDlg(int index = -1)
    {
        UpdateData();

        // Replace all item.(Float animation included.)
        if (index == -1)
        {
            // With 6 goods and a gap of 0.5, the coroutine runs about 3 seconds before buttons
            // return.
            StartCoroutine(ReplaceAll());
            panel.BT_refresh.isEnabled = false;
            // Block all buttons.
            SetItemsButtonEnable(false);
        }
        //	No need to block. Because replaced only one item.
        else
        {
            ReplaceItem(index);
        }
    }

    // Block or unblock all buy buttons.

    void SetItemsButtonEnable(bool enable)
    {
        for (int i = 0, max = panel.items.Count; i < max; i++)
        {
            panel.items[i].ButtonEnable = enable;
        }
        // mBlockFlag is the inverse of enable so OnSecond knows when slots are blocked.
        mBlockFlag = !enable;
    }

    // Replace all items at once.

    IEnumerator ReplaceAll()
    {
        // Slot i is replaced, then the loop waits gap seconds, so replacements appear one after
        // another.
        var items = DBManager.inst.DB_Local_MagicStore.GetGoods();
        for (int i = 0; i < items.Count; i++)
        {
            ReplaceItem(i);
            yield return new WaitForSeconds(gap);
        }
        // Unblocks only after the last slot has started its replacement.
        panel.BT_refresh.isEnabled = true;
        // Restore all buttons.
        SetItemsButtonEnable(true);
    }

    // Replace simgle item.

    void ReplaceItem(int index)
    {
        MagicStoreItemSlot.Data data = new MagicStoreItemSlot.Data();
        var items = DBManager.inst.DB_Local_MagicStore.GetGoods();
        // index must be valid in both the goods list and panel.items, which holds while both lists
        // keep the same length.
        data.itemInteranlId = items[index];
        data.inIndex = index;
        data.onBuyButtonClickEvent = OnBuyButtonClick;
        // A new animator per replacement swaps the existing slot for one built from data.
        DynamicReplaceAnimator replaceAnimator = new DynamicReplaceAnimator();
        replaceAnimator.PlayReplaceAnimation(panel.items[index], data);
    }

    // What's going to happen when click slot buy button.

    public void OnBuyButtonClick(int index)
    {
        BuyItem(index);
    }

    public void OnShowIAP()
    {
        Utils.ShowIAPStore(null);
    }

    void RefreshCostItems()
    {
        // Each configured cost item gets a cached widget; SetData rebuilds only when the widget's
        // id changes.
        var materials = ConfigManager.inst.DB_MagicStore.GetAllCostItems();
        for (int i = 0; i < materials.Count; i++)
        {
            var cost = GetCostItem(materials[i]);
            cost.SetData(materials[i]);
        }
        panel.costItemsGrid.Reposition();
    }

    /// <summary>
    /// Returns the cached widget, or clones the prefab under the grid, activates it and caches it
    /// by id.
    /// </summary>
    MagicStoreCostItem GetCostItem(int itemId)
    {
        if (panel.costItems.ContainsKey(itemId))
        {
            return panel.costItems[itemId];
        }
        else
        {
            GameObject go = NGUITools.AddChild(panel.costItemsGrid.gameObject, panel.costItemPrefab.gameObject);
            NGUITools.SetActive(go, true);
            var cost = go.GetComponent<MagicStoreCostItem>();
            panel.costItems.Add(itemId, cost);
            return cost;
        }
    }

    void ResfreshCost()
    {
        // The price depends on how many refreshes were bought; a price of 0 shows the free label
        // instead of the cost.
        int curCost = ConfigManager.inst.DB_MagicStoreRefreshPrice.GetPrice(DBManager.inst.DB_Local_MagicStore.buyTimes);

        if (curCost > 0)
        {
            panel.refreshCostContainer.gameObject.SetActive(true);
            panel.refresh_free.gameObject.SetActive(false);
            panel.refreshCost.text = curCost.ToString();
            // Red only when the price exceeds the player's gold; equal gold stays white.
            if (curCost > PlayerData.inst.userData.currency.gold)
            {
                panel.refreshCost.color = Color.red;
            }
            else
            {
                panel.refreshCost.color = Color.white;
            }
        }
        else
        {
            panel.refreshCostContainer.gameObject.SetActive(false);
            panel.refresh_free.gameObject.SetActive(true);
        }
    }

    public void Reload()
    {
        var orignalTime = PlayerData.inst.magicStoreUpdateTime;
        var currentTime = NetServerTime.inst.ServerTimestamp;

        // Compares two-hour buckets of the last update and now: 7100 / 7200 = 0 and 7300 / 7200 =
        // 1, so a request goes out after only 200 seconds, while two times in one bucket send
        // nothing.
        if (orignalTime / 7200 < currentTime / 7200)
        {
            var port = MessageHub.inst.GetPortByAction("magicStore:loadGoods");
            // Set before the request, so later per-second calls in the same bucket do not resend
            // it while the reply is pending.
            PlayerData.inst.magicStoreUpdateTime = NetServerTime.inst.ServerTimestamp;
            port.SendRequest(null, delegate (bool arg1, object arg2)
            {
                DBManager.inst.DB_Local_MagicStore.Update(arg2, NetServerTime.inst.ServerTimestamp);
                // The first reply after an open without slots builds them; later replies replace
                // all slots with animation.
                if (!initialized)
                {
                    UpdateData();
                    InitItems();
                    initialized = true;
                }
                else
                {
                    RefreshDlg();
                }

            }, true);
        }
    }

    public void BuyItem(int slotIndex)
    {
        // slotIndex is zero-based; the server's slot_id is one-based, so slot 0 is sent as 1.
        var itemId = panel.items[slotIndex].npcStoreItemInteranlId;

        // Read before the request so the reply can show the reward animation with this item's icon
        // and amount.
        MagicStoreInfo info = ConfigManager.inst.DB_MagicStore.GetData(itemId);

        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(info.RewardItemId);

        var port = MessageHub.inst.GetPortByAction("magicStore:buyGoods");

        port.SendRequest(Utils.Hash("uid", PlayerData.inst.uid, "slot_id", slotIndex + 1), delegate (bool arg1, object arg2)
        {
            // Store data is updated and the slot replaced whatever the outcome; only a successful
            // purchase plays the reward animation and sound.
            DBManager.inst.DB_Local_MagicStore.Update(arg2, NetServerTime.inst.ServerTimestamp);
            RefreshDlg(slotIndex);
            if (arg1)
            {
                RewardsCollectionAnimator.Instance.Clear();
                ItemRewardInfo.Data effect = new ItemRewardInfo.Data();
                effect.count = info.RewardValue;
                effect.icon = itemInfo.ImagePath;
                RewardsCollectionAnimator.Instance.items.Add(effect);
                RewardsCollectionAnimator.Instance.CollectItems(true);
                AudioManager.Instance.PlaySound("sfx_city_trading_post_buy", false);
            }
        }, true);
    }

    //点击购买符文
    public void OnRunesClicked()
    {
        Utils.ShowIAPStore(null);
    }

    public void Refresh()
    {
        // Same price rule as ResfreshCost: a positive price asks for confirmation showing the
        // amount, a price of 0 refreshes at once.
        int curCost = ConfigManager.inst.DB_MagicStoreRefreshPrice.GetPrice(DBManager.inst.DB_Local_MagicStore.buyTimes);

        if (curCost > 0)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("num", curCost.ToString());

            UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter()
            {
                confirmButtonClickEvent = () =>
                {
                    // Sent only after the player confirms; the reply replaces all slots the same
                    // way as the free path.
                    var port = MessageHub.inst.GetPortByAction("magicStore:refreshGoods");
                    port.SendRequest(null, delegate (bool arg1, object arg2)
                    {
                        DBManager.inst.DB_Local_MagicStore.Update(arg2, NetServerTime.inst.ServerTimestamp);
                        RefreshDlg();
                        AudioManager.Instance.PlaySound("sfx_city_trading_post_refresh", false);
                    }, true);
                },
                description = ScriptLocalization.GetWithPara("confirm_gold_spend_trading_post_refresh_desc", param, true),
                goldNum = curCost
            });
        }
        else
        {
            var port = MessageHub.inst.GetPortByAction("magicStore:refreshGoods");
            port.SendRequest(null, delegate (bool arg1, object arg2)
            {
                DBManager.inst.DB_Local_MagicStore.Update(arg2, NetServerTime.inst.ServerTimestamp);
                RefreshDlg();
                AudioManager.Instance.PlaySound("sfx_city_trading_post_refresh", false);
            }, true);

        }

    }

}
