/*
 * Shows one dragon skill category (attack, defense, gather or monster) as a row of skill items.
 * Refresh creates the items from the prefab if none are assigned and reads the skill ids the
 * dragon has set for this category. It fills each item as a set skill, as an empty but unlocked
 * slot, or as a locked slot labeled with the dragon level that unlocks it. That level is found by
 * walking the dragon config list sorted by level. ConfigSkill opens the config dialog on the tab
 * for this category, and Clear releases the loaded textures.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

public class DragonSkillContainer : MonoBehaviour
{

    public enum SkillType
    {
        Attack = 0,
        Defense = 1,
        Gather = 2,
        Monster = 3
    }


    public UILabel title;
    public UITexture typeIcon;
    public DragonSkillItem[] skills;
    public SkillType type;
    public UITable table;
    public DragonSkillItem SkillItemPrefab;

    /// <summary>
    /// Number of item slots created when none are assigned in the inspector.
    /// </summary>
    private int MaxCount = 8;
    private void Start()
    {

    }

    private void Init()
    {
        // Items assigned in the inspector are kept. Only a missing or empty array is filled, with
        // MaxCount new children of the table.
        if (skills == null || skills.Length == 0)
        {
            skills = new DragonSkillItem[MaxCount];
            for (int i = 0; i < MaxCount; i++)
            {
                GameObject go = NGUITools.AddChild(table.gameObject,SkillItemPrefab.gameObject);
                NGUITools.SetActive(go, true);
                DragonSkillItem skillItem = go.GetComponent<DragonSkillItem>();
                skills[i] = skillItem;
            }
        }
    }
    public void ConfigSkill()
    {
        DragonSkillConfigDialog.Parameter param = new DragonSkillConfigDialog.Parameter ();
        // The tab index follows the enum order: Attack 0, Defense 1, Gather 2, Monster 3. This
        // matches the dialog's usability order.
        param.tabIndex = GetIndex();
        UIManager.inst.OpenDlg ("Dragon/DragonSkillConfigDialog", param, true, true, true);
    }

    public void Clear()
    {
        BuilderFactory.Instance.Release(typeIcon);
        for (int i = 0; i < skills.Length; i++)
        {
            DragonSkillItem item = skills[i];
            item.Clear();
        }
    }

    public void Refresh()
    {
        Init();

        List<int> skillData = GetSkillData();

        title.text = GetTitle();
        string imagPath = GetTypeIconPath();
        BuilderFactory.Instance.HandyBuild(typeIcon, imagPath, null);
        List<DragonInfo> list = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoList();
        // Sorted by ascending level so that the search below finds the lowest level that adds a
        // slot.
        list.Sort(CompareDragon);
        DragonInfo cur = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        int slotCount = cur.skill_slot;
        // Position of the current level's entry in the sorted list. Only the entries after it are
        // searched for slot unlocks.
        int index = list.IndexOf(cur);
        int learned = 0;
        for (int i = 0; i < skills.Length; i++)
        {
            DragonSkillItem item = skills[i];
            // A positive id means a skill is set in that slot. An id of 0, or a slot past the end
            // of the list, falls through to the empty or locked case.
            if (i < skillData.Count && skillData[i] > 0)
            {
                item.SetData(skillData[i]);
            }
            else if (slotCount > i)
            {
                item.Empty(GetSkillTypeName());
            }
            else
            {
                // lvReq stays 0 if no higher level adds a slot, and then the lock shows no
                // requirement text.
                int lvReq = 0;
                for (int j = index + 1; j < list.Count; j++)
                {
                    DragonInfo info = list[j];
                    if (info.skill_slot > slotCount )
                    {
                      lvReq = info.level;
                      break;
                    }
                }
                item.Lock(lvReq);
                // Raising slotCount makes each further locked slot look for the next level with
                // more slots. Example: with 3 unlocked slots, and levels 10 and 20 giving 4 and 5
                // slots, item 3 shows level 10 and item 4 shows level 20.
                slotCount++;
            }
        }
    }

    private string GetTypeIconPath()
    {
        string str = "Texture/Dragon/";
        switch (type)
        {
            case SkillType.Attack:
                str += "icon_dragon_skill_attack";
                break;
            case SkillType.Defense:
                str += "icon_dragon_skill_defense";
                break;
            case SkillType.Gather:
                str += "icon_dragon_skill_gather";
                break;
            case SkillType.Monster:
                str += "icon_dragon_skill_monster";
                break;
        }
        return str;
    }
    private string GetTitle ()
    {
        string name = string.Empty;
        switch (type)
        {
            case SkillType.Attack:
                name = "dragon_skill_attack_title";
                break;
            case SkillType.Defense:
                name = "dragon_skill_defense_title";
                break;
            case SkillType.Gather:
                name = "dragon_skill_gather_title";
                break;
            case SkillType.Monster:
                name = "dragon_skill_monster_title";
                break;
        }
        return I2.Loc.ScriptLocalization.Get(name);
    }

	private int GetIndex()
	{
        int index = 0;
		switch (type)
		{
		    case SkillType.Defense:
			    index = 1;
			    break;
		    case SkillType.Gather:
			    index = 2;
			    break;
            case SkillType.Monster:
                index = 3;
                break;
        }
        return index;
	}

    /// <summary>
    /// Returns this category's usability key. The same key names the list in the dragon's skill
    /// data and picks the icon in DragonSkillItem.Empty.
    /// </summary>
    private string GetSkillTypeName()
    {
        string downgarde = string.Empty;
        switch (type)
        {
            case SkillType.Attack:
                downgarde = "attack";
                break;
            case SkillType.Defense:
                downgarde = "defend";
                break;
            case SkillType.Gather:
                downgarde = "gather";
                break;
            case SkillType.Monster:
                downgarde = "attack_monster";
                break;
        }
        return downgarde;
    }

    private int CompareDragon(DragonInfo a, DragonInfo b)
    {
        return a.level.CompareTo(b.level);
    }

    /// <summary>
    /// Returns the category's list from the skill data when it exists, otherwise an empty list, in
    /// which case every slot shows as empty or locked.
    /// </summary>
    private List<int> GetSkillData()
    {
        DragonData.DragonSkillInfo info = PlayerData.inst.dragonData.Skills;
        string downgarde = GetSkillTypeName();
        List<int> list = new List<int>();
        if(info.datas.Count >0 && info.datas.ContainsKey(downgarde))
        {
            list = info.datas[downgarde];
        }
        return list;
    }
}
