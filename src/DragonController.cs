/*
 * Fronts DragonAPI by filling in the player's uid and city id, and answers skill questions by
 * combining learned-skill records with skill config. The constructor links the API back to this
 * controller, and Init must be called before any request. The group queries look up every learned
 * skill id in a group and compare config levels. IsFull checks the skill bar against the slot
 * count for the dragon's current level.
 */
using UnityEngine;
using System;

public class DragonController
{
    public const string DARK_ICON_PATH = "Texture/Dragon/icon_dragon_power_dark";
    public const string LIGHT_ICON_PATH = "Texture/Dragon/icon_dragon_power_light";

    public DragonController(DragonAPI api)
    {
        API = api;
        api.parent = this;
    }
    public DragonAPI API { get; private set; }

    public void Init()
    {
        API.Initialize();
    }

    public void Dispose()
    {

    }

    public void CollectDragon(long building_id, System.Action<object> callBack = null)
    {
        API.CollectDragon(PlayerData.inst.uid, CityManager.inst.GetCityID(), building_id,callBack);
    }
    public void RenameDragon(string name, System.Action<object> callBack = null)
    {
        API.RenameDragon(PlayerData.inst.uid, name, callBack);
    }
    public void ClaimDragonLevelup(int level)
    {
        API.ClaimLevelUp(PlayerData.inst.uid, level);
    }
    public void UpgradeSkill(int skillID, System.Action<object> callBack = null)
    {
        API.UpgradeSkill(PlayerData.inst.uid, skillID, callBack);
    }

    public void RetSkill(int skillID, Action<object> callBack = null)
    {
        // Passes the skill id straight through as the request id, with no player uid.
        API.RetSkill(skillID, callBack);
    }

    public int GetTopLevelofGroup(int groupID, bool all = false)
    {
        int toplevel = 0;
        var skillIds = DB.DBManager.inst.DB_DragonSkill.GetSkillDataByGroupId(groupID);//目前玩家已经学习了的技能
        if (skillIds == null)
            return 0;
        for (int i = 0; i < skillIds.Count; i++)
        {
            var config = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo((int)skillIds[i]);
            // With all false, learned skills whose config has CanLearn false are ignored.
            if(!all)
            {
                if (!config.CanLearn)
                    continue;
            }
            // Skills with config levels 1, 3 and 2 give 3. A group with no counted skills gives 0.
            if (config.level > toplevel)
            {
                toplevel = config.level;
            }
        }
        return toplevel;
    }

    public ConfigDragonSkillMainInfo GetLearnedTopLevelSkillOfGroup(int groupID)
    {
        int toplevel = 0;
        ConfigDragonSkillMainInfo info = null;
        var skillIds = DB.DBManager.inst.DB_DragonSkill.GetSkillDataByGroupId(groupID);//目前玩家已经学习了的技能
        if (skillIds != null)
        {
            for (int i = 0; i < skillIds.Count; i++)
            {
                var config = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo((int)skillIds[i]);
                // The strict greater-than keeps the first of two equal levels. The result is null
                // if nothing is learned or no level is above 0.
                if (config.level > toplevel)
                {
                    toplevel = config.level;
                    info = config;
                }
            }
        }
        return info;
    }

    public int GetTotalLevelofGroup(int groupID)
    {
        // The total is the number of config entries in the group, not the highest level number.
        return ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfosofGroup(groupID).Count;
    }

    public bool IsFull(string usability)
    {
        var info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(PlayerData.inst.dragonData.Level);
        int slotCount = info.skill_slot;
        // With 3 slots, the bar [5,0,7] gives false at index 1 and [5,6] gives false at index 2.
        // [5,6,7,8] gives true because entries past the slot count are ignored, and 0 slots gives
        // true.
        var skillIds = PlayerData.inst.dragonData.Skills.GetSkillBar(usability);
        if (skillIds == null)
            return false;
        for (int i = 0; i < slotCount; i++)
        {
            if (i < skillIds.Count)
            {
                var slotid = skillIds[i];
                if (slotid == 0)
                    return false;
            }
            else
                return false;
        }
        return true;
    }
}
