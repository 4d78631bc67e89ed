using System.Collections;

/// <summary>
/// The server's rule on who may write mail: while it is switched on, a player with no bound
/// account must have a stronghold of at least the level limit. Set from the login reply
/// ("mail_constraint" {"enabled", "level"}) and from the server's push of the same shape.
/// </summary>
public class ChatAndMailConstraint
{
    private static ChatAndMailConstraint _instance;

    public static ChatAndMailConstraint Instance
    {
        get
        {
            if (_instance == null)
                _instance = new ChatAndMailConstraint();
            return _instance;
        }
    }

    public bool SwitchState { get; set; }
    public int LevelLimit { get; set; }

    private ChatAndMailConstraint()
    {
        MessageHub.inst.GetPortByAction(PortType.PUSH_CHAT_MAIL_CONSTRAINT).AddEvent(OnConstraintPush);
    }

    public bool HasBindAccount()
    {
        return AccountManager.Instance.HadBindInfo();
    }

    public void Dispose()
    {
        MessageHub.inst.GetPortByAction(PortType.PUSH_CHAT_MAIL_CONSTRAINT).RemoveEvent(OnConstraintPush);
        if (_instance == this)
            _instance = null;
    }

    private void OnConstraintPush(object orgData)
    {
        Hashtable data;
        if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out data))
            return;
        bool enabled = SwitchState;
        if (DB.DatabaseTools.UpdateData(data, "enabled", ref enabled))
            SwitchState = enabled;
        int level = LevelLimit;
        if (DB.DatabaseTools.UpdateData(data, "level", ref level))
            LevelLimit = level;
    }
}
