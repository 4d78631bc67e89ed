/*
 * Displays one magic store offer with its reward icon, name and count, and its cost in a cost
 * item. The price is tinted by whether the bag holds enough. Init unpacks a Data object into
 * Setup. OnBuyClick rechecks the bag and either reports the slot index through onBuyButtonClick or
 * offers to open MagicSelterDlg. As a DynamicReplaceItem it slides sideways by its own width in
 * FlyIn and FlyOut, and FlyOut destroys the slot after its callback.
 */
using UnityEngine;
using I2.Loc;
using UI;
using System;

public class MagicStoreItemSlot : DynamicReplaceItem
{

    public class Data
    {
        public int itemInteranlId; //item internal id
        public int inIndex;// item on action index
        public System.Action<int> onBuyButtonClickEvent; // deletage when press button Buy
    }

    [Serializable]
    protected class Panel
    {
        public UITexture icon;
        public UILabel slotName;
        public UILabel slotCount;
        public UISprite slotPirceIcon;
        public UILabel slotPrice;
        public UITexture costIcon;
        public Transform premiumIcon;
        public UITexture background;
        public Transform border;
        public Transform discountContainer;
        public UILabel discountCurPrice;
        public UILabel discountInitPrice;
        public UIButton BT_Buy;
        public GameObject effect;
    }

    /// <summary>
    /// Config id of the offer shown; the dialog reads it when buying.
    /// </summary>
    public int npcStoreItemInteranlId { get; private set; }
    /// <summary>
    /// Slot position, passed back through onBuyButtonClick.
    /// </summary>
    public int index { get; private set; }
    public System.Action<int> onBuyButtonClick;

    /// <summary>
    /// Reward item id, used for the tooltips.
    /// </summary>
    int itemId;
    int costItemId;
    /// <summary>
    /// Tint colours for SetEffect, indexed by discount level minus 2, so levels 2 to 4 use entries
    /// 0 to 2.
    /// </summary>
    UnityEngine.Color[] backgroundColer = new UnityEngine.Color[]
    {
        new UnityEngine.Color(0x22/(float)0xff,0x8e/(float)0xff,0x35/(float)0xff,1),
        new UnityEngine.Color(0x22/(float)0xff,0x39/(float)0xff,0x8e/(float)0xff,1),
        new UnityEngine.Color(0x40/(float)0xff,0x21/(float)0xff,0x8e/(float)0xff,1)
    };
    [SerializeField]
    Panel panel;

    /// <summary>
    /// Seconds each slide in MoveAnimation takes.
    /// </summary>
    float moveduration = 0.5f;

    public string itemName
    {
        get
        {
            return panel.slotName.text;
        }
    }

    public string costType { get; private set; }

    public int costValue { get; private set; }

    /// <summary>
    /// Press starts a delayed tooltip and release cancels it, while a click shows it at once.
    /// </summary>
    public void OnItemPress()
    {
        Utils.DelayShowTip(itemId, panel.border);
    }

    public void OnItemRelese()
    {
        Utils.StopShowItemTip();
    }

    public void OnItemClickHandler()
    {
        Utils.ShowItemTip(itemId, panel.border);
    }

    /// <summary>
    /// Reads the offer and its reward and cost items from config. If the reward item is unknown,
    /// the visuals and cost fields keep their previous values, but index, id and the buy callback
    /// are still replaced.
    /// </summary>
    public void Setup(int itemInteranlId, int inIndex, System.Action<int> onBuyButtonClickEvent = null)
    {
        index = inIndex;
        npcStoreItemInteranlId = itemInteranlId;

        MagicStoreInfo info = ConfigManager.inst.DB_MagicStore.GetData(itemInteranlId);
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(info.RewardItemId);
        ItemStaticInfo itemcostInfo = ConfigManager.inst.DB_Items.GetItem(info.CostItemId);
        if (itemInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.icon, itemInfo.ImagePath, null, true, false, string.Empty);
            Utils.SetItemName(panel.slotName, itemInfo.internalId);
            Utils.SetItemBackground(panel.background, itemInfo.internalId);
            panel.slotCount.text = string.Format("x {0}", info.RewardValue);

            itemId = itemInfo.internalId;
            costItemId = itemcostInfo.internalId;
            costValue = info.CostValue;
            BuilderFactory.Instance.HandyBuild(panel.costIcon, itemcostInfo.ImagePath, null, true, false, string.Empty);

            // The discount display is hidden and the plain price label shown instead.
            panel.discountContainer.gameObject.SetActive(false);
            panel.slotPrice.gameObject.SetActive(true);
            panel.slotPrice.text = costValue.ToString();
            // White when the bag holds at least the cost, e.g. 5 held against a cost of 5; red
            // with 4.
            panel.slotPrice.color = ItemBag.Instance.GetItemCount(costItemId) >= costValue ? UnityEngine.Color.white : UnityEngine.Color.red;
        }

