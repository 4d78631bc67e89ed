/*
 * Dialog showing the city wall's defense value and its fire and repair state. When shown, it
 * focuses the camera on the walls building. Every frame it recomputes the current defense from the
 * wall-fire job, config values and server time, and updates the labels, slider colour and buttons.
 * The two buttons send extinguish and add-defense requests for the player's city.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;
using I2.Loc;


public class WallDefense : Dialog
{
    public UIWidget AlignTarget;
    public UIButton m_Extinguish;
    public UIButton m_IncreaseDefense;
    public GameObject m_CoolDown;
    public UISlider m_Slider;
    public UILabel m_DefenseLabel;
    public UILabel m_TipLabel;
    public UILabel m_BurnLabel;
    public UILabel m_IncreaseLabel;
    public UILabel m_CoolDownTimer;
    public UILabel m_IncreaseValue;
    public GameObject m_BottomNode;
    public UISprite m_SliderBar;
    public TweenAlpha m_TweenAlpha;

    /// <summary>
    /// Distance passed to FocusConstructionBuilding when the dialog is shown.
    /// </summary>
    public float ZoomFocusDis = 400f;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // A walls building must exist, or reading bc.gameObject throws.
        BuildingController bc = CitadelSystem.inst.GetBuildingByType("walls");

        CitadelSystem.inst.FocusConstructionBuilding(bc.gameObject, AlignTarget, ZoomFocusDis);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    //---------------------------------------------------------------------
    public void OnExtinguish()
    {
        // The request carries only the city id. UpdateUI reads PlayerData every frame, so any
        // change to the city data shows on the next frame.
        DB.CityData city = PlayerData.inst.playerCityData;

        Hashtable postData = new Hashtable();
        postData["city_id"] = city.cityId;

        MessageHub.inst.GetPortByAction("City:outfire").SendRequest(postData);
    }

    public void OnIncrease()
    {
        DB.CityData city = PlayerData.inst.playerCityData;

        Hashtable postData = new Hashtable();
        postData["city_id"] = city.cityId;
        
        MessageHub.inst.GetPortByAction("City:addCityDefenseValue").SendRequest(postData);
    }

    void UpdateUI()
    {
        // cal add defence value
        GameConfigInfo cfgAdd = ConfigManager.inst.DB_GameConfig.GetData("increase_city_defense_value");
        m_IncreaseValue.text = "+" + cfgAdd.ValueString;

        // cal burn time
        JobHandle handle = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_WALL_ONFIRE);

        DB.CityData city = PlayerData.inst.playerCityData;

        // With an unfinished fire job, endTime is its end and burnedSecond is the time since it
        // started. Without one, endTime is now and burnedSecond is 0, which makes remainBurning 0.
        int endTime = (handle != null && handle.IsFinished() == false) ? handle.EndTime() : NetServerTime.inst.ServerTimestamp;
        int burnedSecond = (handle != null && handle.IsFinished() == false) ? NetServerTime.inst.ServerTimestamp - handle.StartTime() : 0;

        double speed = AllianceBuildUtils.BurningSpeedInSecond;
        // Defense is estimated locally, e.g. defenseValue 10000, speed 0.5 and 600 seconds burned
        // give 9700.
        double curDefense = city.defenseValue - speed * burnedSecond;
        double limitDefense = Utils.GetWallDefenceLimit();
        bool bDefenseLow = curDefense < limitDefense;

        // cal add time
        GameConfigInfo cfgCoolDown = ConfigManager.inst.DB_GameConfig.GetData("increase_city_defense_period");
        int coolDown = cfgCoolDown.ValueInt;
        int eclapse = NetServerTime.inst.ServerTimestamp - city.lastCityDefenseTime;
        // Adding defense is allowed once at least coolDown seconds have passed since
        // lastCityDefenseTime.
        bool CanIncrease = eclapse >= coolDown;

        int remainBurning = endTime - NetServerTime.inst.ServerTimestamp;
        bool bBurning = remainBurning > 0;

        // The bottom node is shown only when the wall is burning or below its limit.
        m_BottomNode.SetActive(bBurning || bDefenseLow);

        if (bBurning || bDefenseLow) {
            // set color
            m_SliderBar.color = Color.red;
           
            // set alpha
            m_TweenAlpha.enabled = true;
        }
        else {
            m_SliderBar.color = new Color(0.21960784f, 0.73333335f, 0.9882353f);
            m_TweenAlpha.enabled = false;
        }

        if (bBurning) 
        {
            // While burning, defense is clamped to the range 0 to limitDefense.
            curDefense = Math.Min(curDefense, limitDefense);
            curDefense = Math.Max(0, curDefense);

            
            m_TipLabel.text = ScriptLocalization.Get("walls_defense_status_burning", true);
            m_TipLabel.color = Color.red;
            m_BurnLabel.text = string.Format(ScriptLocalization.Get("walls_defense_burning_description", true), Utils.FormatTime(remainBurning, false, false));
            // Loss per minute rounded to the nearest whole number, e.g. speed 0.26 gives 15.6 +
            // 0.5 = 16.1, shown as 16.
            m_IncreaseLabel.text = string.Format(ScriptLocalization.Get("walls_defense_increase_defense_loss_description", true), ((int)(speed*60+0.5)).ToString());
        }
        else if(bDefenseLow) {
            m_TipLabel.text = ScriptLocalization.Get("walls_defense_status_repair", true);
            m_TipLabel.color = Color.yellow;

            m_BurnLabel.text = ScriptLocalization.Get("walls_defense_not_burning_description", true);
            m_IncreaseLabel.text = ScriptLocalization.Get("walls_defense_increase_defense_description", true);
        }
        else
        {
            m_TipLabel.text = ScriptLocalization.Get("walls_defense_status_intact", true);
            m_TipLabel.color = Color.green;

            m_BurnLabel.text = ScriptLocalization.Get("walls_defense_not_burning_description", true);
            m_IncreaseLabel.text = ScriptLocalization.Get("walls_defense_increase_defense_description", true);
        }

        m_Extinguish.isEnabled = bBurning;

        // Not low: the button is shown but disabled. Low and off cooldown: it is shown and
        // enabled. Low and cooling down: it is hidden and m_CoolDown is shown instead.
        m_IncreaseDefense.gameObject.SetActive(!bDefenseLow || CanIncrease);
        m_IncreaseDefense.isEnabled = bDefenseLow;
        m_CoolDown.SetActive(bDefenseLow && !CanIncrease);
        // set cd time
        m_CoolDownTimer.text = Utils.FormatTime(coolDown - eclapse, false, false);

        // For example, 9700 of 10000 sets the slider to 0.97.
        m_Slider.value = (float)(curDefense / limitDefense);
        m_DefenseLabel.text = string.Format(ScriptLocalization.Get("id_uppercase_city_defense", true) + ": {0}/{1}", Utils.FormatThousands(((int)curDefense).ToString()), Utils.FormatThousands(((int)limitDefense).ToString()));
    }

    /// <summary>
    /// All values, including config, job and server time, are re-read every frame, so the dialog
    /// tracks changes without any callbacks.
    /// </summary>
    void Update()
    {
        UpdateUI();
    }
}
