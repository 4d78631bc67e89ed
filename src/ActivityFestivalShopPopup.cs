/*
 * Runs the festival exchange shop panel. Show asks the server for the slot list, and every server
 * reply, whether from a load, an exchange or a refresh, lands in OnRefreshCallback. That callback
 * decodes the reply into Data and rebuilds the top bar and the slot views. Data holds the decoded
 * server state and the config chain from activity to exchange group to cost item; its itemCount
 * and festivalCost are reread on every access. A once-per-second tick counts down to the automatic
 * refresh and reloads when it runs out, and item database changes re-check which buy buttons are
 * affordable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;

public class ActivityFestivalShopPopup : MonoBehaviour
{
    [System.Serializable]
    public class Panel
    {
        public UIButton BT_Back;
        public UIViewport viewPort;
        public UITexture costIcon;
        public UILabel costValue;
        public UILabel refreshTime;
        public UIButton BT_Refresh;
        public UITexture TT_RefreshIcon;
        public UILabel LB_RefreshCost;
        public UIButton BT_FreeRefresh;

        public UIScrollView slotScrollView;
        public UIGrid slotContainer;
        public ActivityFestivalShopSlot orgSlot;

        public List<ActivityFestivalShopSlot> slots = new List<ActivityFestivalShopSlot>();
    }
    /// <summary>
    /// Decoded shop state for one activity; itemCount and festivalCost are not cached, so each read
    /// follows the player's current stock and the current refresh count.
    /// </summary>
    public class Data
    {
        public int activityId;
        public int lastRefreshTime;
        public int refreshCount;
        public FestivalExchangeInfo festivalExchange;
        public ItemStaticInfo item;
        public List<int> items = new List<int>();
        public int itemCount { get { return DBManager.inst.DB_Item.GetQuantity(item.internalId); } }
        /// <summary>
        /// Price of the next paid refresh, looked up by how many refreshes have been bought; a
        /// price of zero makes the popup show the free refresh button.
        /// </summary>
        public int festivalCost { get { return festivalExchange.GetCostByRefreshCount(refreshCount); } }
        public struct Param
        {
            public const string ACTIVITY_ID = "items";
            public const string LAST_REFRESH_TIME = "last_sync_time";
            public const string REFRESH_COUNT = "buy_times";
            public const string ITEMS = "items";
        }
        /// <summary>
        /// Resolves the exchange config and cost item from activityId first, so activityId must be
        /// set before the call; if the activity config is missing, festivalExchange keeps its
        /// previous value.
        /// </summary>
        public void Decode(object res)
        {
            var af = ConfigManager.inst.DB_FestivalActives.GetData(activityId);
            if (af != null)
            {
                festivalExchange = ConfigManager.inst.DB_FestivalExchange.GetData(af.exchange_group_id);
            }
            if (festivalExchange != null)
            {
                item = ConfigManager.inst.DB_Items.GetItem(festivalExchange.itemCostId);
            }
            var data = res as Hashtable;
            if (data != null)
            {
                DatabaseTools.UpdateData(data, Param.LAST_REFRESH_TIME, ref lastRefreshTime);
                DatabaseTools.UpdateData(data, Param.REFRESH_COUNT, ref refreshCount);
                var table = data["items"] as Hashtable;
                if (table != null)
                {
                    // The slot list is rebuilt from scratch; entries are keyed "1" to "N", so list
                    // position i holds the reward config id for slot i + 1.
                    items.Clear();
                    int t = 0;
                    for (int i = 1; i <= table.Count; i++)
                    {
                        DatabaseTools.UpdateData(table, i.ToString(), ref t);
                        items.Add(t);
                    }
                }
            }
        }
    }
    /// <summary>
    /// True while OnSecond is attached to the oscillator, so the handler is added once and removed
    /// only if it was added.
    /// </summary>
    private bool secondEvent = false;
    /// <summary>
    /// Bitmask of slots whose flip animation must replay even when their item id is unchanged; bit
    /// i stands for slot i + 1.
    /// </summary>
    private int revertFlag = 0;

    [SerializeField]
    Panel panel;
    Data data = new Data();
    /// <summary>
    /// Reward config id of the slot just exchanged; a nonzero value tells OnRefreshCallback to play
    /// the reward collection effect.
    /// </summary>
    private int buyItemId = 0;

    public void Show(int activityId)
    {
        if (panel.viewPort.sourceCamera == null)
        {
            panel.viewPort.sourceCamera = UIManager.inst.ui2DCamera;
        }

        gameObject.SetActive(true);
        data.activityId = activityId;
        _count = 0;
        revertFlag = 0;
        buyItemId = 0;
        RequestManager.inst.SendRequest("activity:loadItems", Utils.Hash(), OnRefreshCallback);
        DBManager.inst.DB_Item.onDataChanged += OnItemUpdate;
    }
    void OnDestroy()
    {
        // Lets OnRefreshCallback ignore a server reply that arrives after the component is
        // destroyed.
        _isDestroy = true;
    }
    void OnDisable()
    {
        if (GameEngine.IsAvailable)
        {
            DBManager.inst.DB_Item.onDataChanged -= OnItemUpdate;
        }
        secondEvent = false;
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }
    void OnItemUpdate(int itemid)
    {
        if (data.festivalExchange == null) return;

        if (data.item == null) return;
        // Only changes to the cost item matter; each slot re-enables or disables its buy button
        // against the new stock.
        if (itemid == data.item.internalId)
        {
            for (int i = 0; i < panel.slots.Count; i++)
            {
                panel.slots[i].Check(data.itemCount);
            }
        }
    }
    public void Hide()
    {
        for (int i = 0; i < panel.slots.Count; i++)
        {
            panel.slots[i].Release();
        }
        DBManager.inst.DB_Item.onDataChanged -= OnItemUpdate;
        if (secondEvent)
        {
            secondEvent = false;
            if (Oscillator.IsAvailable)
            {
                Oscillator.Instance.secondEvent -= OnSecond;
            }
        }
        // OnRefreshCallback builds these icons only when they are empty, so releasing them here
        // lets the next Show rebuild them.
        if (panel.costIcon.mainTexture != null)
        {
            BuilderFactory.Instance.Release(panel.costIcon);
        }
        if (panel.TT_RefreshIcon.mainTexture != null)
        {
            BuilderFactory.Instance.Release(panel.TT_RefreshIcon);
        }
        gameObject.SetActive(false);
    }

    private bool _isDestroy = false;
    public void OnRefreshCallback(bool result, object orgSrc)
    {
        if (_isDestroy)
        {
            return;
        }
        if (result)
        {
            data.Decode(orgSrc);
            // A nonzero buyItemId means this reply answers an exchange, so the bought reward is
            // shown through the collection animator and a sound.
            if (buyItemId != 0)
            {
                var rewardConfig = ConfigManager.inst.DB_FestivalExchangeReward.GetData(buyItemId);
                var item = ConfigManager.inst.DB_Items.GetItem(rewardConfig.itemRewardId);
                ItemRewardInfo.Data reward = new ItemRewardInfo.Data();
                reward.count = rewardConfig.itemRewardValue;
                reward.icon = item.ImagePath;
                RewardsCollectionAnimator.Instance.Clear();
                RewardsCollectionAnimator.Instance.items.Add(reward);
                RewardsCollectionAnimator.Instance.CollectItems();
                AudioManager.Instance.PlaySound("sfx_harvest_timed_chest", false);
            }
        }
        else
        {
            return;
        }
        if (panel.costIcon.mainTexture == null)
        {
            BuilderFactory.Instance.Build(panel.costIcon, data.item.ImagePath, null, true, false, true);
        }

        if (panel.TT_RefreshIcon.mainTexture == null)
        {
            BuilderFactory.Instance.Build(panel.TT_RefreshIcon, data.item.ImagePath, null, true, false, true);
        }

        SetTopValue();
        // Example: with a refresh cost of 20 and 15 items held, the paid refresh button is shown
        // but stays disabled.
        if (data.festivalCost == 0)
        {
            panel.BT_FreeRefresh.gameObject.SetActive(true);
            panel.BT_Refresh.gameObject.SetActive(false);
        }
        else
        {
            panel.BT_FreeRefresh.gameObject.SetActive(false);
            panel.BT_Refresh.gameObject.SetActive(true);
            panel.BT_Refresh.isEnabled = data.itemCount >= data.festivalCost;
        }
        // Existing slots are reused for the first entries. currentCount is set before Setup
        // because a slot that fills immediately calls Check with it; the extra Check applies the
        // stock at once, also to slots whose new content still waits on their tween.
        for (int i = 0; i < panel.slots.Count && i < data.items.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(true);
            panel.slots[i].currentCount = data.itemCount;
            panel.slots[i].Setup(i + 1, data.activityId, data.items[i], (revertFlag & (1 << i)) > 0 );
            panel.slots[i].Check(data.itemCount);
        }
        // When the reply has more entries than there are slots, the missing slots are cloned from
        // the hidden template, named from 100 upward (index 0 becomes "100"), and wired to
        // OnBuyClick.
        if (panel.slots.Count < data.items.Count)
        {
            for (int i = panel.slots.Count; i < data.items.Count; i++)
            {
                var go = NGUITools.AddChild(panel.slotContainer.gameObject, panel.orgSlot.gameObject);
                go.name = (100 + i).ToString();
                go.SetActive(true);
                var slot = go.GetComponent<ActivityFestivalShopSlot>();
                slot.currentCount = data.itemCount;
                slot.Setup(i + 1, data.activityId, data.items[i], (revertFlag & (1 << i)) > 0);
                slot.onBuyClick += OnBuyClick;
                panel.slots.Add(slot);
            }
            panel.slotContainer.repositionNow = true;
        }

        for (int i = data.items.Count; i < panel.slots.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(false);
        }
        if (!secondEvent)
        {
            secondEvent = true;
            Oscillator.Instance.secondEvent += OnSecond;
        }
    }
    /// <summary>
    /// Counts refresh-timer expiries seen during one showing; only Show resets it.
    /// </summary>
    private int _count = 0;
    public void OnSecond(int serverTime)
    {
        // A lastRefreshTime of zero means no timestamp has been decoded. Example: last refresh
        // 1000, cooldown 3600 and server time 4000 leave 600 seconds, so only the labels update.
        if (data != null && data.lastRefreshTime > 0)
        {
            if (data.lastRefreshTime + data.festivalExchange.refreshCd > NetServerTime.inst.ServerTimestamp)
            {
                SetTopValue();
                return;
            }
            else
            {
                // Once the timer runs out, the tick detaches itself and reloads with the first six
                // slots forced to flip; the third expiry within one showing closes the dialog
                // instead.
                _count++;
                if (_count >= 3)
                {
                    UIManager.inst.CloseDlg();
                    return;
                }
                if (secondEvent)
                {
                    secondEvent = false;
                    if (Oscillator.IsAvailable)
                    {
                        Oscillator.Instance.secondEvent -= OnSecond;
                    }
                }
                // 0x3f sets bits 0 to 5, forcing the flip for slots 1 to 6.
                revertFlag = 0x3f;
                buyItemId = 0;
                RequestManager.inst.SendRequest("activity:loadItems", Utils.Hash(), OnRefreshCallback);
            }
        }
    }
    void SetTopValue()
    {
        panel.LB_RefreshCost.text = data.festivalCost.ToString();
        panel.costValue.text = DBManager.inst.DB_Item.GetQuantity(data.item.internalId).ToString();
        panel.refreshTime.text = Utils.FormatTime1(data.lastRefreshTime + data.festivalExchange.refreshCd- NetServerTime.inst.ServerTimestamp);
    }
    public void OnBackClick()
    {
        // Returns to the festival entrance of the same activity through the main activity dialog,
        // when GetDlg returns one.
        var dlg = UIManager.inst.GetDlg<ActivityMainDlg>("Activity/ActivityMainDlg");
        if (dlg != null)
        {
            dlg.ShowFestivalEntrance(data.activityId);
        }
    }
    public void OnBuyClick(int slotIndex)
    {
        // slotIndex is 1-based. Example: buying slot 3 sets revertFlag to 4, so only that slot
        // flips, and it remembers items[2] as the reward to animate.
        revertFlag = 1 << (slotIndex - 1);
        buyItemId = data.items[slotIndex - 1];
        RequestManager.inst.SendRequest("activity:exchange", Utils.Hash("slot_id", slotIndex), OnRefreshCallback);
    }

    public void OnRefreshClick()
    {
        revertFlag = 0x3f;
        buyItemId = 0;
        RequestManager.inst.SendRequest("activity:refresh", Utils.Hash(), OnRefreshCallback);
    }
    #region 工具
    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It binds the panel
    /// fields by child path, wires the free refresh button to OnRefreshClick, starts the paid
    /// button hidden and deactivates the template slot, so only its clones appear.
    /// </summary>
    public void Reset()
    {
        var go = transform.Find("Btn_Full_Screen_Back").gameObject;
        panel.BT_Back = go.GetComponent<UIButton>();
        go = transform.Find("top/icon").gameObject;
        panel.costIcon = go.GetComponent<UITexture>();
        panel.costIcon.mainTexture = null;
        go = transform.Find("top/price").gameObject;
        panel.costValue = go.GetComponent<UILabel>();
        go = transform.Find("top/time/time").gameObject;
        panel.refreshTime = go.GetComponent<UILabel>();
        go = transform.Find("top/Btn_Free").gameObject;
        panel.BT_FreeRefresh = go.GetComponent<UIButton>();
        panel.BT_FreeRefresh.onClick.Clear();
        EventDelegate.Add(panel.BT_FreeRefresh.onClick, OnRefreshClick);
        go = transform.Find("top/Btn_Refresh").gameObject;
        panel.BT_Refresh = go.GetComponent<UIButton>();
        go.SetActive(false);
        go = transform.Find("top/Btn_Refresh/cost").gameObject;
        panel.LB_RefreshCost = go.GetComponent<UILabel>();
        go = transform.Find("top/Btn_Refresh/icon").gameObject;
        panel.TT_RefreshIcon = go.GetComponent<UITexture>();
        panel.TT_RefreshIcon.mainTexture = null;
        go = transform.Find("OrgStoreItemSlot").gameObject;
        panel.orgSlot = go.GetComponent<ActivityFestivalShopSlot>();
        go.SetActive(false);

        go = transform.Find("svCamera").gameObject;
        panel.viewPort = go.GetComponent<UIViewport>();
        go = transform.Find("Items").gameObject;
        panel.slotScrollView = go.GetComponent<UIScrollView>();
        go = transform.Find("Items/Grid").gameObject;
        panel.slotContainer = go.GetComponent<UIGrid>();
    }
    #endregion
}
