/*
 * Lets the player pick hero experience items and apply them to one hero card. OnOpen stores the
 * card from the parameter and subscribes to card and item data events. OnShow builds one row per
 * owned experience item. Those events only set isDirty, so Update rebuilds the rows once on the
 * next frame. Each row change re-sums the offered experience, previews it on the level info
 * component and toggles confirm. Confirming sends one request for all rows, first asking the
 * player when the preview reports experience lost past the cap, and OnClose drops the
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class HeroCardLevelUpPopup : Popup {
    [SerializeField] private HeroLevelUpInfoComponent _HeroLevelUpInfo;

    [SerializeField]
    private HeroUseExpItemComponent _Template;

    [SerializeField]
    private UIGrid _Grid;

    [SerializeField]
    private GameObject _NoItemsHintGo;

    [SerializeField]
    private UIButton _ConfirmButton;

    [SerializeField]
    private ParticleSystem _Particle;

    /// <summary>
    /// Card being levelled, set by InitParams and read by the level preview, the cap calculation
    /// and the request.
    /// </summary>
    protected LegendCardData legendCardData = null;
    /// <summary>
    /// Rows from the latest UpdateUI, in grid order; the experience sums and the request body all
    /// walk this list.
    /// </summary>
    protected List<HeroUseExpItemComponent> expItemComponents = new List<HeroUseExpItemComponent>();
    /// <summary>
    /// Set by data-change events and consumed in Update, so a burst of events within one frame
    /// causes a single rebuild.
    /// </summary>
    protected bool isDirty = false;
    /// <summary>
    /// Written through ref by AddExp on every selection change; confirm reads both to decide
    /// whether to warn about wasted experience.
    /// </summary>
    protected long overflowExp = 0;
    protected bool isReachMax = false;

    private void InitParams(Parameter param) {
        if (param == null) {
            D.error("HeroCardLevelUpPopup InitParams error, param is null");
            return;
        }
        legendCardData = param.legendCardData;
    }

    private void UpdateUI() {
        _HeroLevelUpInfo.FeedData(new HeroLevelUpInfoComponentData(legendCardData));

        // Ascending by Priority, so a lower Priority value places the row earlier in the grid.
        List<ItemStaticInfo> itemList = ConfigManager.inst.DB_Items.GetItemListByType(ItemBag.ItemType.parliament_hero_exp);
        itemList.Sort((x, y) => x.Priority.CompareTo(y.Priority));

        // Old rows and the list are cleared together, otherwise the sums would still count
        // components from the previous build.
        UIUtils.CleanGrid(_Grid);
        expItemComponents.Clear();
        bool hasNoItem = true;
        for (int i = 0, count = itemList.Count; i < count; i++) {
            ItemStaticInfo item = itemList[i];
            // Items the player holds none of get no row, and if every item is skipped the empty
            // hint is shown.
            if (DBManager.inst.DB_Item.GetQuantity(item.internalId) <= 0) continue;
            GameObject go = NGUITools.AddChild(_Grid.gameObject, _Template.gameObject);
            NGUITools.SetActive(go, true);
            HeroUseExpItemComponent comp = go.GetComponent<HeroUseExpItemComponent>();
            expItemComponents.Add(comp);
            comp.FeedData(new HeroUseExpItemComponentData(item));
            comp.NotifyValueChanged += OnSelectedItemCountChanged;
            // Each row receives GetReachMaxItemCount as its reachMaxCounter callback.
            comp.reachMaxCounter = GetReachMaxItemCount;
            hasNoItem = false;
        }

        NGUITools.SetActive(_NoItemsHintGo, hasNoItem);

        // Called without an amount, so every rebuild starts with confirm disabled until the next
        // selection change.
        UpdateConfirmButtonState();

        _Grid.Reposition();
    }

    private void UpdateConfirmButtonState(long OfferedExp = 0) {
        _ConfirmButton.isEnabled = OfferedExp > 0;
    }

    /// <summary>
    /// Counts how many of the selected item would take the card to max level, given what the other
    /// rows offer. Need is the sum of per-level costs from level 1 to maxLevel - 1, minus the other
    /// rows' offer and the card's XP. Example: need 1000, others 300, XP 200 leaves 500; item Value
    /// 120 gives 500/120 = 4.17, rounded up to 5. A negative remainder returns 0.
    /// </summary>
    private int GetReachMaxItemCount(ItemStaticInfo selectedItemInfo) {
        if (selectedItemInfo == null) return 0;
        long exp = 0;
        ItemStaticInfo item;
        int count;
        long offeredExp;
        
        foreach (HeroUseExpItemComponent i in expItemComponents) {
            item = i.ItemInfo;
            // The selected item's own row is skipped because the result stands in for its count.
            if (item.internalId == selectedItemInfo.internalId) { continue; }
            count = i.SelectedCount;
            offeredExp = (long)item.Value * count;
            exp += offeredExp;
        }

        int maxLevel = HeroCardUtils.GetHeroMaxLevel(legendCardData.LegendId);
        long totalRequireExp = 0;
        for (int level = 1; level < maxLevel; level++) {
            totalRequireExp += HeroCardUtils.GetRequiredExpToNextLevel(legendCardData.LegendId, level);
        }
        long left = totalRequireExp - exp - legendCardData.XP;

        return Mathf.Max(0, Mathf.CeilToInt((float)left / selectedItemInfo.Value));
    }

    /// <summary>
    /// The count argument is overwritten; the total is always rebuilt from every row's
    /// SelectedCount. Example: Value 100 x 3 plus Value 500 x 1 offers 800.
    /// </summary>
    private void OnSelectedItemCountChanged(int count) {
        long exp = 0;
        ItemStaticInfo item;
        foreach (HeroUseExpItemComponent i in expItemComponents) {
            item = i.ItemInfo;
            count = i.SelectedCount;
            long offeredExp = (long)item.Value * count;
            exp += offeredExp;
        }
        
        // Reset before AddExp, which reports through ref whether the preview reaches the cap and
        // by how much it overshoots.
        isReachMax = false;
        overflowExp = 0;
        _HeroLevelUpInfo.AddExp(exp, ref isReachMax, ref overflowExp);

        UpdateConfirmButtonState(exp);
    }

    private void Update() {
        if (isDirty) {
            isDirty = false;
            UpdateUI();
        }
    }

    public void OnHeroCardDataChanged(LegendCardData data) {
        isDirty = true;
    }

    public void OnExpItemUpdate(int itemId) {
        isDirty = true;
    }

    public void OnCloseClicked() {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnConfirmButtonClicked() {
        // The dialog appears only when the cap is reached with experience to spare; it shows
        // overflowExp, and only its left button goes on to UseItems.
        if (isReachMax && overflowExp > 0) {
            MessageBoxWith2ButtonsPopup.Parameter p = new MessageBoxWith2ButtonsPopup.Parameter();
            p.titleString = Utils.XLAT("account_warning_title");
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("0", overflowExp.ToString());
            p.contentString = ScriptLocalization.GetWithPara("hero_xp_level_upgrade_max_description", para);
            p.leftLabelString = Utils.XLAT("id_uppercase_confirm");
            p.rightLabelString = Utils.XLAT("id_uppercase_cancel");
            p.onLeftBtnClick = () => {
                UseItems();
            };

            UIManager.inst.OpenPopup("MessageBoxWith2ButtonsPopup", p);
        } else {
            UseItems();
        }
    }

    private void UseItems() {
        // Body: uid, legend_id and an items table mapping each item id, as a string, to its
        // selected count.
        var jsonObject = new Hashtable();
        jsonObject["uid"] = PlayerData.inst.uid;
        jsonObject["legend_id"] = legendCardData.LegendId;
        var itemsObject = new Hashtable();
        jsonObject.Add("items", itemsObject);

        bool hasItem = false;
        // Every row with item info is sent, including rows left at count 0.
        foreach (HeroUseExpItemComponent comp in expItemComponents) {
            var info = comp.ItemInfo;
            var count = comp.SelectedCount;
            if (info != null) {
                itemsObject[info.internalId.ToString()] = count;
                hasItem = true;
            }
        }

        if (!hasItem) return;

        PlayExpEffect();
        IMessageAPI api = MessageHub.inst.GetPortByAction("Item:useMultiConsumableItem");
        // The response callback is empty; the popup refreshes only through the data-change
        // subscriptions that set isDirty.
        api.SendRequest(jsonObject, (success, data) => {
        }, true);
    }

    private void PlayExpEffect() {
        if (_Particle == null) return;
        NGUITools.SetActive(_Particle.gameObject, true);
        // Clear before Play restarts the effect when confirm is pressed again while it still runs.
        _Particle.Clear();
        _Particle.Play();

        AudioManager.Instance.StopAndPlaySound("sfx_city_casino_turn");
    }

    override public void OnOpen(UIControler.UIParameter orgParam) {
        base.OnOpen(orgParam);
        InitParams(orgParam as Parameter);
        // Removed again in Dispose from OnClose, so each open must be paired with a close or the
        // handlers stack.
        DBManager.inst.DB_LegendCard.onDataChanged += OnHeroCardDataChanged;
        DBManager.inst.DB_Item.onDataChanged += OnExpItemUpdate;
    }

    private void Dispose() {
        DBManager.inst.DB_LegendCard.onDataChanged -= OnHeroCardDataChanged;
        DBManager.inst.DB_Item.onDataChanged -= OnExpItemUpdate;
    }


    override public void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        UpdateUI();
    }

    override public void OnClose(UIControler.UIParameter orgParam) {
        Dispose();
        base.OnClose(orgParam);
    }
    
    /// <summary>
    /// Hides the base Parameter; OnOpen casts with as, so any other type arrives as null and
    /// InitParams only logs an error.
    /// </summary>
    public new class Parameter : Popup.PopupParameter {
        public LegendCardData legendCardData;
    }
}
