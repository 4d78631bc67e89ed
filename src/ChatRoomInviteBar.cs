/*
 * Shows one player row in a chat-room invite list: Setup stores the player and room ids and fills
 * in the icon and name. The button handlers then use those ids to send a room invite or to open
 * the player's profile.
 */
using UnityEngine;
using UI;

public class ChatRoomInviteBar : MonoBehaviour
{
	[System.Serializable]
	protected class Panel
	{
		public UITexture userIcon;
		public UILabel userName;
		public UIButton BT_invited;
	}
	#region Variables
	private long _uid;
	private long _roomId;

	bool _invitedEnable = true;
	#endregion

	#region Properties
	/// <summary>
	/// Changing the value also enables or disables the invite button; setting the value it already
	/// has does nothing.
	/// </summary>
	public bool invitedEnable {
		set {
			if(_invitedEnable != value)
			{
				_invitedEnable = value;
				panel.BT_invited.isEnabled = value;
			}
		}
		get{
			return _invitedEnable;
		}
	}
	#endregion

	#region Events

	[SerializeField]
	private Panel panel;

	public void OnInvitedClick()
	{
		ChatRoomManager.InviteJoinRoom(_uid, _roomId);
	}

	public void OnPlayerInfoButtonClick()
	{
		UIManager.inst.CloseAllPopup ();
		PlayerProfileDlgDetail.Parameter para = new PlayerProfileDlgDetail.Parameter ();
		para.uid = _uid;
		UIManager.inst.OpenDlg ("PlayerProfile/PlayerProfileDlgDetail", para);
	}

	void InviteClick(bool result, object orgData)
	{
		if(result)
			invitedEnable = false;
	}
		
	#endregion

	public void Setup(long uid, string userName, string portrait, string icon, long roomId)
	{
		_uid = uid;
		_roomId = roomId;
		// The portrait path is the fixed prefix plus the portrait string, so a portrait of "3"
		// loads ..._portrait_icon_3.
		CustomIconLoader.Instance.requestCustomIcon (panel.userIcon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + portrait, icon);
		panel.userName.text = userName;
	}
}
