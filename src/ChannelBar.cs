using System;
using UnityEngine;

/// <summary>
/// One chat room in the room list of the chat dialog: its name, its members and how many of its
/// lines the player has not read; a click opens the room's channel.
/// </summary>
public class ChannelBar : MonoBehaviour
{
    public UILabel roomName;
    public UILabel memberCount;
    public UILabel unreadCount;

    public Action<long> onChannelBarClick;

    private long _channelId;

    public void SetInfo(DB.ChatRoomData room)
    {
        _channelId = room.channelId;
        roomName.text = room.roomName;
        memberCount.text = string.Format("{0}/{1}", room.MemberCount, room.TotalCount);
        Chat.ChatChannel channel = GameEngine.Instance.ChatManager.GetChatChannel(room.channelId, 0L);
        int unread = channel != null ? channel.unreadCount : 0;
        unreadCount.gameObject.SetActive(unread > 0);
        unreadCount.text = unread.ToString();
    }

    public void OnClick()
    {
        if (onChannelBarClick != null)
            onChannelBarClick(_channelId);
    }
}
