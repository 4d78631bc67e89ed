/*
 * Confirmation popup for inviting one player; the player's uid arrives in the Parameter passed to
 * OnShow, which must run before OnYes.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class AllianceInviteConfirmPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
		public long uid;
    }

    private Parameter m_Parameter;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
    }

    /// <summary>
    /// Closes the popup first, then sends the invite for the stored uid. On success it shows the
    /// invite-success toast, but only when that toast entry exists in the config; the toast gets an
    /// empty argument map.
    /// </summary>
    public void OnYes()
    {
        OnNo();
        AllianceManager.Instance.SendInvite(m_Parameter.uid, delegate(bool ret, object data)
        {
            if (ret == true)
            {
                Dictionary<string, string> p = new Dictionary<string, string>();
				
                ToastData t = ConfigManager.inst.DB_Toast.GetData("toast_alliance_invite_success");
                
				if (t != null)
                {
                    ToastArgs toast = new ToastArgs(t, p);
                    ToastManager.Instance.AddToast("BASIC_TOAST", toast);
                }
            }
        });
    }

    public void OnNo()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

}
