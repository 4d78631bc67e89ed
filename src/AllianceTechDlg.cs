/*
 * Drives the alliance technology screen, which shows one tier of techs at a time. OnOpen fetches
 * research state from the server, picks the tier holding the alliance's marked tech and calls
 * RefreshDlg. RefreshDlg fills the embedded AllianceTechDlgPanel, the two arrow buttons, the
 * running-research strip and the devote-reward button. Paging fills a second panel off screen,
 * locks both arrows and plays a slide animation, after which OnSwitchAnimEnd resets the container
 * and redraws at the new _curLevel. DB change events, subscribed in OnShow and removed in OnHide,
 * and a per-second tick tied to OnEnable and OnDisable keep the screen current, while
 * AllianceTechDlgPanel reuses one slot per tech and turns slot clicks into server requests or
 * popups.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UI;
using I2.Loc;
using DB;



public class AllianceTechDlg : Dialog
{
    /// <summary>
    /// Inspector-bound widget references and layout constants read by the dialog's methods.
    /// </summary>
    [Serializable]
    protected class Panel
    {
        public const int DEFAULT_PANEL_INDEX = 1;

        // 最低科技层级编号
        public const int MIN_TECH_TIER = 1;
        // 最高科技层级编号
        public const int MAX_TECH_TIER = 2;
        // 侧边滑动临时位置
        public const int SWITCH_TEMP_POSITION = 2600;
        // 侧边滑动动画状态名
        public const string SWITCH_ANIM_LEFT = "alliance_tech_switch_left";
        /// <summary>
        /// Played when moving to the higher tier, with the incoming panel starting at
        /// +SWITCH_TEMP_POSITION on x; the left animation uses the negative offset instead.
        /// </summary>
        public const string SWITCH_ANIM_RIGHT = "alliance_tech_switch_right";

        public UITexture allianceHonerIcon;
        public UILabel allianceHoner;
        
        public Transform panelContianerTrans;
        public Animation panelAnimation;
        /// <summary>
        /// Shows the tier being viewed; tmpPanel is only active during a slide and holds the tier
        /// being moved to.
        /// </summary>
        public AllianceTechDlgPanel panel;

        public AllianceTechDlgPanel tmpPanel;

        public UILabel title;

        public UIButton BT_leftLevel;//! 上一等级按钮
        public UILabel leftArrowText;

        public UIButton BT_rightLevel;//! 下一等级按钮
        public UILabel rightArrowText;
        /// <summary>
        /// Shown over the right arrow when the alliance level is below the next tier's requirement;
        /// the arrow itself stays enabled, so a click still reaches OnRightPageButtonClick, which
        /// then shows the unlock toast.
        /// </summary>
        public Transform rightLock;
        
        public Transform researchOngoing;//! 科研进度框
        public UIButton btnResearchDetail;
        public UILabel lblDetail;
        public UISlider sliderResearch;
        public UILabel lblResearchName;
        public UILabel lblResearchTime;

        /// <summary>
        /// Visible only while _allianceDevoteRewardable is 1; see RefreshDevoteRewardButtonStatus.
        /// </summary>
        public UIButton buttonCollectDevoteReward;
    }

    /// <summary>
    /// Tier currently viewed. It is set from server data in OnOpen, changed by the page buttons
    /// before their slide ends, and changed by OnResearchDetailClick.
    /// </summary>
    private int _curLevel;
    /// <summary>
    /// Server flag parsed in OnOpen from alliance_devote_rewardable; 1 means a devote reward can be
    /// collected, and it is set to 0 after a successful collect.
    /// </summary>
    private int _allianceDevoteRewardable;

    [SerializeField]
    Panel panel;

    /// <summary>
    /// Any alliance tech DB change redraws the whole dialog at the current tier; the tech id is not
    /// used.
    /// </summary>
    public void OnTechChanged(int techId)
    {
        RefreshDlg();
    }

    /// <summary>
    /// Updates only the honor label, and only while the player has alliance data; the changed
    /// alliance id is not checked.
    /// </summary>
    public void OnAllianceDataChanged(long allianceId)
    {
        if (PlayerData.inst.allianceData != null)
            panel.allianceHoner.text = Utils.FormatThousands(PlayerData.inst.userData.currency.honor.ToString());
    }

    public override void OnOpen (UIControler.UIParameter orgParam)
    {
        base.OnOpen (orgParam);
        // 默认等级从服务器获取
        RequestManager.inst.SendRequest("AllianceTech:getResearches", null, delegate (bool ret, object data) {
            if (ret)
            {
                PlayerData.inst.allianceTechManager.Update(data);

                // 设置初始层级
                int nowTechId = PlayerData.inst.allianceData.techMark;
                var nowTechInfo = ConfigManager.inst.DB_AllianceTech.GetItem(nowTechId);
                if (nowTechInfo != null)
                {
                    _curLevel = nowTechInfo.TierIndex;
                }
                else
                {
                    _curLevel = Panel.MIN_TECH_TIER;
                }
                
                Hashtable result = data as Hashtable;
                // The flag is optional in the response: when the key is missing the old value
                // stays, and when it does not parse TryParse leaves it at 0.
                if (result != null && result.ContainsKey("alliance_devote_rewardable"))
                    int.TryParse(result["alliance_devote_rewardable"].ToString(), out _allianceDevoteRewardable);
                
                RefreshDlg();
            }
        }, true);
    }

    public override void OnShow( UIControler.UIParameter orgParam )
    {
        base.OnShow( orgParam );
        // Loads the honor icon texture each time the dialog is shown.
        BuilderFactory.Instance.HandyBuild(panel.allianceHonerIcon, "Texture/Alliance/alliance_honor", null, true);
        // Hidden until RefreshDlg, reached after the request in OnOpen, or the per-second tick
        // decides whether research is running.
        panel.researchOngoing.gameObject.SetActive(false);
        // 初始化文字
        panel.lblDetail.text = ScriptLocalization.Get("id_uppercase_details",true);
        if (PlayerData.inst.allianceData != null)
            panel.allianceHoner.text = Utils.FormatThousands(PlayerData.inst.userData.currency.honor.ToString());
        // Paired with the removals in OnHide so the handlers are not added twice across show and
        // hide cycles.
        DBManager.inst.DB_AllianceTech.onDataChanged += OnTechChanged;
        DBManager.inst.DB_Alliance.onDataChanged += OnAllianceDataChanged;
        
        AllianceUtilities.SetDevoteRewardTipsViewed(true);
        AllianceUtilities.UpdateDevoteRewardTips();
    }

    public override void OnHide( UIControler.UIParameter orgParam )
    {
        base.OnHide( orgParam );
        DBManager.inst.DB_AllianceTech.onDataChanged -= OnTechChanged;
        DBManager.inst.DB_Alliance.onDataChanged -= OnAllianceDataChanged;
    }

    /// <summary>
    /// 根据查看层级刷新界面内容
    /// </summary>
    /// <param name="techLevel">要查看的层级</param>
    private void RefreshDlg(int techLevel, int focusedId)
    {
        // 设置界面元素
        // 设置层级
        if (techLevel < Panel.MIN_TECH_TIER)
        {
            // Values below the first tier, such as 0 before any server data arrives, are shown as
            // tier 1; _curLevel itself is not changed here.
            techLevel = Panel.MIN_TECH_TIER;
        }

        // 设置当前显示科技板
        panel.panel.Setup(techLevel, focusedId);
        panel.title.text = ScriptLocalization.Get("alliance_knowledge_title", true);

        // 设置左箭头
        if (techLevel <= Panel.MIN_TECH_TIER)
        {
            // On tier 1 the left arrow is hidden. Otherwise it is shown, re-enabled after a slide
            // disabled it, and labelled with the previous tier, e.g. viewing tier 3 passes num =
            // 2.
            panel.BT_leftLevel.gameObject.SetActive(false);
        }
        else
        {
            panel.BT_leftLevel.gameObject.SetActive(true);
            panel.BT_leftLevel.isEnabled = true;
            panel.leftArrowText.text = ScriptLocalization.GetWithPara("alliance_knowledge_level_num", new Dictionary<string, string>() { { "num", (techLevel - 1).ToString() } }, true);
        }

        // 设置右箭头
        if (techLevel >= ConfigManager.inst.DB_AllianceTech.maxTier)
        {
            // At or above the config maxTier there is no next tier, so the right arrow is hidden.
            panel.BT_rightLevel.gameObject.SetActive(false);
        }
        else
        {
            panel.BT_rightLevel.gameObject.SetActive(true);
            panel.BT_rightLevel.isEnabled = true;
            panel.rightArrowText.text = ScriptLocalization.GetWithPara("alliance_knowledge_level_num", new Dictionary<string, string>() { { "num", (techLevel + 1).ToString() } }, true);
            // The lock shows when the next tier's required alliance level exceeds the alliance's
            // level, e.g. tier 3 needing level 5 with the alliance at level 4.
            int needLv = ConfigManager.inst.DB_AllianceTech.GetTierRequireLevel(techLevel + 1);
            panel.rightLock.gameObject.SetActive(needLv > PlayerData.inst.allianceData.allianceLevel);
        }

        // Both helpers run on every redraw, so a slide end or DB event also refreshes the research
        // strip and the reward button.
        RefreshResearchingPanel();
        RefreshDevoteRewardButtonStatus();
    }

    private void RefreshResearchingPanel()
    {
        // A job id of 0 means no research is running.
        long researchingJobId = DB.DBManager.inst.DB_AllianceTech.researchingJobId;
        if (researchingJobId == 0)
        {
            // 科研空闲
            panel.researchOngoing.gameObject.SetActive(false);
        }
        else
        {
            // 有科研任务
            int researchingId = DB.DBManager.inst.DB_AllianceTech.researchingId;
            AllianceTechInfo researchTechInfo = ConfigManager.inst.DB_AllianceTech.GetItem(researchingId);
            // A researching id with no config entry hides the strip instead of showing partial
            // data.
            if (researchTechInfo == null)
            {
                // 非预期情况
                panel.researchOngoing.gameObject.SetActive(false);
                return;
            }
            panel.researchOngoing.gameObject.SetActive(true);
            // 等级
            string tech_lv = ScriptLocalization.GetWithPara("alliance_knowledge_level_num", new Dictionary<string, string>() { { "num", researchTechInfo.TierIndex.ToString() } }, true);
            // 效果
            string descBenefits = Utils.GetBenefitsDesc(researchTechInfo.Benefits);
            // 显示
            panel.lblResearchName.text = string.Format("{0}    {1}", tech_lv, descBenefits);

            // 进度条
            JobHandle job = JobManager.Instance.GetJob(researchingJobId);
            // If the job is not found locally the name is still shown, but time and progress keep
            // their previous values.
            if (job != null)
            {
                // Remaining time is end minus current server time, and progress is elapsed time
                // over duration clamped to 0..1. Example: start 1000, duration 600 and now 1300
                // give 300 seconds left and a value of 0.5.
                panel.lblResearchTime.text = Utils.FormatTime(job.EndTime() - NetServerTime.inst.ServerTimestamp, false, false);
                panel.sliderResearch.value = Mathf.Clamp01((float)(NetServerTime.inst.ServerTimestamp - job.StartTime()) / job.Duration());
            }
        }
    }
    /// <summary>
    /// show = false hides the button whatever the flag says; with the default true the button
    /// appears only when the flag is exactly 1.
    /// </summary>
    private void RefreshDevoteRewardButtonStatus(bool show = true)
    {
        NGUITools.SetActive(panel.buttonCollectDevoteReward.gameObject, show && _allianceDevoteRewardable == 1);
    }
    /// <summary>
    /// 按当前所看层级刷新界面
    /// </summary>
    public void RefreshDlg()
    {
        // Focus id 0 makes the panel scroll to the alliance's marked tech rather than a specific
        // one.
        RefreshDlg(_curLevel, 0);
    }

    /// <summary>
    /// leftPage点击处理
    /// </summary>
    public void OnLeftPageButtonClick()
    {
        // The incoming panel is filled with the previous tier and placed SWITCH_TEMP_POSITION to
        // the left before the animation moves it in.
        panel.tmpPanel.gameObject.SetActive(true);
        panel.tmpPanel.Setup(_curLevel - 1, 0);
        panel.tmpPanel.transform.localPosition = new Vector3(-Panel.SWITCH_TEMP_POSITION, 0, 0);
        // Both arrows stay disabled until OnSwitchAnimEnd calls RefreshDlg, which re-enables
        // whichever arrow is shown, so arrow clicks during the slide are not handled by the
        // buttons.
        panel.BT_leftLevel.isEnabled = false;
        panel.BT_rightLevel.isEnabled = false;
        // Stopping first makes the clip start from its beginning even if a slide is already
        // playing.
        panel.panelAnimation.Stop();
        panel.panelAnimation.Play(Panel.SWITCH_ANIM_LEFT);
        // _curLevel changes now, before the animation ends, so the redraw in OnSwitchAnimEnd uses
        // the new tier.
        _curLevel--;
    }


    /// <summary>
    /// rightPage点击处理
    /// </summary>
    public void OnRightPageButtonClick()
    {
        // The slide runs when _curLevel is at maxTier or the alliance level meets the next tier's
        // requirement; otherwise it falls through to the unlock toast. Example: tier 2 needing
        // level 6 with the alliance at level 5 shows the toast with 1 = 6.
        if (_curLevel >= ConfigManager.inst.DB_AllianceTech.maxTier || ConfigManager.inst.DB_AllianceTech.GetTierRequireLevel(_curLevel + 1) <= PlayerData.inst.allianceData.allianceLevel)
        {
            panel.tmpPanel.gameObject.SetActive(true);
            panel.tmpPanel.Setup(_curLevel + 1, 0);
            panel.tmpPanel.transform.localPosition = new Vector3(Panel.SWITCH_TEMP_POSITION, 0, 0);
            panel.BT_leftLevel.isEnabled = false;
            panel.BT_rightLevel.isEnabled = false;
            panel.panelAnimation.Stop();
            panel.panelAnimation.Play(Panel.SWITCH_ANIM_RIGHT);
            _curLevel++;
            return;
        }

        UIManager.inst.toast.Show(ScriptLocalization.GetWithPara("toast_alliance_level_unlock_num", new Dictionary<string, string>() { { "1", ConfigManager.inst.DB_AllianceTech.GetTierRequireLevel(_curLevel + 1).ToString() } }, true), null,4);
    }

    public void OnHelpClick()
    { 
        UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter
            {
                id = "help_dragon_skill",
            });
    }

    /// <summary>
    /// 侧边滑动动画执行完成处理
    /// </summary>
    public void OnSwitchAnimEnd()
    {
        // Returns the container to its origin and hides the temporary panel, then redraws the main
        // panel at the already-updated _curLevel, which also re-enables the arrows.
        panel.panelAnimation.Stop();
        panel.panelContianerTrans.localPosition = Vector3.zero;
        panel.tmpPanel.gameObject.SetActive(false);

        RefreshDlg();
    }

    public void OnResearchDetailClick()
    {
        // Does nothing when no research is running, that is when the id is 0.
        int researchingId = DB.DBManager.inst.DB_AllianceTech.researchingId;
        if (researchingId != 0)
        {
            AllianceTechInfo nowTechInfo = ConfigManager.inst.DB_AllianceTech.GetItem(researchingId);
            if (nowTechInfo != null)
            {
                // Jumps to the researching tech's tier, or tier 1 if its config is missing, and
                // passes its id so the panel scrolls to that tech.
                _curLevel = nowTechInfo.TierIndex;
            }
            else
            {
                _curLevel = Panel.MIN_TECH_TIER;
            }
            RefreshDlg(_curLevel, researchingId);
        }
    }

    public void OnDevoteRewardButtonClick()
    {
        // The flag is cleared and the button hidden only after the server confirms; a failed
        // collect leaves both unchanged.
        AllianceUtilities.DevoteRewardCollect(delegate (bool ret, object data)
            {
                if (ret)
                {
                    _allianceDevoteRewardable = 0;
                    RefreshDevoteRewardButtonStatus(false);
                    UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_tech_rewards_sent"), null, 4f, true);
                }
            });
    }

    /// <summary>
    /// Runs every second while enabled, updating the remaining time and progress bar.
    /// </summary>
    public void OnSecond(int serverTime)
    {
        RefreshResearchingPanel();
    }

    /// <summary>
    /// The Oscillator subscription follows the component's enabled state, separately from the DB
    /// events tied to OnShow and OnHide, and is skipped when IsAvailable is false.
    /// </summary>
    void OnEnable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent += OnSecond;
        }
    }

    void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }
}

/// <summary>
/// Shows the techs of one tier in a scroll view; the owning dialog calls Setup on both its main and
/// its temporary panel.
/// </summary>
public class AllianceTechDlgPanel : MonoBehaviour
{
    [Serializable]
    protected class Panel
    {
        public Transform panelTrans;
        public UILabel title;
        public UIScrollView scorllView;
        public UIGrid allianceGrid;
        public AllianceTechSlot allianceSlotOrg;

        /// <summary>
        /// Pool of slot instances cloned from allianceSlotOrg. It only grows, and slots beyond the
        /// current tier's count are hidden rather than destroyed.
        /// </summary>
        public List<AllianceTechSlot> slots = new List<AllianceTechSlot>();
    }

    /// <summary>
    /// Tier last passed to Setup; the mark and research callbacks reuse it to redraw the same tier.
    /// </summary>
    int _tier;

    [SerializeField]
    Panel panel;

    /// <summary>
    /// 外部调用刷新此界面
    ///</summary>
    public void Setup(int tier, int focusedTechId)
    {
        _tier = tier;
        List<int> techIdList = DB.DBManager.inst.DB_AllianceTech.GetAllianceTechIdListByTier(_tier);
        // 设置层级标题
        panel.title.text = ScriptLocalization.GetWithPara("alliance_knowledge_level_num", new Dictionary<string, string>() { { "num", _tier.ToString() } }, true);
        // If the tier has no id list the title is still updated, but the slots keep whatever they
        // last showed.
        if (techIdList == null)
        {
            return;
        }
        // 第一次创建项，后面再Reset回位置
        // 生成预处理
        for (int i = panel.slots.Count; i < techIdList.Count; i++)
        {
            // Only slots missing from the pool are created. With 3 pooled and 5 techs, indexes 3
            // and 4 are added as tech_103 and tech_104, each 310 units below the previous one and
            // wired to this panel's click handlers.
            GameObject newItem = NGUITools.AddChild(panel.allianceGrid.gameObject, panel.allianceSlotOrg.gameObject);
            newItem.name = string.Format("tech_{0}", 100 + i);
            AllianceTechSlot itemScript = newItem.GetComponent<AllianceTechSlot>();
            itemScript.onSlotClick = OnDonateClick;
            itemScript.onMarkClick = OnMarkButtonClick;
            itemScript.onSpeedUpClick = OnSpeedUpButtonClick;
            // 找出位置偏移差
            itemScript.transform.localPosition = new Vector3(0, -310 * i, 0);
            itemScript.onResearchClick = OnResearchButtonClick;
            panel.slots.Add(itemScript);
        }
        for (int j = 0; j < techIdList.Count; j++)
        {
            // Every tech in the tier gets an active slot, filled in list order.
            panel.slots[j].gameObject.SetActive(true);
            panel.slots[j].Setup(techIdList[j]);
        }
        // 找到当前科技的位置
        int focusedIndex = 0;
        // With a focus id, the first slot whose tech matches becomes the scroll target, and slots
        // up to it are activated and set up again before each test; without a match focusedIndex
        // stays 0.
        if (focusedTechId != 0)
        {
            for (int i = 0; i < techIdList.Count; i++)
            {
                // 由于滑动问题，需要先初始化
                panel.slots[i].gameObject.SetActive(true);
                panel.slots[i].Setup(techIdList[i]);
                if (focusedTechId == techIdList[i])
                {
                    focusedIndex = i;
                    break;
                }
            }
        }
        else
        {
            // Without a focus id the target is the alliance's marked tech, or the first slot if
            // the mark is not in this tier.
            for (int i = 0; i < techIdList.Count; i++)
            {
                if (PlayerData.inst.allianceData.techMark == techIdList[i])
                {
                    focusedIndex = i;
                    break;
                }
            }
        }
        // 多余的项目隐藏
        for (int i = techIdList.Count; i < panel.slots.Count; i++)
        {
            // Hides pooled slots left over from a larger tier.
            panel.slots[i].gameObject.SetActive(false);
        }

        // Resets the scroll, then moves it by one slot height per index to match the -310 spacing
        // of the slots, e.g. focusedIndex 2 moves 620 units toward the slot at y = -620.
        panel.scorllView.ResetPosition();
        panel.scorllView.MoveRelative(new Vector3(0, 310 * focusedIndex, 0));
        // Toggling the panel off and on makes Unity run OnDisable and OnEnable again on it and its
        // active children after the rebuild.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }


    /// <summary>
    /// 捐赠弹窗
    /// </summary>
    /// <param name="researchId"></param>
    public void OnDonateClick(int researchId)
    {
        // Techs already at max level open no donate popup.
        if (ConfigManager.inst.DB_AllianceTech.IsMaxLevel(researchId))
        {
            return;
        }
        AllianceTechDonateDlg.AllianceTechDonateParam param = new AllianceTechDonateDlg.AllianceTechDonateParam();
        param.researchId = researchId;
        UIManager.inst.OpenPopup("AllianceTech/AllianceTechDonatePopUp", param);
    }

    /// <summary>
    /// 标记按钮处理
    /// </summary>
    /// <param name="researchId">科技id</param>
    public void OnMarkButtonClick(int researchId)
    {
        // The callback redraws whatever the result, with focus 0 so the view scrolls to the
        // alliance's marked tech.
        RequestManager.inst.SendRequest("AllianceTech:mark",
        Utils.Hash(new object[] {
                "research_id", researchId
            }),
        delegate (bool result, object orgData) {
            Setup(_tier, 0);
        }, true);
    }


    /// <summary>
    /// 研究按钮处理
    /// </summary>
    /// <param name="researchId">科技id</param>
    public void OnResearchButtonClick(int researchId)
    {
        RequestManager.inst.SendRequest("AllianceTech:research",
            Utils.Hash(new object[] {
                "research_id", researchId
            }),
            delegate (bool result, object orgData) {
                // After the request returns, success or not, the same tier is redrawn and scrolled
                // to the tech just sent for research.
                Setup(_tier, researchId);
            }, true);
    }


    /// <summary>
    /// 加速按钮处理
    /// </summary>
    /// <param name="researchId">科技id</param>
    public void OnSpeedUpButtonClick(int researchId)
    {
        // The checks run in order: the tech must be the one being researched, the player must be
        // an R4 member, and speed-up items must be available. Each failure stops with an error log
        // or toast before the popup opens.
        if (researchId != DBManager.inst.DB_AllianceTech.researchingId)
        {
            D.error("want to speedup {0}, but now researching is {1}", researchId, DBManager.inst.DB_AllianceTech.researchingId);
            return;
        }
        if (!PlayerData.inst.isAllianceR4Member)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_permission"), null, 4f);
            return;
        }
        if (AllianceTechSpeedUpLogic.Instance.MaxCanUseCount <= 0)
        {
            // 没有联盟道具可用
            UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_funds"), null, 4f);
            return;
        }
        
        UIManager.inst.OpenPopup("AllianceTech/AllianceTechSpeedUpPopup", new AllianceTechSpeedUpPopup.Parameter()
        {
            researchId = researchId
        });
    }
}
