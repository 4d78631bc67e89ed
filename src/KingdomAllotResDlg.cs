/*
 * Lets the player choose amounts of food, wood, ore and silver to send from the treasury to
 * another player, under a cap measured in weighted load. OnOpen zeroes the sliders, fills the
 * fixed labels and asks the server for the treasury stock and the recent assignment; the reply
 * sets the stock fields and the cap, then redraws. Slider and input edits share one path: read the
 * changed amount, clamp all four amounts, write the slider back, redraw, and flash the load label
 * when the cap is reached. The store button then posts the four raw amounts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;
using I2.Loc;

public class KingdomAllotResDlg : UI.Dialog
{
    /// <summary>
    /// Passed to OnOpen; playerId is the uid of the player who receives the resources.
    /// </summary>
    public class Parameter : UI.Dialog.DialogParameter
    {
        public long playerId;
    }

    /// <summary>
    /// Each tag selects one resource in the switch-based helpers, and each public handler passes
    /// its own fixed tag.
    /// </summary>
    private const int TagFood = 1;
    private const int TagWood = 2;
    private const int TagOre = 3;
    private const int TagSliver = 4;

    #region inspector valuable
    //四种材料的资源数目输入框
    public UIInput m_foodCount;
    public UIInput m_woodCount;
    public UIInput m_oreCount;
    public UIInput m_sliverCount;

    //四种材料的资源数量的Slider
    public UISlider m_foodSlider;
    public UISlider m_woodSlider;
    public UISlider m_oreSlider;
    public UISlider m_sliverSlider;

    //界面的标题
    public UILabel m_title;

    //负载显示
    public UILabel limit;

    //按钮，送给该城市和存在该城市
    public UIButton button;

    //显示大国名称的文字
    public UILabel kingdomName;

    //负载量正常与过载时的字体颜色
    public Color m_normalTextColor;
    public Color m_warningTextColor;

    ////我的城池图标为了下方实例化的模型，复制的图片
    public UITexture m_myCityIcon_store;

    //城市中的四种资源数量值
    public UILabel m_myFoodCount_store;
    public UILabel m_myWoodCount_store;
    public UILabel m_myOreCount_store;
    public UILabel m_mySliverCount_store;

    public UILabel playerName;
    public UITexture playerIcon;

    //直接操作有误，需需要通过计算直接或间接操作
    public float m_scaleForCityIcon = 1.4f;
    public Vector3 m_offsetForCityIcon = new Vector3(0f, 70f, 0f);

    public float m_scaleForWarehouse = 1.4f;
    public Vector3 m_offsetForWarehouse = new Vector3(0f, 70f, 0f);

    #endregion

    #region attribute
    /// <summary>
    /// Amounts chosen for sending, in plain units rather than load; the change handlers clamp each
    /// one to its current maximum.
    /// </summary>
    protected long m_food = 0;
    protected long m_wood = 0;
    protected long m_ore = 0;
    protected long m_sliver = 0;

    protected long _remainCount = 0;

    /// <summary>
    /// Treasury stock reported by the server; it is zero until the reply arrives, so every maximum
    /// starts at zero.
    /// </summary>
    private long _currentFood = 0;
    private long _currentWood = 0;
    private long _currentOre = 0;
    private long _currentSliver = 0;
    /// <summary>
    /// Returns the load left for one resource after the other three chosen amounts are weighed;
    /// with a cap of 1000, wood 200 at weight 2 and ore 100 at weight 1, food has 1000 - 400 - 100
    /// = 500 left. An unknown tag returns 0.
    /// </summary>
    public long GetRemainCount(int tagFood)
    {
        long realValue = 0;
        switch (tagFood)
        {
            case TagFood:
                realValue = _maxCount - m_wood * WeightWood - m_ore * WeightOre - m_sliver * WeightSliver;
                break;
            case TagWood:
                realValue = _maxCount - m_food * WeightFood - m_ore * WeightOre - m_sliver * WeightSliver;
                break;
            case TagOre:
                realValue = _maxCount - m_food * WeightFood - m_wood * WeightWood - m_sliver * WeightSliver;
                break;
            case TagSliver:
                realValue = _maxCount - m_food * WeightFood - m_wood * WeightWood - m_ore * WeightOre;
                break;
        }
        return realValue;
    }



    /// <summary>
    /// Load cap for this assignment: zero until the server reply, then the configured cap less any
    /// amount assigned to this target within the last day, never below zero.
    /// </summary>
    protected long _maxCount = 0;
    private long _target_uid;

    /// <summary>
    /// Set while a change handler runs, so a nested call to either handler returns at once and
    /// values written back to the controls are not read as new input.
    /// </summary>
    protected bool m_ignoreValueChangesFromUI = false;

    protected Parameter m_Parameter;

    /// <summary>
    /// Load weight per unit, read from game config on every access.
    /// </summary>
    protected long WeightFood
    {
        get { return ConfigManager.inst.DB_GameConfig.GetData("food_load").ValueInt; }
    }

    protected long WeightWood
    {
        get { return ConfigManager.inst.DB_GameConfig.GetData("wood_load").ValueInt; }
    }

    protected long WeightOre
    {
        get { return ConfigManager.inst.DB_GameConfig.GetData("ore_load").ValueInt; }
    }

    protected long WeightSliver
    {
        get { return ConfigManager.inst.DB_GameConfig.GetData("silver_load").ValueInt; }
    }

    protected long CurrentFood
    {
        get { return _currentFood; }
    }

    protected long CurrentWood
    {
        get { return _currentWood; }
    }

    protected long CurrentOre
    {
        get { return _currentOre; }
    }

    protected long CurrentSliver
    {
        get { return _currentSliver; }
    }

    /// <summary>
    /// Stock that would remain after sending, shown in the store labels.
    /// </summary>
    protected long FoodInCity
    {
        get { return CurrentFood - m_food; }
    }

    protected long WoodInCity
    {
        get { return CurrentWood - m_wood; }
    }

    protected long OreInCity
    {
        get { return CurrentOre - m_ore; }
    }

    protected long SliverInCity
    {
        get { return CurrentSliver - m_sliver; }
    }

    /// <summary>
    /// Largest food amount allowed now: the remaining load divided by the food weight, floored by
    /// integer division, then capped at the stock; 500 left at weight 3 gives 166, and a stock of
    /// 100 lowers that to 100.
    /// </summary>
    protected long FoodMax
    { 
        get
        {
            long value = GetRemainCount(TagFood) / WeightFood;
            value = value > _currentFood ? _currentFood : value;
            return  value;
        }
    }

    protected long WoodMax
    {
        get
        {
            long value = GetRemainCount(TagWood) / WeightWood;
            value = value > _currentWood ? _currentWood : value;
            return value;
        }
    }

    protected long OreMax
    {
        get
        {
            long value = GetRemainCount(TagOre) / WeightOre;
            value = value > _currentOre ? _currentOre : value;
            return value;
        }
    }

    protected long SliverMax
    {
        get
        {
            long value = GetRemainCount(TagSliver) / WeightSliver;
            value = value > _currentSliver ? _currentSliver : value;
            return value;
        }
    }

    protected bool m_showWarning;
    #endregion

    #region Dialog
    /// <summary>
    /// The cast must yield a Parameter, the sliders are zeroed before the first redraw, and the
    /// request comes last so that its callback redraws with the real stock and cap.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;
        _target_uid = m_Parameter.playerId;
        m_foodSlider.value = 0f;
        m_woodSlider.value = 0f;
        m_oreSlider.value = 0f;
        m_sliverSlider.value = 0f;
        InitUI();
        UpdateUI();
        RequestUserLimitFromServer();
    }

    protected void RequestUserLimitFromServer()
    {
        Hashtable postData = Utils.Hash("target_uid", _target_uid);
        RequestManager.inst.SendRequest("king:getUserTreasuryResourceAssignInfo", postData, OnGetUserResLimitData, true);
    }

    /// <summary>
    /// On failure nothing changes. A missing treasury table leaves the stock as it was.
    /// target_assign_info is split on '_' into a server timestamp and an amount already assigned;
    /// when the timestamp is less than 86400 seconds before server time, that amount is subtracted
    /// from the configured cap. With a cap of 1,000,000 and an entry stamped two hours ago with
    /// 300000, the cap becomes 700,000; a day later it is 1,000,000 again. Parts that fail to parse
    /// count as 0, and a zero timestamp skips the subtraction.
    /// </summary>
    protected void OnGetUserResLimitData(bool result, object data)
    {
        if (result)
        {
            Hashtable ht = data as Hashtable;
            Hashtable limitht = ht["treasury_resource"] as Hashtable;
            if (limitht != null)
            {
                DatabaseTools.UpdateData(limitht, "food", ref _currentFood);
                DatabaseTools.UpdateData(limitht, "wood", ref _currentWood);
                DatabaseTools.UpdateData(limitht, "ore", ref _currentOre);
                DatabaseTools.UpdateData(limitht, "silver", ref _currentSliver);
            }
            string timeStr = string.Empty;
            DatabaseTools.UpdateData(ht, "target_assign_info", ref timeStr);

            long max = 0;

            // A missing config entry leaves the cap at 0, so every maximum stays 0.
            GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("king_send_resource_max");
            if (config != null)
            {
                max = config.ValueInt;
            }
            _maxCount = max;
            if (!string.IsNullOrEmpty(timeStr))
            {
                string[] ss = timeStr.Split('_');
                if (ss.Length > 1)
                {
                    int lastTime = 0;
                    int.TryParse(ss[0], out lastTime);
                    long already = 0;
                    long.TryParse(ss[1], out already);
                    if (lastTime > 0)
                    {
                        int now = NetServerTime.inst.ServerTimestamp;
                        int delta = now - lastTime;

                        if (delta < 3600 * 24)
                        {
                            _maxCount = max - already;
                        }
                    }
                }
            }
            // The subtraction goes negative when more than the cap was already assigned.
            if (_maxCount < 0)
            {
                _maxCount = 0;
            }
            UpdateUI();
        }
    }
    #endregion

    #region UI
    /// <summary>
    /// Loads a prefab and gives every child sprite sorting order 1. It then moves the prefab to the
    /// NGUI layer under the texture and scales it so that the combined sprite bounds are as wide as
    /// the texture: a texture 200 wide and bounds 4 wide give a scale of 50. Returns null when the
    /// prefab does not load.
    /// </summary>
    private GameObject CreateWorldObjectUnderUI(string prefabPath, UITexture parentTexture)
    {
        GameObject prefab = AssetManager.Instance.HandyLoad(prefabPath) as GameObject;

        GameObject go = null;

        if (prefab)
        {
            go = Instantiate(prefab) as GameObject;

            SpriteRenderer[] renderers = go.GetComponentsInChildren<SpriteRenderer>();

            // Starting at the float extremes lets the first renderer's bounds replace both.
            Vector3 min = float.MaxValue * Vector3.one;
            Vector3 max = float.MinValue * Vector3.one;

            foreach (SpriteRenderer r in renderers)
            {
                r.sortingOrder = 1;
                min = Vector3.Min(r.bounds.min, min);
                max = Vector3.Max(r.bounds.max, max);
            }

            Bounds b1 = new Bounds();

            b1.SetMinMax(min, max);

            NGUITools.SetLayer(go, LayerMask.NameToLayer("NGUI"));

            go.transform.SetParent(parentTexture.transform);

            SpriteRenderer r0 = renderers[0];

            Vector3 center = b1.center;
            float width = b1.size.x;
            float height = b1.size.y;

            float ratio = parentTexture.width / width;

            go.transform.localScale = ratio * Vector3.one;
            // Offsets the model by the negated centre of its bounds, which were measured before it
            // was parented and scaled.
            go.transform.localPosition = -1 * center;

            // Hides the flat city icon once the model stands in its place.
            m_myCityIcon_store.enabled = false;

            WonderVFX vfx = go.GetComponent<WonderVFX>();

            if (null != vfx)
            {
                vfx.Reset();
            }

        }

        return go;
    }

    /// <summary>
    /// Fills the fixed part of the dialog: the model under the city icon, the kingdom name from the
    /// wonder record of the player's world, and the target's name and portrait from the local user
    /// records, which must hold both entries.
    /// </summary>
    private void InitUI()
    {
        int myCityLv = PlayerData.inst.playerCityData.level;

        DB.WonderData pcd = DBManager.inst.DB_Wonder.Get(PlayerData.inst.userData.world_id);

        int level = Mathf.Min(Mathf.Max(0, myCityLv - 1), MapUtils.CityPrefabNames.Length - 1);

        CreateWorldObjectUnderUI("Prefab/Tiles/wonder_northern02", m_myCityIcon_store);

        m_myCityIcon_store.enabled = false;

        kingdomName.text = pcd.LabelName;
        UserData ud = DBManager.inst.DB_User.Get(_target_uid);
        playerName.text = ud.userName_Alliance_Name;
        var p_url = UserData.GetPortraitIconPath(ud.portrait);
        CustomIconLoader.Instance.requestCustomIcon(playerIcon, p_url, ud.Icon, false);
    }

    private void UpdateUI()
    {
        RefreshCommonUI();
        RefreshStoreUI();
    }

    /// <summary>
    /// Writes the amounts back into the inputs with thousands separators and enables the button
    /// only when at least one amount is nonzero.
    /// </summary>
    private void RefreshCommonUI()
    {
        m_foodCount.value = Utils.FormatThousands(m_food.ToString());
        m_woodCount.value = Utils.FormatThousands(m_wood.ToString());
        m_oreCount.value = Utils.FormatThousands(m_ore.ToString());
        m_sliverCount.value = Utils.FormatThousands(m_sliver.ToString());

        button.isEnabled = !IsEmpty;
    }

    private string MyWarehouseName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Shows the stock left after sending, and the load label as used/cap.
    /// </summary>
    private void RefreshStoreUI()
    {
        m_myFoodCount_store.text = Utils.FormatShortThousandsLong(FoodInCity);
        m_myWoodCount_store.text = Utils.FormatShortThousandsLong(WoodInCity);
        m_myOreCount_store.text = Utils.FormatShortThousandsLong(OreInCity);
        m_mySliverCount_store.text = Utils.FormatShortThousandsLong(SliverInCity);
        limit.text = Utils.FormatShortThousandsLong(TotalResoucesWeight) + "/" + Utils.FormatShortThousandsLong(_maxCount);
    }
    #endregion

    #region value

    private long TotalResouces
    {
        get { return m_food + m_wood + m_ore + m_sliver; }
    }

    /// <summary>
    /// Load of the current choice: each amount times its config weight, summed.
    /// </summary>
    private long TotalResoucesWeight
    {
        get
        {
            return m_food * WeightFood + m_wood * WeightWood
                   + m_ore * WeightOre + m_sliver * WeightSliver;
        }
    }

    /// <summary>
    /// Turns the changed slider's fraction of its current maximum into an amount, truncated; 0.5 of
    /// a 333 maximum gives 166.
    /// </summary>
    protected void GetResourceValuesFromSliderControl(int sliderTag)
    {
        long foodMax = 0;
        long woodMax = 0;
        long oreMax = 0;
        long sliverMax = 0;

        foodMax = FoodMax;
        woodMax = WoodMax;
        oreMax = OreMax;
        sliverMax = SliverMax;

        switch (sliderTag)
        {
            case TagFood:
                m_food = (long)(m_foodSlider.value * foodMax);
                break;
            case TagWood:
                m_wood = (long)(m_woodSlider.value * woodMax);
                break;
            case TagOre:
                m_ore = (long)(m_oreSlider.value * oreMax);
                break;
            case TagSliver:
                m_sliver = (long)(m_sliverSlider.value * sliverMax);
                break;
        }
    }

    /// <summary>
    /// Characters other than digits and '-', such as the thousands separators written by
    /// RefreshCommonUI, are ignored; text that still does not parse, or is negative, becomes 0.
    /// </summary>
    protected long GetLongValueFromEdit(UIInput input)
    {
        long value = Utils.ParseThousands(input.value);
        if (value < 0)
        {
            value = 0;
        }
        return value;
    }

    /// <summary>
    /// Takes the typed amount as is; AjustMaxValueForTakeback clamps it in the next step.
    /// </summary>
    protected void GetResourceValuesFromEditControl(int sliderTag)
    {
        long foodMax = 0;
        long woodMax = 0;
        long oreMax = 0;
        long sliverMax = 0;

        foodMax = FoodMax;
        woodMax = WoodMax;
        oreMax = OreMax;
        sliverMax = SliverMax;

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
        }
    }

    /// <summary>
    /// Moves only the changed slider, to amount over maximum, so 166 of 333 sets about 0.498; a
    /// zero or negative amount sets 0.
    /// </summary>
    protected void SetResourceValuesToControl(int sliderTag)
    {
        switch (sliderTag)
        {
            case TagFood:
                m_foodSlider.value = m_food <= 0 ? 0f : (float)m_food / FoodMax;
                break;
            case TagWood:
                m_woodSlider.value = m_wood <= 0 ? 0f : (float)m_wood / WoodMax;
                break;
            case TagOre:
                m_oreSlider.value = m_ore <= 0 ? 0f : (float)m_ore / OreMax;
                break;
            case TagSliver:
                m_sliverSlider.value = m_sliver <= 0 ? 0f : (float)m_sliver / SliverMax;
                break;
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
    /// Clamps all four amounts whatever the tag, in the order food, wood, ore, silver. Each is
    /// checked against a maximum that already counts the clamped amounts before it, so an amount
    /// above a maximum that has shrunk is pulled down on the next change.
    /// </summary>
    protected void AjustMaxValueForTakeback(int sliderTag)
    {
        m_food = MinValue(m_food, FoodMax);
        m_wood = MinValue(m_wood, WoodMax);
        m_ore = MinValue(m_ore, OreMax);
        m_sliver = MinValue(m_sliver, SliverMax);
    }
    #endregion

    #region event
    /// <summary>
    /// Runs read, clamp, write-back, redraw and warning in that order; the clamp must come before
    /// the write-back so that the slider shows the clamped amount.
    /// </summary>
    public void OnSliderValueChanged(int sliderTag)
    {
        if (m_ignoreValueChangesFromUI)
        {
            return;
        }

        m_ignoreValueChangesFromUI = true;

        GetResourceValuesFromSliderControl(sliderTag);

        AjustMaxValueForTakeback(sliderTag);

        SetResourceValuesToControl(sliderTag);

        UpdateUI();

        CheckToShowWarning();

        m_ignoreValueChangesFromUI = false;
    }

    /// <summary>
    /// Parameterless entry points, one per slider, each passing its resource tag.
    /// </summary>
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
    /// Same steps as the slider path; an amount typed above the maximum is clamped, and
    /// RefreshCommonUI then rewrites the input with the clamped, formatted number.
    /// </summary>
    protected void OnEditValueChanged(int editTag)
    {
        if (m_ignoreValueChangesFromUI)
        {
            return;
        }

        m_ignoreValueChangesFromUI = true;

        GetResourceValuesFromEditControl(editTag);

        AjustMaxValueForTakeback(editTag);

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

    protected void OnTakebackResult(bool result, object data)
    {
        OnCloseButtonPress();
    }

    /// <summary>
    /// True when nothing has been chosen; it disables the button and stops the request.
    /// </summary>
    private bool IsEmpty
    {
        get { return m_food == 0 && m_wood == 0 && m_ore == 0 && m_sliver == 0; }
    }

    /// <summary>
    /// Posts the sender uid, the target uid and the four raw amounts; the reply goes to
    /// OnAssignCallBack.
    /// </summary>
    public void OnStoreButtonClicked()
    {
        if (IsEmpty)
        {
            return;
        }
        
        Hashtable resource = new Hashtable();
        resource["food"] = m_food;
        resource["wood"] = m_wood;
        resource["ore"] = m_ore;
        resource["silver"] = m_sliver;

        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("target_uid", _target_uid);
        postData.Add("resource", resource);
        RequestManager.inst.SendRequest("king:assignTreasuryResource", postData, OnAssignCallBack,true);
    }

    /// <summary>
    /// On success calls CloseDlg and shows a localized toast for 4 seconds; on failure the dialog
    /// stays open with its amounts.
    /// </summary>
    private void OnAssignCallBack(bool success,object result)
    {
        if (success)
        {
            UIManager.inst.CloseDlg(null);
            string key = "toast_throne_resource_allocated_success";
            string text = ScriptLocalization.Get(key, true);
            UIManager.inst.toast.Show(text, null, 4.0f, false);
        }
    }

    protected void OnStoreResult(bool result, object data)
    {
        OnCloseButtonPress();
    }

    /// <summary>
    /// Once the load reaches the cap, plays the scale tween on the load label and gives it the
    /// warning colour. m_showWarning blocks a restart until StopTweenScale restores the normal
    /// colour after one tween duration. Without a TweenScale on the label nothing happens, and a
    /// zero load never warns, even when the cap is zero.
    /// </summary>
    protected void CheckToShowWarning()
    {
        if (m_showWarning)
        {
            return;
        }

        if (TotalResoucesWeight > 0)
        {
            if (TotalResoucesWeight >= _maxCount)
            {
                TweenScale tweenScale = limit.GetComponent<TweenScale>();
                if (tweenScale)
                {
                    m_showWarning = true;

                    tweenScale.enabled = true;
                    tweenScale.ResetToBeginning();
                    tweenScale.Play();

                    limit.color = m_warningTextColor;

                    StartCoroutine(StopTweenScale(tweenScale.duration * 1f, tweenScale, () =>
                    {
                        limit.color = m_normalTextColor;
                        m_showWarning = false;
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Waits the given seconds, resets the label scale to 1 and disables the tween, then runs the
    /// callback if there is one.
    /// </summary>
    protected IEnumerator StopTweenScale(float duation,TweenScale tweenScale,System.Action callback)
    {
        yield return new WaitForSeconds(duation);

        tweenScale.transform.localScale = Vector3.one;
        tweenScale.enabled = false;

        if(callback != null)
        {
            callback();
        }
    }

    #endregion
}
