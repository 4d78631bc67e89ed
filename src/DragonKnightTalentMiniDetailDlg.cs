/*
 * Shows the detail panel for one active dragon knight skill and lets the player use it. Open
 * stores the skill's internal id, which also resolves its config entry. It then loads the icon and
 * calls FreshPanel. While the component is enabled, the Oscillator's per-second event calls
 * FreshPanel again, so the running-time and cooldown text counts down. The activate button either
 * sends "DragonKnight:playTalent" and animates the returned resources, or sends an unowned player
 * to the talent tree dialog. Reset looks up every panel widget by a fixed child path.
 */
using UnityEngine;
using UI;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// 技能界面中的单个技能详细说明界面
/// </summary>
public class DragonKnightTalentMiniDetailDlg : MonoBehaviour
{
    /// <summary>
    /// Shape of the playTalent response. Each skill_data entry is turned into a reward animation
    /// item.
    /// </summary>
    public class ResData
    {
        public Dictionary<string, int> skill_data;
    }

    /// <summary>
    /// 自身的内部数据，这里得分离，否则没法做层次划分
    /// </summary>
    protected class Data
    {
        /// <summary>
        /// Setting TalentActiveId also reloads TalentActiveInfo, so the id and its config entry
        /// always change together.
        /// </summary>
        int _talentInternalId;

        #region get set
        /// <summary>
        /// 获取或设置技能Id
        /// 注：服务器传给来的数字其实就是InternalId
        /// </summary>
        public int TalentActiveId
        {
            get { return _talentInternalId; }
            set
            {
                _talentInternalId = value;
                TalentActiveInfo = ConfigManager.inst.DB_DragonKnightTalentActive.GetItem(_talentInternalId);
            }
        }

        public DragonKnightTalentActiveInfo TalentActiveInfo { get; private set; }
        #endregion
    }

    [System.Serializable]
    protected class Panel
    {
        ///技能图片的UITexture
        public UITexture icon;
        ///挂在图片上的LockIcon的transform引用
        public Transform lockIcon;
        ///首个Label的控件引用
        public UILabel title;
        ///警告Label的控件引用
        public UILabel noSkillWarning;
        ///技能激活中Label的控件引用
        public UILabel skillActive;
        ///技能冷却中Label的控件引用
        public UILabel skillCoolDown;
        ///技能描述Label的控件引用
        public UILabel skilLDes;
        ///按钮技能文本引用
        public UILabel activeSkillText;
        ///关闭按钮引用
        public UIButton BT_close;
        ///技能激活按钮引用
        public UIButton BT_activeSkill;
    }


    [SerializeField]
    private Panel panel;
    private Data _data = new Data();


    static System.Action<bool, object> bpo;

    /// <summary>
    /// 当enable时
    /// </summary>
    public void OnEnable()
    {
        // Removing the handler before adding it stops the handler from being subscribed twice if
        // the panel is enabled again.
        Oscillator.Instance.secondEvent -= OnSecond;
        Oscillator.Instance.secondEvent += OnSecond;
    }

