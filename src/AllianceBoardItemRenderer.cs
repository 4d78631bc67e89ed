/*
 * Displays one board comment row and opens the per-comment action popup when clicked, keeping the
 * payload it was given so the board's sort and the popup can read it.
 */
using UnityEngine;

public class AllianceBoardItemRenderer : MonoBehaviour
{
    public UITexture m_PortraitIcon;
    public UILabel m_UserName;
    public UILabel m_DateTime;
    public UILabel m_Text;

    private AllianceBoardPayload m_Payload;

    public void SetData(AllianceBoardPayload payload)
    {
        m_Payload = payload;
        CustomIconLoader.Instance.requestCustomIcon(m_PortraitIcon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + payload.portrait, payload.icon);
        m_UserName.text = payload.name;
        // Elapsed time is server now minus the comment's ctime; it is computed once here and not
        // refreshed afterward.
        m_DateTime.text = Utils.FormatOfflineTime(NetServerTime.inst.ServerTimestamp - payload.ctime);
        m_Text.text = payload.content;
    }

    public AllianceBoardPayload Payload
    {
        get
        {
            return m_Payload;
        }
    }

    public void OnItemClick()
    {
        AllianceBoardMenuPopup.Parameter param = new AllianceBoardMenuPopup.Parameter();
        param.payload = m_Payload;
        UIManager.inst.OpenPopup("Alliance/AllianceBoardMenuPopup", param);
    }
}
