using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// One entry of the temple magic history ("magic_history" of AllianceTemple:loadHistory): an
/// alliance cast a temple skill on a target. It counts as the ally's when the player's alliance
/// cast it.
/// </summary>
public class AllianceMagicHistoryData : IHistoryData
{
    public static class Params
    {
        public const string CTIME = "ctime";
        public const string ALLIANCE_ID = "alliance_id";
        public const string ACRONYM = "acronym";
        public const string CONFIG_ID = "config_id";
        public const string TARGET_NAME = "target_name";
    }

    private int _time;

    private string _content = string.Empty;

    public int StartTime
    {
        get { return _time; }
    }

    public string Content
    {
        get { return _content; }
        set { _content = value; }
    }

    public bool IsAlly { get; set; }

    /// <summary>
    /// False for a row without its time or skill.
    /// </summary>
    public bool Decode(Hashtable data)
    {
        if (data == null)
            return false;
        long allianceId = 0;
        string acronym = string.Empty;
        int configId = 0;
        string targetName = string.Empty;
        if (!DatabaseTools.UpdateData(data, Params.CTIME, ref _time) || !DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref configId))
            return false;
        DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
        DatabaseTools.UpdateData(data, Params.ACRONYM, ref acronym);
        DatabaseTools.UpdateData(data, Params.TARGET_NAME, ref targetName);
        IsAlly = allianceId != 0 && allianceId == PlayerData.inst.allianceId;
        TempleSkillInfo skill = ConfigManager.inst.DB_TempleSkill.GetById(configId);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("0", acronym);
        param.Add("1", skill == null ? string.Empty : skill.Name);
        param.Add("2", targetName);
        _content = I2.Loc.ScriptLocalization.GetWithPara("alliance_temple_magic_history_description", param, true);
        return true;
    }
}
