/*
 * Shows the alliance temple screen: experience toward the next temple level, mana and elixir-limit
 * gauges, and a horizontal list of skill groups, one for each temple level that unlocks skills.
 * OnShow subscribes to alliance and alliance-tech change events and to a one-second tick. It then
 * asks the server for temple info and redraws through UpdateUI once the reply arrives, and OnHide
 * removes those handlers. UpdateUI runs three refreshers in order: the experience bar with the
 * donate/research button, the state gauges, and the skill list. The skill list is built once and
 * only refreshed after that, and its layout waits for LateUpdate through a dirty flag.
 */
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;
using System.Collections;

public class AllianceTempleSkillDlg : Dialog {

    [SerializeField]
    protected UILabel m_labelExp;
    [SerializeField]
    protected UISlider m_sliderExp;
    [SerializeField]
    protected UILabel m_labelManaPoint;
    [SerializeField]
    protected UISlider m_sliderManaPoint;
    [SerializeField]
    protected UILabel m_labelElixirLimit;
    [SerializeField]
    protected UISlider m_sliderElixirLimit;
    [SerializeField]
    protected AllianceTempleSkillGroupItem m_skillGroupTemplate;
    [SerializeField]
    protected UITable m_tableSkillGroup;
    [SerializeField]
    protected UIScrollView m_scrollViewSkillGroup;
    [SerializeField]
    protected UIButton m_buttonUseElixir;
    [SerializeField]
    protected UIButton m_buttonDonate;
    [SerializeField]
    protected UILabel m_labelDonate;

    /// <summary>
    /// Set by UpdateExp when donated experience reaches the tech's total. It makes the donate
    /// button start research instead of opening the donation popup.
    /// </summary>
    protected bool m_canResearch;

    /// <summary>
    /// Research id of the current temple tech record, sent with the research request. It is only
    /// assigned when such a record exists.
    /// </summary>
    protected int m_researchId;

    /// <summary>
    /// Last elixir limit seen by OnSecondTick, so the gauges are redrawn only when the value moves.
    /// It starts at 0, so the first tick with a nonzero limit redraws.
    /// </summary>
    protected int m_previousElixirLimit;

    /// <summary>
    /// Raised right after the skill groups are first created. LateUpdate clears it and lays out the
    /// table once.
    /// </summary>
    protected bool m_listDirty;

    /// <summary>
    /// Skill group rows in ascending temple level. An empty list means the rows have not been built
    /// yet.
    /// </summary>
    protected List<AllianceTempleSkillGroupItem> m_allAllianceTempleSkillGroupItem = new List<AllianceTempleSkillGroupItem>();

    /// <summary>
    /// Research type shared by every tech lookup here. Tech change events for other types are
    /// ignored.
    /// </summary>
    protected string DRAGON_ALTAR_TECH_TYPE = "alliance_temple_level_1";
    /// <summary>
    /// Highest configured level of the temple tech, or 0 when none is found. It bounds the skill
    /// list loop and the maxed-out check in UpdateExp.
    /// </summary>
    protected int MaxAllianceTempleLevel
    {
        get
        {
            var info = ConfigManager.inst.DB_AllianceTech.GetMaxTechInfoByType(DRAGON_ALTAR_TECH_TYPE);
            if (info != null)
            {
                return info.Level;
            }
            return 0;
        }
    }

    protected int CurrentAllianceTempleLevel
    {
        get { return Utils.GetPlayerAllianceTempleLevel(); }
    }

    /// <summary>
    /// Mana cap read from Param1 of the alliance building config matching the temple's ConfigId,
    /// truncated to int. It falls back to 100 when either the temple data or the config is missing.
    /// </summary>
    protected int MaxMana
    {
        get
        {
            var templeData = DBManager.inst.DB_AllianceTemple.GetMyAllianceTempleData();
            if (templeData != null)
            {
                var staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get(templeData.ConfigId);
                if (staticInfo != null)
                {
                    return (int) staticInfo.Param1;
                }
            }
            return 100;
        }
    }

    protected int CurrentMana
    {
        get
        {
            var allianceData = PlayerData.inst.allianceData;
            if (allianceData != null)
            {
                return allianceData.manaPoint;
            }
            return 0;
        }
    }

    /// <summary>
    /// Elixir-limit cap from a game config key, falling back to 100 when the key is missing.
    /// </summary>
    protected int MaxElixirLimit
    {
        get
        {
            var config = ConfigManager.inst.DB_GameConfig.GetData("alliance_temple_donation_repletion_max");
            if (config != null)
            {
                return config.ValueInt;
            }
            return 100;
        }
    }

