/*
 * Shows one exchange reward in the festival shop and reports buy clicks with the slot's 1-based
 * index. The first Setup after creation or Release fills the slot at once. A later Setup with a
 * different item, or with needRevert, collapses the slot through the scale tween and swaps the
 * content in OnTweenEnd. It then plays the tween back and shows the rarity label only after the
 * slot has reopened.
 */
using UnityEngine;
using System;

public class ActivityFestivalShopSlot : MonoBehaviour
{
    [Serializable]
    protected class Panel
    {
        public TweenScale tweenScale;
        public UILabel itemName;
        public UITexture itemIcon;
        public UILabel itemCount;
        public UILabel rarity_special;
        public UILabel rarity_rare;
        public UITexture itemCostIcon;
        public UILabel itemCostCount;
        public UIButton BT_Buy;
        public UITexture itemBg;
    }
    /// <summary>
    /// 1-based; this is the value onBuyClick passes back to the popup.
    /// </summary>
    private int index;
    /// <summary>
    /// -1 in activityId or slotItemId marks an empty slot; Release restores it, so the next Setup
    /// fills the slot without animating.
    /// </summary>
    private int activityId = -1;
    private int slotItemId = -1;
    /// <summary>
    /// Item id held until OnTweenEnd while the slot collapses.
    /// </summary>
    private int newSlotItemId = -1;
    /// <summary>
    /// Set only on the immediate path, so SetupImd shows the rarity label itself; on the animated
    /// path the label waits for the reversed tween.
    /// </summary>
    private bool initFlag = false;
    private int itemCostCount;
    public Action<int> onBuyClick;
    /// <summary>
    /// Stock of the cost item, set by the popup before Setup so SetupImd can evaluate the buy
    /// button.
    /// </summary>
    public int currentCount;
    private int _itemId;
    [SerializeField]
    Panel panel;

    public void Setup(int inIndex, int inActivityId, int inSlotItemId,bool needRevert = false)
    {
        index = inIndex;
        if (slotItemId == -1 || activityId == -1)
        {
            activityId = inActivityId;
            initFlag = true;
            SetupImd(inSlotItemId);
        }
        else
        {
            // The same item and activity, with no forced revert, leave the slot as it is.
            if (slotItemId == inSlotItemId && activityId == inActivityId && !needRevert)
            {
                return;
            }
            activityId = inActivityId;
            newSlotItemId = inSlotItemId;
            // Registered as one-shot, so OnTweenEnd runs once per collapse; the rarity labels stay
            // hidden during the animation.
            EventDelegate.Add(panel.tweenScale.onFinished, OnTweenEnd, true);
            panel.tweenScale.PlayForward();
            panel.rarity_rare.gameObject.SetActive(false);
            panel.rarity_special.gameObject.SetActive(false);
        }
    }

    public void OnIconClick()
    {
        Utils.ShowItemTip(_itemId, panel.itemBg.transform, 0, 0, 0);
    }
    public void OnIconPress()
    {
        Utils.DelayShowTip(_itemId, panel.itemBg.transform, 0, 0, 0);
    }
    public void OnIconRelease()
    {
        Utils.StopShowItemTip();
    }

    public void SetupImd(int inSlotItemId)
    {
        slotItemId = inSlotItemId;
        var data = ConfigManager.inst.DB_FestivalExchangeReward.GetData(slotItemId);
        var item = ConfigManager.inst.DB_Items.GetItem(data.itemRewardId);
        _itemId = data.itemRewardId;
        Utils.SetItemName(panel.itemName, item.internalId);
        BuilderFactory.Instance.Build(panel.itemIcon, item.ImagePath, null, false, false, true);
        panel.itemCount.text = data.itemRewardValue.ToString();

        var activeConfig = ConfigManager.inst.DB_FestivalActives.GetData(activityId);
        var exchangeConfig = ConfigManager.inst.DB_FestivalExchange.GetData(activeConfig.exchange_group_id);
        item = ConfigManager.inst.DB_Items.GetItem(exchangeConfig.itemCostId);
        BuilderFactory.Instance.Build(panel.itemCostIcon, item.ImagePath, null, true, false, true);
        Utils.SetItemBackground(panel.itemBg, _itemId);
        // The price is the reward's cost times the exchange rate; for example, cost 5 at rate 10
        // gives 50.
        itemCostCount = data.cost * exchangeConfig.itemCostRate;
        panel.itemCostCount.text = itemCostCount.ToString();
        Check(currentCount);
        panel.rarity_rare.gameObject.SetActive(false);
        panel.rarity_special.gameObject.SetActive(false);
        if (initFlag)
        {
            initFlag = false;
            if (data.type == "rare")
            {
                panel.rarity_rare.gameObject.SetActive(true);
            }
            else if (data.type == "special")
            {
                panel.rarity_special.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Example: with a price of 50, a stock of 49 disables the buy button and a stock of 50 enables
    /// it.
    /// </summary>
    public void Check(int count)
    {
        panel.BT_Buy.isEnabled = count >= itemCostCount;
    }

    public void Release()
    {
        if (panel.itemIcon.mainTexture != null)
        {
            BuilderFactory.Instance.Release(panel.itemIcon);
        }
        if (panel.itemCostIcon.mainTexture != null)
        {
            BuilderFactory.Instance.Release(panel.itemCostIcon);
        }
        activityId = -1;
        slotItemId = -1;
    }

    public void OnTweenEnd()
    {
        SetupImd(newSlotItemId);
        // The one-shot handler is added before PlayReverse, so the new item's rarity label appears
        // only once the slot has reopened.
        EventDelegate.Add(panel.tweenScale.onFinished, () =>
        {
            var data = ConfigManager.inst.DB_FestivalExchangeReward.GetData(slotItemId);
            if (data.type == "rare")
            {
                panel.rarity_rare.gameObject.SetActive(true);
            }
            else if (data.type == "special")
            {
                panel.rarity_special.gameObject.SetActive(true);
            }

        }, true);
        panel.tweenScale.PlayReverse();
    }

    public void OnBuyClick()
    {
        if (onBuyClick != null)
        {
            onBuyClick(index);
        }
    }
    #region 工具
    /// <summary>
    /// Binds fields by child path in the editor. Setting the tween's target y scale to 0 makes
    /// playing forward collapse the slot vertically, and the buy button is wired to OnBuyClick.
    /// </summary>
    public void Reset()
    {
        panel.tweenScale = GetComponent<TweenScale>();
        panel.tweenScale.to.y = 0f;
        var go = transform.Find("IconName").gameObject;
        panel.itemName = go.GetComponent<UILabel>();
        go = transform.Find("ItemIcon").gameObject;
        panel.itemIcon = go.GetComponent<UITexture>();
        go = transform.Find("itemCount").gameObject;
        panel.itemCount = go.GetComponent<UILabel>();
        go = transform.Find("rarity_rare").gameObject;
        panel.rarity_rare = go.GetComponent<UILabel>();
        go = transform.Find("rarity_special").gameObject;
        panel.rarity_special = go.GetComponent<UILabel>();
        go = transform.Find("btn_buy").gameObject;
        panel.BT_Buy = go.GetComponent<UIButton>();
        panel.BT_Buy.onClick.Clear();
        EventDelegate.Add(panel.BT_Buy.onClick, OnBuyClick);
        go = transform.Find("btn_buy/icon").gameObject;
        panel.itemCostIcon = go.GetComponent<UITexture>();
        go = transform.Find("btn_buy/price").gameObject;
        panel.itemCostCount = go.GetComponent<UILabel>();
    }
    #endregion
}
