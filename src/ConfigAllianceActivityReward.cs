using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance activity step reward table: for each round (sub-event) and alliance level, three
/// score steps with their rewards. The alliance twin of ConfigActivityReward.
/// </summary>
public class ConfigAllianceActivityReward
{
    private Dictionary<int, AllianceActivityReward> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AllianceActivityReward>(res as Hashtable, out datas);
    }

    /// <summary>
    /// The row of the round whose internal id is id (a row of DB_AllianceActivityMainSub) for the
    /// alliance level, or null.
    /// </summary>
    public AllianceActivityReward GetCurrentStepReward(int id, int allianceLevel)
    {
        AllianceActivitySubInfo subInfo = ConfigManager.inst.DB_AllianceActivityMainSub.GetData(id);
        if (subInfo == null || datas == null)
            return null;
        foreach (AllianceActivityReward reward in datas.Values)
        {
            if (reward.ActivityMainSubInfo_ID == subInfo.internalId && reward.AllianceLev == allianceLevel)
                return reward;
        }
        return null;
    }
}