    protected int CurrentElixirLimit
    {
        get
        {
            var allianceData = PlayerData.inst.allianceData;
            if (allianceData != null)
            {
                return allianceData.elixirLimit;
            }
            return 0;
        }
    }

    /// <summary>
    /// Research id of the alliance's current temple tech record. Before any record exists, it is
    /// the internal id of the lowest configured temple tech. The value is passed to the donation
    /// popup.
    /// </summary>
    protected int CurrentTechId
    {
        get
        {
            var data = DB.DBManager.inst.DB_AllianceTech.GetCurAllicenTechByType(DRAGON_ALTAR_TECH_TYPE);
            if (data != null)
            {
                return data.researchId;
            }
            var info = ConfigManager.inst.DB_AllianceTech.GetMinTechInfoByType(DRAGON_ALTAR_TECH_TYPE);
            return info.internalId;
        }
    }
    /// <summary>
    /// Starts from the lowest configured tech and swaps in the config of the current research id
    /// when a record exists. It then follows that tech's tier to ReqAllianceLevel and looks it up
    /// in the alliance level table. Any missing link yields 0, so the level check in
    /// OnDonateButtonClicked passes for any non-negative alliance level.
    /// </summary>
    protected int CurrentTechReqAllianceLevel
    {
        get
        {
            var info = ConfigManager.inst.DB_AllianceTech.GetMinTechInfoByType(DRAGON_ALTAR_TECH_TYPE);
            var data = DB.DBManager.inst.DB_AllianceTech.GetCurAllicenTechByType(DRAGON_ALTAR_TECH_TYPE);
            if (data != null)
            {
                info = ConfigManager.inst.DB_AllianceTech.GetItem(data.researchId);
            }
            if (info != null)
            {
                var tier = ConfigManager.inst.DB_AllianceTech.GetAllianceTechTier(info.TierId);
                if (tier != null)
                {
                    var staticInfo = ConfigManager.inst.DB_Alliance_Level.GetData(tier.ReqAllianceLevel);
                    if (staticInfo != null)
                    {
                        return staticInfo.Alliance_Level;
                    }
                }
            }
            return 0;
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The second tick keeps research time and skill cooldown labels moving while the dialog is
        // open.
        DBManager.inst.DB_Alliance.onDataChanged += OnAllianceDataChanged;
        DBManager.inst.DB_AllianceTech.onDataChanged += OnAllianceTechDataChanged;
        Oscillator.Instance.secondEvent += OnSecondTick;
        var hash = new Hashtable();
        hash.Add("alliance_id", PlayerData.inst.allianceId);
        // The reply goes to the alliance tech manager before UpdateUI reads tech records. On
        // failure the view is left as it was.
        RequestManager.inst.SendRequest("AllianceTemple:loadTempleInfo", hash, (bool result, object data) =>
        {
            if (result)
            {
                PlayerData.inst.allianceTechManager.Update(data);
                UpdateUI();
            }
        }, true);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DBManager.inst.DB_Alliance.onDataChanged -= OnAllianceDataChanged;
        DBManager.inst.DB_AllianceTech.onDataChanged -= OnAllianceTechDataChanged;
        // Checked so that unsubscribing does not touch an oscillator that is no longer available.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondTick;
        }
    }

    /// <summary>
    /// Redraws the gauges only when the elixir limit changed, so a mana change alone does not
    /// redraw them here. The skill list and experience area are refreshed on every tick so
    /// countdowns keep advancing.
    /// </summary>
    protected void OnSecondTick(int delta)
    {
        var elixir = CurrentElixirLimit;
        if (elixir != m_previousElixirLimit)
        {
            UpdateStateUI();
            m_previousElixirLimit = elixir;
        }
        UpdateTempleSkillList();
        UpdateExp();
    }

