/*
 * Second step of room creation. Show stores the name and privacy from the first step, and the
 * player enters a title. Done sends the create request and hides at once, without waiting for the
 * reply.
 */
using UnityEngine;

public class CreateRoomStepDlg2 : MonoBehaviour {
	[System.Serializable]
	protected class Panel {
		public UIInput input;
	}

	public CreateRoomStepDlg1 dlg1;

	[SerializeField]
	private Panel panel;

    #region Data
	private string newRoomName;
	private bool newRoomIsPrivate;
	#endregion

    #region Response
	public void OnCloseButtonClick(){
		this.Hide ();
	}
	public void OnDoneButtonClick(){
		// Privacy maps to is_open "2" for private and "1" for public; a successful reply requests
		// the room list again.
		MessageHub.inst.GetPortByAction ("Chat:createRoom").SendRequest (Utils.Hash ("name", newRoomName, 
			"is_open", newRoomIsPrivate ? "2" : "1",
			"is_search", "1",
			"title", panel.input.value),
            (result, orgSrc) =>
            {
                if (result)
                {
                    //刷新
                    MessageHub.inst.GetPortByAction("Chat:getInitChatRooms").SendRequest(null, null, true);
                }
            });

		this.Hide ();
	}

	//输入文本过长时删除输入内容，保证onSubmit时候与文字显示相同
	public void OnTextChanged()
	{
		panel.input.value = Utils.GetLimitStr(panel.input.value, 99);
	}
	#endregion

    #region Interface
	public void Show(string roomName, bool isPrivate){
		this.gameObject.SetActive (true);
		newRoomName = roomName;
		newRoomIsPrivate = isPrivate;
		panel.input.value = string.Empty;
	}
	public void Hide(){
		this.gameObject.SetActive (false);
	}
    #endregion
}
