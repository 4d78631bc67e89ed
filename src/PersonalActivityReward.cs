using System.Collections.Generic;
using UnityEngine;

public class PersonalActivityReward
{
    public int internalId;

    [ConfigAttribute(Name = "id")]
    public string ID; //(null, string, True, True, True)
	[ConfigAttribute(Name = "stronghold_level")]
    public int    StrongholdLevel; //碉堡等级(int, int, , True, True)
	/// <summary>
	/// The sheet stores this as 0/1, which the bool mapping relies on.
	/// </summary>
	[ConfigAttribute(Name = "is_open")]
    public bool    IsOpen; //开关(int, bool, True, True, True)
	[ConfigAttribute(Name = "score")]
    public int    Score; //积分(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_id_1")]
    public int    ItemRewardID_1; //ID(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_value_1")]
    public int    ItemRewardValue_1; //Value(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_id_2")]
    public int    ItemRewardID_2; //ID(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_value_2")]
    public int    ItemRewardValue_2; //Value(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_id_3")]
    public int    ItemRewardID_3; //ID(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_value_3")]
    public int    ItemRewardValue_3; //Value(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_id_4")]
    public int    ItemRewardID_4; //ID(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_value_4")]
    public int    ItemRewardValue_4; //Value(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_id_5")]
    public int    ItemRewardID_5; //ID(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_value_5")]
    public int    ItemRewardValue_5; //Value(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_id_6")]
    public int    ItemRewardID_6; //ID(int, int, True, True, True)
	[ConfigAttribute(Name = "reward_value_6")]
    public int    ItemRewardValue_6; //Value(int, int, True, True, True)

    public string Description
    {
        get
        {
            // Placeholder "0" receives the stronghold level and "1" receives the score in the
            // localized text.
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("0", StrongholdLevel.ToString());
            param.Add("1", Score.ToString());

            return I2.Loc.ScriptLocalization.GetWithPara("event_solo_event_description", param, true);
        }
    }
}
