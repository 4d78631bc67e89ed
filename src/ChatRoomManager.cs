/*
 * Wraps the chat room server actions (invite, accept or deny an invite, cancel an application) and
 * derives the current player's room lists from DB_room's local data. ApplyingRooms, InvitingRooms
 * and ChattingRooms scan every room's members for the player's uid and filter by title or
 * membership check. HasApplying, HasInviting, HasApplyingMyRoom and UnReadRoomMessageCount build
 * on those lists, so they reflect only what the local table holds.
 */
using System.Collections.Generic;
using DB;

public class ChatRoomManager
{
    #region define
    /// <summary>
    /// Values sent as "cmd"; only ACCEPT_CMD leads to the welcome message after a successful reply.
    /// </summary>
    public const string ACCEPT_CMD = "accept";
    public const string DENY_CMD    = "deny";
    #endregion

    #region public function

    public static void InviteJoinRoom(long invite_uid, long roomId)
    {
        MessageHub.inst.GetPortByAction("Chat:inviteJoinRoom").SendRequest(Utils.Hash("invite_uid", invite_uid, "room_id", roomId), null, true);
    }

    public static void AcceptOrDenyInvite(long roomId, string cmd, ChatRoomData roomData)
    {
        // On a successful accept, posts a welcome into roomData's channel with empty name and room
        // parameters; a deny or a failed request posts nothing.
        MessageHub.inst.GetPortByAction("Chat:acceptOrDenyInvite").SendRequest(Utils.Hash("room_id", roomId, "cmd", cmd), (arg1, arg2) =>
        {
            if (arg1 && cmd == ChatRoomManager.ACCEPT_CMD)
            {
                ChatMessageManager.SendChatMemberWelcomMessage(string.Empty, string.Empty, "chat_room_welcome_3_description", roomData.channelId);
            }
        }, true);
    }

    public static void CancelApply(long roomId)
    {
		MessageHub.inst.GetPortByAction("Chat:cancelApply").SendRequest(Utils.Hash("room_id", roomId), null, true);
    }
    #endregion

    #region private function
    /// <summary>
    /// Adds a room once for each member entry that is the player with the application title, in
    /// dictionary enumeration order.
    /// </summary>
    public static List<ChatRoomData> ApplyingRooms()
    {
        List<ChatRoomData> rooms = new List<ChatRoomData>();
        Dictionary<long, ChatRoomData> data = DBManager.inst.DB_room._datas;
        foreach (var item in data)
        {
            Dictionary<long, ChatRoomMember> members = item.Value.members;
            foreach (var mem in members)
            {
                if (mem.Value.uid == PlayerData.inst.uid && mem.Value.title == ChatRoomMember.Title.application)
                {
                    rooms.Add(item.Value);
                }
            }
        }
        
        return rooms;
    }

    public static List<ChatRoomData> InvitingRooms()
    {
        List<ChatRoomData> rooms = new List<ChatRoomData>();
        Dictionary<long, ChatRoomData> data = DBManager.inst.DB_room._datas;
        foreach (var item in data)
        {
            Dictionary<long, ChatRoomMember> members = item.Value.members;
            foreach (var mem in members)
            {
                if (mem.Value.uid == PlayerData.inst.uid && mem.Value.title == ChatRoomMember.Title.beinvited)
                {
                    rooms.Add(item.Value);
                }
            }
        }

        return rooms;
    }

    public static List<ChatRoomData> ChattingRooms()
    {
        List<ChatRoomData> rooms = new List<ChatRoomData>();
        Dictionary<long, ChatRoomData> data = DBManager.inst.DB_room._datas;
        foreach (var item in data)
        {
            Dictionary<long, ChatRoomMember> members = item.Value.members;
            foreach (var mem in members)
            {
                if (mem.Value.uid == PlayerData.inst.uid && mem.Value.IsNormalMember())
                {
                    rooms.Add(item.Value);
                }
            }
        }

        return rooms;
    }

    public static bool HasApplyingMyRoom()
    {
        List<ChatRoomData> chattingRooms = ChattingRooms();
        foreach (var item in chattingRooms)
        {
            // Indexes members by the player's uid; these rooms came from ChattingRooms, which
            // matched that uid. Stops at the first managed room with at least one application.
            if (item.members[PlayerData.inst.uid].IsManageMember() && item.ApplyingCount() > 0)
            {
                return true;
            }
        }

        return false;
    }

    public static bool HasInviting()
    {
        var invites = InvitingRooms();
        return invites.Count > 0;
    }

    public static bool HasApplying()
    {
        var applys = ApplyingRooms();
        return applys.Count > 0;
    }

    public static int UnReadRoomMessageCount()
    {
        int count = 0;
        var rooms = ChattingRooms();
        foreach (var room in rooms)
        {
            long channelId = room.channelId;
            // Rooms whose channel is not found add nothing to the total.
            Chat.ChatChannel channel = GameEngine.Instance.ChatManager.GetChatChannel(channelId, 0);
            if (channel != null)
            {
                count += channel.unreadCount;
            }
        }

        return count;
    }
    #endregion
}
