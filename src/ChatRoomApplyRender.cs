/*
 * One row for a room the player applied to. Feed shows the owner's portrait with the room name,
 * the room title and the member count, and the button cancels the application for the stored room.
 */
using UnityEngine;
using I2.Loc;
using DB;
using UI;


public class ChatRoomApplyRender : MonoBehaviour
{
	public Icon roomIcon;
	public UIButton cancelApplyBtn;

	private ChatRoomData _roomData;

	public void Feed(ChatRoomData data)
	{
		_roomData = data;
		// The count reads current over total, so 12 members of 30 shows "12/30".
		roomIcon.SetData(data.GetOwnerMember().PortraitIconPath, new string[]{data.roomName, data.roomTitle, string.Format("{0}/{1}", data.MemberCount, data.TotalCount)});
		cancelApplyBtn.onClick.Add(new EventDelegate(OnCancelApplyBtnClick));
	}

	private void OnCancelApplyBtnClick()
	{
		ChatRoomManager.CancelApply(_roomData.roomId);
	}
}
