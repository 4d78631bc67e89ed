/*
 * Popup for sending up to four resource kinds to another player's city within a load capacity.
 * OnShow reads unlock levels and per-unit load weights from game config, and shows a resource row
 * only when both cities are strong enough. Sliders, text inputs, plus and minus buttons, and a
 * held-button tween all change m_Amounts. Each change goes through SetResourceAmount, which clamps
 * the amount, syncs the widgets, and recomputes the totals in UpdateUI. The send button is
 * re-enabled every frame if any amount is nonzero. Sending either shows an error blocker or starts
 * a trade march that closes the popup when it returns.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;

public class AllianceSendResources : Popup
{
    public class Parameter : PopupParameter
    {
        public long Uid;
        public double TaxPercent;
        public long MaxResourceLoad;
        public Coordinate TargetLocation;
    }

    /// <summary>
    /// Index i in every array matches (int)ResourceType: 0 food, 1 wood, 2 ore, 3 silver, as the
    /// handlers below pass them.
    /// </summary>
    private const int RESOURCE_COUNT = 4;

    [SerializeField]
    private Transform[] m_ResourcesContainer;

    [SerializeField]
    private UILabel[] m_Resources;

    [SerializeField]
    private Transform[] m_SlidersContainer;

    [SerializeField]
    private UISlider[] m_Sliders;

    [SerializeField]
    private UIInput[] m_Inputs; 

    [SerializeField]
    private UILabel m_SendTime;

    [SerializeField]
    private UILabel m_TaxRatePercent;

    [SerializeField]
    private UILabel m_TaxRateAmount;

    [SerializeField]
    private UILabel m_ResourcesLoad;

    [SerializeField]
    private UIButton m_SendButton;

    private Parameter m_Parameter;
    /// <summary>
    /// Units of each resource chosen for sending.
    /// </summary>
    private long[] m_Amounts = new long[RESOURCE_COUNT];
    /// <summary>
    /// Load used per unit of each resource; stays 0 when its config entry is missing.
    /// </summary>
    private double[] m_Weights = new double[RESOURCE_COUNT];
    /// <summary>
    /// Slider handlers kept by index so they can be reattached after being cleared during
    /// programmatic updates.
    /// </summary>
    private EventDelegate.Callback[] m_Callbacks = new EventDelegate.Callback[RESOURCE_COUNT];
    /// <summary>
    /// Drives a slider while a plus or minus button is held.
    /// </summary>
    private ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;

        // The recipient's city; when it is missing, its level is treated as 1.
        DB.CityData city = DB.DBManager.inst.DB_City.GetByUid(m_Parameter.Uid);
        int stronghold_level = 1;
        if (city != null)
        {
            stronghold_level = city.level;
        }

        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            m_Amounts[i] = 0;
        }

        // Fallback unlock levels, used only when the matching config entry is absent.
        int foodUnlockLevel = 0;
        int woodUnlockLevel = 0;
        int oreUnlockLevel = 10;
        int silverUnlockLevel = 15;

        GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food");
        if (config != null)
        {
            foodUnlockLevel = config.ValueInt;
        }

        config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood");
        if (config != null)
        {
            woodUnlockLevel = config.ValueInt;
        }

        config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore");
        if (config != null)
        {
            oreUnlockLevel = config.ValueInt;
        }

        config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver");
        if (config != null)
        {
            silverUnlockLevel = config.ValueInt;
        }

        config = ConfigManager.inst.DB_GameConfig.GetData("food_load");
        if (config !=null)
        {
            m_Weights[0] = config.Value;
        }

        config = ConfigManager.inst.DB_GameConfig.GetData("wood_load");
        if (config != null)
        {
            m_Weights[1] = config.Value;
        }

        config = ConfigManager.inst.DB_GameConfig.GetData("ore_load");
        if (config != null)
        {
            m_Weights[2] = config.Value;
        }

        config = ConfigManager.inst.DB_GameConfig.GetData("silver_load");
        if (config != null)
        {
            m_Weights[3] = config.Value;
        }

        // Each row is shown only when both the sender's stronghold level and the recipient's city
        // level reach the unlock level; !(a < b) is the same test as a >= b.
        m_ResourcesContainer[0].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= foodUnlockLevel && !(stronghold_level < foodUnlockLevel));
        m_ResourcesContainer[1].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= woodUnlockLevel && !(stronghold_level < woodUnlockLevel));
        m_ResourcesContainer[2].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= oreUnlockLevel && !(stronghold_level < oreUnlockLevel));
        m_ResourcesContainer[3].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= silverUnlockLevel && !(stronghold_level < silverUnlockLevel));

        m_SlidersContainer[0].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= foodUnlockLevel && !(stronghold_level < foodUnlockLevel));
        m_SlidersContainer[1].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= woodUnlockLevel && !(stronghold_level < woodUnlockLevel));
        m_SlidersContainer[2].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= oreUnlockLevel && !(stronghold_level < oreUnlockLevel));
        m_SlidersContainer[3].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= silverUnlockLevel && !(stronghold_level < silverUnlockLevel));

        m_Callbacks[0] = OnFoodSliderChanged;
        m_Callbacks[1] = OnWoodSliderChanged;
        m_Callbacks[2] = OnOreSliderChanged;
        m_Callbacks[3] = OnSilverSliderChanged;

        // Passing 0 for each resource resets the labels, sliders and inputs, and fills the totals
        // through UpdateUI.
        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            SetResourceAmount((DB.CityResourceInfo.ResourceType)i, m_Amounts[i]);
        }
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Polled every frame, so the button follows m_Amounts however they changed.
    /// </summary>
    private void Update()
    {
        m_SendButton.isEnabled = CanTrade();
    }
    
    private bool CanTrade()
    {
        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            if(m_Amounts[i] != 0)
            {
                return true;
            }
        }

        return false;
    }

    private void UpdateUI()
    {
        // Both totals truncate each resource's product to a whole number before adding.
        long load = 0;
        long tax = 0;

        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            load += (long)(m_Amounts[i] * m_Weights[i]);
            // Tax per resource is amount times TaxPercent; for example, 1000 food at 0.1 adds 100.
            tax += (long)(m_Amounts[i] * m_Parameter.TaxPercent);
        }

        // TaxPercent is a fraction shown as a percentage, so 0.1 is displayed as 10%.
        m_TaxRatePercent.text = I2.Loc.ScriptLocalization.Get("alliance_trade_uppercase_tax", true) + " " + (m_Parameter.TaxPercent * 100).ToString() + "%:";
        m_TaxRateAmount.text = Utils.FormatThousands(tax.ToString());
        m_ResourcesLoad.text = string.Format("{0}/{1}", Utils.FormatThousands(load.ToString()), Utils.FormatThousands(m_Parameter.MaxResourceLoad.ToString()));
        m_SendTime.text = Utils.FormatTime(DB.MarchData.CalcTradeTime(PlayerData.inst.CityData.Location, m_Parameter.TargetLocation), false, false);
    }

    /// <summary>
    /// Returns the capacity that the other three resources leave free for this one. For example,
    /// with MaxResourceLoad 1000 and 200 wood at weight 2, 600 is left for food.
    /// </summary>
    private long GetLeftLoad(DB.CityResourceInfo.ResourceType resourceType)
    {
        long sumLoad = 0;
        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            if (i != (int)resourceType)
            {
                sumLoad += (long)(m_Amounts[i] * m_Weights[i]);
            }
        }

        return m_Parameter.MaxResourceLoad - sumLoad;
    }

    private void OnSliderChanged(DB.CityResourceInfo.ResourceType resourceType)
    {
        int index = (int)resourceType;
        long maxResourceLoad = m_Parameter.MaxResourceLoad;
        // The slider is a share of total capacity turned into units; for example, 0.5 × 1000 /
        // weight 2 gives 250.
        long newValue = (long)Math.Round(m_Sliders[index].value * maxResourceLoad / m_Weights[(int)resourceType]);
        
        SetResourceAmount(resourceType, newValue);
    }

    private void OnInputChanged(DB.CityResourceInfo.ResourceType resourceType)
    {
        int index = (int)resourceType;
        long newValue = 0;
        // Text that does not parse leaves newValue at 0.
        long.TryParse(m_Inputs[index].value, out newValue);
        // The handler is detached while SetResourceAmount writes the slider value, so that write
        // does not re-enter OnSliderChanged; it is reattached afterward.
        m_Sliders[index].onChange.Clear();
        SetResourceAmount(resourceType, newValue);
        m_Sliders[index].onChange.Add(new EventDelegate(m_Callbacks[index]));
    }

    private void SetResourceAmount(DB.CityResourceInfo.ResourceType resourceType, long newValue)
    {
        long maxResourceLoad = m_Parameter.MaxResourceLoad;
        long leftLoad = GetLeftLoad(resourceType);
        long tradeMax = (long)PlayerData.inst.playerCityData.resources.GetCurrentResource(resourceType);
        int index = (int)resourceType;
        m_Amounts[index] = newValue;
        // The amount is the smallest of the request, the units that fit the free load, and what
        // the player holds, and is never below 0. For example, a request of 500 with 600 load free
        // at weight 2 and 1000 held gives 300.
        m_Amounts[index] = Math.Max(0, Math.Min(Math.Min(m_Amounts[index], (long)(leftLoad / m_Weights[index])), tradeMax));
        m_Resources[index].text = string.Format("{0}/{1}", Utils.FormatThousands(m_Amounts[index].ToString()), Utils.FormatThousands(tradeMax.ToString()));
        // The slider shows this resource's load as a share of total capacity, the inverse of
        // OnSliderChanged.
        m_Sliders[index].value = (float)(m_Amounts[index] * m_Weights[index]) / maxResourceLoad;
        m_Inputs[index].value = m_Amounts[index].ToString();
        // When the player holds none of this resource, the button state is refreshed at once
        // instead of waiting for Update.
        if(tradeMax == 0)
        {
            m_SendButton.isEnabled = CanTrade();
        }

        UpdateUI();
    }

    /// <summary>
    /// Share of total capacity still free for this resource, used as the limit passed to the hold
    /// tween.
    /// </summary>
    private float GetLeftValue(DB.CityResourceInfo.ResourceType resourceType)
    {
        long maxResourceLoad = m_Parameter.MaxResourceLoad;
        long leftLoad = GetLeftLoad(resourceType);
        long tradeMax = (long)PlayerData.inst.playerCityData.resources.GetCurrentResource(resourceType);
        float leftValue = (float)leftLoad / (float)maxResourceLoad;
        return leftValue;
    }

    public void OnFoodSliderChanged()
    {
        OnSliderChanged(DB.CityResourceInfo.ResourceType.FOOD);
    }

    public void OnWoodSliderChanged()
    {
        OnSliderChanged(DB.CityResourceInfo.ResourceType.WOOD);
    }

    public void OnOreSliderChanged()
    {
        OnSliderChanged(DB.CityResourceInfo.ResourceType.ORE);
    }

    public void OnSilverSliderChanged()
    {
        OnSliderChanged(DB.CityResourceInfo.ResourceType.SILVER);
    }

    public void FoodInputChanged()
    {
        OnInputChanged(DB.CityResourceInfo.ResourceType.FOOD);
    }

    public void WoodInputChanged()
    {
        OnInputChanged(DB.CityResourceInfo.ResourceType.WOOD);
    }

    public void OreInputChanged()
    {
        OnInputChanged(DB.CityResourceInfo.ResourceType.ORE);
    }

    public void SilverInputChanged()
    {
        OnInputChanged(DB.CityResourceInfo.ResourceType.SILVER);
    }

    /// <summary>
    /// Steps the amount by one unit, clamped by SetResourceAmount. The slider handler is detached
    /// during the write, as in OnInputChanged.
    /// </summary>
    private void OnDecButtonClick(DB.CityResourceInfo.ResourceType resourceType)
    {
        int index = (int)resourceType;
        m_Sliders[index].onChange.Clear();
        SetResourceAmount(resourceType, m_Amounts[index] - 1);
        m_Sliders[index].onChange.Add(new EventDelegate(m_Callbacks[index]));
    }

    private void OnIncButtonClick(DB.CityResourceInfo.ResourceType resourceType)
    {
        int index = (int)resourceType;
        m_Sliders[index].onChange.Clear();
        SetResourceAmount(resourceType, m_Amounts[index] + 1);
        m_Sliders[index].onChange.Add(new EventDelegate(m_Callbacks[index]));
    }

    /// <summary>
    /// Hands the proxy this resource's slider, capacity and per-unit weight as ints, then starts it
    /// with 1 and the free share from GetLeftValue.
    /// </summary>
    private void OnIncButtonDown(DB.CityResourceInfo.ResourceType resourceType)
    {
        int index = (int)resourceType;
        proxy.Slider = m_Sliders[index];
        proxy.MaxSize = (int)m_Parameter.MaxResourceLoad;
        proxy.BaseValue = (int)m_Weights[index];
        proxy.Play(1, GetLeftValue(resourceType));
    }

    private void OnDecButtonDown(DB.CityResourceInfo.ResourceType resourceType)
    {
        int index = (int)resourceType;
        proxy.Slider = m_Sliders[index];
        proxy.MaxSize = (int)m_Parameter.MaxResourceLoad;
        proxy.BaseValue = (int)m_Weights[index];
        // Decreasing starts with -1 for both values instead of a free-capacity limit.
        proxy.Play(-1, -1);
    }

    /// <summary>
    /// Shared release handler for both the plus and minus buttons.
    /// </summary>
    private void OnDecButtonUp()
    {
        proxy.Stop();
    }


    public void OnFoodDescBtnDown()
    {
        OnDecButtonDown(DB.CityResourceInfo.ResourceType.FOOD);
    }

    public void OnWoodDescBtnDown()
    {
        OnDecButtonDown(DB.CityResourceInfo.ResourceType.WOOD);
    }

    public void OnOreDescBtnDown()
    {
        OnDecButtonDown(DB.CityResourceInfo.ResourceType.ORE);
    }

    public void OnSilverDescBtnDown()
    {
        OnDecButtonDown(DB.CityResourceInfo.ResourceType.SILVER);
    }

    public void OnFoodIncBtnDown()
    {
        OnIncButtonDown(DB.CityResourceInfo.ResourceType.FOOD);
    }

    public void OnWoodIncBtnDown()
    {
        OnIncButtonDown(DB.CityResourceInfo.ResourceType.WOOD);
    }

    public void OnOreIncBtnDown()
    {
        OnIncButtonDown(DB.CityResourceInfo.ResourceType.ORE);
    }

    public void OnSilverIncBtnDown()
    {
        OnIncButtonDown(DB.CityResourceInfo.ResourceType.SILVER);
    }

    public void OnBtnUp()
    {
        OnDecButtonUp();
    }



    public void OnFoodDecBtn()
    {
        OnDecButtonClick(DB.CityResourceInfo.ResourceType.FOOD);
    }

    public void OnFoodIncBtn()
    {
        OnIncButtonClick(DB.CityResourceInfo.ResourceType.FOOD);
    }

    
    public void OnWoodDecBtn()
    {
        OnDecButtonClick(DB.CityResourceInfo.ResourceType.WOOD);
    }

    public void OnWoodIncBtn()
    {
        OnIncButtonClick(DB.CityResourceInfo.ResourceType.WOOD);
    }

    
    public void OnOreDecBtn()
    {
        OnDecButtonClick(DB.CityResourceInfo.ResourceType.ORE);
    }

    public void OnOreIncBtn()
    {
        OnIncButtonClick(DB.CityResourceInfo.ResourceType.ORE);
    }

    
    public void OnSilverDecBtn()
    {
        OnDecButtonClick(DB.CityResourceInfo.ResourceType.SILVER);
    }

    public void OnSilverIncBtn()
    {
        OnIncButtonClick(DB.CityResourceInfo.ResourceType.SILVER);
    }

    public void OnSendBtnPressed()
    {
        Coordinate cityloc = PlayerData.inst.playerCityData.cityLocation;
        // A target with a different K from the sender's city is refused. The popup closes and a
        // one-button error blocker is shown instead.
        if (cityloc.K != m_Parameter.TargetLocation.K)
        {
            OnClosePressed();
            var UM = UIManager.inst;
            UM.ShowSystemBlocker(typeof(CommonBlocker).Name, new CommonBlocker.Parameter()
            {
                type = CommonBlocker.CommonBlockerType.confirmation,
                displayType = CommonBlocker.ButtonDisplayType.ConfirmationType.one_button,
                title = Utils.XLAT("exception_title"),
                buttonEventText = Utils.XLAT("exception_button"),
                descriptionText = I2.Loc.ScriptLocalization.Get("exception_1200200", true),
                buttonEvent = null
            });
        }
        else
        {
            // Resource amounts are sent keyed by name, in the same index order as m_Amounts.
            Hashtable assets = new Hashtable();
            assets["food"] = m_Amounts[0];
            assets["wood"] = m_Amounts[1];
            assets["ore"] = m_Amounts[2];
            assets["silver"] = m_Amounts[3];
            GameEngine.Instance.marchSystem.StartTrade(m_Parameter.Uid, assets, HelpCallback);
        }
    }

    /// <summary>
    /// Closes the popup whatever the trade result is.
    /// </summary>
    private void HelpCallback(bool ret, object data)
    {
        OnClosePressed();
    }
}
