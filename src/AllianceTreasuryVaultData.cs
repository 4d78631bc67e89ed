/*
 * Models one sent alliance chest, decoded from a server Hashtable, together with the members who
 * claimed gold from it. Decode copies the scalar fields, rebuilds allClaimedInfo and, for a
 * finished chest, flags the largest claim as luckiest. ShowOrder and CompareTo give the sort order
 * for the chest list. Chests the current player can still claim come first, then ones they already
 * claimed, then the rest. Alliance chests precede other types, and older chests come first within
 * a group.
 */
using DB;
using System.Collections;
using System.Collections.Generic;

public class AllianceTreasuryVaultData : System.IComparable<AllianceTreasuryVaultData>
{
    public const string STATUS_NONE = "none";
    public const string STATUS_CLAIMED = "claimed";
    public const string STATUS_DONE = "done";
    public const string STATUS_EXPIRED = "expired";


    public long allianceId;
    public long id;
    public long senderUid;
    public string senderName = string.Empty;
    public string type;
    public int infoHidden;
    public int configId;
    public int personalConfigId;
    public int cTime;
    public string status;
    public int expireTime;
    public int totalClaimed;
    public string senderIcon;
    public int senderPortrait;


    public List<ClaimedInfo> allClaimedInfo = new List<ClaimedInfo>();

    /// <summary>
    /// Sum of gold across the decoded claim entries; 0 when nobody has claimed.
    /// </summary>
    public int AlreadySendGold
    {
        get
        {
            int totalGold = 0;
            foreach(var info in allClaimedInfo)
            {
                totalGold += info.gold;
            }
            return totalGold;
        }
    }

    public bool HaveClaimed(long uid)
    {
        foreach(var info in allClaimedInfo)
        {
            if(info.uid == uid)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Depends on the current player's uid, so the same chest can sort differently for different
    /// players. Status "none", unclaimed, type "alliance" gives 101. Status "none", claimed,
    /// another type gives 202. Any other status gives 301 or 302.
    /// </summary>
    public int ShowOrder
    {
        get
        {
            int order = 0;
            bool haveClaimed = HaveClaimed(PlayerData.inst.uid);
            if (status == STATUS_NONE && !haveClaimed)
            {
                order = 1;
            }
            else if (status == STATUS_NONE && haveClaimed)
            {
                order = 2;
            }
            else
            {
                order = 3;
            }

            int typeOrder = 0;
            if(type == "alliance")
            {
                typeOrder = 1;
            }
            else
            {
                typeOrder = 2;
            }
            return order*100 + typeOrder;
        }
    }

    /// <summary>
    /// Sorts by ascending ShowOrder and breaks ties by ascending cTime, so older chests come first
    /// within a group.
    /// </summary>
    public int CompareTo(AllianceTreasuryVaultData other)
    {
        if(ShowOrder == other.ShowOrder)
        {
            return cTime.CompareTo(other.cTime);
        }
        return ShowOrder.CompareTo(other.ShowOrder);
    }

    public void Decode(Hashtable hashtable)
    {
        DatabaseTools.UpdateData(hashtable, "alliance_id", ref allianceId);
        DatabaseTools.UpdateData(hashtable, "id", ref id);
        DatabaseTools.UpdateData(hashtable, "sender_uid", ref senderUid);
        DatabaseTools.UpdateData(hashtable, "sender_uname", ref senderName);
        DatabaseTools.UpdateData(hashtable, "type", ref type);
        DatabaseTools.UpdateData(hashtable, "info_hidden", ref infoHidden);
        DatabaseTools.UpdateData(hashtable, "config_id", ref configId);
        DatabaseTools.UpdateData(hashtable, "status", ref status);
        DatabaseTools.UpdateData(hashtable, "expire_time", ref expireTime);
        DatabaseTools.UpdateData(hashtable, "total_claimed", ref totalClaimed);
        DatabaseTools.UpdateData(hashtable, "sender_icon", ref senderIcon);
        DatabaseTools.UpdateData(hashtable, "sender_portrait", ref senderPortrait);
        DatabaseTools.UpdateData(hashtable, "personal_config_id", ref personalConfigId);
        DatabaseTools.UpdateData(hashtable, "ctime", ref cTime);

        // The claim list is always emptied, so a payload without "claimed_info" leaves the chest
        // with no claims.
        allClaimedInfo.Clear();
        if (hashtable.ContainsKey("claimed_info"))
        {
            ArrayList arrayList = hashtable["claimed_info"] as ArrayList;
            if (arrayList != null)
            {
                foreach (var data in arrayList)
                {
                    Hashtable hash = data as Hashtable;
                    if(hash != null)
                    {
                        ClaimedInfo claimedInfo = new ClaimedInfo();
                        DatabaseTools.UpdateData(hash, "uid", ref claimedInfo.uid);
                        DatabaseTools.UpdateData(hash, "uname", ref claimedInfo.userName);
                        DatabaseTools.UpdateData(hash, "gold", ref claimedInfo.gold);
                        claimedInfo.isLuckiest = false;
                        allClaimedInfo.Add(claimedInfo);
                    }
                }
            }

            // Only a chest with status "done" gets a luckiest entry, and the first strictly
            // highest gold wins: with golds {50, 80, 80}, index 1 is flagged. An empty list is
            // skipped by the index check. If every gold is 0 or less, the first entry is flagged.
            if(status == AllianceTreasuryVaultData.STATUS_DONE)
            {
                int gold = 0;
                int index = 0;
                for(int i = 0; i < allClaimedInfo.Count; i++)
                {
                    if(allClaimedInfo[i].gold > gold)
                    {
                        gold = allClaimedInfo[i].gold;
                        index = i;
                    }
                }

                if(index < allClaimedInfo.Count)
                {
                    allClaimedInfo[index].isLuckiest = true;
                }
            }

        }
    }






    /// <summary>
    /// One member's claim on a chest. isLuckiest is only ever set by Decode.
    /// </summary>
    public class ClaimedInfo
    {
        public long uid;
        public string userName;
        public int gold;
        public bool isLuckiest;
    }
}
