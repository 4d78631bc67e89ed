/*
 * Shows one legend's recruit page (portrait, skills, level, XP, power, silver cost and troop-type
 * icons) and sends the recruit request. OnShow resolves the config id and any stored legend data
 * and builds the view through UpdateUI. It then subscribes so that user-data changes rebuild the
 * view and a once-per-second tick re-checks the recruit button. The button shows only while the
 * legend is not under recruit, and the per-second check also needs enough silver and a high enough
 * dragon_lair building. OnHide releases textures and unsubscribes, so each show must be paired
 * with a hide.
 */
using UnityEngine;
using System.Collections;
using UI;
using DB;
using System.Collections.Generic;
using I2.Loc;
using System;

public class LegendRecruitDlg : UI.Dialog
{
    /// <summary>
    /// Carries the config id that OnShow uses to look up both the config entry and any stored
    /// legend data.
    /// </summary>
    public class LegendRecruitDlgParameter : Dialog.DialogParameter
    {
        public int legendConfigId;
    }

    public UITexture legendIcon;
    public LegendSkillNormalItem[] skills;

    private Color normalColor = new Color(0.9411765f, 0.8705883f, 0.7411765f, 1);
    /// <summary>
    /// Starts at -1 so the first assignment of 0 in OnShow differs and runs ChangeTabContent.
    /// </summary>
    private int _selectedIndex = -1;

    /// <summary>
    /// Null when the database holds no legend for the config id; UpdateUI then takes skills and
    /// power from config instead.
    /// </summary>
    private LegendData _legendData;
    public UILabel legendName;
    public UILabel legenLevel;
    public UILabel currentXp;
    public UILabel power;
    public UIProgressBar upgradeProgressBar;
    private int _legendConfigId;

    public UILabel costSliver;
    public UIButton recruitButton;

    public GameObject skillList;
    public GameObject legendHistory;

    public GameObject skillListNormalBt;
    public GameObject skillListSelectedBt;

    public GameObject legendHistroyNormalBt;
    public GameObject legendHistroySelectedBt;

    public GameObject infantry;
    public GameObject ranged;
    public GameObject cavalry;
    public GameObject siege;

