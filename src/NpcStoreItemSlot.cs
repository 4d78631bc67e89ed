/*
 * Drives one row of an NPC store list. Setup, or Init given a Data object, looks up the store
 * entry by internal id and fills the icon, name, count, price, currency icon, background and
 * discount effect on the serialized Panel. RefreshCost enables the buy button only when the player
 * holds enough of the costed resource. OnBuyClick passes the row's index back through the callback
 * that Setup received. FlyIn and FlyOut slide the row right by its own width with iTween, and
 * FlyOut then destroys the row.
 */
using UnityEngine;
using System.Collections;

public class NpcStoreItemSlot : DynamicReplaceItem
{
    /// <summary>
    /// Tint colours are indexed by discount level minus 2, so levels 2 to 4 use the three entries;
    /// level 1 shows no effect.
    /// </summary>
    private Color[] backgroundColer = new Color[]{new Color(34.0f/255.0f,142.0f/255.0f,53.0f/255.0f),
        new Color(34.0f/255.0f,57.0f/255.0f,142.0f/255.0f),
        new Color(64.0f/255.0f,33.0f/255.0f,142.0f/255.0f), };
    private float moveduration = 0.5f;

    public int npcStoreItemInteranlId
    {
        get;
        private set;
    }

    public int index
    {
        get;
        private set;
    }

    /// <summary>
    /// Reads the label text, so it returns whatever Setup or Utils.SetItemName last wrote.
    /// </summary>
    public string itemName
    {
        get
        {
            return panel.slotName.text;
        }
    }

    public string costType
    {
        get;
        private set;
    }
    public int costValue
    {
        get;
        private set;
    }

    public System.Action<int> onBuyButtonClick;

    private int itemId;

    public void Setup(int itemInteranlId, int inIndex, System.Action<int> onBuyButtonClickEvent = null)
    {
        index = inIndex;
        npcStoreItemInteranlId = itemInteranlId;
        // If no store data exists for the id, the panel is left as it was and only the index, id
        // and callback change.
        NpcStoreInfo data = ConfigManager.inst.DB_NpcStore.GetData(itemInteranlId);

        if (data != null)
        {
            itemId = data.itemId;
            BuilderFactory.Instance.HandyBuild((UITexture)panel.icon, data.imagePath, (System.Action<bool>)null);
            // The localized description is written first. For an item with itemId > 0,
            // Utils.SetItemName then takes over the label; otherwise the text is set white.
            panel.slotName.text = I2.Loc.ScriptLocalization.Get(data.description);
            if(itemId>0)
            {
                Utils.SetItemName(panel.slotName,itemId);
            }
            else
            {
                panel.slotName.color = Color.white;
            }
            // For example, an itemValue of 5 shows "x 5".
            panel.slotCount.text = string.Format("x {0}", data.itemValue);

            costType = data.costType;
            costValue = data.costCurrentValue;

            if(itemId>0)
            {
                Utils.SetItemBackground(background, itemId);
            }
            else{
                Utils.SetItemNormalBackground(background, 0);
            }

            SetCurrencyType(data.costType);
            // A gold price shows the discount block, with the initial price in yellow beside the
            // current price. Every other currency shows one plain price label.
            if (data.costType == "gold")
            {
                panel.discountContainer.gameObject.SetActive(true);
                panel.slotPrice.gameObject.SetActive(false);
                Color yello = new Color(245.0f/255.0f,204.0f/255.0f,1.0f/255.0f);
                panel.discountInitPrice.text = data.costInitValue.ToString();
                panel.discountInitPrice.color = yello;
                Utils.SetPriceToLabel(panel.discountCurPrice, data.costCurrentValue);
            }
            else
            {
                panel.discountContainer.gameObject.SetActive(false);
                panel.slotPrice.gameObject.SetActive(true);
                panel.slotPrice.text = data.costCurrentValue.ToString();
            }

            // The premium icon appears only at discount level 4.
            panel.premiumIcon.gameObject.SetActive(data.descountLevel == 4);
            SetEffect(data.descountLevel);
        }

        onBuyButtonClick = onBuyButtonClickEvent;
    }

    public void OnItemPress()
    {
        Utils.DelayShowTip(itemId, panel.border, 0, 0, 0);
	}