    /// <summary>
    /// Only changes to the player's own alliance trigger a full redraw.
    /// </summary>
    protected void OnAllianceDataChanged(long allianceId)
    {
        if (PlayerData.inst.allianceId == allianceId)
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Tech ids whose config is missing or has another research type are ignored.
    /// </summary>
    protected void OnAllianceTechDataChanged(int techId)
    {
        var tech = ConfigManager.inst.DB_AllianceTech.GetItem(techId);
        if (tech != null && tech.ResearchType == DRAGON_ALTAR_TECH_TYPE)
        {
            UpdateUI();
        }
    }

    protected void UpdateUI()
    {
        UpdateExp();
        UpdateStateUI();
        UpdateTempleSkillList();
    }

    protected void UpdateStateUI()
    {
        // Each label reads current/max and its slider shows the same ratio. For example, 30 mana
        // of 100 shows 30/100 and a slider value of 0.3.
        m_labelManaPoint.text = string.Format("{0}/{1}", CurrentMana, MaxMana);
        m_sliderManaPoint.value = (float)CurrentMana / MaxMana;
        m_labelElixirLimit.text = string.Format("{0}/{1}", CurrentElixirLimit, MaxElixirLimit);
        m_sliderElixirLimit.value = (float)CurrentElixirLimit / MaxElixirLimit;
        // Using elixir is allowed only while both the elixir limit and mana are below their caps.
        // For example, a limit of 100/100 disables the button even with mana at 20/100.
        m_buttonUseElixir.isEnabled = CurrentElixirLimit < MaxElixirLimit && CurrentMana < MaxMana;
    }

    protected void UpdateExp()
    {
        // Every call resets the button to a visible, enabled donate button and clears
        // m_canResearch. The branches below then narrow this state.
        m_canResearch = false;
        this.m_buttonDonate.gameObject.SetActive(true);
        m_buttonDonate.isEnabled = true;
        m_labelDonate.text = I2.Loc.ScriptLocalization.Get("alliance_altar_go_to_donations", true);
        var curTechData = DBManager.inst.DB_AllianceTech.GetCurAllicenTechByType(DRAGON_ALTAR_TECH_TYPE);
        AllianceTechInfo curTechInfo = null;
        int exp = 0;
        if (curTechData != null)
        {
            m_researchId = curTechData.researchId;
            exp = curTechData.donation;
            curTechInfo = ConfigManager.inst.DB_AllianceTech.GetItem(curTechData.researchId);
        }
        else
        {
            // With no tech record yet, the level-0 config is used and exp stays 0.
            curTechInfo = ConfigManager.inst.DB_AllianceTech.GetTechInfoByTypeAndLevel(DRAGON_ALTAR_TECH_TYPE, 0);
        }
        if(curTechInfo == null)
        {
            // Without config the method stops after the reset above, which leaves the donate
            // button shown and enabled.
            D.error("can not found alliance tech config with type {0}", DRAGON_ALTAR_TECH_TYPE);
            return;
        }
        // Below the max level, the bar shows either running research or donation progress. At the
        // max level it is full and the button is hidden.
        if(curTechInfo.Level < MaxAllianceTempleLevel)
        {
            // A nonzero jobId means research is running and donating is disabled. The slider fills
            // by the elapsed share of the job, so a 3600 s job with 900 s left shows 1 - 900/3600
            // = 0.75.
            if (curTechData != null && curTechData.jobId != 0)
            {
                var strRes = I2.Loc.ScriptLocalization.Get("alliance_knowledge_research_in_progress", true);
                var job = JobManager.Instance.GetJob(curTechData.jobId);
                if (job != null)
                {
                    strRes += string.Format("({0})", Utils.FormatTime(job.LeftTime()));
                    var time = (int) (job.EndTime() - job.StartTime());
                    m_sliderExp.value = 1 - (float)job.LeftTime() / time;
                }
                m_labelExp.text = strRes;
                m_buttonDonate.isEnabled = false;
            }
            else
            {
                var expStr = string.Format("{0}/{1}", exp, curTechInfo.TotalExp);
                var para = new Dictionary<string, string>();
                // The unlock text names the next level, which is the current Level + 1.
                para.Add("0", (curTechInfo.Level + 1).ToString());
                var unlockStr = I2.Loc.ScriptLocalization.GetWithPara("alliance_altar_unlocks_next_level", para, true);
                m_labelExp.text = string.Format("{0} ({1})", expStr, unlockStr);
                m_sliderExp.value = (float)exp/curTechInfo.TotalExp;
                // Once donations reach TotalExp (for example 500/500), research can start. Only R4
                // or R5 members see the button relabelled for research; other members lose the
                // button.
                if (exp >= curTechInfo.TotalExp)
                {
                    this.m_canResearch = true;
                    if (Utils.IsR4Member() || Utils.IsR5Member())
                    {
                        m_labelDonate.text = I2.Loc.ScriptLocalization.Get("alliance_knowledge_research_button", true);
                    }
                    else
                    {
                        this.m_buttonDonate.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            this.m_buttonDonate.gameObject.SetActive(false);
            m_labelExp.text = I2.Loc.ScriptLocalization.Get("id_uppercase_maxed", true);
            m_sliderExp.value = 1;
        }
    }

    /// <summary>
    /// The first call creates one group for each level from 0 to MaxAllianceTempleLevel inclusive
    /// that has a skill unlocking there. Later calls only refresh the existing groups. If no level
    /// has a skill, the list stays empty and the build is tried again on every call.
    /// </summary>
    protected void UpdateTempleSkillList()
    {
        var isInit = m_allAllianceTempleSkillGroupItem.Count <= 0;
        if (isInit)
        {
            for (int i = 0; i <= MaxAllianceTempleLevel; i++)
            {
                if (ConfigManager.inst.DB_TempleSkill.IsHaveSkillUnlockAtLevel(i))
                {
                    var item = CreateTempleSkillGroupItem();
                    item.SetAllianceTempleLevel(i);
                    m_allAllianceTempleSkillGroupItem.Add(item);
                }
            }
            m_listDirty = true;
        }
        else
        {
            foreach (var templeSkillGroupItem in m_allAllianceTempleSkillGroupItem)
            {
                templeSkillGroupItem.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Layout waits until LateUpdate so the table repositions once, after all rows created this
    /// frame exist.
    /// </summary>
    protected void LateUpdate()
    {
        if (m_listDirty)
        {
            m_listDirty = false;

            m_tableSkillGroup.repositionNow = true;
            m_tableSkillGroup.Reposition();
            // ResetPosition runs with unrestricted movement. The view is then set back to
            // horizontal scrolling and its leftover momentum is cleared so it does not drift.
            m_scrollViewSkillGroup.movement = UIScrollView.Movement.Unrestricted;
            m_scrollViewSkillGroup.ResetPosition();
            m_scrollViewSkillGroup.movement = UIScrollView.Movement.Horizontal;
            m_scrollViewSkillGroup.currentMomentum = Vector3.zero;
        }
    }

    protected AllianceTempleSkillGroupItem CreateTempleSkillGroupItem()
    {
        // The template is cloned, the copy is activated, and it is parented under the table with
        // unit scale so the table can lay it out.
        var go = GameObject.Instantiate(m_skillGroupTemplate.gameObject) as GameObject;
        go.SetActive(true);
        go.transform.SetParent(m_tableSkillGroup.transform);
        go.transform.localScale = Vector3.one;
        return go.GetComponent<AllianceTempleSkillGroupItem>();
    }

    /// <summary>
    /// When research is possible, this starts it unless an alliance tech is already researching.
    /// Otherwise it opens the donation popup after checking the alliance level.
    /// </summary>
    public void OnDonateButtonClicked()
    {
        if (PlayerData.inst.allianceData == null)
        {
            return;
        }
        if (m_canResearch)
        {
            if (DBManager.inst.DB_AllianceTech.researchingId != 0)
            {
                UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("toast_alliance_tech_already_researching", true), null, 4f);
                return;
            }
            var hash = Utils.Hash("research_id", this.m_researchId);
            RequestManager.inst.SendRequest("AllianceTech:research", hash, (bool result, object orgData) =>
            {
                // The view is redrawn whether or not the request succeeded.
                UpdateUI();
            }, true);
        }
        else
        {
            var techLevelReq = CurrentTechReqAllianceLevel;
            // For example, an alliance at level 3 whose tech needs level 5 gets a toast showing 5,
            // and no popup opens.
            if(PlayerData.inst.allianceData.allianceLevel < techLevelReq)
            {
                var para = new Dictionary<string, string>();
                para.Add("0", techLevelReq.ToString());
                var content = I2.Loc.ScriptLocalization.GetWithPara("toast_alliance_level_needed_num",
                    para, true);
                UIManager.inst.toast.Show(content, null, 4f, true);
                return;
            }
            var param = new AllianceTechDonateDlg.AllianceTechDonateParam();
            param.researchId = CurrentTechId;
            UIManager.inst.OpenPopup("AllianceTech/AllianceTechDonatePopUp", param);
        }
    }

    public void OnUseElixirButtonClicked()
    {
        // The mana restore popup is opened without parameters.
        UIManager.inst.OpenPopup("Alliance/DragonAltarRestoreManaPopup", null);
    }
}
