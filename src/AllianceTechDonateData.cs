/*
 * Decodes the donation options for one alliance tech from server data.
 * AllianceTechDonateData.Decode takes an array of hashtables and gives each of the first
 * MAX_DONATE_COL entries to a slot struct. Each slot reads its resource type, required amount and
 * rewards by key. A slot whose array position is past the end, or does not hold a Hashtable, is
 * cleared instead of decoded.
 */
using System.Collections;
using System.Collections.Generic;



public class AllianceTechDonateData
{
    public class AllianceTechDonateStruct
    {
        public struct Param
        {
            public const string TYPE = "type";
            public const string VALUE = "value";
            public const string reward_donation = "reward_donation";
            public const string reward_alliance_exp = "reward_alliance_exp";
            public const string reward_honor = "reward_honor";
            public const string reward_fund = "reward_fund";
        }

        public string type;
        public long count;

        public long rewardDonation;
        public long rewardHonor;
        public long rewardFund;
        public long rewardXp;

        /// <summary>
        /// Clear resets only type and count; the reward fields keep their last values. An empty
        /// type is what the donate item treats as a closed column.
        /// </summary>
        public void Clear()
        {
            type = string.Empty;
            count = 0;
        }

        public void Decode(object orgData)
        {
            Hashtable hashtable;
            DB.DatabaseTools.CheckAndParseOrgData(orgData, out hashtable);
            DB.DatabaseTools.UpdateData(hashtable, Param.TYPE, ref type);
            DB.DatabaseTools.UpdateData(hashtable, Param.VALUE, ref count);
            DB.DatabaseTools.UpdateData(hashtable, Param.reward_donation, ref rewardDonation);
            // The server's reward_alliance_exp key fills rewardXp.
            DB.DatabaseTools.UpdateData(hashtable, Param.reward_alliance_exp, ref rewardXp);
            DB.DatabaseTools.UpdateData(hashtable, Param.reward_honor, ref rewardHonor);
            DB.DatabaseTools.UpdateData(hashtable, Param.reward_fund, ref rewardFund);
        }
    }

    public int allianceTechId;
    public List<AllianceTechDonateStruct> datas;

    public const int MAX_DONATE_COL = 3;

    public void Decode(int inAllianceTechId, object orgData)
    {
        allianceTechId = inAllianceTechId;
        ArrayList hashTableArray;
        DB.DatabaseTools.CheckAndParseOrgData(orgData, out hashTableArray);
        // The list is built once with exactly MAX_DONATE_COL entries and reused on later decodes,
        // so datas[i] below always stays in range.
        if (datas == null)
        {
            datas = new List<AllianceTechDonateStruct>(MAX_DONATE_COL);
            for (int i = 0; i < MAX_DONATE_COL; i++)
            {
                datas.Add(new AllianceTechDonateStruct());
            }
        }
        for (int i = 0; i < MAX_DONATE_COL; i++)
        {
            // Example: a two-element array decodes slots 0 and 1 and clears slot 2.
            if (i < hashTableArray.Count && hashTableArray[i] is Hashtable)
            {
                datas[i].Decode(hashTableArray[i]);
            }
            else
            {
                datas[i].Clear();
            }
        }
    }
}
