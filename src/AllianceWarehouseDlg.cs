/*
 * Runs a dialog for moving food, wood, ore and silver between the player's city and an alliance
 * warehouse, in either Store or Takeback mode. Slider and text-field handlers read one resource
 * amount into the shared m_food/m_wood/m_ore/m_sliver fields, clamp it, and then write the result
 * back to every control through UpdateUI. In Store mode the clamp combines per-resource weights
 * from config, daily and total weight limits, the weight already stored (fetched from the server
 * on open) and the city's current stock. In Takeback mode it uses the warehouse's stock for this
 * player. A once-a-second tick re-clamps the selection while the dialog is shown, and the buttons
 * hand the amounts to the march system.
 */
using System;
using System.Collections;
using UnityEngine;
using I2.Loc;
using DB;
using UI;

public class AllianceWarehouseDlg : Dialog
{
    /// <summary>
    /// Tags passed by the per-resource handlers to choose which of the four amounts a shared
    /// routine reads, writes or reduces.
    /// </summary>
    private const int TagFood = 1;
    private const int TagWood = 2;
    private const int TagOre = 3;
    private const int TagSliver = 4;

    /// <summary>
    /// Supplied when the dialog opens: the config id used to look up the player's warehouse, and
    /// the mode that picks which panel and which limits apply.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public int buildingConfigId;
        public Mode mode;
    }

    public enum Mode
    {
        Store = 1,
        Takeback = 2,
    }

    public GameObject m_rootStore;
    public GameObject m_rootTakeback;

    public UIInput m_foodCount;
    public UIInput m_woodCount;
    public UIInput m_oreCount;
    public UIInput m_sliverCount;

    public UISlider m_foodSlider;
    public UISlider m_woodSlider;
    public UISlider m_oreSlider;
    public UISlider m_sliverSlider;

    public UILabel m_title;

    public Color m_normalTextColor;
    public Color m_warningTextColor;

    //for store
    public UITexture m_myCityIcon_store;
    public UILabel m_myResource_store;
    public UILabel m_myFoodCount_store;
    public UILabel m_myWoodCount_store;
    public UILabel m_myOreCount_store;
    public UILabel m_mySliverCount_store;

    public UITexture m_warehouseIcon_store;
    public UILabel m_warehouseResource_store;
    public UILabel m_warehouseFootCount_store;
    public UILabel m_warehouseWoodCount_store;
    public UILabel m_warehouseOreCount_store;
    public UILabel m_warehouseSliverCount_store;
    public UILabel m_warehouseDailyLimit_store;
    public UILabel m_warehouseMaxCapicity_store;
    public UILabel m_time_store;

    public UIButton m_storeButton;

    //for takeback
    public UITexture m_myCityIcon_takeback;
    public UILabel m_myFoodCount_takeback;
    public UILabel m_myWoodCount_takeback;
    public UILabel m_myOreCount_takeback;
    public UILabel m_mySliverCount_takeback;


    public UITexture m_warehouseIcon_takeback;
    public UILabel m_warehouseResource_takeback;
    public UILabel m_warehouseFootCount_takeback;
    public UILabel m_warehouseWoodCount_takeback;
    public UILabel m_warehouseOreCount_takeback;
    public UILabel m_warehouseSliverCount_takeback;
    public UILabel m_time_takeback;

    public UIButton m_takebackButton;

    /// <summary>
    /// Amounts currently selected for transfer, in resource units rather than weight. Sliders, text
    /// fields, labels and the send buttons all read these fields, so every handler updates them
    /// before it refreshes the UI.
    /// </summary>
    protected long m_food;
    protected long m_wood;
    protected long m_ore;
    protected long m_sliver;
    /// <summary>
    /// Set while code writes values into the sliders and inputs. Those writes can re-enter the
    /// change handlers, and the handlers return early while this flag is set.
    /// </summary>
    protected bool m_ignoreValueChangesFromUI = false;

    public float m_scaleForCityIcon = 1.4f;
    public Vector3 m_offsetForCityIcon = new Vector3(0f, 70f, 0f);

    public float m_scaleForWarehouse = 1.4f;
    public Vector3 m_offsetForWarehouse = new Vector3(0f, 70f, 0f);

    protected Parameter m_Parameter = null;
    protected CityData m_cityData = null;

    /// <summary>
    /// Weight this player has already stored today and in total. Both start at 0 and are filled in
    /// by OnReceivedStoreLimitData; until the reply arrives the limits look fully free.
    /// </summary>
    protected long _AlreadyStoredToday = 0L;
    protected long _AlreadyStoredTotal = 0L;
    protected long AlreadyStoredToday { get { return _AlreadyStoredToday; } }
    protected long AlreadyStoredTotal { get { return _AlreadyStoredTotal; } }

    /// <summary>
    /// Weight of the selection: each amount times its configured per-unit load. Example: 1000 food
    /// at load 1 plus 200 ore at load 5 gives 2000.
    /// </summary>
    protected long CurrentTotalWeight { get { return (m_food * WeightFood + m_wood * WeightWood + m_ore * WeightOre + m_sliver * WeightSliver); } }
    /// <summary>
    /// Daily weight limit: the current daily-activity reward factor's AllianceStorageDaily value,
    /// passed through the benefit calculator under the named key. It is read fresh on every access.
    /// </summary>
    protected long MaxDailyStoredResourceWeight { get { return ConfigManager.inst.DB_BenefitCalc.GetFinalData(ConfigManager.inst.DB_DailyActivies.GetCurrentRewardFactor().AllianceStorageDaily, "calc_alliance_storage_daily_limit"); } }
    /// <summary>
    /// Lifetime weight limit, built the same way as the daily one from AllianceStorageTotal.
    /// </summary>
    protected long MaxTotalStoredResourceWeight { get { return ConfigManager.inst.DB_BenefitCalc.GetFinalData(ConfigManager.inst.DB_DailyActivies.GetCurrentRewardFactor().AllianceStorageTotal, "calc_alliance_storage_total_limit"); } }

    protected long WeightFood { get { return ConfigManager.inst.DB_GameConfig.GetData("food_load").ValueInt; } }
    protected long WeightWood { get { return ConfigManager.inst.DB_GameConfig.GetData("wood_load").ValueInt; } }
    protected long WeightOre
    {
        get { return ConfigManager.inst.DB_GameConfig.GetData("ore_load").ValueInt; }
    }
    protected long WeightSliver { get { return ConfigManager.inst.DB_GameConfig.GetData("silver_load").ValueInt; } }
    /// <summary>
    /// Largest amount of one resource a full slider can mean in Store mode. It is the remaining
    /// daily weight divided by the unit load (integer division), capped by city stock and floored
    /// at 0. Example: limit 10000, 4000 stored today, load 2 gives 3000; with 2500 food in the city
    /// the result is 2500. It ignores the total limit and the weight of the other resources, which
    /// AjustMaxValueForStore handles.
    /// </summary>
    protected long MaxDailyStoredFood { get { return MaxValue(0L, MinValue((MaxDailyStoredResourceWeight - AlreadyStoredToday) / WeightFood, FoodInCity)); } }
    protected long MaxDailyStoredWood { get { return MaxValue(0L, MinValue((MaxDailyStoredResourceWeight - AlreadyStoredToday) / WeightWood, WoodInCity)); } }
    protected long MaxDailyStoredOre { get { return MaxValue(0L, MinValue((MaxDailyStoredResourceWeight - AlreadyStoredToday) / WeightOre, OreInCity)); } }
    protected long MaxDailyStoredSliver { get { return MaxValue(0L, MinValue((MaxDailyStoredResourceWeight - AlreadyStoredToday) / WeightSliver, SliverInCity)); } }

    protected long FoodInCity { get { return (long)m_cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD); } }
    protected long WoodInCity { get { return (long)m_cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD); } }
    protected long OreInCity { get { return (long)m_cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE); } }
    protected long SliverInCity { get { return (long)m_cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER); } }
    /// <summary>
    /// This player's share of the warehouse's stock. If no warehouse matches the building config
    /// id, a default ResourceData is returned instead of null.
    /// </summary>
    protected AllianceWareHouseData.ResourceData ResourceInWarehouse
    {
        get
        {
            AllianceWareHouseData warehouse = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(m_Parameter.buildingConfigId);
            if (warehouse != null)
            {
                return warehouse.getResourceDataByUserId(PlayerData.inst.uid);
            }
            return new AllianceWareHouseData.ResourceData();
        }
    }
    protected Coordinate CityCoordinate { get { return PlayerData.inst.CityData.Location; } }
    /// <summary>
    /// Map position of the warehouse in the player's world, used for the travel time and the march
    /// target; it falls back to (0, 0) when no warehouse is found.
    /// </summary>
    protected Coordinate WareHouseCoordinate
    {
        get
        {
            AllianceWareHouseData warehouse = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(m_Parameter.buildingConfigId);
            if (warehouse != null)
            {
                return new Coordinate(PlayerData.inst.userData.world_id, warehouse.MapX, warehouse.MapY);
            }
            return new Coordinate(PlayerData.inst.userData.world_id, 0, 0);
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // Every later method reads m_Parameter.mode and m_cityData, so both must be set before
        // InitUI and UpdateUI run.
        m_Parameter = orgParam as Parameter;
        m_cityData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);

        //initialize the sliders
        m_foodSlider.value = 0f;
        m_woodSlider.value = 0f;
        m_oreSlider.value = 0f;
        m_sliverSlider.value = 0f;

        InitUI();
        UpdateUI();
        // The stored-today and stored-total figures only matter for Store limits, so Takeback mode
        // skips the server request.
        if (m_Parameter.mode == Mode.Store)
        {
            RequestStoreLimitFromServer();
        }
    }
    /// <summary>
    /// Sends the warehouse's map key and building id to the server. Nothing is sent when the
    /// warehouse isn't found locally, and the stored counts then stay at 0.
    /// </summary>
    protected void RequestStoreLimitFromServer()
    {
        AllianceWareHouseData warehouse = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(m_Parameter.buildingConfigId);
        if (warehouse != null)
        {
            Hashtable postData = new Hashtable();
            postData["k"] = WareHouseCoordinate.K;
            postData["building_id"] = warehouse.WarehouseId;
            MessageHub.inst.GetPortByAction("map:getUserAllianceWarehouseStoreLimitInfo").SendRequest(postData, OnReceivedStoreLimitData, true);
        }
    }
    protected void OnReceivedStoreLimitData(bool result, object data)
    {
        if (result)
        {
            Hashtable storeLimit = data as Hashtable;
            if (storeLimit != null)
            {
                // Only keys present in the reply overwrite the stored counts. The UI is redrawn on
                // any successful reply, so the limit labels pick up the new figures.
                DatabaseTools.UpdateData(storeLimit, "daily", ref _AlreadyStoredToday);
                DatabaseTools.UpdateData(storeLimit, "total", ref _AlreadyStoredTotal);
            }
            UpdateUI();
        }
    }
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    /// <summary>
    /// Places a world-map prefab inside a UI texture as its icon, and returns the instance, or null
    /// if the prefab fails to load. It gathers the combined bounds of all child sprites, moves the
    /// object to the NGUI layer and under the texture, scales it so the bounds width matches the
    /// texture width, and shifts it by the negative bounds center. Example: texture width 200 and
    /// sprite bounds 4 wide give a scale of 50.
    /// </summary>
    private GameObject CreateWorldObjectUnderUI(string prefabPath, UITexture parentTexture)
    {
        GameObject go = AssetManager.Instance.HandyLoad(prefabPath, null) as GameObject;
        GameObject instance = null;
        if (go)
        {
            instance = GameObject.Instantiate(go) as GameObject;
            var sprites = instance.GetComponentsInChildren<SpriteRenderer>();

            //pass 1
            Vector3 min = float.MaxValue * Vector3.one;
            Vector3 max = float.MinValue * Vector3.one;
            foreach (var sprite in sprites)
            {
                // Gives every sprite the same sorting order as the dialog's other content.
                sprite.sortingOrder = 1;

                min = Vector3.Min(sprite.bounds.min, min);
                max = Vector3.Max(sprite.bounds.max, max);
            }
            Bounds minMaxBounds = new Bounds();
            minMaxBounds.SetMinMax(min, max);

            //pass2
            NGUITools.SetLayer(instance, LayerMask.NameToLayer("NGUI"));
            instance.transform.SetParent(parentTexture.transform);
            var firstSprite = sprites[0];

            Vector3 center = minMaxBounds.center;
            float width = minMaxBounds.size.x;
            float height = minMaxBounds.size.y;
            float k = parentTexture.width / width;
            instance.transform.localScale = k * Vector3.one;
            instance.transform.localPosition = -1f * center;

            m_myCityIcon_store.enabled = false;
        }
        return instance;
    }
    private void InitUI()
    {
        int playerCityLevel = PlayerData.inst.playerCityData.level;
        // Picks the city prefab for the player's city level, clamped to the array. Example: level
        // 0 or 1 gives index 0, and a level past the array's end gives the last entry.
        int index = Mathf.Min(Mathf.Max(0, playerCityLevel - 1), MapUtils.CityPrefabNames.Length - 1);
        if (m_Parameter.mode == Mode.Store)
        {
            CreateWorldObjectUnderUI("Prefab/Tiles/" + MapUtils.CityPrefabNames[index], m_myCityIcon_store);
            // The texture is hidden once the 3D model sits inside it, so only the model shows.
            m_myCityIcon_store.enabled = false;

            GameObject warehouse = CreateWorldObjectUnderUI("Prefab/Tiles/tiles_alliance_storehouse", m_warehouseIcon_store);
            var storeHouse = warehouse.GetComponent<AllianceStoreHouseController>();
            // Resets the warehouse model's own controller after it is spawned.
            storeHouse.Reset();
            m_warehouseIcon_store.enabled = false;
        }
        if (m_Parameter.mode == Mode.Takeback)
        {
            CreateWorldObjectUnderUI("Prefab/Tiles/" + MapUtils.CityPrefabNames[index], m_myCityIcon_takeback);
            m_myCityIcon_takeback.enabled = false;

            GameObject warehouse = CreateWorldObjectUnderUI("Prefab/Tiles/tiles_alliance_storehouse", m_warehouseIcon_takeback);
            var storeHouse = warehouse.GetComponent<AllianceStoreHouseController>();
            storeHouse.Reset();
            m_warehouseIcon_takeback.enabled = false;
        }
    }
    /// <summary>
    /// This runs once a second while the dialog is shown, so the selection follows changes in city
    /// or warehouse stock. In Store mode any weight excess is taken from food first, then from
    /// wood, ore and silver in turn, never below 0, and all four
    /// amounts are capped.
    /// </summary>
    private void RefreshForCityResourceChanged(int time)
    {
        // The caps below and SetResourceValuesToControl write to the controls, so the change
        // handlers are muted until the end of the refresh.
        m_ignoreValueChangesFromUI = true;
        if (m_Parameter.mode == Mode.Store)
        {
            AjustMaxValueForStore(TagFood);
            // After an earlier resource absorbs the excess, it is floored at 0 before the next one
            // is checked, so a leftover excess carries on to the following resource.
            m_food = MaxValue(0L, m_food);
            AjustMaxValueForStore(TagWood);
            m_wood = MaxValue(0L, m_wood);
            AjustMaxValueForStore(TagOre);
            m_ore = MaxValue(0L, m_ore);
            AjustMaxValueForStore(TagSliver);
            m_sliver = MaxValue(0L, m_sliver);
        }
        else
        {
            // One call is enough here because the takeback cap applies to all four amounts
            // whatever the tag.
            AjustMaxValueForTakeback(TagFood);
        }
        SetResourceValuesToControl(TagFood);
        SetResourceValuesToControl(TagWood);
        SetResourceValuesToControl(TagOre);
        SetResourceValuesToControl(TagSliver);
        UpdateUI();
        m_ignoreValueChangesFromUI = false;
    }
    /// <summary>
    /// Redraws the whole dialog from the current state. It sets the mode's title, shows only that
    /// mode's panel, rewrites the four input texts, and then fills in that panel's labels and
    /// button.
    /// </summary>
    private void UpdateUI()
    {
        if (m_Parameter.mode == Mode.Store)
        {
            m_title.text = ScriptLocalization.Get("alliance_storehouse_store_title", true);
        }
        else
        {
            m_title.text = ScriptLocalization.Get("alliance_storehouse_retrieve_title", true);
        }

        m_rootStore.SetActive(m_Parameter.mode == Mode.Store);
        m_rootTakeback.SetActive(m_Parameter.mode == Mode.Takeback);

        RefreshCommonUI();

        if (m_Parameter.mode == Mode.Store)
        {
            RefreshStoreUI();
        }
        if (m_Parameter.mode == Mode.Takeback)
        {
            RefreshTakebackUI();
        }
    }
    private void RefreshCommonUI()
    {
        // Rewrites the typed text with thousands separators and the clamped value, so an entry
        // above the cap is replaced by the cap.
        m_foodCount.value = Utils.FormatThousands(m_food.ToString());
        m_woodCount.value = Utils.FormatThousands(m_wood.ToString());
        m_oreCount.value = Utils.FormatThousands(m_ore.ToString());
        m_sliverCount.value = Utils.FormatThousands(m_sliver.ToString());
    }
    /// <summary>
    /// Uses the warehouse's own name when it has a non-empty one; otherwise it uses the localized
    /// default name.
    /// </summary>
    private string MyWarehouseName
    {
        get
        {
            AllianceWareHouseData warehouse = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(m_Parameter.buildingConfigId);
            if (warehouse != null && !string.IsNullOrEmpty(warehouse.Name))
            {
                return warehouse.Name;
            }
            return ScriptLocalization.Get("alliance_storehouse_name", true);
        }
    }
    private void RefreshStoreUI()
    {
        m_myResource_store.text = ScriptLocalization.Get("alliance_storehouse_my_resources_subtitle", true);
        m_warehouseResource_store.text = MyWarehouseName;

        m_myFoodCount_store.text = Utils.FormatShortThousandsLong(FoodInCity);
        m_myWoodCount_store.text = Utils.FormatShortThousandsLong(WoodInCity);
        m_myOreCount_store.text = Utils.FormatShortThousandsLong(OreInCity);
        m_mySliverCount_store.text = Utils.FormatShortThousandsLong(SliverInCity);

        //cause server will return the latest data for request,we cant add store value after server repsonse
        //our local value will always the same of server for a few seconds
        //add for previous and next value state
        m_warehouseFootCount_store.text = (m_food > 0) ? string.Format("{0}+{1}", ResourceInWarehouse.food, m_food) : ResourceInWarehouse.food.ToString(); ;
        m_warehouseWoodCount_store.text = (m_wood > 0) ? string.Format("{0}+{1}", ResourceInWarehouse.wood, m_wood) : ResourceInWarehouse.wood.ToString();
        m_warehouseOreCount_store.text = (m_ore > 0) ? string.Format("{0}+{1}", ResourceInWarehouse.ore, m_ore) : ResourceInWarehouse.ore.ToString();
        m_warehouseSliverCount_store.text = (m_sliver > 0) ? string.Format("{0}+{1}", ResourceInWarehouse.sliver, m_sliver) : ResourceInWarehouse.sliver.ToString();

        
        // Both limit labels read "used/limit", where "used" includes the selection. Example: 4000
        // stored today plus a 1500-weight selection against a 10000 limit reads as 5500/10000.
        m_warehouseDailyLimit_store.text = string.Format("{0}/{1}", Utils.FormatShortThousandsLong(CurrentTotalWeight + AlreadyStoredToday), Utils.FormatShortThousandsLong(MaxDailyStoredResourceWeight));
        m_warehouseMaxCapicity_store.text = string.Format("{0}/{1}", Utils.FormatShortThousandsLong(CurrentTotalWeight + AlreadyStoredTotal), Utils.FormatShortThousandsLong(MaxTotalStoredResourceWeight));

        // Travel time between the city and the warehouse, computed by the march code.
        m_time_store.text = Utils.FormatTime(MarchData.CalcTradeTime(CityCoordinate, WareHouseCoordinate), false, false);

        // The send button stays disabled until some weight is selected.
        m_storeButton.isEnabled = CurrentTotalWeight > 0L;
    }

    private void RefreshTakebackUI()
    {
        m_warehouseResource_takeback.text = MyWarehouseName;

        // The city lines show "city stock+selected" while an amount is selected for return, and
        // only the stock otherwise.
        m_myFoodCount_takeback.text = m_food > 0L ? string.Format("{0}+{1}", Utils.FormatShortThousandsLong(FoodInCity), Utils.FormatShortThousandsLong(m_food)) : Utils.FormatShortThousandsLong(FoodInCity);
        m_myWoodCount_takeback.text = m_wood > 0L ? string.Format("{0}+{1}", Utils.FormatShortThousandsLong(WoodInCity), Utils.FormatShortThousandsLong(m_wood)) : Utils.FormatShortThousandsLong(WoodInCity);
        m_myOreCount_takeback.text = m_ore > 0L ? string.Format("{0}+{1}", Utils.FormatShortThousandsLong(OreInCity), Utils.FormatShortThousandsLong(m_ore)) : Utils.FormatShortThousandsLong(OreInCity);
        m_mySliverCount_takeback.text = m_sliver > 0L ? string.Format("{0}+{1}", Utils.FormatShortThousandsLong(SliverInCity), Utils.FormatShortThousandsLong(m_sliver)) : Utils.FormatShortThousandsLong(SliverInCity);

        m_warehouseFootCount_takeback.text = Utils.FormatThousands(ResourceInWarehouse.food.ToString());
        m_warehouseWoodCount_takeback.text = Utils.FormatThousands(ResourceInWarehouse.wood.ToString());
        m_warehouseOreCount_takeback.text = Utils.FormatThousands(ResourceInWarehouse.ore.ToString()); ;
        m_warehouseSliverCount_takeback.text = Utils.FormatThousands(ResourceInWarehouse.sliver.ToString()); ;

        m_time_takeback.text = Utils.FormatTime(MarchData.CalcTradeTime(CityCoordinate, WareHouseCoordinate), false, false);

        m_takebackButton.isEnabled = CurrentTotalWeight > 0L;
    }
    /// <summary>
    /// Turns the moved slider's 0..1 position into an amount of its resource: the fraction times
    /// the mode's maximum, truncated toward zero. Example: 0.5 of 1201 gives 600. In Store mode the
    /// maximum is MaxDailyStored*, and in Takeback mode it is the warehouse stock. Other resources
    /// are untouched.
    /// </summary>
    protected void GetResourceValuesFromSliderControl(int sliderTag)
    {
        long maxFood = 0L;
        long maxWood = 0L;
        long maxOre = 0L;
        long maxSliver = 0L;
        if (m_Parameter.mode == Mode.Store)
        {
            maxFood = MaxDailyStoredFood;
            maxWood = MaxDailyStoredWood;
            maxOre = MaxDailyStoredOre;
            maxSliver = MaxDailyStoredSliver;
        }
        else
        {
            maxFood = ResourceInWarehouse.food;
            maxWood = ResourceInWarehouse.wood;
            maxOre = ResourceInWarehouse.ore;
            maxSliver = ResourceInWarehouse.sliver;
        }

        switch (sliderTag)
        {
            case TagFood:
                m_food = (long)(m_foodSlider.value * maxFood);
                break;
            case TagWood:
                m_wood = (long)(m_woodSlider.value * maxWood);
                break;
            case TagOre:
                m_ore = (long)(m_oreSlider.value * maxOre);
                break;
            case TagSliver:
                m_sliver = (long)(m_sliverSlider.value * maxSliver);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Characters other than digits and '-', such as separators, are ignored. Text that still does
    /// not parse as an integer gives 0.
    /// </summary>
    protected long GetLongValueFromEdit(UIInput input)
    {
        return Utils.ParseThousands(input.value);
    }
    /// <summary>
    /// Reads the typed amount for the tagged resource without bounds; the caller clamps it
    /// afterwards.
    /// </summary>
    protected void GetResourceValuesFromEditControl(int sliderTag)
    {
        long maxFood = 0L;
        long maxWood = 0L;
        long maxOre = 0L;
        long maxSliver = 0L;
        if (m_Parameter.mode == Mode.Store)
        {
            maxFood = MaxDailyStoredFood;
            maxWood = MaxDailyStoredWood;
            maxOre = MaxDailyStoredOre;
            maxSliver = MaxDailyStoredSliver;
        }
        else
        {
            maxFood = ResourceInWarehouse.food;
            maxWood = ResourceInWarehouse.wood;
            maxOre = ResourceInWarehouse.ore;
            maxSliver = ResourceInWarehouse.sliver;
        }

        switch (sliderTag)
        {
            case TagFood:
                m_food = GetLongValueFromEdit(m_foodCount);
                break;
            case TagWood:
                m_wood = GetLongValueFromEdit(m_woodCount);
                break;
            case TagOre:
                m_ore = GetLongValueFromEdit(m_oreCount);
                break;
            case TagSliver:
                m_sliver = GetLongValueFromEdit(m_sliverCount);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Writes the tagged amount back to its slider as a fraction of the same maximum that
    /// GetResourceValuesFromSliderControl uses, so the slider and the field agree. An amount of 0
    /// or less sets the slider to 0 without dividing.
    /// </summary>
    protected void SetResourceValuesToControl(int sliderTag)
    {
        if (m_Parameter.mode == Mode.Store)
        {
            switch (sliderTag)
            {
                case TagFood:
                    m_foodSlider.value = m_food <= 0L ? 0f : (float)m_food / MaxDailyStoredFood;
                    break;
                case TagWood:
                    m_woodSlider.value = m_wood <= 0L ? 0f : (float)m_wood / MaxDailyStoredWood;
                    break;
                case TagOre:
                    m_oreSlider.value = m_ore <= 0L ? 0f : (float)m_ore / MaxDailyStoredOre;
                    break;
                case TagSliver:
                    m_sliverSlider.value = m_sliver <= 0L ? 0f : (float)m_sliver / MaxDailyStoredSliver;
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (sliderTag)
            {
                case TagFood:
                    m_foodSlider.value = m_food <= 0L ? 0f : (float)m_food / ResourceInWarehouse.food;
                    break;
                case TagWood:
                    m_woodSlider.value = m_wood <= 0L ? 0f : (float)m_wood / ResourceInWarehouse.wood;
                    break;
                case TagOre:
                    m_oreSlider.value = m_ore <= 0L ? 0f : (float)m_ore / ResourceInWarehouse.ore;
                    break;
                case TagSliver:
                    m_sliverSlider.value = m_sliver <= 0L ? 0f : (float)m_sliver / ResourceInWarehouse.sliver;
                    break;
                default:
                    break;
            }
        }
    }
    protected long MaxValue(long a, long b)
    {
        return a > b ? a : b;
    }

    protected long MinValue(long a, long b)
    {
        return a < b ? a : b;
    }
    /// <summary>
    /// Enforces the Store limits for the resource the user just changed. The allowed weight is the
    /// smaller of the remaining daily and remaining total weight, floored at 0. Any excess comes
    /// only out of the tagged resource, rounded up to whole units. Example: allowed 1000, selection
    /// 1300, and wood at load 2 is the tag: the excess of 300 removes ceil(150) = 150 wood. Every
    /// amount is then capped at city stock. The result can go negative when the tagged amount was
    /// too small to absorb the excess.
    /// </summary>
    protected void AjustMaxValueForStore(int sliderTag)
    {
        long currentTotalWeight = m_food * WeightFood + m_wood * WeightWood + m_ore * WeightOre + m_sliver * WeightSliver;
        long maxStorelValue = MaxValue(0L, MinValue(MaxDailyStoredResourceWeight - AlreadyStoredToday, MaxTotalStoredResourceWeight - AlreadyStoredTotal));
        
        if (currentTotalWeight > maxStorelValue)
        {
            long execessValue = currentTotalWeight - maxStorelValue;
            switch (sliderTag)
            {
                case TagFood:
                    // The excess is divided as a float and rounded up, so removing whole units
                    // never leaves the weight just above the limit.
                    m_food -= Mathf.CeilToInt((float)(execessValue) / WeightFood);
                    break;
                case TagWood:
                    m_wood -= Mathf.CeilToInt((float)(execessValue) / WeightWood);
                    break;
                case TagOre:
                    m_ore -= Mathf.CeilToInt((float)(execessValue) / WeightOre);
                    break;
                case TagSliver:
                    m_sliver -= Mathf.CeilToInt((float)(execessValue) / WeightSliver);
                    break;
                default:
                    D.error("invalid sliderTag: {0}", sliderTag);
                    break;
            }
        }

        //pay attation:make sure the value not exceed personal amount
        m_food = MinValue(m_food, FoodInCity);
        m_wood = MinValue(m_wood, WoodInCity);
        m_ore = MinValue(m_ore, OreInCity);
        m_sliver = MinValue(m_sliver, SliverInCity);
    }
    /// <summary>
    /// Caps every amount at what this player holds in the warehouse.
    /// </summary>
    protected void AjustMaxValueForTakeback(int sliderTag)
    {
        m_food = MinValue(m_food, ResourceInWarehouse.food);
        m_wood = MinValue(m_wood, ResourceInWarehouse.wood);
        m_ore = MinValue(m_ore, ResourceInWarehouse.ore);
        m_sliver = MinValue(m_sliver, ResourceInWarehouse.sliver);
    }
    /// <summary>
    /// Shared path for all four sliders: read the slider into its amount, clamp for the mode, write
    /// the clamped value back, redraw, and possibly flash a limit warning. The flag stops the
    /// control writes from calling this again.
    /// </summary>
    public void OnSliderValueChanged(int sliderTag)
    {
        if (m_ignoreValueChangesFromUI)
        {
            return;
        }

        m_ignoreValueChangesFromUI = true;
        GetResourceValuesFromSliderControl(sliderTag);
        if (m_Parameter.mode == Mode.Store)
        {
            AjustMaxValueForStore(sliderTag);
        }
        else
        {
            AjustMaxValueForTakeback(sliderTag);
        }
        SetResourceValuesToControl(sliderTag);
        UpdateUI();
        CheckToShowWarning();
        m_ignoreValueChangesFromUI = false;
    }
    public void OnFoodSliderValueChanged()
    {
        OnSliderValueChanged(TagFood);
    }
    public void OnWoodSliderValueChanged()
    {
        OnSliderValueChanged(TagWood);
    }
    public void OnOreSliderValueChanged()
    {
        OnSliderValueChanged(TagOre);
    }
    public void OnSliverSliderValueChanged()
    {
        OnSliderValueChanged(TagSliver);
    }
    /// <summary>
    /// Same flow as OnSliderValueChanged, starting from the typed text instead of the slider
    /// position.
    /// </summary>
    protected void OnEditValueChanged(int editTag)
    {
        if (m_ignoreValueChangesFromUI)
        {
            return;
        }

        m_ignoreValueChangesFromUI = true;
        GetResourceValuesFromEditControl(editTag);
        if (m_Parameter.mode == Mode.Store)
        {
            AjustMaxValueForStore(editTag);
        }
        else
        {
            AjustMaxValueForTakeback(editTag);
        }
        SetResourceValuesToControl(editTag);
        UpdateUI();
        CheckToShowWarning();
        m_ignoreValueChangesFromUI = false;
    }
    public void OnFoodEditValueChanged()
    {
        OnEditValueChanged(TagFood);
    }
    public void OnWoodEditValueChanged()
    {
        OnEditValueChanged(TagWood);
    }
    public void OnOreEditValueChanged()
    {
        OnEditValueChanged(TagOre);
    }
    public void OnSliverEditValueChanged()
    {
        OnEditValueChanged(TagSliver);
    }

    /// <summary>
    /// Sends the selected amounts, keyed by resource name, to the march system to collect from the
    /// warehouse's coordinate.
    /// </summary>
    public void OnTakebackButtonClicked()
    {
           Hashtable resources = new Hashtable();
           resources["food"] = m_food;
           resources["wood"] = m_wood;
           resources["ore"] = m_ore;
           resources["silver"] = m_sliver;
        GameEngine.Instance.marchSystem.StartFetchWareHouse(WareHouseCoordinate, resources, OnTakebackResult);
    }
    /// <summary>
    /// Closes the dialog whatever the result.
    /// </summary>
    protected void OnTakebackResult(bool result, object data)
    {
        OnCloseButtonPress();
    }
    /// <summary>
    /// Starts a march carrying the selected amounts from the city to the warehouse, with the same
    /// payload layout as takeback.
    /// </summary>
    public void OnStoreButtonClicked()
    {
        Hashtable resources = new Hashtable();
        resources["food"] = m_food;
        resources["wood"] = m_wood;
        resources["ore"] = m_ore;
        resources["silver"] = m_sliver;
        GameEngine.Instance.marchSystem.StartTradeWareHouse(WareHouseCoordinate, resources, OnStoreResult);
    }
    /// <summary>
    /// Like OnTakebackResult, this closes the dialog regardless of the result.
    /// </summary>
    protected void OnStoreResult(bool result, object data)
    {
        OnCloseButtonPress();
    }
    /// <summary>
    /// Tapping the panel re-runs the limit check, so the warning can flash even without an edit.
    /// </summary>
    public void OnPanelClicked()
    {
        CheckToShowWarning();
    }

    /// <summary>
    /// True while a warning pulse is playing; further checks return at once instead of restarting
    /// the animation.
    /// </summary>
    protected bool m_showWarning = false;
    /// <summary>
    /// Pulses the daily-limit and/or total-limit label when the selection weight reaches or passes
    /// the remaining allowance. Example: 10000 daily minus 4000 stored leaves 6000, and a
    /// 6000-weight selection triggers the pulse. Each pulse plays the label's TweenScale in the
    /// warning color for four tween durations, then restores it. Labels without a TweenScale are
    /// skipped. When both limits trigger together, whichever restore finishes first clears the
    /// flag.
    /// </summary>
    protected void CheckToShowWarning()
    {
        if (m_showWarning) { return; }
        //DailyLimit
        if (CurrentTotalWeight >= (MaxDailyStoredResourceWeight - AlreadyStoredToday))
        {
            TweenScale tweenScale = m_warehouseDailyLimit_store.GetComponent<TweenScale>();
            if (tweenScale)
            {
                m_showWarning = true;
                tweenScale.enabled = true;
                tweenScale.ResetToBeginning();
                tweenScale.Play();
                m_warehouseDailyLimit_store.color = m_warningTextColor;
                StartCoroutine(StopTweenScale(tweenScale.duration * 4f, tweenScale, () =>
                {
                    m_warehouseDailyLimit_store.color = m_normalTextColor;
                    m_showWarning = false;
                }));
            }
        }
        //MaxCapicity
        if (CurrentTotalWeight >= (MaxTotalStoredResourceWeight - AlreadyStoredTotal))
        {
            TweenScale tweenScale = m_warehouseMaxCapicity_store.GetComponent<TweenScale>();
            if (tweenScale)
            {
                m_showWarning = true;
                tweenScale.enabled = true;
                tweenScale.ResetToBeginning();
                tweenScale.Play();
                m_warehouseMaxCapicity_store.color = m_warningTextColor;
                StartCoroutine(StopTweenScale(tweenScale.duration * 4f, tweenScale, () =>
                {
                    m_warehouseMaxCapicity_store.color = m_normalTextColor;
                    m_showWarning = false;
                }));
            }
        }
    }

    /// <summary>
    /// Coroutine that waits the given seconds, resets the tweened label to unit scale, disables the
    /// tween, and then runs the optional callback.
    /// </summary>
    protected IEnumerator StopTweenScale(float duation, TweenScale tweenScale, Action callback)
    {
        yield return new WaitForSeconds(duation);
        tweenScale.transform.localScale = Vector3.one;
        tweenScale.enabled = false;
        if (callback != null) { callback(); }
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Subscribes the once-a-second re-clamp for as long as the dialog is visible; OnHide
        // removes it.
        Oscillator.Instance.secondEvent += RefreshForCityResourceChanged;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Unsubscribes only while the Oscillator still exists, so hiding during teardown doesn't
        // reach for a missing instance.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= RefreshForCityResourceChanged;
        }
    }
}
