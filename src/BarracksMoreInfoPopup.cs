/*
 * Shows the detail popup for one troop or trap type and lets the player dismiss some of the city's
 * copies. Initialize stores the unit and the close callback, then fills the title, stat bars and
 * icons, counts, cost, bonuses and dismiss controls, each reading the stored unit. The text input,
 * the plus and minus buttons and the slider all share one dismiss count, capped by the city's
 * current count of that unit. Dismissing goes through a confirmation popup and then a server
 * request; only on success does it close this popup and run the callback.
 */
using UnityEngine;
using System;
using I2.Loc;
using DB;
using UI;
/// <summary>
/// 兵种详细界面
/// </summary>
[Serializable]
public class UnitAttribute
{
    /// <summary>
    /// Groups the stat bars, type icons and strong or weak labels that initAttribut fills; it is
    /// serializable so the references can be set in the inspector.
    /// </summary>
    public BarracksGridBar health;
    public BarracksGridBar attack;
    public BarracksGridBar defense;
    public BarracksGridBar speed;
    public UISprite attackTypeIcon;
    public UISprite defenceTypeIcon;
    public UISprite strongTypeIcon1;
    public UISprite strongTypeIcon2;
    public UISprite weakTypeIcon1;
    public UISprite weakTypeIcon2;
    public UILabel strongVSLabel;
    public UILabel weakVSLabel;
}

/// <summary>
/// 兵种弹出框。
/// （1）点击建造界面中的兵种图标，打开弹出框，查看详细信息
/// （3）点击兵营正在训练队列中的兵种图标
/// 
/// </summary>
public class BarracksMoreInfoPopup : Popup
{
    public UILabel titleLabel;//fortress的标题和其他建筑不一样。
    public UILabel generalTitleLabel;
    public UILabel describeLabel;
    public UILabel quantityNameLabel;
    public UILabel quantityLabel;
    public UILabel typeNameLabel;
    public UILabel typeLabel;
    public UILabel totalUpNamekeepLabel;
    public UILabel totalUpkeepLabel;
    public UILabel powerNameLabel;
    public UILabel powerLabel;
    public UILabel loadNameLabel;
    public UILabel loadLabel;
    public UILabel healthLabel;
    public UILabel attackLabel;
    public UILabel defenseLabel;
    public UILabel speedLabel;
    public UILabel healthValueLabel;
    public UILabel attackValueLabel;
    public UILabel defenseValueLabel;
    public UILabel speedValueLabel;


    public UILabel costTitleLabel;//标题cost
    public BarracksResourcesComponent barracksResourcesComponent;

    public UILabel timeNameLabel;
    public UILabel timeLabel;
    public UILabel upKeepNameLabel;
    public UILabel upKeepLabel;



    public UILabel bonusesTittleLabel;//标题bonuses

    /// <summary>
    /// Needs at least four entries, because initBonuses assigns the hero skill, research, building
    /// and other sources to indices 0 to 3.
    /// </summary>
    public BarracksBennifitComponent[] bennifitComonents;//四种加成
    public GameObject upkeepIconTotal;//顶部维持力
    public GameObject upkeepIcon;//图标超过0时显示


    public UILabel dismissTittleLabel;//dismiss标题
    public UILabel dismissBtnLabel;//dismiss按钮
    public UISlider dismissSlider;//滑动条。
    public UILabel dismissNumLabel;//dismiss数量
    public UIInput dismissInputLabel;//dismiss数量

    public UnitAttribute stateOneAttribute = new UnitAttribute();//兵种的详细资料



    public UILabel hintLabel1;//BARRACKS_DETAIL_NO_BONUSES
    public UILabel hintLabel2;//BARRACKS_DETAIL_NO_BONUSES
    public UILabel hintLabel3;//BARRACKS_DETAIL_NO_BONUSES
    public UILabel hintLabel4;//BARRACKS_DETAIL_NO_BONUSES
    /// <summary>
    /// Set by initDismiss to the city's current count of this unit; every dismiss control clamps
    /// against it.
    /// </summary>
    int MAX_DISMISS_COUNT;//最大dismiss数量
    int dismissCount;//当前dismiss数量

    Unit_StatisticsInfo TSC;//当前这个兵种。
    Action onClose;//关闭之后回调，


