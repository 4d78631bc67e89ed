/*
 * Recalls a march by spending the march-recall shop item, either one already in the bag or one
 * bought and used in the same step. OnShow copies the march id and recall handler from the
 * Parameter, then shows the owned count and the price. The count setter decides whether the use
 * button or the buy button is visible. Both button paths send the march id in a Hashtable and
 * close the dialog at once, and UseCallBack later invokes the stored handler on success.
 */
using System;
using System.Collections;
using UnityEngine;

public class MarchCallbackDlg : UI.Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        /// <summary>
        /// Id of the march to recall; it is sent as "march_id" and handed back to the recall
        /// handler.
        /// </summary>
        public long marchId;
        /// <summary>
        /// Called with the march id after the item use succeeds; may be left null.
        /// </summary>
        public Action<long> recallHandler;
    }

    [Serializable]
    public class Panel
    {
        public UILabel itemCount;
        public Color zeroCountColor;
        public Color normalCountColor;

        public UILabel itemPrice;

        public UIButton BT_use;
        public UIButton BT_buy;
        public UIButton BT_close;

        /// <summary>
        /// 召回没有道具
        /// </summary>
        public UILabel onMarchRecallTip;
    }

    protected struct Data
    {
        public long marchId;
    }

    private const string RECALL_SHOPITEM_ID = "shopitem_marchrecall";
    private Action<long> Handler;

    [SerializeField] private Panel panel;
    private Data data = new Data { };

    /// <summary>
    /// Write-only count. Zero shows the zero color and the buy button; any other value shows the
    /// normal color and the use button, so exactly one of the two buttons is active.
    /// </summary>
    private int _itemCount
    {
        set
        {
            this.panel.itemCount.text = value.ToString();
            this.panel.itemCount.color = (value == 0 ? this.panel.zeroCountColor : this.panel.normalCountColor);

            this.panel.BT_buy.gameObject.SetActive(value == 0);
            this.panel.BT_use.gameObject.SetActive(value != 0);
        }
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter parameter = orgParam as Parameter;

        // Without a Parameter, the march id and handler from any earlier show are kept and the
        // labels are not refreshed.
        if (parameter == null)
        {
            return;
        }
        this.data.marchId = parameter.marchId;
        this.Handler = parameter.recallHandler;

        this._itemCount = ItemBag.Instance.GetItemCountByShopID(RECALL_SHOPITEM_ID);
        Utils.SetPriceToLabel(this.panel.itemPrice, ItemBag.Instance.GetShopItemPrice(RECALL_SHOPITEM_ID));

        // The tip appears only when no recall item is owned, which matches the buy button state
        // set just above.
        if (ItemBag.Instance.GetItemCountByShopID(RECALL_SHOPITEM_ID) > 0)
        {
            this.panel.onMarchRecallTip.gameObject.SetActive(false);
        }
        else
        {
            this.panel.onMarchRecallTip.gameObject.SetActive(true);
        }
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnUserButtonClick()
    {
        Hashtable data = new Hashtable();

        data.Add("march_id", this.data.marchId);

        ItemBag.Instance.UseItemByShopItemID(RECALL_SHOPITEM_ID, data, UseCallBack);
        UI.UIManager.inst.CloseDlg();
    }

    /// <summary>
    /// The handler is cleared after one call, so a second success callback cannot recall again. It
    /// reads the march id stored at show time, even though the dialog has already closed.
    /// </summary>
    void UseCallBack(bool success, object result)
    {
        if (success)
        {
            if (this.Handler != null)
            {
                this.Handler(data.marchId);
                this.Handler = null;
            }
        }
    }

    public void OnBuyButtonClick()
    {
        int price = ItemBag.Instance.GetShopItemPrice(RECALL_SHOPITEM_ID);
        // Example: a price of 500 against 300 currency shows the not-enough-gold tip and closes
        // without sending any request.
        if (price > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            UI.UIManager.inst.CloseDlg();
            return;
        }

        Hashtable data = new Hashtable();

        data.Add("march_id", this.data.marchId);

        ItemBag.Instance.BuyAndUseShopItem(RECALL_SHOPITEM_ID, data, this.UseCallBack);
        UI.UIManager.inst.CloseDlg();
    }

    public void OnCloseButtonClick()
    {
        UI.UIManager.inst.CloseDlg();
    }
}
