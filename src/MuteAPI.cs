using System;
using System.Collections;

/// <summary>
/// The chat mute admins' requests: mute a player for a time, lift it, and report an admin.
/// The callback runs once the server accepts.
/// </summary>
public static class MuteAPI
{
    /// <summary>
    /// Mutes the player for the given seconds.
    /// </summary>
    public static void MuteUser(long uid, int seconds, Action onSuccess)
    {
        Hashtable postData = new Hashtable();
        postData["target_uid"] = uid;
        postData["time"] = seconds;
        Send(PortType.PLAYER_MUTE_USER, postData, onSuccess);
    }

    public static void UnMuteUser(long uid, Action onSuccess)
    {
        Hashtable postData = new Hashtable();
        postData["target_uid"] = uid;
        Send(PortType.PLAYER_UN_MUTE_USER, postData, onSuccess);
    }

    public static void ReportAdmin(long uid, string reason, Action onSuccess)
    {
        Hashtable postData = new Hashtable();
        postData["target_uid"] = uid;
        postData["content"] = reason;
        Send(PortType.PLAYER_REPORT_ADMIN, postData, onSuccess);
    }

    private static void Send(string action, Hashtable postData, Action onSuccess)
    {
        MessageHub.inst.GetPortByAction(action).SendRequest(postData, (ret, payload) =>
        {
            if (ret && onSuccess != null)
                onSuccess();
        }, true);
    }
}