        onBuyButtonClick = onBuyButtonClickEvent;
    }

    // Only for buy button disable use.

    public bool ButtonEnable
    {

        // Returns false instead of failing when the panel or button is not assigned.
        get
        {
            if (panel != null && panel.BT_Buy != null)
            {
                return panel.BT_Buy.isEnabled;
            }
            else
            {
                return false;
            }
        }
        set
        {
            if (panel != null && panel.BT_Buy != null)
            {
                panel.BT_Buy.isEnabled = value;
            }
        }
    }

    void SetEffect(int descountLevel)
    {
        // Level 1 hides the effect; any other level shows it, tints every material of each child
        // renderer and restarts each child particle system.
        if (descountLevel == 1)
        {
            panel.effect.SetActive(false);
        }
        else
        {
            panel.effect.SetActive(true);
            var renderers = panel.effect.GetComponentsInChildren<Renderer>();

            foreach (var render in renderers)
            {
                var ms = render.materials;
                foreach (var m in ms)
                {
                    m.SetColor("_TintColor", backgroundColer[descountLevel - 2]);
                }
            }

            var particles = panel.effect.GetComponentsInChildren<ParticleSystem>();

            foreach (var par in particles)
            {
                par.Play();
            }
        }

    }

    /// <summary>
    /// Called every second by the dialog so the price colour follows bag changes.
    /// </summary>
    public void RefreshCost()
    {
        panel.slotPrice.color = ItemBag.Instance.GetItemCount(costItemId) >= costValue ? UnityEngine.Color.white : UnityEngine.Color.red;
    }

    public void OnBuyClick()
    {
        // Rechecked on click because the bag can change after the colour was set.
        if (ItemBag.Instance.GetItemCount(costItemId) >= costValue)
        {
            if (onBuyButtonClick != null)
            {
                onBuyButtonClick(index);
            }
        }
        else
        {
            var content = ScriptLocalization.Get("exchange_magic_store_insufficient_tokens_description",true);
            var title = string.Empty;
            // title starts empty, so the insufficient-items title is always used.
            if (string.IsNullOrEmpty(title))
            {
                title = ScriptLocalization.Get("id_uppercase_insufficient_items",true);
            }

            var btn_go_to_text = ScriptLocalization.Get("id_uppercase_go_to",true);
            var btn_cancel_text = ScriptLocalization.Get("id_uppercase_cancel",true);
            // The go-to button calls OpenMagicSelter; cancel has no callback.
            UIManager.inst.ShowConfirmationBox(title, content, btn_go_to_text, btn_cancel_text,
                ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, OpenMagicSelter, null, null);
        }
    }

    public void OpenMagicSelter()
    {
        UIManager.inst.OpenDlg("MagicSelterDlg", null, true, true, true);
    }

    // Setup data.

    public override void Init(object args)
    {
        // args must be a Data instance; anything else yields null here.
        Data data = args as Data;
        Setup(data.itemInteranlId, data.inIndex, data.onBuyButtonClickEvent);
    }

    /// <summary>
    /// The callback runs before the slot is detached and destroyed, so it can still read the slot.
    /// </summary>
    public override void FlyOut(System.Action action = null)
    {
        MoveAnimation(() =>
        {
            if (action != null)
            {
                action();
            }
            // Remove.
            this.transform.parent = null;
            GameObject.Destroy(this.gameObject);
        });
    }

    public override void FlyIn(System.Action action = null)
    {
        MoveAnimation(action);
    }

    public void MoveAnimation(System.Action action = null)
    {
        // Slides right by the widget bounds' width: a 200-wide slot at local x 50 ends at x 250
        // after moveduration seconds.
        UnityEngine.Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform);

        Vector3 position = this.transform.localPosition;
        position.x += bounds.size.x;
        // When the move ends, iTween sends OnAnimationComplete to this object with the action as
        // its argument.
        var paras = iTween.Hash("position", position, "time", moveduration,
            "easetype", iTween.EaseType.linear,
            "islocal", true,
            "oncomplete", "OnAnimationComplete",
            "oncompleteparams", action);

        iTween.MoveTo(this.gameObject, paras);
    }

    void OnAnimationComplete(System.Action action = null)
    {
        if (action != null)
        {
            action();
        }
    }
}