    public UIGrid grid;
    public UILabel legendStroy;
    public UILabel title;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        // When the parameter is missing or of another type, the ids from the previous show are
        // kept and reused.
        LegendRecruitDlgParameter parameter = orgParam as LegendRecruitDlg.LegendRecruitDlgParameter;
        if (parameter != null)
        {
            _legendConfigId = parameter.legendConfigId;
            _legendData = DBManager.inst.DB_Legend.GetLegendDataByLegendID(_legendConfigId);
        }
        // Order matters: UpdateUI sets the button from the under-recruit state, then
        // UpdateRecruitButton narrows it by silver and building level.
        UpdateUI();
        UpdateRecruitButton();
        base.OnShow(orgParam);
        AddEventHandler();
        // Tabs are redrawn only when the index changes, so a later show with the index already at
        // 0 keeps the tab visuals last set.
        this.SelectedIndex = 0;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // The handlers added in OnShow are removed here; otherwise they would keep firing on a
        // hidden dialog.
        this.Clear();
        RemoveEventHandler();
    }

    public void OnDisbandBtnPress()
    {
    }

    /// <summary>
    /// Checks run in order: silver, then legend count, then slots; the request is sent only when
    /// all pass.
    /// </summary>
    public void ConfirmReCruitLegend()
    {
        LegendInfo info = ConfigManager.inst.DB_Legend.GetLegendInfo(_legendConfigId);

        if (!info.cost.IsSilverEnough())
        {
            // When silver is short, the city HUD silver click event is published instead of
            // recruiting.
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.SILVER);
            return;
        }

        // At the legend cap, a full slot count ends with a toast; otherwise the popup for gaining
        // more slots opens.
        if (DBManager.inst.DB_Legend.IsMaxLegendCount())
        {
            if (DBManager.inst.DB_Legend.IsMaxSlot())
            {
                UIManager.inst.toast.Show(ScriptLocalization.Get("legend_max_slot", true), null, 4f, false);
                return;
            }

            GetMoreLegendDlg.GetMoreSlotDialogParamer slotParam = new GetMoreLegendDlg.GetMoreSlotDialogParamer();

            UIManager.inst.OpenPopup("GetMoreLegend", slotParam);
            return;
        }

        Hashtable postParam = new Hashtable();
        postParam.Add("city_id", PlayerData.inst.cityId);
        postParam.Add("building_id", CityManager.inst.mTavern.mID);
        postParam.Add("legend_config_id", _legendConfigId);
        postParam.Add("uid", PlayerData.inst.uid);
        // RecruiteCallBack runs with the success flag and does nothing when it is false.
        MessageHub.inst.GetPortByAction("Legend:recruit").SendRequest(postParam, RecruiteCallBack, true);
    }

    /// <summary>
    /// Called once in OnShow and again every second through Process. The button shows only when
    /// current silver is at least info.gold and the dragon_lair level meets the requirement. For
    /// example, a required level of 5 with the building at 3 gives 3 &lt; 5 and hides it. A missing
    /// building counts as level 0.
    /// </summary>
    private void UpdateRecruitButton()
    {
        long curSliver = PlayerData.inst.playerCityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
        bool enough = false;
        LegendInfo info = ConfigManager.inst.DB_Legend.GetLegendInfo(_legendConfigId);
        enough = info.gold <= curSliver;
        int level = GetRequirementBuildingLevel(info);
        BuildingController buildController = CitadelSystem.inst.GetBuildingByType("dragon_lair");
        int curLevel = 0;
        if (null != buildController)
        {
            curLevel = buildController.mBuildingItem.mLevel;
        }
        enough = enough && !(curLevel < level);

        // While the legend is under recruit, visibility is left as UpdateUI set it, which is
        // hidden.
        if (!DBManager.inst.DB_Legend.CheckLegendIsUnderRecruit(_legendConfigId))
        {
            NGUITools.SetActive(recruitButton.gameObject, enough);
        }
    }

    /// <summary>
    /// Returns the level from the first requirement whose building type is dragon_lair, or 0 when
    /// there is none. A legend without that requirement therefore passes the level check at any
    /// building level.
    /// </summary>
    private int GetRequirementBuildingLevel(LegendInfo legendInfo)
    {
        List<Requirements.RequireValuePair> requireInfo = legendInfo.require.RequireBuildings();
        foreach (var require in requireInfo)
        {
            BuildingInfo building = ConfigManager.inst.DB_Building.GetData(require.internalID);
            if (building != null && "dragon_lair" == building.Type)
                return building.Building_Lvl;
        }
        return 0;
    }

    private void RecruiteCallBack(bool success, object result)
    {
        if (!success)
        {
            return;
        }

        // On success the dialog goes back to the previous one, then shows a toast whose localized
        // text takes the legend name as its format argument.
        UIManager.inst.BackToPreDlg();

        string message = ScriptLocalization.Get("toast_summon_success", true);
        message = string.Format(message, legendName.text);
        UIManager.inst.toast.Show(message, null, 4f, false);
    }

    /// <summary>
    /// Releases the portrait texture and each skill item's icon; UpdateUI calls this first so old
    /// textures are freed before rebuilding.
    /// </summary>
    private void Clear()
    {
        BuilderFactory.Instance.Release(legendIcon);
        foreach (LegendSkillNormalItem skill in skills)
        {
            skill.Clear();
        }
    }

    void AddEventHandler()
    {
        DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
        // Process receives the once-per-second tick; RemoveEventHandler unsubscribes it only while
        // the Oscillator is still available.
        Oscillator.Instance.secondEvent += this.Process;
    }

    void RemoveEventHandler()
    {
        DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= this.Process;
        }
    }

    void Process(int time)
    {
        UpdateRecruitButton();
    }

    void OnUserDataChanged(long uid)
    {
        UpdateUI();
    }


    public void OnTimeInfoPress()
    {

    }

    public void SelectedSkillList()
    {
        this.SelectedIndex = 0;
    }

    public void SelectedLegendHistory()
    {
        this.SelectedIndex = 1;
    }

    /// <summary>
    /// The setter is protected, so outside code switches tabs through SelectedSkillList and
    /// SelectedLegendHistory.
    /// </summary>
    public int SelectedIndex
    {
        get
        {
            return _selectedIndex;
        }
        protected set
        {
            if (_selectedIndex != value)
            {
                _selectedIndex = value;
                ChangeTabContent();
            }
        }
    }

    private void ChangeTabContent()
    {

        // Index 0 shows the skill list; any other value shows the history tab.
        if (this.SelectedIndex == 0)
        {
            NGUITools.SetActive(this.skillList.gameObject, true);
            NGUITools.SetActive(this.legendHistory.gameObject, false);
            NGUITools.SetActive(skillListSelectedBt.gameObject, true);
            NGUITools.SetActive(legendHistroySelectedBt.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(this.skillList.gameObject, false);
            NGUITools.SetActive(this.legendHistory.gameObject, true);
            NGUITools.SetActive(skillListSelectedBt.gameObject, false);
            NGUITools.SetActive(legendHistroySelectedBt.gameObject, true);
        }
    }

    /// <summary>
    /// Rebuilds every label from config and stored data. Skills come from the stored legend when it
    /// exists, otherwise from the config skill list. The skills array must hold at least as many
    /// items as there are skills.
    /// </summary>
    void UpdateUI()
    {
        Clear();
        title.text = ScriptLocalization.Get("hero_altar_uppercase_hero", true);
        List<LegendData> legendDatas = DBManager.inst.DB_Legend.GetTotalUnderRecruitLegends();

        NGUITools.SetActive(this.recruitButton.gameObject, !DBManager.inst.DB_Legend.CheckLegendIsUnderRecruit(_legendConfigId));

        string uiPath = Utils.GetUITextPath();
        LegendInfo legendInfo = ConfigManager.inst.DB_Legend.GetLegendInfo(_legendConfigId);
        int totalPower = legendInfo.power;

        BuilderFactory.Instance.HandyBuild(legendIcon, legendInfo.Image, null);

        int skillIndex = 0;

        ArrayList skillArray = legendInfo.Skills;
        if (_legendData != null)
        {
            for (int i = 0; i < _legendData.Skills.Length; i++)
            {
                LegendSkillInfo skillInfo = ConfigManager.inst.DB_LegendSkill.GetSkillInfo(_legendData.Skills[i]);
                LegendSkillNormalItem skill = skills[skillIndex];
                skill.SetData(skillInfo);
                skillIndex++;
            }
        }
        else
        {
            // Config skill entries are parsed from their string form; an entry that does not parse
            // as an integer is skipped and takes no item slot.
            IEnumerator enumerator = skillArray.GetEnumerator();

            while (enumerator.MoveNext())
            {
                int skillID = 0;
                bool success = int.TryParse(enumerator.Current.ToString(), out skillID);

                if (success)
                {
                    LegendSkillInfo skillInfo = ConfigManager.inst.DB_LegendSkill.GetSkillInfo(skillID);
                    if(_legendData == null)
                    {
                        // Without stored data, power is the config base plus each skill's power:
                        // base 100 with skills of 20 and 30 gives 150.
                        totalPower += skillInfo.power;
                    }

                    LegendSkillNormalItem skill = skills[skillIndex];
                    skill.SetData(skillInfo);
                    skillIndex++;
                }
            }
        }

        legendName.text = legendInfo.Loc_Name;

        int nextLegendLevelXP = 0; 
        int currentXpvalue=0;
        if (_legendData != null)
        {
            currentXpvalue = (int)_legendData.Xp;
            // With stored data, the stored power replaces the summed value from above.
            totalPower = (int)_legendData.Power;
        }

        // Without stored data the level is looked up for 0 XP.
        int legendLevel = ConfigManager.inst.DB_LegendPoint.GetLegendLevelByXP(currentXpvalue, out nextLegendLevelXP);


        legenLevel.text = legendLevel.ToString();

        // When the lookup gives no positive next threshold for a stored legend, the threshold
        // becomes the legend's own XP, so the bar fills and the label reads like 500/500.
        if(nextLegendLevelXP <= 0 && _legendData != null)
        {
            nextLegendLevelXP = (int)_legendData.Xp;
        }

        float progress = 0;
        // Progress is computed only for stored legends: XP 150 against a threshold of 300 gives
        // 0.5 and the label 150/300. Without stored data the bar stays at 0.
        if (nextLegendLevelXP > 0 && _legendData != null)
        {
            progress = (float)_legendData.Xp / nextLegendLevelXP;
        }
        upgradeProgressBar.value = progress;
        currentXp.text = currentXpvalue.ToString() + "/" + nextLegendLevelXP.ToString();

        power.text = totalPower.ToString();

        costSliver.text = legendInfo.cost.silver.ToString();
        // The cost turns red when silver is short; the same check blocks ConfirmReCruitLegend.
        if (legendInfo.cost.IsSilverEnough())
        {
            costSliver.color = normalColor;
        }
        else
        {
            costSliver.color = Color.red;
        }
       
        // Each troop-type icon shows only when that type's config value is above 0.
        NGUITools.SetActive(infantry, (legendInfo.Infantry > 0));
        NGUITools.SetActive(ranged, (legendInfo.Ranged > 0));
        NGUITools.SetActive(cavalry, (legendInfo.Cavalry > 0));
        NGUITools.SetActive(siege, (legendInfo.Siege > 0));

        legendStroy.text = legendInfo.Loc_Desc;
        // The grid is repositioned so the skill items are laid out again after their contents
        // changed.
        grid.repositionNow = true;
        grid.Reposition();
    }
}
