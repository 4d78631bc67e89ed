/*
 * Popup for one talent tree. OnShow stores the tree id and Init picks a mode (lock, level-up or
 * full) from config and ownership data, fills that part and clones slots into pool. The spend
 * handlers post talent ids to Hero:activeSkill and disable both buttons. On success the callback
 * closes the popup at max level, or else runs Reset and then Init. OnHide also runs Reset.
 */
using UnityEngine;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;


public class TalentEnhanceDlg : UI.Popup
{
    public enum DLGType
    {
        LOCK,
        LVLUP,
        FULLLVL
    }

    #region paramter
    public class Parameter : UI.Popup.PopupParameter
    {
        public int talentTreeId;
    };
    #endregion

    public GameObject lockpart;
    public GameObject lvluppart;
    public GameObject fulllvlpart;

    public UILabel title;
    public UILabel des;

    /// <summary>
    /// Template slot. Init clones it once for this tree, placed at tspos, and once per requirement
    /// in lock mode.
    /// </summary>
    public TalentSlot ts;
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

    /// <summary>
    /// Centre of the requirement row. Those clones are parented to tspivot's parent, not to the
    /// dialog.
    /// </summary>
    public GameObject tspivot;

    public float gapX = 100;

    

    private DLGType curType;
    private int curTalentInternalId;
    /// <summary>
    /// Built as the tree string ID, then "_", then the level, so a tree with ID T at level 2 gives
    /// T_3. Set by Init's level-up branch and by the OnMaxSpendPoint loop, and read by
    /// OnSpendPoint.
    /// </summary>
    private string nextlevelinternalid;

    private int curtalentTreeId;

    /// <summary>
    /// Bar width in pixels that stands for the max-level benefit. Both progress sprites are scaled
    /// against it.
    /// </summary>
    const int processMaxLength = 1265;

    List<GameObject> pool = new List<GameObject>();

