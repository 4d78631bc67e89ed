/*
 * Displays one blocked user, filled from the local user table by uid, with one button that sends
 * an unblock request for that uid and another that opens the user's profile.
 */
using UnityEngine;
using UI;
using DB;

public class ContactBlockBar : MonoBehaviour
{
	[System.Serializable]
	protected class Panel
	{
		public UITexture userIcon;
		public UILabel userName;
		public UISprite alliaceIcon;
		public UIButton BT_Remove;
	}


	[SerializeField]
	private Panel panel;
	private long _uid;

	public void Setup(long uid)
	{
		_uid = uid;
		var user = DBManager.inst.DB_User.Get(uid);
		if (user != null) {
			CustomIconLoader.Instance.requestCustomIcon (panel.userIcon, UserData.GetPortraitIconPath (user.portrait), user.Icon);
			panel.userName.text = user.userName_Kingdom_Alliance_Name;		
		}
		// Re-enabled on every Setup, so a reused bar gets a working button even after an earlier
		// unblock disabled it.
		panel.BT_Remove.enabled = true;
	}

	public void OnRemoveButtonClick()
	{
		ContactManager.UnblockUser (_uid);
		panel.BT_Remove.enabled = false;
	}

	public void OnPlayerInfoButtonClick()
	{
		UIManager.inst.CloseAllPopup ();
		PlayerProfileDlgDetail.Parameter para = new PlayerProfileDlgDetail.Parameter ();
		para.uid = _uid;
		UIManager.inst.OpenDlg ("PlayerProfile/PlayerProfileDlgDetail", para);
	}

	void RemoveBlockCallback(bool result, object orgData)
	{
		if(result)
		{
			panel.BT_Remove.enabled = false;
		}
	}

}