    /// <summary>
    /// 当disable时
    /// </summary>
    public void OnDisable()
    {
        // The handler is only removed while Oscillator.IsAvailable is true.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }


    /// <summary>
    /// 更新面板
    /// </summary>
    public void FreshPanel()
    {
        // Id 0 means Open has not been called yet, so there is nothing to show.
        if (_data.TalentActiveId != 0)
        {
            DB.DragonKnightData d = DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
            if (d != null)
            {

                // talent holds the skill's runtime state, such as the running job and the cooldown
                // end. dragonKnightTalentData is present only when the player owns the talent.
                DB.DragonKnightActiveTalent.Talent talent =  d.activeTalents.GetTalent(_data.TalentActiveInfo.talentId);

                DB.DragonKnightTalentData dragonKnightTalentData =
                    DB.DBManager.inst.DB_DragonKnightTalent.Get(_data.TalentActiveInfo.talentId);

                DragonKnightTalentInfo dragonKnightTalentInfo =
                    ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(
                        _data.TalentActiveInfo.talentId);
                if (dragonKnightTalentInfo != null)
                {
                    panel.title.text = dragonKnightTalentInfo.LocName;
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("1", (dragonKnightTalentInfo.activeValue1 * 100.0f).ToString());
                    parameters.Add("2", dragonKnightTalentInfo.activeValue2.ToString());
                    parameters.Add("3", (dragonKnightTalentInfo.activeValue3 * 100.0f).ToString());
                    parameters.Add("4", dragonKnightTalentInfo.activeBuffRound.ToString());
                    if (dragonKnightTalentInfo.benefit != null && dragonKnightTalentInfo.benefit.benefits != null && dragonKnightTalentInfo.benefit.benefits.Count > 0)
                    {
                        foreach (var value in dragonKnightTalentInfo.benefit.benefits.Values)
                        {
                            // Same formatting as the upgrade popup: only the first benefit is
                            // used, and 0.1234 becomes "12.3%".
                            parameters.Add("benefit_value_1", string.Format("{0}%", (int)(Mathf.Abs(value) * 1000) / 10f));
                            // 目前就需要一个效果

                            break;
                        }
                    }
                    panel.skilLDes.text =  I2.Loc.ScriptLocalization.GetWithPara(dragonKnightTalentInfo.Description, parameters, true);
                }

                // The button starts enabled and is disabled below while the skill is running or
                // cooling down. An unowned talent keeps it enabled, labelled to open the talent
                // tree.
                panel.BT_activeSkill.isEnabled = true;
                if (dragonKnightTalentData == null)
                {
                    panel.activeSkillText.text = Utils.XLAT("talent_active_skill_go_to_button");
                }
                else
                {
                    panel.activeSkillText.text = Utils.XLAT("talent_active_skill_activate_button");
                }


                if (talent != null && dragonKnightTalentData != null)
                {
                    panel.lockIcon.gameObject.SetActive(false);
                    panel.noSkillWarning.gameObject.SetActive(false);
                    if (talent != null)
                    {

                        // A non-zero JobId means the skill is running; the label shows the job's
                        // remaining time.
                        if (talent.JobId != 0)
                        {
                            panel.skillActive.gameObject.SetActive(true);
                            panel.skillCoolDown.gameObject.SetActive(false);
                            JobHandle job = JobManager.Instance.GetJob(talent.JobId);
                            panel.skillActive.text = Utils.FormatTime(job.LeftTime());
                            panel.BT_activeSkill.isEnabled = false;
                        }
                        else
                        {
                            panel.skillActive.gameObject.SetActive(false);
                            // ActiveTime is when the cooldown ends, in server time. For example,
                            // ActiveTime 1000 against server time 940 shows 60 seconds remaining.
                            if (talent.ActiveTime > NetServerTime.inst.ServerTimestamp)
                            {
                                panel.skillCoolDown.gameObject.SetActive(true);
                                panel.skillCoolDown.text = Utils.FormatTime(
                                        talent.ActiveTime - NetServerTime.inst.ServerTimestamp);
                                panel.BT_activeSkill.isEnabled = false;
                            }
                            else
                            {
                                panel.skillCoolDown.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        panel.noSkillWarning.gameObject.SetActive(true);
                        panel.skillActive.gameObject.SetActive(false);
                        panel.skillCoolDown.gameObject.SetActive(false);
                    }
                    GreyUtility.Normal(panel.icon.gameObject);
                }
                else
                {
                    // Talent not owned or no runtime entry: the lock and warning are shown and the
                    // icon is greyed.
                    panel.lockIcon.gameObject.SetActive(true);
                    panel.noSkillWarning.gameObject.SetActive(true);
                    panel.skillActive.gameObject.SetActive(false);
                    panel.skillCoolDown.gameObject.SetActive(false);
                    GreyUtility.Grey(panel.icon.gameObject);
                }

            }

            
        }

    }



    /// <summary>
    /// 打开
    /// </summary>
    /// <param name="talentActiveId"> Is internalId </param>
    public void Open(int talentActiveId)
    {
        // Activating the object first triggers OnEnable, which subscribes the per-second refresh.
        gameObject.SetActive(true);
        // Setting the id also loads TalentActiveInfo, which the next lines read.
        _data.TalentActiveId = talentActiveId;
        DragonKnightTalentInfo talentInfo = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(_data.TalentActiveInfo.talentId);
        if (talentInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.icon,
                talentInfo.imagePath,
                null);
        }
        FreshPanel();
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        // Releases the icon that Open loaded. Deactivating the object triggers OnDisable, which
        // stops the per-second refresh.
        BuilderFactory.Instance.Release(panel.icon);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 每秒刷新
    /// </summary>
    public void OnSecond(int serverTime)
    {
        FreshPanel();
    }
    /// <summary>
    /// 当激活按钮点击时
    /// </summary>
    public void OnActiveButtonClick()
    {
        DB.DragonKnightData d = DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
        if(d == null)
        {
            return ;
        }
        DB.DragonKnightActiveTalent.Talent talent = d.activeTalents.GetTalent(_data.TalentActiveInfo.talentId);

        DB.DragonKnightTalentData dragonKnightTalentData =
            DB.DBManager.inst.DB_DragonKnightTalent.Get(_data.TalentActiveInfo.talentId);


        // The play request is only sent when the player owns the talent and a runtime entry
        // exists. This is the same condition that shows the skill as unlocked.
        if (talent != null && dragonKnightTalentData != null)
        {
            RequestManager.inst.SendRequest("DragonKnight:playTalent",
                Utils.Hash("uid", PlayerData.inst.uid, "talent_id", _data.TalentActiveInfo.talentId),
                (bool ret, object obj) =>
                {
                    // The response object is converted to JSON and read back as ResData. The
                    // animator list is cleared before the new resources are added and collected.
                    string data = Utils.Object2Json(obj);

                    ResData resdata = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<ResData>(data);
                    if (resdata != null && resdata.skill_data != null)
                    {
                        RewardsCollectionAnimator.Instance.Clear();
                        foreach (var item in resdata.skill_data)
                        {
                            ResRewardsInfo.Data data1 = RewardsCollectionAnimator.Instance.GetRRID(item);
                            RewardsCollectionAnimator.Instance.Ress.Add(data1);
                        }
                        RewardsCollectionAnimator.Instance.CollectResource(true);
                    }

                }, true);

        }
        else
        {
            DragonKnightTalentInfo talentInfo = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(
                _data.TalentActiveInfo.talentId);
            DragonKnightTalentTreeInfo tti = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(talentInfo.talentTreeInternalId);
            // The tree dialog's index is zero-based while the tree number starts at 1, so tree 1
            // opens index 0. The mini skill bar is then hidden.
            UIManager.inst.OpenDlg("DragonKnight/DragonKnightTalentTreeDlg",
                    new DragonKnightTalentTreeDlg.Parameter() { index = tti.tree - 1 },
                    true,
                    true,
                    true);

            UIManager.inst.publicHUD.talentMiniDlg.Hide();

        }
      
    }

    /// <summary>
    /// 当关闭按钮点击时
    /// </summary>
    public void OnCloseButtonClick()
    {
        Close();
    }

    /// <summary>
    /// 首次引用
    /// </summary>
    public void Reset()
    {
        // Finds each widget by a fixed child path. A missing child causes a NullReferenceException
        // on .gameObject. DragonKnightTalentMiniDlg.Reset also calls this method.
        GameObject gameObj = transform.Find("Dialog_Small_S/Title_Label").gameObject;
        panel.title = gameObj.GetComponent<UILabel>();

        gameObj = transform.Find("icon/SkillTexture").gameObject;
        panel.icon = gameObj.GetComponent<UITexture>();
        gameObj = transform.Find("icon/LockIcon").gameObject;
        panel.lockIcon = gameObj.transform;

        gameObj = transform.Find("NoSkillWarning").gameObject;
        panel.noSkillWarning = gameObj.GetComponent<UILabel>();
        gameObj = transform.Find("SkillActiving").gameObject;
        panel.skillActive = gameObj.GetComponent<UILabel>();
        gameObj = transform.Find("SkillCoolDown").gameObject;
        panel.skillCoolDown = gameObj.GetComponent<UILabel>();
        gameObj = transform.Find("SkillDiscription").gameObject; ;
        panel.skilLDes = gameObj.GetComponent<UILabel>();

        gameObj = transform.Find("Btn_Close").gameObject;
        panel.BT_close = gameObj.GetComponent<UIButton>();
        gameObj = transform.Find("Btn_Active").gameObject;
        panel.BT_activeSkill = gameObj.GetComponent<UIButton>();

        gameObj = transform.Find("Btn_Active/Label").gameObject;
        panel.activeSkillText = gameObj.GetComponent<UILabel>();


    }



  
}