    public void OnItemClick()
    {
        Utils.ShowItemTip(itemId, panel.border, 0, 0, 0);
    }

    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    private void SetEffect(int descountLevel)
    {
        if (descountLevel == 1 )
        {
            panel.effect.SetActive(false);
        }
        else
        {
            panel.effect.SetActive(true);
            Renderer[] renderers = panel.effect.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                // Renderer.materials returns per-renderer instances, so the tint does not change
                // the shared material.
                Material[] materials = r.materials;
                foreach (var m in materials)
                {
                    m.SetColor("_TintColor", backgroundColer[descountLevel - 2] );
                }
            }

            ParticleSystem[] particles = panel.effect.GetComponentsInChildren<ParticleSystem>();
            foreach (var p in particles)
            {
                p.Play();
            }
        }
    }

    public void SetCurrencyType(string costType)
    {
        // A cost type not listed here leaves the previous sprite in place.
        switch (costType)
        {
            case "food":
                panel.slotPirceIcon.spriteName = "food_icon";

                break;
            case "wood":
                panel.slotPirceIcon.spriteName = "wood_icon";

                break;
            case "ore":
                panel.slotPirceIcon.spriteName = "ore_icon";

                break;
            case "silver":
                panel.slotPirceIcon.spriteName = "silver_icon";

                break;
            case "gold":
                panel.slotPirceIcon.spriteName = "icon_currency_premium";

                break;
        }
    }

    /// <summary>
    /// Returns false, and ignores sets, when the panel or its buy button is not assigned.
    /// </summary>
    public bool ButtonEnable
    {
        get
        {
            if (panel != null && panel.BT_Buy != null)
            {
                return panel.BT_Buy.isEnabled;
            }
            return false;
        }
        set
        {
            if (panel != null && panel.BT_Buy != null)
            {
                panel.BT_Buy.isEnabled = value;
            }
        }
    }

    /// <summary>
    /// 刷新按钮状态
    /// </summary>
    public void RefreshCost()
    {
        switch (costType)
        {
            case "food":
                // A resource price enables the button only when the city's current amount reaches
                // costValue. For example, 500 food against a cost of 600 disables it.
                panel.BT_Buy.isEnabled = PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD) >= costValue;
                break;
            case "wood":
                panel.BT_Buy.isEnabled = PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD) >= costValue;
                break;
            case "ore":
                panel.BT_Buy.isEnabled = PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE) >= costValue;
                break;
            case "silver":
                panel.BT_Buy.isEnabled = PlayerData.inst.playerCityData.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER) >= costValue;
                break;
            case "gold":
                // Gold purchases are always enabled here. A cost type not listed here leaves the
                // button state unchanged.
                panel.BT_Buy.isEnabled = true;
                break;
        }
    }

    public void OnBuyClick()
    {
        if (onBuyButtonClick != null)
            onBuyButtonClick(index);
    }

    public override void Init(object args)
    {
        // args must be a Data instance, or data is null and the next line throws.
        Data data = args as Data;
        Setup(data.itemInteranlId, data.inIndex, data.onBuyButtonClickEvent);
    }

    public override void FlyOut(System.Action action = null)
    {
        // The caller's action runs before the row is detached and destroyed, so it can still use
        // this slot.
        MoveAnimation(delegate ()
        {
            if (action != null)
            {
                action();
            }
            transform.parent = null;
            GameObject.Destroy(gameObject);
        });
    }

    public override void FlyIn(System.Action action = null)
    {
        MoveAnimation(action);
    }

    public void MoveAnimation(System.Action action = null)
    {
        // The target is the current local position shifted right by the row's widget width. For
        // example, a row 300 wide at x = 0 moves to x = 300 over 0.5 seconds, linearly.
        Bounds contentBouds = NGUIMath.CalculateRelativeWidgetBounds(transform);
        Vector3 originalPosition = transform.localPosition;
        originalPosition.x += contentBouds.size.x;
        // When the move finishes, iTween calls OnAnimationComplete by name on this GameObject and
        // passes the action as its parameter.
        Hashtable ht = iTween.Hash("position", originalPosition, "time", moveduration, "easetype", iTween.EaseType.linear, "islocal", true, "oncomplete", "OnAnimationComplete", "oncompleteparams", action);
        iTween.MoveTo(gameObject, ht);
    }

    void OnAnimationComplete(System.Action action = null)
    {
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Serialized so that the UI references can be assigned in the inspector; Setup and the click
    /// handlers use them without null checks.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public UITexture icon;
        public UILabel slotName;
        public UILabel slotCount;

        public UISprite slotPirceIcon;
        public UILabel slotPrice;

        public Transform premiumIcon;

        public Transform border;

        public Transform discountContainer;
        public UILabel discountCurPrice;
        public UILabel discountInitPrice;

        public UIButton BT_Buy;

        public GameObject effect;
    }
    public UITexture background;
    
    [SerializeField]
    private Panel panel;

    /// <summary>
    /// Argument bundle for Init, carrying the same three values that Setup takes.
    /// </summary>
    public class Data
    {
        public int itemInteranlId;
        public int inIndex;
        public System.Action<int> onBuyButtonClickEvent;

    }
}
