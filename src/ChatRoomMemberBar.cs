/*
 * Drives one row of the chat-room member list: Setup stores the member and the viewer's own title,
 * then shows or hides the promote, demote, silence, kick and ban buttons from the two titles and
 * sets their labels. It also starts an online-status lookup whose result Update turns into a green
 * or red dot. Each button handler sends a Chat request and, on success, shows a toast, posts a
 * notice to the room's channel and usually closes every popup. Reset rebinds the widgets by child
 * path.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class ChatRoomMemberBar : MonoBehaviour {

    /// <summary>
    /// State copied from a Parameter by Setup; selfTitle is the viewing player's title, compared
    /// against the member's title to decide which actions appear.
    /// </summary>
    public class Data
    {
        public DB.ChatRoomMember member;
        public DB.ChatRoomMember.Title selfTitle;

        public void SetData(Parameter param)
        {
            member = param.member;
            selfTitle = param.selfTitle;
        }
    }

    public class Parameter
    {
        public DB.ChatRoomMember member;
        public DB.ChatRoomMember.Title selfTitle;
    }

    [System.Serializable]
    public class Panel
    {
        public UISprite onlineState;
        public UITexture playerIcon;
        public UILabel playerName;
        public UIButton BT_Player;
        public UILabel SilenceTitle;
        public UILabel BanTitle;
        public UIButton BT_Silence;
        public UIButton BT_Kick;
        public UIButton BT_Ban;
        public UIButton BT_Promote;
        public UIButton BT_Demote;
        public UIButton BT_Info;
    }

    /// <summary>
    /// Latest online-channel result from the push service; Update reads it once and then clears it.
    /// </summary>
    List<long> onlineChannels;
    private Data data = new Data();
    [SerializeField]
    Panel panel;

    /// <summary>
    /// Shared instance that callers can fill in and pass to Setup instead of allocating a new
    /// Parameter for each row.
    /// </summary>
    public static Parameter param = new Parameter();
    public void Setup(Parameter param)
    {
        data.SetData(param);

        // Only an owner sees promote (for a plain member) or demote (for an admin); every other
        // viewer gets neither button.
        if(data.selfTitle == DB.ChatRoomMember.Title.owner)
        {
            panel.BT_Demote.gameObject.SetActive(data.member.title == DB.ChatRoomMember.Title.admin);
            panel.BT_Promote.gameObject.SetActive(data.member.title == DB.ChatRoomMember.Title.member);
        }
        else
        {
            panel.BT_Demote.gameObject.SetActive(false);
            panel.BT_Promote.gameObject.SetActive(false);
        }

        // These owner-only settings are replaced below: a blacklisted member shows only the
        // lift-ban button, and any other member shows silence, kick and ban exactly when the
        // viewer outranks them.
        panel.BT_Silence.gameObject.SetActive(data.selfTitle == DB.ChatRoomMember.Title.owner);
        panel.BT_Kick.gameObject.SetActive(data.selfTitle == DB.ChatRoomMember.Title.owner);
        panel.BT_Ban.gameObject.SetActive(data.selfTitle == DB.ChatRoomMember.Title.owner);
        // The silence label shows the action that is available now: "unsilence" for a silenced
        // member and "silence" for any other status.
        if (data.member.status != ChatRoomMember.Status.silence)
        {
            panel.SilenceTitle.text = Utils.XLAT("chat_uppercase_silence_button");
        }
        else {
            panel.SilenceTitle.text = Utils.XLAT("chat_uppercase_unsilence_button");
        }

        if (data.member.title == DB.ChatRoomMember.Title.blackList)
        {
            panel.BT_Silence.gameObject.SetActive(false);
            panel.BT_Kick.gameObject.SetActive(false);
            panel.BT_Ban.gameObject.SetActive(true);
            panel.BanTitle.text = Utils.XLAT("chat_uppercase_lift_ban_button");
        }
        else
        {
            panel.BT_Silence.gameObject.SetActive(data.selfTitle > data.member.title);
            panel.BT_Kick.gameObject.SetActive(data.selfTitle > data.member.title);
            panel.BT_Ban.gameObject.SetActive(data.selfTitle > data.member.title);
            panel.BanTitle.text = Utils.XLAT("chat_uppercase_ban_button");
        }

        panel.playerName.text = data.member.userName;
        var pic = UserData.GetPortraitIconPath(data.member.portrait);
        BuilderFactory.Instance.HandyBuild(panel.playerIcon, pic, null, true);
        // Asks about this one member's channel id; the result arrives through
        // GetOnlineUsersCallback.
        List<long> uids = new List<long>();
        uids.Add(data.member.channelId);
        if (uids.Count > 0)
            PushManager.inst.GetOnlineUsers(uids, GetOnlineUsersCallback);
    }

    /// <summary>
    /// Only stores the list; the indicator colour is applied later in Update.
    /// </summary>
    void GetOnlineUsersCallback(List<long> result)
    {
        onlineChannels = result;
    }

    /// <summary>
    /// Applies a pending online result once: green when the member's channel is in the list, red
    /// otherwise. The field is then cleared so the colour is not set again every frame.
    /// </summary>
    void Update()
    {
        if (onlineChannels != null)
        {
            if (onlineChannels.Contains(data.member.channelId))
            {
                panel.onlineState.color = Color.green;
            }
            else
            {
                panel.onlineState.color = Color.red;
            }
            onlineChannels = null;
        }
    }

    /// <summary>
    /// Closes every popup first, then opens the player's own profile for their own row or the
    /// detail profile, keyed by uid, for anyone else.
    /// </summary>
    public void OnPlayerClick()
    {
        UIManager.inst.CloseAllPopup();
        if (data.member.uid == PlayerData.inst.uid)
        {
            UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlg",
                null,
                true, true, true);
        }
        else
        {
            UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail",
                new PlayerProfileDlgDetail.Parameter() { uid = data.member.uid },
                true, true, true);
        }
    }

    public void OnSilenceClick()
    {
        // A member whose status is safe is silenced; any other status sends the unsilence request.
        // On success only the button label is switched, and a toast and channel notice are added
        // for silencing.
        if (data.member.status == DB.ChatRoomMember.Status.safe)
        {
            MessageHub.inst.GetPortByAction("Chat:silenceUser").SendRequest(Utils.Hash(
                "s_uid", data.member.uid, "room_id", data.member.roomId
            ), (bool result, object orgSrc) =>
            {
                if(result)
                {
                    panel.SilenceTitle.text = Utils.XLAT("chat_uppercase_unsilence_button");
                    UIManager.inst.toast.Show(Utils.XLAT("toast_chat_room_block_success"));
                    ChatRoomData targetRoom = DBManager.inst.DB_room.Get(data.member.roomId);
                    ChatMessageManager.SendChatMemberMessage(data.member.userName, "chat_room_silence_notice", targetRoom.channelId);
                }
            }
            , true);
        }
        else {
            MessageHub.inst.GetPortByAction("Chat:unUserChat").SendRequest(Utils.Hash(
                "type", "silence", "be_uid", data.member.uid, "room_id", data.member.roomId
            ), (bool result, object orgSrc) =>
            {
                if (result)
                {
                    panel.SilenceTitle.text = Utils.XLAT("chat_uppercase_silence_button");
                }
            }
            , true);
        }
    }

    public void OnKickClick()
    {
        MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
        param.title = ScriptLocalization.Get("id_uppercase_warning", true);
        param.content = ScriptLocalization.Get("chat_room_kick_confirm_description", true);
        param.yes = ScriptLocalization.Get("id_uppercase_yes", true);
        param.no = ScriptLocalization.Get("id_uppercase_no", true);
        param.yesCallback = () =>
        {
            // The name is read when the player confirms, so the notice names the member as this
            // row showed them at that moment.
            string kickedUserName = data.member.userName;
            MessageHub.inst.GetPortByAction("Chat:kickUser").SendRequest(Utils.Hash(
                "kick_uid", data.member.uid, "room_id", data.member.roomId
            ), (bool arg1, object arg2) =>
            {
                if (arg1)
                {
                    UIManager.inst.toast.Show(Utils.XLAT("toast_chat_room_kick_success"));
                    ChatRoomData targetRoom = DBManager.inst.DB_room.Get(data.member.roomId);
                    ChatMessageManager.SendChatMemberMessage(kickedUserName, "chat_room_kick_notice", targetRoom.channelId);
                    UIManager.inst.CloseAllPopup();
                }
            }
            , true);
        };
        param.noCallback = () =>
        {
        };
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
    }

    public void OnBanClick()
    {
        // A member who is not blacklisted goes through a confirmation popup and a ban request; a
        // blacklisted member is unbanned at once with no confirmation, and on success every popup
        // is closed.
        if (data.member.title != DB.ChatRoomMember.Title.blackList)
        {
            MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
            param.title = ScriptLocalization.Get("id_uppercase_warning", true);
            param.content = ScriptLocalization.Get("chat_room_block_confirm_description", true);
            param.yes = ScriptLocalization.Get("id_uppercase_yes", true);
            param.no = ScriptLocalization.Get("id_uppercase_no", true);
            param.yesCallback = () =>
            {
                MessageHub.inst.GetPortByAction("Chat:banUser").SendRequest(Utils.Hash(
                    "ban_uid", data.member.uid, "room_id", data.member.roomId
                ), (bool arg1, object arg2) =>
                {
                    if (arg1)
                    {
                        ChatRoomData targetRoom = DBManager.inst.DB_room.Get(data.member.roomId);
                        ChatMessageManager.SendChatMemberMessage(data.member.userName, "chat_room_block_notice", targetRoom.channelId);
                        UIManager.inst.toast.Show(Utils.XLAT("toast_chat_room_ban_success"));
                        UIManager.inst.CloseAllPopup();
                    }
                }
                , true);
            };
            param.noCallback = () =>
            {
            };
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
        }
        else
        {
            MessageHub.inst.GetPortByAction("Chat:unUserChat").SendRequest(Utils.Hash(
                "type", "ban", "be_uid", data.member.uid, "room_id", data.member.roomId
            ), (bool arg1, object arg2) =>
            {
                if (arg1)
                {
                    UIManager.inst.CloseAllPopup();
                }
            }, true);
        }
    }

    /// <summary>
    /// Promotion uses the same Chat:promote action as demotion, told apart by the "cmd" field; the
    /// name is read before the request goes out.
    /// </summary>
    public void OnPromoteClick()
    {
        string promotedUserName = data.member.userName;
        MessageHub.inst.GetPortByAction("Chat:promote").SendRequest(Utils.Hash(
            "cmd", "promote", "be_uid", data.member.uid, "room_id", data.member.roomId
        ), (bool arg1, object arg2) =>
        {
            if (arg1)
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_chat_room_promotion_success"));
                ChatRoomData targetRoom = DBManager.inst.DB_room.Get(data.member.roomId);
                ChatMessageManager.SendChatMemberMessage(promotedUserName, "chat_room_promotion_notice", targetRoom.channelId);
                UIManager.inst.CloseAllPopup();
            }
        }
        , true);
    }

    public void OnDemoteClick()
    {
        // A member who is not blacklisted gets a demote request; for a blacklisted member a
        // ban-removal request is sent with no callback, so no result is shown either way.
        if (data.member.title != ChatRoomMember.Title.blackList)
        {
            string deomotedUserName = data.member.userName;
            MessageHub.inst.GetPortByAction("Chat:promote").SendRequest(Utils.Hash(
                "cmd", "demote", "be_uid", data.member.uid, "room_id", data.member.roomId
            ), (bool arg1, object arg2) =>
            {
                if (arg1)
                {
                    UIManager.inst.toast.Show(Utils.XLAT("toast_chat_room_demotion_success"));
                    ChatRoomData targetRoom = DBManager.inst.DB_room.Get(data.member.roomId);
                    ChatMessageManager.SendChatMemberMessage(deomotedUserName, "chat_room_demotion_notice", targetRoom.channelId);
                    UIManager.inst.CloseAllPopup();
                }
            }
            , true);
        }
        else
        {
            MessageHub.inst.GetPortByAction("Chat:unUserChat").SendRequest(Utils.Hash(
                "type", "ban", "be_uid", data.member.uid, "room_id", data.member.roomId
            ), null, true);
        }
    }

    /// <summary>
    /// Rebinds every Panel widget by fixed child name under this row; a renamed child in the
    /// hierarchy breaks this lookup.
    /// </summary>
    public void Reset()
    {
        var go = transform.Find("OnlineStateIcon").gameObject;
        panel.onlineState = go.GetComponent<UISprite>();
        go = transform.Find("PlayerFrame").gameObject;
        panel.BT_Player = go.GetComponent<UIButton>();
        go = transform.Find("PlayerFrame/PlayerIcon").gameObject;
        panel.playerIcon = go.GetComponent<UITexture>();
        go = transform.Find("PlayerName").gameObject;
        panel.playerName = go.GetComponent<UILabel>();
        go = transform.Find("Btn_Silence").gameObject;
        panel.BT_Silence = go.GetComponent<UIButton>();
        go = transform.Find("Btn_Silence/Label").gameObject;
        panel.SilenceTitle = go.GetComponent<UILabel>();
        go = transform.Find("Btn_Kick").gameObject;
        panel.BT_Kick = go.GetComponent<UIButton>();
        go = transform.Find("Btn_Ban").gameObject;
        panel.BT_Ban = go.GetComponent<UIButton>();
        go = transform.Find("Btn_Ban/Label").gameObject;
        panel.BanTitle = go.GetComponent<UILabel>();
        go = transform.Find("Btn_Promote").gameObject;
        panel.BT_Promote = go.GetComponent<UIButton>();
        go = transform.Find("Btn_Demote").gameObject;
        panel.BT_Demote = go.GetComponent<UIButton>();
    }
}