    /// <summary>
    /// Receives the max-level talent's internal id and the tree's tree value. It runs right after
    /// the request is sent, before the server replies.
    /// </summary>
    public System.Action<int, int> onTalentLvlUpFull;

    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup();
    }

    /// <summary>
    /// Builds the whole view. Reset must run before any second call, as ActiveSkillCallBack does,
    /// or slot clones pile up.
    /// </summary>
    private void Init()
    {
        ConfigPlayerTalent talentConfig = ConfigManager.inst.DB_PlayerTalent;

        // Locked only when the tree has requirements and none of them is owned. A single owned
        // requirement unlocks it.
        bool showlock = true;
        Requirements requirements = talentConfig.GetRequirementsByTalentTreeId(curtalentTreeId);
        if (requirements.requires.Count == 0)
        {
            showlock = false;
        }

        foreach (KeyValuePair<string, int> kvp in requirements.requires)
        {
            // Requirement keys are talent internal ids stored as strings, and int.Parse throws on
            // a non-numeric key. The int values are not read here.
            PlayerTalentInfo pi = talentConfig.GetPlayerTalentInfo(int.Parse(kvp.Key));

            bool bAvailable = DBManager.inst.DB_Talent.IsTalentOwned(pi.internalId);
            if (bAvailable)
            {
                showlock = false;
            }
        }

        // cur is null when no level of the tree is owned. current then falls back to the max
        // entry, so its internalId and tree id can still be read.
        PlayerTalentInfo cur = talentConfig.GetCurrentLevelTalentByTalentTreeId(curtalentTreeId);
        PlayerTalentInfo current = cur;
        PlayerTalentInfo max = talentConfig.GetMaxLevelTalentByTalentTreeId(curtalentTreeId);
        if (cur == null)
        {
            current = max;
        }

        curTalentInternalId = current.internalId;

        if (showlock)
        {
            curType = DLGType.LOCK;
        }
        else
        {
            // FULLLVL needs an owned level equal to the max. An unlocked tree with nothing owned
            // goes to LVLUP from level 0.
            if (cur != null && cur.level == max.level)
            {
                curType = DLGType.FULLLVL;
            }
            else
            {
                curType = DLGType.LVLUP;
            }
        }

        title.text = max.Title_name;

        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("active_time", max.ActiveTimeInMinutes.ToString());
        para.Add("active_value", max.activeValue);
        para.Add("cd_time", max.CdTimeInHour.ToString());
        if (max.benefit != null && max.benefit.benefits != null && max.benefit.benefits.Count > 0)
        {
            Dictionary<string, float>.ValueCollection.Enumerator enumerator = max.benefit.benefits.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Only the first benefit value is used, as an absolute percent cut to one decimal:
                // 0.1234 gives 123.4, truncated to 123, then shown as "12.3%".
                para.Add("benefit_value_1", string.Format("{0}%", (int)(Mathf.Abs(enumerator.Current) * 1000) / 10.0f));
                break;
            }
        }

        des.text = ScriptLocalization.GetWithPara(max.description, para, true);

        // The tree's own slot copy sits on the dialog at tspos with its colliders off, and joins
        // pool so Reset removes it.
        GameObject slotObject = Utils.DuplicateGOB(ts.gameObject, this.transform);

        TalentSlot slot = slotObject.GetComponent<TalentSlot>();
        slotObject.transform.localPosition = tspos.transform.localPosition;

        slot.talentTreeId = curtalentTreeId;
        slot.ToggleBoxcollider(false);
        slot.hideTitle = true;
        pool.Add(slotObject);

        
        // All parts go inactive first, so a rebuild after a spend shows only the newly chosen
        // part.
        lockpart.SetActive(false);
        lvluppart.SetActive(false);
        fulllvlpart.SetActive(false);

        if (curType == DLGType.LOCK)
        {
            lockpart.SetActive(true);

            Dictionary<string, int> requires = requirements.requires;
            List<Vector3> pos = new List<Vector3>();
            // Fills pos with one position per requirement around tspivot. index walks it in the
            // dictionary's enumeration order.
            Utils.ArrangePosition(tspivot.transform.localPosition, requires.Count, gapX, 0f, ref pos);

            int index = 0;
            foreach (KeyValuePair<string, int> kvp in requires)
            {
                GameObject requireSlotObject = Utils.DuplicateGOB(ts.gameObject, tspivot.transform.parent);
                requireSlotObject.transform.localPosition = pos[index];

                PlayerTalentInfo pi = talentConfig.GetPlayerTalentInfo(int.Parse(kvp.Key));
                TalentSlot requireSlot = requireSlotObject.GetComponent<TalentSlot>();

                requireSlot.talentTreeId = pi.talentTreeInternalId;
                requireSlot.ToggleBoxcollider(false);
                requireSlot.hideTitle = true;
                requireSlot.panel.talentLevel.text = ScriptLocalization.Get("id_lv",true) + pi.level;
                pool.Add(requireSlotObject);
                index++;
            }
        }
        else if (curType == DLGType.LVLUP)
        {
            lvluppart.SetActive(true);

            string lvlstringId = current.ID;

            int talentlevel = 0;
            if (cur != null)
            {
                talentlevel = talentConfig.GetPlayerTalentInfo(lvlstringId).level;
            }

            curLevel.text = ScriptLocalization.Get("id_lv",true) + talentlevel;
            nextLevel.text = ScriptLocalization.Get("id_lv",true) + ((talentlevel+1).ToString());

            string curBenefitValue = "0";
            PropertyDefinition.FormatType type = PropertyDefinition.FormatType.Invalid;

            nextlevelinternalid = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(current.talentTreeInternalId).ID + "_" + (talentlevel + 1).ToString();
            // If a level is owned, the current benefit and its format come from the owned entry.
            // If not, the current value stays "0" and the format comes from the next-level entry.
            if (cur != null)
            {
                string talentTreeStringId = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(cur.talentTreeInternalId).ID;
                curBenefitValue = talentConfig.GetBenefitByStringId(cur.ID);
                type = talentConfig.GetBenefitTypeByStringId(cur.ID);
            }
            else
            {
                type = talentConfig.GetBenefitTypeByStringId(nextlevelinternalid);
            }
                
            // Percent values are stored as fractions, so "0.05" shows as 5%. A format other than
            // Percent or Integer leaves the label text unchanged.
            if (type == PropertyDefinition.FormatType.Percent)
            {
                curBenefit.text = float.Parse(curBenefitValue) * 100 + "%";
            }
            else if (type == PropertyDefinition.FormatType.Integer)
            {
                curBenefit.text = curBenefitValue;
            }

            string incBenefitValue = talentConfig.GetIncreaseBenefitByStringId(nextlevelinternalid);

            if (type == PropertyDefinition.FormatType.Percent)
            {
                incBenefit.text = "+" + float.Parse(incBenefitValue) * 100 + "%";
            }
            else if (type == PropertyDefinition.FormatType.Integer)
            {
                incBenefit.text = "+" + incBenefitValue;
            }
                
                
            string maxBenefitValue = talentConfig.GetBenefitByStringId(max.ID);
            
            // Each bar is a fraction of the max-level benefit times 1265. Current 0.1, increase
            // 0.05 and max 0.5 give widths 253 and 379, since 0.3 × 1265 = 379.5 is truncated.
            curBene.width = (int)((float.Parse(curBenefitValue) / float.Parse(maxBenefitValue)) * processMaxLength);
            incBene.width = (int)(((float.Parse(incBenefitValue) + float.Parse(curBenefitValue)) / float.Parse(maxBenefitValue)) * processMaxLength);

            DB.HeroData playerHero = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
            // Both spend buttons are enabled only while the hero has at least one skill point.
            if (playerHero.skill_points < 1)
            {
                addPointBtn.GetComponent<UIButton>().isEnabled = false;
                addMaxPointBtn.GetComponent<UIButton>().isEnabled = false;
            }
            else
            {
                addPointBtn.GetComponent<UIButton>().isEnabled = true;
                addMaxPointBtn.GetComponent<UIButton>().isEnabled = true;
            }

            // Benefit numbers are shown only when the max entry has type 0.
            if (max.type == 0)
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

            fullLevel.text = ScriptLocalization.Get("id_lv",true) + max.level;

            string maxBenefitValue = talentConfig.GetBenefitByStringId(max.ID);

            PropertyDefinition.FormatType type = talentConfig.GetBenefitTypeByStringId(cur.ID);
            if (type == PropertyDefinition.FormatType.Percent)
            {
                fullBenefit.text = float.Parse(maxBenefitValue) * 100 + "%";
            }
            else if (type == PropertyDefinition.FormatType.Integer)
            {
                fullBenefit.text = maxBenefitValue;
            }

            if (max.type == 0)
            {
                fullBenefit.gameObject.SetActive(true);
            }
            else
            {
                fullBenefit.gameObject.SetActive(false);
            }
        }        
    }

    /// <summary>
    /// Requests exactly the next level, taken from nextlevelinternalid as Init last set it. Both
    /// buttons stay disabled until ActiveSkillCallBack rebuilds the view.
    /// </summary>
    public void OnSpendPoint()
    {
        List<int> skillIds = new List<int>();

        PlayerTalentInfo pi = ConfigManager.inst.DB_PlayerTalent.GetPlayerTalentInfo(nextlevelinternalid);
        skillIds.Add(pi.internalId);

        Hashtable postData = new Hashtable();
        postData.Add("skill_list", skillIds.ToArray());
        MessageHub.inst.GetPortByAction("Hero:activeSkill").SendRequest(postData, ActiveSkillCallBack, true);

        addPointBtn.GetComponent<UIButton>().isEnabled = false;
        addMaxPointBtn.GetComponent<UIButton>().isEnabled = false;

        ConfigPlayerTalent talentConfig = ConfigManager.inst.DB_PlayerTalent;

        PlayerTalentInfo max = talentConfig.GetMaxLevelTalentByTalentTreeId(curtalentTreeId);

        // If that next level is the max, onTalentLvlUpFull fires now, without waiting for the
        // reply.
        if (pi != null && pi.level == max.level)
        {
            if (onTalentLvlUpFull != null)
            {
                TalentTreeInfo treeInfo = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(max.talentTreeInternalId);                
                onTalentLvlUpFull(max.internalId, treeInfo.tree);
            }
        }
    }

    /// <summary>
    /// Spends as many points as fit, adding one talent id per level from the owned level up to the
    /// max or until the points run out. All ids go in one request.
    /// </summary>
    public void OnMaxSpendPoint()
    {
        DB.HeroData playerHero = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (playerHero == null)
        {
            return;
        }

        int skillpoint = playerHero.skill_points;

        ConfigPlayerTalent talentConfig = ConfigManager.inst.DB_PlayerTalent;

        PlayerTalentInfo cur = talentConfig.GetCurrentLevelTalentByTalentTreeId(curtalentTreeId);
        PlayerTalentInfo max = talentConfig.GetMaxLevelTalentByTalentTreeId(curtalentTreeId);

        int curlvl = 0;
        if (cur != null)
        {
            curlvl = talentConfig.GetPlayerTalentInfo(cur.ID).level;
        }

        int maxlvl = max.level;

        List<int> skillIds = new List<int>();
        PlayerTalentInfo pi = cur;

        // With owned level 2, max 5 and 2 points, levels 3 and 4 are sent and pi ends at 4, so no
        // max callback fires. With 0 points an empty list is still sent and pi stays cur.
        for (;skillpoint > 0 && curlvl != maxlvl;skillpoint--, curlvl++)
        {
            nextlevelinternalid = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(max.talentTreeInternalId).ID + "_" + (curlvl + 1).ToString();
            pi = ConfigManager.inst.DB_PlayerTalent.GetPlayerTalentInfo(nextlevelinternalid);
            skillIds.Add(pi.internalId);
        }

        Hashtable postData = new Hashtable();
        postData.Add("skill_list", skillIds.ToArray());
        MessageHub.inst.GetPortByAction("Hero:activeSkill").SendRequest(postData, ActiveSkillCallBack, true);
        addPointBtn.GetComponent<UIButton>().isEnabled = false;
        addMaxPointBtn.GetComponent<UIButton>().isEnabled = false;

        if (pi != null && pi.level == max.level)
        {

            if (onTalentLvlUpFull != null)
            {
                TalentTreeInfo treeInfo = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(max.talentTreeInternalId);
                onTalentLvlUpFull(max.internalId, treeInfo.tree);
            }
        }
    }

    /// <summary>
    /// On success, the popup closes if the owned level is now the max, or else the view is rebuilt.
    /// On failure nothing is rebuilt and both buttons stay disabled.
    /// </summary>
    private void ActiveSkillCallBack(bool ret, object data)
    {
        if (ret)
        {
            ConfigPlayerTalent talentConfig = ConfigManager.inst.DB_PlayerTalent;

            PlayerTalentInfo cur = talentConfig.GetCurrentLevelTalentByTalentTreeId(curtalentTreeId);
            PlayerTalentInfo max = talentConfig.GetMaxLevelTalentByTalentTreeId(curtalentTreeId);

            if (cur != null && cur.level == max.level)
            {
                UIManager.inst.CloseTopPopup();
                return;
            }

            Reset();
            Init();
        }
    }

    /// <summary>
    /// Unity's Destroy only takes effect later in the frame, so each clone is first unparented to
    /// leave the dialog hierarchy at once.
    /// </summary>
    private void Reset()
    {
        foreach (GameObject copy in pool)
        {
            copy.transform.parent = null;
            GameObject.Destroy(copy);
        }

        pool.Clear();
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);        
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // orgParam must be a Parameter. For any other type the as cast gives null, and reading
        // talentTreeId then throws.
        Parameter p = orgParam as Parameter;
        curtalentTreeId = p.talentTreeId;
        Init();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Reset();
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);        
    }
}