    public override void OnShow(UIControler.UIParameter orgParam)
    {

        // orgParam must be a BarracksMoreInfoPopup.Parameter; otherwise param is null and Initialize
        // throws. buildingID is passed in but not used by Initialize.
        Parameter param = orgParam as Parameter;
        base.OnShow(orgParam);
        Initialize(param.TSC, param.buildingID, param.onClose);
    }


    /// <summary>
    /// Carries the unit to show, its building ID and a callback that runs after a successful
    /// dismiss.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public Unit_StatisticsInfo TSC;
        public long buildingID;
        public Action onClose;
    }

    public void Initialize(Unit_StatisticsInfo TSC, long buildingID, Action onClose)
    {
        // TSC must be stored before the init calls, since each of them reads it.
        this.TSC = TSC;

        // Invoked only by CloseHandler, so closing through OnClose does not run it.
        this.onClose = onClose;

        initTitle();

        initAttribut();

        initInfo();

        initCost();

        initBonuses();

        initDismiss();
    }

    public void OndismissInputChange()
    {
        // Parses the typed value. Non-numeric text counts as 0, and a number too large for int
        // counts as the maximum. The finally block clamps to 0..MAX_DISMISS_COUNT and writes the
        // result back to both the input and the slider. Example: with a maximum of 40, input 99
        // becomes 40 with the slider at 1.0, and -5 becomes 0.
        int count = 0;
        try
        {
            count = Convert.ToInt32(dismissInputLabel.value);
        }
        catch (FormatException)
        {
            count = 0;
        }
        catch (OverflowException)
        {
            count = MAX_DISMISS_COUNT;
        }
        finally
        {
            dismissCount = Mathf.Clamp(count, 0, MAX_DISMISS_COUNT);
            dismissInputLabel.value = dismissCount.ToString();
            dismissSlider.value = (float)dismissCount / MAX_DISMISS_COUNT;
        }
    }

    /// <summary>
    /// Steps the count by one within the maximum and moves the slider to match; the input field is
    /// not updated here.
    /// </summary>
    public void OnDismissPlusClick()
    {
        dismissCount = Mathf.Min(MAX_DISMISS_COUNT, dismissCount + 1);
        dismissSlider.value = (float)dismissCount / MAX_DISMISS_COUNT;
        dismissNumLabel.text = dismissCount.ToString();
    }

    public void OndismissMinusClick()
    {
        dismissCount = Mathf.Max(0, dismissCount - 1);
        dismissSlider.value = (float)dismissCount / MAX_DISMISS_COUNT;
        dismissNumLabel.text = dismissCount.ToString();
    }

    public void OnSliderValueChange()
    {
        // Maps the slider fraction to a count by rounding up, capped at the maximum, and touches
        // the label only when the count changes. Example: a maximum of 10 with the slider at 0.31
        // gives ceil(3.1) = 4.
        if (dismissCount != Mathf.Min(Mathf.CeilToInt(MAX_DISMISS_COUNT * dismissSlider.value), MAX_DISMISS_COUNT))
        {
            dismissCount = Mathf.Min(Mathf.CeilToInt(MAX_DISMISS_COUNT * dismissSlider.value), MAX_DISMISS_COUNT);
            dismissNumLabel.text = dismissCount.ToString();
        }
    }

    /// <summary>
    /// Closes without invoking onClose; CloseHandler is the path that also runs the callback.
    /// </summary>
    public void OnClose()
    {
        Close(null);
    }
    public void CloseHandler()
    {
        // Used after a successful dismiss: it closes this popup by ID, then invokes onClose, which
        // must be non-null on this path.
        UIManager.inst.ClosePopup(ID, null);
        onClose();
    }

    private void initTitle()
    {
        // Trap units get the trap title; every other type gets the troop title.
        if (TSC.Type == "trap")
        {
            titleLabel.text = ScriptLocalization.Get("id_uppercase_trap_details", true);
        }
        else
        {
            titleLabel.text = ScriptLocalization.Get("id_uppercase_troop_details", true);
        }
        generalTitleLabel.text = ScriptLocalization.Get("id_uppercase_general", true);
        costTitleLabel.text = ScriptLocalization.Get("id_uppercase_cost", true);

        hintLabel1.text = ScriptLocalization.Get("barracks_detail_no_bonuses", true);
        hintLabel2.text = ScriptLocalization.Get("barracks_detail_no_bonuses", true);
        hintLabel3.text = ScriptLocalization.Get("barracks_detail_no_bonuses", true);
        hintLabel4.text = ScriptLocalization.Get("barracks_detail_no_bonuses", true);
    }

    private void initInfo()
    {
        // Quantity is the current city's count of this unit ID.
        int troopCount = DBManager.inst.DB_City.Get(PlayerData.inst.cityId).cityTroops.GetTroopsCount(TSC.ID);
        quantityNameLabel.text = ScriptLocalization.Get("barracks_quantity", true);
        quantityLabel.text = Utils.FormatThousands(troopCount.ToString());

        typeNameLabel.text = ScriptLocalization.Get("barracks_type", true);
        typeLabel.text = ScriptLocalization.Get("id_uppercase_" + TSC.Type, true);

        // Upkeep rows and icons appear only when upkeep is positive, with the value prefixed by a
        // minus sign.
        if (TSC.Upkeep > 0)
        {
            totalUpkeepLabel.gameObject.SetActive(true);
            totalUpNamekeepLabel.gameObject.SetActive(true);
            upkeepIconTotal.SetActive(true);

            totalUpNamekeepLabel.text = ScriptLocalization.Get("barracks_total_upkeep", true);
            totalUpkeepLabel.text = "-" + Utils.FormatThousands(TSC.Upkeep.ToString());
        }
        else
        {
            totalUpkeepLabel.gameObject.SetActive(false);
            totalUpNamekeepLabel.gameObject.SetActive(false);
            upkeepIconTotal.SetActive(false);
        }

        powerNameLabel.text = ScriptLocalization.Get("barracks_power", true);
        powerLabel.text = Utils.FormatThousands(TSC.Power.ToString());

        loadNameLabel.text = ScriptLocalization.Get("barracks_load", true);
        loadLabel.text = Utils.FormatThousands(TSC.GatherCapacity.ToString());

        healthLabel.text = ScriptLocalization.Get("barracks_health", true);
        attackLabel.text = ScriptLocalization.Get("barracks_attack", true);
        defenseLabel.text = ScriptLocalization.Get("barracks_defense", true);
        speedLabel.text = ScriptLocalization.Get("barracks_speed", true);

        // The numeric stat labels are optional in the prefab and are skipped when unassigned.
        if (healthValueLabel != null)
        {
            healthValueLabel.text = TSC.Health_Level.ToString();
        }
        if (attackValueLabel != null)
        {
            attackValueLabel.text = TSC.Attack_Level.ToString();
        }
        if (defenseValueLabel != null)
        {
            defenseValueLabel.text = TSC.Defense_Level.ToString();
        }
        if (speedValueLabel != null)
        {
            speedValueLabel.text = TSC.Speed_Level.ToString();
        }
    }

    private void initAttribut()
    {
        //更新四种能力的槽位
        stateOneAttribute.health.SetValue(TSC.Health_Level);
        stateOneAttribute.attack.SetValue(TSC.Attack_Level);
        stateOneAttribute.speed.SetValue(TSC.Speed_Level);
        stateOneAttribute.defense.SetValue(TSC.Defense_Level);
        //更新状态icon
        stateOneAttribute.attackTypeIcon.spriteName = "icon_attack_type_" + TSC.AttackType;
        // Strength icons use defense-type sprites and weakness icons use attack-type sprites, each
        // named by appending the unit's type value to a fixed prefix.
        stateOneAttribute.strongTypeIcon1.spriteName = "icon_defense_type_" + TSC.Strength_1;
        stateOneAttribute.strongTypeIcon2.spriteName = "icon_defense_type_" + TSC.Strength_2;
        stateOneAttribute.defenceTypeIcon.spriteName = "icon_defense_type_" + TSC.DefenseType;
        stateOneAttribute.weakTypeIcon1.spriteName = "icon_attack_type_" + TSC.Weakness_1;
        stateOneAttribute.weakTypeIcon2.spriteName = "icon_attack_type_" + TSC.Weakness_2;
        //更新状态文字
        stateOneAttribute.strongVSLabel.text = ScriptLocalization.Get("barracks_strong", true);
        stateOneAttribute.weakVSLabel.text = ScriptLocalization.Get("barracks_weak", true);
    }

    private void initCost()
    {
        // Shows owned versus cost for training a single unit.
        barracksResourcesComponent.UpdateCostResources(TSC.BenefitCostWood(1),
                                          TSC.BenefitCostSilver(1),
                                          TSC.BenefitCostFood(1),
                                          TSC.BenefitCostOre(1), false);

        if (TSC.Upkeep > 0)
        {
            upKeepNameLabel.gameObject.SetActive(true);
            upKeepLabel.gameObject.SetActive(true);
            upkeepIcon.SetActive(true);

            upKeepNameLabel.text = ScriptLocalization.Get("barracks_upkeep", true);
            upKeepLabel.text = "-" + TSC.Upkeep.ToString();
        }
        else
        {
            upKeepNameLabel.gameObject.SetActive(false);
            upKeepLabel.gameObject.SetActive(false);
            upkeepIcon.SetActive(false);
        }


        timeNameLabel.text = ScriptLocalization.Get("barracks_time", true);
        // Training_Time is in seconds and is formatted by Utils.ConvertSecsToString.
        timeLabel.text = Utils.ConvertSecsToString(TSC.Training_Time);

    }

    private void initBonuses()
    {
        bonusesTittleLabel.text = ScriptLocalization.Get("id_uppercase_bonuses", true);

        // Each component gets its source before UpdateUI is called with the unit's troop class ID.
        bennifitComonents[0].bennifitSource = BarracksBennifitSource.HERO_SKILL;
        bennifitComonents[0].UpdateUI(TSC.Troop_Class_ID);

        bennifitComonents[1].bennifitSource = BarracksBennifitSource.RESEARCH;
        bennifitComonents[1].UpdateUI(TSC.Troop_Class_ID);

        bennifitComonents[2].bennifitSource = BarracksBennifitSource.BUILDING;
        bennifitComonents[2].UpdateUI(TSC.Troop_Class_ID);

        bennifitComonents[3].bennifitSource = BarracksBennifitSource.OTHERS;
        bennifitComonents[3].UpdateUI(TSC.Troop_Class_ID);

    }

    private void initDismiss()
    {
        // Units from the fortress use destroy wording; all others use dismiss wording.
        string key = TSC.FromBuildingType == "fortress" ? "id_uppercase_destroy" : "id_uppercase_dismiss";
        dismissTittleLabel.text = ScriptLocalization.Get(key, true);
        dismissBtnLabel.text = ScriptLocalization.Get(key, true);
        //dismiss数量如果是0，应该取消滑动条

        MAX_DISMISS_COUNT = DBManager.inst.DB_City.Get(PlayerData.inst.cityId).cityTroops.GetTroopsCount(TSC.ID);
        // Reset to zero on each Initialize, so a count chosen for a previously shown unit does not
        // carry over.
        dismissSlider.value = 0;
        dismissCount = 0;
        dismissNumLabel.text = dismissCount.ToString();
        // When none are owned the slider is disabled; otherwise finishing a drag updates the count
        // through OnSliderValueChange.
        if (MAX_DISMISS_COUNT > 0)
        {
            dismissSlider.enabled = true;
            dismissSlider.onDragFinished += OnSliderValueChange;
        }
        else
        {
            dismissSlider.enabled = false;
        }
    }


    public void OnDismissBtnClick()
    {
        // A count of zero does nothing; otherwise a confirmation popup opens, with wording chosen
        // by building type and the two handlers below wired to its answers.
        if (dismissCount > 0)
        {
            string title = TSC.FromBuildingType == "fortress" ? "barracks_uppercase_destroy" : "barracks_uppercase_dismiss";
            string content = TSC.FromBuildingType == "fortress" ? "destroy_traps_question" : "dismiss_troops_question";
            DismissTroopConfirmPopup.Parameter dp = new DismissTroopConfirmPopup.Parameter();
            dp.titleKey = title;
            dp.contentKey = content;
            dp.okKey = "id_uppercase_yes";
            dp.noKey = "id_uppercase_no";
            dp.okCallback = OnCancelYesPressed;
            dp.noCallBack = OnCancelNoPressed;
            dp.unit = TSC;

            UIManager.inst.OpenPopup("DismissTroopConfirmPopup", dp);
        }
    }
    private void OnCancelYesPressed()
    {


        // Sends the unit ID mapped to the selected count; on success the popup closes through
        // CloseHandler, and on failure it stays open.
        MessageHub.inst.GetPortByAction("City:dismissTroops").SendRequest(Utils.Hash("city_id", CityManager.inst.GetCityID(), "troops", Utils.Hash(TSC.ID, dismissCount)),
              (bool ret, object data) =>
              {
                  if (ret)
                  {
                      CloseHandler();
                  }
              }, true);
    }
    /// <summary>
    /// Declining leaves this popup and the selected count as they are.
    /// </summary>
    private void OnCancelNoPressed()
    {

    }
}
