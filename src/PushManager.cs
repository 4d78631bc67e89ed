using System;
using System.Collections;
using System.Collections.Generic;
using Rtm.Connection;
using Rtm.Rpc;

/// <summary>
/// The game's side of the push connection (IPushSystem): connects the player's channel, tells who
/// listens whether the connection holds, and hands on what is pushed: chat lines to the chat, the
/// server's pushes (a JSON object {"action", "payload", "data", "time"}) to MessageHub as messages
/// of their action, and history answers to MessageHub's history queue.
/// </summary>
public class PushManager
{
    /// <summary>
    /// The push telling that the player signed in on another device.
    /// </summary>
    public const string KICK_OUT_ACTION = "kickout";

    private static PushManager _inst;

    public static PushManager inst
    {
        get
        {
            if (_inst == null)
                _inst = new PushManager();
            return _inst;
        }
    }

    private readonly IPushSystem _pushSystem = new RtmPushSystem();
    private long _userChannel;
    private bool _started;

    /// <summary>
    /// Whether the connection holds, after each connect and when asked (SyncConnectionState).
    /// </summary>
    public event Action<bool> ConnectCallback;
    public event Action ConsistentErrorCallback;
    public event Action OnKickedOutCallback;
    /// <summary>
    /// A chat line pushed to the player, from a group or from another player.
    /// </summary>
    public event Action<MsgContent> onChatMessage;

    private PushManager()
    {
        _pushSystem.OnConsistentError += OnConsistentError;
        RtmCallback.OnPushMsg += OnPushMsg;
    }

    public bool IsConnected
    {
        get { return _pushSystem.ConnectionState; }
    }

    /// <summary>
    /// Connects (or signs in again) as the given channel; the groups are those the player reads.
    /// </summary>
    public void Connect(long userChannel, List<long> groups)
    {
        if (!_started || userChannel != _userChannel)
            _pushSystem.Init(userChannel);
        _userChannel = userChannel;
        _started = true;
        _pushSystem.DoConnect(groups, OnConnect);
    }

    /// <summary>
    /// Tells the listeners again whether the connection holds, once a connection was asked for.
    /// </summary>
    public void SyncConnectionState()
    {
        if (_started)
            OnConnect(_pushSystem.ConnectionState);
    }

    public void SendGroup(long channelId, object msg, Action<bool> callback)
    {
        _pushSystem.SendGroup(channelId, msg, callback);
    }

    public void Send(long channelId, object msg, Action<bool> callback)
    {
        _pushSystem.Send(channelId, msg, callback);
    }

    public void GroupHistoryMessage(long channelId, int num, long offset, Action<MsgResult> callback)
    {
        _pushSystem.GroupHistoryMessage(channelId, num, offset, ToHub(callback), RtmPushSystem.MTYPE_NORMAL);
    }

    public void PersenalHistoryMessage(long channelId, int num, long offset, Action<MsgResult> callback)
    {
        _pushSystem.PersenalHistoryMessage(channelId, num, offset, ToHub(callback));
    }

    public void GetOnlineUsers(List<long> channelIds, Action<List<long>> callback)
    {
        _pushSystem.GetOnlineUsers(channelIds, callback);
    }

    public void Dispose()
    {
        _pushSystem.Dispose();
        _started = false;
        _userChannel = 0;
    }

    private Action<MsgResult> ToHub(Action<MsgResult> callback)
    {
        return result =>
        {
            MessageHub.HistoryMsgReslut history = new MessageHub.HistoryMsgReslut();
            history.callback = callback;
            history.param = result;
            MessageHub.inst.PushHistoryResult(history);
        };
    }

    private void OnConnect(bool state)
    {
        if (ConnectCallback != null)
            ConnectCallback(state);
    }

    private void OnConsistentError()
    {
        if (ConsistentErrorCallback != null)
            ConsistentErrorCallback();
    }

    private void OnPushMsg(MsgContent msg)
    {
        if (msg == null || !_started)
            return;
        if (msg.Mtype != RtmPushSystem.MTYPE_PUSH)
        {
            if (onChatMessage != null)
                onChatMessage(msg);
            return;
        }
        Hashtable push;
        if (!DB.DatabaseTools.CheckAndParseOrgData(msg.Body, out push))
            return;
        string action = push["action"] as string;
        if (action == KICK_OUT_ACTION)
        {
            if (OnKickedOutCallback != null)
                OnKickedOutCallback();
            return;
        }
        long time = 0;
        DB.DatabaseTools.UpdateData(push, "time", ref time);
        MessageInfo info = MessageHub.inst.PopMsgInfo();
        info.Action = action;
        info.Payload = push["payload"];
        info.Data = push["data"];
        info.TimeStamp = time;
        info.Ret = true;
        MessageHub.inst.OnMessage(info);
    }
}
