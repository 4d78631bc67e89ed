using System;
using System.Collections;

/// <summary>
/// A player the local player deals with (a contact, a recent mail partner): uid and name. Kept in
/// local prefs as the JSON text of {"uid", "name"}.
/// </summary>
[Serializable]
public class PlayerInfo
{
    public long uid = -1;
    public string userName = string.Empty;

    public PlayerInfo()
    {
    }

    public PlayerInfo(long uid)
    {
        this.uid = uid;
    }

    public string encode()
    {
        Hashtable data = new Hashtable();
        data["uid"] = uid;
        data["name"] = userName;
        return Utils.Object2Json(data);
    }

    public void decodeFromString(string content)
    {
        Hashtable data;
        if (!DB.DatabaseTools.CheckAndParseOrgData(content, out data))
            return;
        DB.DatabaseTools.UpdateData(data, "uid", ref uid);
        DB.DatabaseTools.UpdateData(data, "name", ref userName);
    }
}
