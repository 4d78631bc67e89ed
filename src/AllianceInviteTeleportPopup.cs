/*
 * Asks the player to confirm a teleport invite to one user. Yes closes the popup, sends
 * Alliance:inviteTeleport with that user's uid as invite_uid, and shows a localized toast for 4
 * seconds if the request succeeds.
 */
using System.Collections;
using UI;
using I2.Loc;
using DB;

public class AllianceInviteTeleportPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public UserData userData;
    }

    private Parameter m_Parameter;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnNo()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnYes()
    {
        OnNo();
        Hashtable postData = new Hashtable();
        postData["invite_uid"] = m_Parameter.userData.uid;
        MessageHub.inst.GetPortByAction("Alliance:inviteTeleport").SendRequest(postData, delegate(bool ret, object data) 
        {
            if (ret)
            {
                UIManager.inst.toast.Show(ScriptLocalization.Get("toast_teleport_invite_sent", true), null, 4f);    
            }
        },true);
    }
}
