/*
 * Draws one skill slot on the dragon skill screen in one of several states. A slot can show a set
 * skill with its level, icon, artifact extra level and star level, an empty slot with the category
 * icon, or a locked slot with an optional required dragon level. MarkMask can also dim a slot.
 * SetData, Empty and Lock each start with NormalHide, which hides every part and resets skill_id
 * to 0. DisplayUpgrade, Reresh, IsForgoten and the click handler all read skill_id. Clicking a
 * slot that holds a skill opens the upgrade popup for its group.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
public class DragonSkillItem : MonoBehaviour {

    private const string IMAGE_PATH = "Texture/Dragon/";

    public UISprite bg;
    public GameObject lockContent;
    public GameObject newskillLockGo;
    public GameObject skillContent;
    public GameObject levContent;
    public GameObject stateContent;
    public GameObject maskContent;
    public UILabel requireLabel;
    public UISprite upgradeArrow;
    public UITexture emptyIcon;
    public UITexture dragonKillIcon;
    public UILabel skillLev;    
    public UILabel skillLevState;

    public GameObject rootStarLevel;
    public UILabel labelStarLevel;

    /// <summary>
    /// 0 means the slot holds no skill. Only SetData and Reresh set it, and NormalHide clears it.
    /// </summary>
    private long skill_id;
    /// <summary>
    /// When true, the state area stays visible, and a set skill at level 0 is labeled Forgoten.
    /// </summary>
    public bool showState;

    public UILabel extraLevel;

    /// <summary>
    /// Updates a shown skill's level when a new id from the same group arrives. The extra level is
    /// refreshed on every call. An empty slot takes the full SetData path, while the same id or an
    /// id from another group leaves the level unchanged.
    /// </summary>
    public void Reresh(int skill_id)
    {
        var skill = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skill_id);
        var group = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(skill.group_id);
        int extraLev = DBManager.inst.DB_Artifact.GetExtarLevel(PlayerData.inst.uid, group.internalId);

        if (extraLev > 0)
        {
            extraLevel.text = "+" + extraLev;
        }
        else
        {
            extraLevel.text = string.Empty;
        }

        if (this.skill_id == 0)
        {
            SetData (skill_id);
            return ;
        }
        
        if (skill_id == this.skill_id)
        {
            return ;
        }
        
        // SetData sets GroupId, and a different group means this slot shows some other skill.
        if (GroupId != group.internalId)
        {
            return ;   
        }
        
        this.skill_id = skill_id;
        skillLev.text = skill.level.ToString();
     
    }

    public int GroupId
    {
        get;
        set;
    }

    public void SetData(int skill_id)
    {
        // Clear releases the textures and restores full alpha, and NormalHide then hides every
        // part. An id of 0 or less therefore leaves a blank slot.
        Clear ();
        NormalHide ();
        if (skill_id <= 0)
        {
            return;
        }
        this.skill_id = skill_id;
        ConfigDragonSkillMainInfo mainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skill_id);
        ConfigDragonSkillGroupInfo dragonGroupInfo = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(mainInfo.group_id);
        skillLev.text = mainInfo.level.ToString();
        GroupId = mainInfo.group_id;
        // The state label is written only when showState is on and the skill is set. Level 0 shows
        // Forgoten; any other level clears the label.
        if (showState && this.IsForgoten())
        {
            if (mainInfo.level == 0)
            {
                skillLevState.text = "Forgoten";
            }
            else
            {
                skillLevState.text = string.Empty;
            }
        }
        SetChildVisable(skillContent, true);
        SetChildVisable(levContent, true);
        BuilderFactory.Instance.HandyBuild(dragonKillIcon, dragonGroupInfo.IconPath, null);

        int extraLev = DBManager.inst.DB_Artifact.GetExtarLevel(PlayerData.inst.uid, dragonGroupInfo.internalId);

        if(extraLev > 0)
        {
            extraLevel.text = "+" + extraLev;
        }
        else
        {
            extraLevel.text = string.Empty;
        }

        if (PlayerData.inst.dragonData != null)
        {
            int starLevel = PlayerData.inst.dragonData.GetSkillGroupStarLevelBySkillId(skill_id);
            // rootStarLevel is optional, and Unity's implicit bool check skips slots that lack
            // one.
            if (starLevel > 0 && rootStarLevel)
            {
                SetChildVisable(rootStarLevel, true);
                labelStarLevel.text = starLevel.ToString();
            }
        }
    }

    private bool IsForgoten()
    {
        // Checks the dragon's skill setup by id alone, with no usability given.
        return PlayerData.inst.dragonData != null && PlayerData.inst.dragonData.Skills.IsSetupSkill((int)this.skill_id);
    }

    
    public void Clear()
    {

        BuilderFactory.Instance.Release(dragonKillIcon);
        BuilderFactory.Instance.Release(emptyIcon);
        // Undoes the dimming that MarkMask applies.
        UIWidget widget = this.gameObject.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = 1f;
        }
        
    }
    


    public void DisplayUpgrade()
    {

        // The arrow appears only on a slot that holds a skill, so call this after SetData.
        if (skill_id > 0)
        {
            SetChildVisable(upgradeArrow, true);
        }

    }

    public void ShowLock(bool show)
    {
        NGUITools.SetActive(newskillLockGo, show);
        NGUITools.SetActive(levContent, !show);
    }

    public void Empty(string type)
    {
        NormalHide();
        string iconPath = IMAGE_PATH;
        switch (type)
        {
            case "attack":
                iconPath += "icon_dragon_skill_attack";
                break;
            case "defend":
                iconPath += "icon_dragon_skill_defense";
                break;
            case "gather":
                iconPath += "icon_dragon_skill_gather";
                break;
            case "attack_monster":
                iconPath += "icon_dragon_skill_monster";
                break;
        }


        SetChildVisable(emptyIcon, true);
        BuilderFactory.Instance.HandyBuild(emptyIcon, iconPath , null);
    }

    public void MarkMask()
    {
        UIWidget widget = this.gameObject.GetComponent<UIWidget>();
         if (widget != null)
         {
             // Dims the whole slot to 30% opacity and hides its level.
             widget.alpha = 0.3f;
         }
         SetChildVisable(levContent, false);
    }


    public void Lock( int reqLev = 0 )
    {
        NormalHide ();
        // Example: reqLev 15 shows the localized dragon_skill_require text with num 15, while 0
        // hides the label.
        SetChildVisable(requireLabel, (reqLev > 0));
        if( (requireLabel != null) )
        {
            if(reqLev > 0)
            {
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("num", reqLev.ToString());
                requireLabel.text = I2.Loc.ScriptLocalization.GetWithPara("dragon_skill_require", para);
            }
            else
            {
                requireLabel.text = string.Empty;
            }
        }
        SetChildVisable(lockContent, true);
    }

    private void NormalHide()
    {
        SetChildVisable(emptyIcon, false);
        SetChildVisable(upgradeArrow, false);
        SetChildVisable(levContent, false);
        SetChildVisable(skillContent, false);
        SetChildVisable(levContent, false);
        SetChildVisable(stateContent, showState);
        SetChildVisable(maskContent, false);
        SetChildVisable(requireLabel, false);
        SetChildVisable(lockContent, false);
        SetChildVisable(newskillLockGo, false);
        // SetData, Empty and Lock all pass through here, so skill_id stays 0 unless SetData or
        // Reresh sets it afterwards.
        this.skill_id = 0;
        if (rootStarLevel)
        {
            SetChildVisable(rootStarLevel, false);
        }
    }

    /// <summary>
    /// These helpers skip null widgets, so a prefab may leave out any of these parts.
    /// </summary>
    private void SetChildVisable(UIWidget widget, bool visiable = false)
    {
        if (widget != null)
        {
           SetChildVisable(widget.gameObject, visiable);
        }
    }

    private void SetChildVisable(GameObject widget, bool visiable = false)
    {
        if (widget != null)
        {
            NGUITools.SetActive(widget, visiable);
        }
    }

    public void OnDragonSkillClick()
    {
        if (this.skill_id > 0)
        {
            // The upgrade popup is opened by group, not by the exact skill level.
            var mainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo((int)this.skill_id);
            DragonSkillUpgradePopup.Parameter parameter = new DragonSkillUpgradePopup.Parameter();
            parameter.dragonSkillGroupID = mainInfo.group_id;
            UIManager.inst.OpenPopup("Dragon/DragonSkillUpgradePopup", parameter);
        }
    }
}
