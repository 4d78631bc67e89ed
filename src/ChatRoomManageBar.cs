/*
 * Shows one row in a room's management list for a single member. Setup copies the member from its
 * parameter, shows the name and loads the portrait texture. Accept sends an accept command for the
 * member's room and uid and, on success, posts a welcome message in the room's channel. Ignore
 * asks for confirmation first, and only Yes sends the deny command. Reset finds the child widgets
 * by fixed path names.
 */
using System;
using UnityEngine;
using I2.Loc;
using DB;
using UI;


public class ChatRoomManageBar : MonoBehaviour
{
    public class Parameter
    {
        public DB.ChatRoomMember member;
    }
    public class Data
    {
        public DB.ChatRoomMember member;
        public void SetData(Parameter param)
        {
            this.member = param.member;
        }
    }

    [Serializable]
    public class Panel
    {
        public UITexture playerIcon;
        public UILabel playerName;
        public UISprite onlineState;
        public UIButton BT_Ignore;
        public UIButton BT_Accept;
    }

    #region Variables
    [SerializeField] private Panel panel;
    #endregion

    #region Static Functions
    static Action bak;
    #endregion

    #region Public Fields
    /// <summary>
    /// This is one shared static parameter. Callers overwrite its member before each Setup, and
    /// Setup copies the member into this row's own data.
    /// </summary>
    public static Parameter param = new ChatRoomManageBar.Parameter();
    #endregion

    #region Private Fields
    private Data data = new Data();
    #endregion


    #region Public Functions
    public void Setup(Parameter param)
    {
        data.SetData(param);

        panel.playerName.text = data.member.userName;

        // The stored portrait value is turned into an icon path before the texture is built from
        // it.
        string member_portrait = UserData.GetPortraitIconPath(data.member.portrait);
        BuilderFactory.Instance.HandyBuild(panel.playerIcon, member_portrait, null);
    }

    public void OnIgnoreButtonClick()
    {
        MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
        param.title = ScriptLocalization.Get("id_uppercase_warning", true);
        param.content = ScriptLocalization.Get("chat_room_ignore_confirm_description", true);
        param.yes = ScriptLocalization.Get("id_uppercase_yes", true);
        param.no = ScriptLocalization.Get("id_uppercase_no", true);

        // The deny request has no callback, so this row doesn't update itself after denying.
        param.yesCallback = () =>
        {
            MessageHub.inst.GetPortByAction("Chat:acceptOrDenyApply").SendRequest(Utils.Hash(
                "room_id", data.member.roomId,
                "be_uid", data.member.uid,
                "cmd", "deny"), null);
        };
        // No closes the box and sends nothing.
        param.noCallback = () =>
        {
        };
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
    }

    public void OnAcceptButtonClick()
    {
        MessageHub.inst.GetPortByAction("Chat:acceptOrDenyApply").SendRequest(Utils.Hash(
                "room_id", data.member.roomId,
                "be_uid", data.member.uid,
                "cmd", "accept"), (arg1, arg2) =>
                {
                    // The welcome message is sent only on success; the room is read from the
                    // database to get its name and channel id.
                    if (arg1) {
                        ChatRoomData roomData = DBManager.inst.DB_room.Get(data.member.roomId);
                        ChatMessageManager.SendChatMemberWelcomMessage(data.member.userName, roomData.roomName, "chat_room_welcome_2_description", roomData.channelId);
                    }
                });
    }

    public void Reset()
    {
        // Each path below must exist under this row, or Find returns null and reading gameObject
        // throws.
        GameObject go = null;
        go = transform.Find("PlayerFrame/PlayerIcon").gameObject;
        panel.playerIcon = go.GetComponent<UITexture>();

        go = transform.Find("PlayerName").gameObject;
        panel.playerName = go.GetComponent<UILabel>();

        go = transform.Find("OnlineStateIcon").gameObject;
        panel.onlineState = go.GetComponent<UISprite>();

        go = transform.Find("Btn_Ignore").gameObject;
        panel.BT_Ignore = go.GetComponent<UIButton>();

        go = transform.Find("Btn_Accept").gameObject;
        panel.BT_Accept = go.GetComponent<UIButton>();
    }
    #endregion

}
