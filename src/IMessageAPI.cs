using System;
using System.Collections;

/// <summary>
/// Sends a request of one action to the server (a HubPort of MessageHub).
/// </summary>
public interface IMessageAPI
{
    void SendRequest(Hashtable postData = null, Action<bool, object> callback = null, bool blockScreen = true);
}
