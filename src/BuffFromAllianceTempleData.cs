/*
 * Buff data for an alliance temple skill, with Data holding the skill config id as an int. Refresh
 * fills the name and description from the skill type. Running state, remaining time and progress
 * come from the alliance magic record returned by GetMagice, which accepts only records of the
 * player's own alliance. Clicks are accepted only when the player's alliance temple exists and is
 * complete.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

public class BuffFromAllianceTempleData : BuffUIData
{
    public BuffFromAllianceTempleData()
    {

    }

    static Dictionary<string, int> skillTypeIndex;

    public override void Refresh()
    {

        int id = (int)Data;
        var info = ConfigManager.inst.DB_TempleSkill.GetById(id);
        // Skill types not listed here leave Name and Desc unchanged; the icon path is set for
        // every type.
        switch (info.Type)
        {
            case "heal_speed":
                Name = I2.Loc.ScriptLocalization.Get("boost_type_spell_heal", true);
                Desc = I2.Loc.ScriptLocalization.Get("boost_type_spell_heal_description", true);

                break;
            case "research_speed":
                Name = I2.Loc.ScriptLocalization.Get("boost_type_spell_research", true);
                Desc = I2.Loc.ScriptLocalization.Get("boost_type_spell_research_description", true);

                break;
            case "building_speed":

                Name = I2.Loc.ScriptLocalization.Get("boost_type_spell_build", true);
                Desc = I2.Loc.ScriptLocalization.Get("boost_type_spell_build_description", true);

                break;
            case "gather_speed":

                Name = I2.Loc.ScriptLocalization.Get("boost_type_spell_gather", true);
                Desc = I2.Loc.ScriptLocalization.Get("boost_type_spell_gather_description", true);

                break;
            default:

                break;
        }

        IconPath = info.IconPath;
    }

    public override bool ListenerClick()
    {

        // Only a negative alliance id fails here; a missing or unfinished temple fails below.
        if (PlayerData.inst.allianceId < 0)
        {
            return false;
        }

        var temple = DBManager.inst.DB_AllianceTemple.GetMyAllianceTempleData();

        if (temple == null || !temple.IsComplete)
        {
            return false;
        }

        return true;

    }

    public override int RemainTime()
    {
        if (!IsRunning())
        {
            return 0;
        }

        int id = (int)Data;
        AllianceMagicData temp = GetMagice();
        int temi = (int)temp.TimerEnd;
        // Remaining seconds are the magic's end timestamp minus the current server time.
        int time = temi - NetServerTime.inst.ServerTimestamp;

        

        return time;
    }

    public override bool IsRunning()
    {
        return GetMagice() != null;
    }

    AllianceMagicData GetMagice()
    {
        int id = (int)Data;

        // Looks up the record by skill config id first, then falls back to any magic of the same
        // skill type.
        AllianceMagicData temp = DB.DBManager.inst.DB_AllianceMagic.GetBySkillConfigId(id);

        if (temp == null)
        {

            var skillInfo = ConfigManager.inst.DB_TempleSkill.GetById(id);

            temp = DB.DBManager.inst.DB_AllianceMagic.GetBySkillType(skillInfo.Type);
        }

        // A record belonging to another alliance counts as not running.
        if (temp != null && temp.AllianceId != PlayerData.inst.allianceId)
        {
            return null;
        }

        return temp;
    }

    public override float GetProgressValue()
    {

        if (!IsRunning())
        {
            return 0;
        }

        

        int id = (int)Data;
        AllianceMagicData temp = GetMagice();
        var skillInfo = ConfigManager.inst.DB_TempleSkill.GetById(id);

        // Remaining seconds divided by the skill's DonationTime; for example, 1800 seconds left
        // against a DonationTime of 3600 gives 0.5.
        float value = (float)((int)temp.TimerEnd - NetServerTime.inst.ServerTimestamp) / (float)skillInfo.DonationTime;

        return value;
    }

}
