/*
 * One row for a room invitation. Feed stores the room, wires both buttons and shows the owner's
 * portrait with the room name and title. The two buttons send "deny" or "accept" for the stored
 * room through ChatRoomManager.
 */
using UnityEngine;
using I2.Loc;
using DB;
using UI;


public class ChatRoomInviteRender : MonoBehaviour
{
	public Icon roomIcon;
	public UIButton ignorBtn;
	public UIButton acceptBtn;

	private ChatRoomData _roomData;

	public void Feed(ChatRoomData data)
	{
		_roomData = data;
		ignorBtn.onClick.Add(new EventDelegate(OnIgnorBtnClick));
		acceptBtn.onClick.Add(new EventDelegate(OnAcceptBtnClick));
		// GetOwnerMember must return a member here; the invite list skips ownerless rooms before
		// calling Feed.
		roomIcon.SetData(data.GetOwnerMember().PortraitIconPath, new string[]{data.roomName, data.roomTitle});
	}

	public void OnIgnorBtnClick()
	{
		ChatRoomManager.AcceptOrDenyInvite (_roomData.roomId , "deny" , _roomData);
	}

	public void OnAcceptBtnClick()
	{
		ChatRoomManager.AcceptOrDenyInvite (_roomData.roomId , "accept" , _roomData);
	}
}
