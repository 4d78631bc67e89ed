/*
 * Holds one alliance chest history record and fills its fields from a hashtable through
 * DatabaseTools.UpdateData, using the keys config_id, sender_uid, sender_uname and gold.
 */
using System.Collections;
using UnityEngine;
using DB;

public class AllianceChestHistoryData
{
    public int configId;
    public string senderName = string.Empty;
    public long senderUid;
    public int gold;

    public void Decode(Hashtable hashtable)
    {
        DatabaseTools.UpdateData(hashtable, "config_id", ref configId);
        DatabaseTools.UpdateData(hashtable, "sender_uid", ref senderUid);
        DatabaseTools.UpdateData(hashtable, "sender_uname", ref senderName);
        DatabaseTools.UpdateData(hashtable, "gold", ref gold);
    }
}
