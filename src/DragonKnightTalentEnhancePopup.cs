/*
 * Builds and drives the popup for upgrading one dragon knight talent tree entry. OnShow reads the
 * tree id and calls Init, which picks one of three modes: locked, levelling or fully levelled.
 * Init then fills only that mode's widgets and clones talent slot objects into a pool. The spend
 * buttons post the chosen talent level ids to the "DragonKnight:activeTalent" action and disable
 * themselves. When the server reports success, the callback either closes the popup or calls Reset
 * and then Init to rebuild it. The nextLevelInternalId field is set by Init or OnMaxSpendPoint and
 * read by OnSpendPoint, so the spend buttons depend on a prior Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;
using Hashtable = System.Collections.Hashtable;

public class DragonKnightTalentEnhancePopup : Popup
{

    /// <summary>
    /// Data passed to OnShow; talentTreeId selects which talent tree entry the popup shows.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public int talentTreeId;
    }

    
    
    /// <summary>
    /// Pixel width of a completely full benefit bar; the curBene and incBene widths are scaled
    /// against it.
    /// </summary>
    private const int processMaxLength = 1265; // 进度条的最大值

    // UI
    public GameObject lockpart;
    public GameObject lvluppart;
    public GameObject fulllvlpart;
    public UILabel title;
    public UILabel des;
    public DragonKnightTalentSlot talentSlot;
    public GameObject tspos;
    public UILabel curLevel;
    public UILabel nextLevel;
    public UILabel curBenefit;
    public UILabel incBenefit;
    public UISprite curBene;
    public UISprite incBene;
    public GameObject addPointBtn;
    public GameObject addMaxPointBtn;
    public UILabel fullLevel;
    public UILabel fullBenefit;
    public GameObject tspivot;

    /// <summary>
    /// The three display modes; Init enables exactly one of lockpart, lvluppart or fulllvlpart to
    /// match.
    /// </summary>
    public enum DLGType
    {
        LOCK = 0,
        LVLUP,
        FULLLVL,
    }

    /// <summary>
    /// Holds every slot object Init clones, so Reset can destroy them before a rebuild or when the
    /// popup hides.
    /// </summary>
    private List<GameObject> pool = new List<GameObject>();


    private DLGType curType;
    private int curTalentInternalId;

    private int curtalentTreeId;
    /// <summary>
    /// Id string of the level one above the current one, in the form "&lt;tree
    /// ID&gt;_&lt;level&gt;". It is written in the LVLUP branch of Init and by OnMaxSpendPoint, and
    /// OnSpendPoint looks it up.
    /// </summary>
    private string nextLevelInternalId;

    
    
    /// <summary>
    /// Horizontal spacing handed to Utils.ArrangePosition when laying out the prerequisite slots in
    /// locked mode.
    /// </summary>
    public float gapX = 100.0f;

    /// <summary>
    /// 点击按钮
    /// </summary>
    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup();
    }

    // 处理初始化的逻辑
    private void Init()
    {
        // Any exception thrown during setup is caught below and dropped, so the popup keeps
        // whatever widgets were already filled in.
        try
        {
            ConfigDragonKnightTalent talent = ConfigManager.inst.DB_DragonKnightTalent;

            // The talent starts locked. It unlocks if it has no prerequisites or if the player
            // owns at least one of them.
            bool isLock = true;

            Requirements rr = talent.GetRequirementsByTalentTreeId(curtalentTreeId);

            if (rr == null)
            {
                return;
            }
            // 说明前置条件为null，这个天赋是有默认值的，是直接无需前置条件就开启的天赋。

            if (rr.requires.Count ==0)
            {
                isLock = false;
            }
            // Requirement keys are integer internal ids stored as strings, which is why int.Parse
            // is used. Owning any single prerequisite is enough to unlock.
            foreach (KeyValuePair<string, int> item in rr.requires)   // 遍历requirement,下面是他的前置
            {
                DragonKnightTalentInfo preTalentInfo =
                    talent.GetDragonKnightTalentInfo(int.Parse(item.Key));            // 根据internalID找到他的前置天赋
                bool preOwned = DB.DBManager.inst.DB_DragonKnightTalent.IsTalentOwned(preTalentInfo.internalId);    // 看看当前玩家有没有这个前置天赋

                if (preOwned)
                {
                    isLock = false;

                }
            }


            DragonKnightTalentInfo curTalentInfo = talent.GetCurrentLevelTalentByTalentTreeId(curtalentTreeId);
            DragonKnightTalentInfo maxlvlTalentInfo = talent.GetMaxLevelTalentByTalentTreeId(curtalentTreeId);
            // A talent the player has not learned has no current level, so the max-level entry
            // stands in for it.
            DragonKnightTalentInfo lvlupTalentInfo = curTalentInfo == null ? maxlvlTalentInfo : curTalentInfo;
            curTalentInternalId = lvlupTalentInfo.internalId;
            if (isLock)
            {
                curType = DLGType.LOCK;
            }
            else
            {
                // Full level is only possible when the talent is owned and its current level
                // equals the max level. Otherwise an unlocked talent is in LVLUP mode.
                if (curTalentInfo != null && curTalentInfo.level == maxlvlTalentInfo.level)
                {
                    curType = DLGType.FULLLVL;

                }
                else
                {
                    curType = DLGType.LVLUP;

                }
            }

            // Title and description always come from the max-level entry. Values 1 and 3 are
            // multiplied by 100 to show as percentages.
            title.text = maxlvlTalentInfo.TitleName;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("1", (maxlvlTalentInfo.activeValue1 * 100.0f).ToString());
            parameters.Add("2", maxlvlTalentInfo.activeValue2.ToString());
            parameters.Add("3", (maxlvlTalentInfo.activeValue3 * 100.0f).ToString());
            parameters.Add("4",  maxlvlTalentInfo.activeBuffRound.ToString());
            if (maxlvlTalentInfo.benefit != null && maxlvlTalentInfo.benefit.benefits != null && maxlvlTalentInfo.benefit.benefits.Count > 0)
            {
                foreach (var value in maxlvlTalentInfo.benefit.benefits.Values)
                {
                    // Only the first benefit value is used. Example: 0.1234 becomes 123.4,
                    // truncates to 123, then divides to 12.3, giving "12.3%".
                    parameters.Add("benefit_value_1", string.Format("{0}%", (int)(Math.Abs(value) * 1000) / 10f));
                    // 目前就需要一个效果

                    break;
                }
            }
            des.text = ScriptLocalization.GetWithPara(maxlvlTalentInfo.Description, parameters, true);

            // A copy of the talentSlot template is placed at tspos. Its collider is turned off so
            // the copy does not react to clicks.
            GameObject tsInstance = Utils.DuplicateGOB(talentSlot.gameObject, transform);
            DragonKnightTalentSlot talentSlotInstance = tsInstance.GetComponent<DragonKnightTalentSlot>();
            tsInstance.transform.localPosition = tspos.transform.localPosition;

            talentSlotInstance.talentTreeId = curtalentTreeId;
            talentSlotInstance.ToggleBoxcollider(false);
            talentSlotInstance.hideTitle = true;
            pool.Add(tsInstance);

            lockpart.SetActive(false);
            lvluppart.SetActive(false);
            fulllvlpart.SetActive(false);
            if (curType == DLGType.LOCK)
            {
                lockpart.SetActive(true);

                // In locked mode, each prerequisite gets its own slot laid out from tspivot.
                // poslist is indexed by i, so it must hold one entry per requirement.
                Dictionary<string, int> allSkillsLockedMyTalent = rr.requires;
                List<Vector3> poslist = new List<Vector3>();
                Utils.ArrangePosition(tspivot.transform.localPosition, allSkillsLockedMyTalent.Count, gapX, 0f, ref poslist);
                int i = 0;
                foreach (KeyValuePair<string, int> item in allSkillsLockedMyTalent)
                {
                    // Clones the slot that was already configured, then points the clone at the
                    // prerequisite's tree and shows the required level.
                    GameObject lockedTsInstance = Utils.DuplicateGOB(tsInstance.gameObject, tspivot.transform.parent);
                    lockedTsInstance.transform.localPosition = poslist[i];
                    DragonKnightTalentInfo lockedTalentInfo = talent.GetDragonKnightTalentInfo(int.Parse(item.Key));
                    DragonKnightTalentSlot lockedTalentSlotInstance = lockedTsInstance.GetComponent<DragonKnightTalentSlot>();
                    lockedTalentSlotInstance.talentTreeId = lockedTalentInfo.talentTreeInternalId;
                    lockedTalentSlotInstance.ToggleBoxcollider(false);
                    lockedTalentSlotInstance.hideTitle = true;
                    lockedTalentSlotInstance.panel.talentLevel.text = ScriptLocalization.Get("id_lv", true) +
                                                                      lockedTalentInfo.level;
                    pool.Add(lockedTsInstance);
                    ++i;
                }
            }
            else if (curType == DLGType.LVLUP)
            {
                lvluppart.SetActive(true);

                string lvlupTalentMyStringId = lvlupTalentInfo.ID;
                // Level 0 means the talent is not owned yet, so the labels show "0 → 1".
                int curlevel = 0;
                if (curTalentInfo != null)
                {
                    curlevel = talent.GetDragonKnightTalentInfo(lvlupTalentMyStringId).level;
                }
                curLevel.text = ScriptLocalization.Get("id_lv", true) + curlevel;
                nextLevel.text = ScriptLocalization.Get("id_lv", true) + (curlevel + 1);
                string basebenefit = "0";
                PropertyDefinition.FormatType curFormatType = PropertyDefinition.FormatType.Invalid;

                // The next level's id joins the tree ID and the next level number. For example,
                // tree ID "abc" at level 2 gives "abc_3".
                nextLevelInternalId = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(lvlupTalentInfo.talentTreeInternalId).ID +
                                                "_" + (curlevel + 1);

                if (curTalentInfo != null)
                {
                    basebenefit = talent.GetBenefitByStringId(curTalentInfo.ID);

                    curFormatType = talent.GetBenefitTypeByStringId(curTalentInfo.ID);
                }
                else
                {
                    // An unowned talent has no current entry, so the format type comes from the
                    // next level and basebenefit stays "0".
                    curFormatType = talent.GetBenefitTypeByStringId(nextLevelInternalId);
                }

                if (curFormatType == PropertyDefinition.FormatType.Percent)
                {
                    // Percent values are stored as fractions, so "0.05" is shown as "5%". Other
                    // format types leave the label unchanged.
                    curBenefit.text = (float.Parse(basebenefit) * 100.0f) + "%";
                }
                else if (curFormatType == PropertyDefinition.FormatType.Integer)
                {
                    curBenefit.text = basebenefit;
                }

                string incBn = talent.GetIncreaseBenefitByStringId(nextLevelInternalId);
                if (curFormatType == PropertyDefinition.FormatType.Percent)
                {
                    incBenefit.text = "+" + (float.Parse(incBn) * 100.0f) + "%";
                }
                else if (curFormatType == PropertyDefinition.FormatType.Integer)
                {
                    incBenefit.text = "+" + incBn;
                }

                string maxBenefit = talent.GetBenefitByStringId(maxlvlTalentInfo.ID);
                // Bar widths are ratios against the max-level benefit. With base 0.1, increase
                // 0.05 and max 0.5: curBene = 0.2 × 1265 = 253, and incBene = 0.3 × 1265 = 379.5,
                // truncated to 379.
                curBene.width = (int)((float.Parse(basebenefit)) / (float.Parse(maxBenefit)) *
                                      processMaxLength);
                incBene.width = (int)((float.Parse(incBn) + (float.Parse(basebenefit))) /
                                      (float.Parse(maxBenefit)) * processMaxLength);

                DB.DragonKnightData dragonKnight =
                    DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
                
                // Both spend buttons need at least one talent point.
                if (dragonKnight.TalentPoint < 1)
                {
                    addPointBtn.GetComponent<UIButton>().isEnabled = false;
                    addMaxPointBtn.GetComponent<UIButton>().isEnabled = false;

                }
                else
                {
                    addPointBtn.GetComponent<UIButton>().isEnabled = true;
                    addMaxPointBtn.GetComponent<UIButton>().isEnabled = true;

                }
                // Benefit numbers are shown only for talents of type 0. Other types hide the
                // labels.
                if (maxlvlTalentInfo.type == 0)
                {
                    curBenefit.gameObject.SetActive(true);
                    incBenefit.gameObject.SetActive(true);
                }
                else
                {
                    curBenefit.gameObject.SetActive(false);
                    incBenefit.gameObject.SetActive(false);
                }
            }
            else if (curType == DLGType.FULLLVL)
            {
                fulllvlpart.SetActive(true);

                fullLevel.text = ScriptLocalization.Get("id_lv", true) + maxlvlTalentInfo.level;

                string fulllvlBenefit = talent.GetBenefitByStringId(maxlvlTalentInfo.ID);
                // curTalentInfo is non-null here because FULLLVL mode requires an owned talent.
                PropertyDefinition.FormatType curFormatType = talent.GetBenefitTypeByStringId(curTalentInfo.ID);
                if (curFormatType == PropertyDefinition.FormatType.Percent)
                {
                    fullBenefit.text = (float.Parse(fulllvlBenefit) * 100.0f) + "%";
                }
                else if (curFormatType == PropertyDefinition.FormatType.Integer)
                {
                    fullBenefit.text = fulllvlBenefit;
                }
                if (maxlvlTalentInfo.type == 0)
                {
                    fullBenefit.gameObject.SetActive(true);
                }
                else
                {
                    fullBenefit.gameObject.SetActive(false);
                }

            }
        }
        catch (Exception e)
        {
        }
    }

    
    /// <summary>
    /// 用一个技能点
    /// </summary>
    public void OnSpendPoint()
    {
        // Asks the server to activate only the next level. nextLevelInternalId must already be
        // set, by the LVLUP branch of Init.
        List<int> talentList = new List<int>();

        DragonKnightTalentInfo nextLevelTalentInfo = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(nextLevelInternalId);

        talentList.Add(nextLevelTalentInfo.internalId);

        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("talent_list", talentList.ToArray());
        MessageHub.inst.GetPortByAction("DragonKnight:activeTalent").SendRequest(postData, ActiveSkillCallBack, true);

        // The buttons stay disabled until the success callback runs Init again, which re-enables
        // them if points remain.
        addPointBtn.GetComponent<UIButton>().isEnabled = false;
        addMaxPointBtn.GetComponent<UIButton>().isEnabled = false;
        
        ConfigDragonKnightTalent talent = ConfigManager.inst.DB_DragonKnightTalent;

        DragonKnightTalentInfo maxlvlTalentInfo =
                    talent.GetMaxLevelTalentByTalentTreeId(curtalentTreeId);
        // onTalentLvlUpFull is raised right after the request is sent, without waiting for the
        // server reply, when this point reaches max level. Its arguments are the max-level
        // internal id and the tree number.
        if (nextLevelTalentInfo != null && (nextLevelTalentInfo.level == maxlvlTalentInfo.level) && onTalentLvlUpFull != null)
        {
            DragonKnightTalentTreeInfo dktti = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(maxlvlTalentInfo.talentTreeInternalId);
            onTalentLvlUpFull(maxlvlTalentInfo.internalId, dktti.tree);
        }

    }
    /// <summary>
    /// 增加所有技能点
    /// </summary>
    public void OnMaxSpendPoint()
    {
        

        DB.DragonKnightData dragonKnight =
                   DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);

        if(dragonKnight == null)
        {
            return;
        }

        // Builds one id per level to add, until the points run out or max level is reached.
        // Example: 5 points, level 2, max 4 produces the ids for levels 3 and 4.
        long availableTalentPoints = dragonKnight.TalentPoint;

        ConfigDragonKnightTalent talent = ConfigManager.inst.DB_DragonKnightTalent;

        DragonKnightTalentInfo curTalentInfo = talent.GetCurrentLevelTalentByTalentTreeId(curtalentTreeId);
        DragonKnightTalentInfo maxlvlTalentInfo =
                    talent.GetMaxLevelTalentByTalentTreeId(curtalentTreeId);

        int curlevel = 0;
        if (curTalentInfo != null)
        {
            curlevel = talent.GetDragonKnightTalentInfo(curTalentInfo.ID).level;
        }

        int maxLevel = maxlvlTalentInfo.level;

        List<int> talentList = new List<int>();

        DragonKnightTalentInfo tdi = curTalentInfo;

        while (availableTalentPoints > 0 && curlevel != maxLevel)
        {
            nextLevelInternalId = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(maxlvlTalentInfo.talentTreeInternalId).ID +
                                                "_" + (curlevel + 1);
            tdi = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(nextLevelInternalId);
            // If a level in the chain is missing, nothing at all is sent.
            if(tdi == null)
            {
                // exit here
                // cannot find next level 
                return;
            }
            talentList.Add(tdi.internalId);

            --availableTalentPoints;
            ++curlevel;
        }
        
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("talent_list", talentList.ToArray());
        MessageHub.inst.GetPortByAction("DragonKnight:activeTalent").SendRequest(postData, ActiveSkillCallBack, true);

        addPointBtn.GetComponent<UIButton>().isEnabled = false;
        addMaxPointBtn.GetComponent<UIButton>().isEnabled = false;
        
        // tdi holds the last level added, or the current level if the loop never ran.
        if (tdi != null && ((tdi.level == maxlvlTalentInfo.level)) && onTalentLvlUpFull != null)
        {
            DragonKnightTalentTreeInfo dktti = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(maxlvlTalentInfo.talentTreeInternalId);
            onTalentLvlUpFull(maxlvlTalentInfo.internalId, dktti.tree);
        }
    }

    /// <summary>
    /// 对应请求的回调函数
    /// 作用： 加技能点成功之后关闭页面或者更新页面
    /// </summary>
    void ActiveSkillCallBack(bool arg1, object arg2)
    {
        // arg1 is the success flag. On failure nothing happens and the buttons stay disabled.
        if (arg1)
        {
            // Unity's overloaded equality makes a destroyed popup compare equal to null, so a late
            // response does not touch removed widgets.
            if (null == this)
            {
                return;
            }
            ConfigDragonKnightTalent talent = ConfigManager.inst.DB_DragonKnightTalent;

            DragonKnightTalentInfo curTalentInfo = talent.GetCurrentLevelTalentByTalentTreeId(curtalentTreeId);
            DragonKnightTalentInfo maxlvlTalentInfo =
                        talent.GetMaxLevelTalentByTalentTreeId(curtalentTreeId);
            // The popup closes at max level, or if the talent is still not owned. Otherwise it is
            // rebuilt for the new level.
            if ((curTalentInfo != null && curTalentInfo.level == maxlvlTalentInfo.level)
                || curTalentInfo == null)
            {
                UIManager.inst.CloseTopPopup();
            }
            else
            {
                // Reset must run before Init, or the slot clones from the previous Init would
                // remain alongside the new ones.
                Reset();
                Init();
            }

        }
    }
  

    /// <summary>
    /// Listener raised when a spend reaches max level. It receives the max-level internal id and
    /// the tree's tree value.
    /// </summary>
    public System.Action<int, int> onTalentLvlUpFull;

    void Reset()
    {
        foreach (var model in pool)
        {
            // Destroy is deferred until the end of the frame, so detaching first removes the clone
            // from the hierarchy at once.
            model.transform.parent = null;
            UnityEngine.GameObject.Destroy(model);
        }
        pool.Clear();
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Assumes the parameter is a Parameter. Any other type makes the cast yield null, and
        // reading talentTreeId then throws.
        Parameter orgParameter = orgParam as Parameter;

        curtalentTreeId = orgParameter.talentTreeId;
        Init();

    }
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        // Hiding destroys all cloned slots; they are rebuilt the next time the popup is shown.
        Reset();
    }
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }
}
