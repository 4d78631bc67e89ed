using System.Collections;
using UI;

/// <summary>
/// After applying to a private alliance, lets the player add a message to the application
/// ("Alliance:applyComment"), which the alliance's leaders read with it.
/// </summary>
public class AllianceApplication : Popup
{
    public class Parameter : PopupParameter
    {
        public long allianceId;
    }

    public UIInput m_Message;

    private Parameter m_Parameter;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
        m_Message.value = string.Empty;
    }

    public void OnSendPressed()
    {
        if (m_Parameter == null || string.IsNullOrEmpty(m_Message.value))
        {
            OnClosePressed();
            return;
        }
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = m_Parameter.allianceId;
        postData["comment"] = IllegalWordsUtils.Filter(m_Message.value);
        MessageHub.inst.GetPortByAction(PortType.ALLIANCE_APPLY_COMMENT).SendRequest(postData, (ret, data) =>
        {
            if (ret)
                OnClosePressed();
        }, true);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
