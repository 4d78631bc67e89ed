using System;
using System.Collections.Generic;
using Rtm.Connection;

/// <summary>
/// A push connection for chat and server messages: connect and authenticate the player's
/// channel, send to a player or a group, and read the message history.
/// </summary>
public interface IPushSystem
{
    event Action OnConsistentError;

    bool ConnectionState { get; }

    void Init(long userChannel);

    void Dispose();

    void DoConnect(List<long> ids, Action<bool> callback);

    void GroupJoin(long id, Action<bool> callback);

    void GroupLeave(long id, Action<bool> callback);

    void Send(long id, object msg, Action<bool> callback);

    void SendGroup(long id, object msg, Action<bool> callback);

    void PushGroup(long id, object msg, Action<bool> callback);

    void GetOnlineUsers(List<long> uids, Action<List<long>> callback);

    void HistoryMessage(long id, int num, long offset, Action<MsgResult> callback, byte mType);

    void GroupHistoryMessage(long id, int num, long offset, Action<MsgResult> callback, byte mType);

    void PersenalHistoryMessage(long id, int num, long offset, Action<MsgResult> callback);

    void CheckConsistency();
}
