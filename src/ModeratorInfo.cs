using System.Collections;

/// <summary>
/// Whether the player is a chat and mail moderator, under which name, and whether moderator mode
/// is switched on; read from the login data's "moderator" entry.
/// </summary>
public class ModeratorInfo
{
    public bool IsModerator;
    public bool OpenModMode;
    public string mod_name = string.Empty;

    public void InitFromHashtable(Hashtable data)
    {
        IsModerator = false;
        OpenModMode = false;
        mod_name = string.Empty;
        Hashtable moderator = data != null ? data["moderator"] as Hashtable : null;
        if (moderator == null)
            return;
        DB.DatabaseTools.UpdateData(moderator, "is_moderator", ref IsModerator);
        DB.DatabaseTools.UpdateData(moderator, "open_mod_mode", ref OpenModMode);
        DB.DatabaseTools.UpdateData(moderator, "mod_name", ref mod_name);
    }
}
