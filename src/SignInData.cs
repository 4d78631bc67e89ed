/*
 * One sign-in row with four reward drop group ids. GetRewardList expands them through the drop
 * table into one combined list.
 */
using System.Collections.Generic;

public class SignInData
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "times")]
    public int Times;
    [Config(Name = "reward_id_1")]
    public int RewardID1;
    [Config(Name = "reward_id_2")]
    public int RewardID2;
    [Config(Name = "reward_id_3")]
    public int RewardID3;
    [Config(Name = "reward_id_4")]
    public int RewardID4;
    [Config(Name = "image")]
    public string ImageIcon;


    /// <summary>
    /// Maps slot index 0 to 3 onto RewardID1 to RewardID4; any other index gives 0.
    /// </summary>
    private int GetRewarId(int index)
    {
        switch (index)
        {
            case 0:
                return RewardID1;
            case 1:
                return RewardID2;
            case 2:
                return RewardID3;
            case 3:
                return RewardID4;
            default:
                return 0;
        }
    }

    // 获取签到奖励，总的个数
    private int GetRewardCount()
    {
        return 4;
    }

    /// <summary>
    /// Loops over the GetRewardCount slots and appends each slot's drop rows in slot order. Every
    /// slot is looked up with its id, whatever that id is.
    /// </summary>
    public List<DropMainData> GetRewardList()
    {
        List<DropMainData> list = new List<DropMainData>();
        for (int i = 0; i < GetRewardCount(); ++i)
        {
            List<DropMainData> datas = ConfigManager.inst.DB_DropMain.GetDropMainDataListByDropGroupId(GetRewarId(i));
            list.AddRange(datas);
        }

        return list;
    }
}
