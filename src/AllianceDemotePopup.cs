/*
 * Asks the player to confirm a title change for one member. Yes closes the popup first, then asks
 * AllianceManager to set the member's title to Parameter.title. On success it posts a demote chat
 * message with the member's name and the old and new rank names, then runs onsuccess if one was
 * set.
 */
using UnityEngine;
using DB;

public class AllianceDemotePopup : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public long uid;
        public int title;
        public int oldTitle;
        public string name;
        public System.Action onsuccess;
    }

    private Parameter m_Parameter;

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The as-cast leaves m_Parameter null if a parameter of another type was passed.
        m_Parameter = orgParam as Parameter;
    }

    public void OnNo()
    {
        UI.UIManager.inst.ClosePopup(this.ID);
    }

    public void OnYes()
    {
        // The response callback runs after the popup is closed, and it still reads m_Parameter
        // through this instance.
        OnNo();
        AllianceManager.Instance.PromoteOrDemote(m_Parameter.uid, m_Parameter.title, (ret, data) =>
        {
            if (ret)
            {
                ChatMessageManager.SendAllianceMessage(ChatMessageManager.AllianceMessageType.demote, m_Parameter.name, AllianceTitle.TitleToRank(m_Parameter.oldTitle), AllianceTitle.TitleToRank(m_Parameter.title));
                if (m_Parameter.onsuccess != null)
                    m_Parameter.onsuccess();
            }
        });
    }
}
