/*
 * Asks the player to confirm removing a member. Yes closes the popup, asks AllianceManager to kick
 * that uid, and on success posts a kick chat message with the member's name and empty rank fields.
 */
using UI;

public class AllianceKickPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public long uid;
        public string name;
    }

    private Parameter m_Parameter;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
    }

    public void OnNo()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnYes()
    {
        OnNo();
        AllianceManager.Instance.Kick(m_Parameter.uid, (ret, data) =>
        {
            if (ret)
            {
                ChatMessageManager.SendAllianceMessage(ChatMessageManager.AllianceMessageType.kick, m_Parameter.name, string.Empty, string.Empty);
            }
        });
    }
}
