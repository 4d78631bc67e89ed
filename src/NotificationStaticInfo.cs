using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// One row of the notification table (ConfigNotification): the local push message of an event,
/// its settings type and the sound it plays. The Local* properties translate the stored key on
/// every read, so a changed language shows at once.
/// </summary>
public class NotificationStaticInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    /// <summary>
    /// The settings type the player can switch off (NotificationManager's settings key).
    /// </summary>
    [Config(Name = "type")]
    public int type;

    [Config(Name = "message")]
    public string Message;

    [Config(Name = "sound")]
    public string SoundName;

    public string LocalMessage
    {
        get { return ScriptLocalization.Get(Message, true); }
    }

    /// <summary>
    /// The message with its "1", "2", ... placeholders filled from para.
    /// </summary>
    public string GetLocalMessage(Dictionary<string, string> para)
    {
        return ScriptLocalization.GetWithPara(Message, para, true);
    }

    public string LocalSoundName
    {
        get { return SoundName; }
    }
}
