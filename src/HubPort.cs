/*
 * Binds one action name to RequestManager and to a local message event. SendRequest and SendLoader
 * forward the stored action together with the caller's data, while MergeMessage fires the event
 * for every handler added with AddEvent. Dispose clears both the action and all handlers, after
 * which sends go out with a null action.
 */
using System;
using System.Collections;
using UnityEngine;

public class HubPort : IMessageAPI
{
    private string _action;

    public HubPort(string action)
    {
        _action = action;
    }

    private event Action<object> messageEvent;

    public void MergeMessage( object resData)
    {
        if (messageEvent != null)
        {
            messageEvent(resData);
        }
    }

    public void AddEvent(Action<object> func)
    {
        messageEvent += func;
    }

    public void RemoveEvent(Action<object> func)
    {
        messageEvent -= func;
    }
    public void SendRequest(Hashtable postData = null,  Action<bool, object> callback = null, bool blockScreen = true)
    {
        RequestManager.inst.SendRequest(Action, postData, callback, blockScreen);
    }

	/// <summary>
	/// Builds a Hashtable from alternating key/value strings: ("id","7","n","a") gives {id:"7",
	/// n:"a"}. An odd count is logged and nothing is sent, null args send an empty table, and a
	/// repeated key throws from Hashtable.Add. The request always goes with blockScreen true.
	/// </summary>
	public void SendRequest( Action<bool, object> callback, params string[] args)
    {
        if (args != null && (args.Length & 1) == 1)
        {
            Debug.LogError("Argument list must be even");
            return;
        }
        Hashtable ht = new Hashtable();
        if (args != null)
        {
            for (int i = 0; i < args.Length; i += 2)
            {
                ht.Add(args[i], args[i + 1]);
            }
        }

        SendRequest(ht, callback);
    }

    public void SendLoader( Hashtable postData = null, Action<bool, object> callback = null, bool autoRetry = true, bool useStack = false)
    {
        RequestManager.inst.SendLoader( Action, postData, callback, autoRetry, useStack);
    }

    public void Dispose()
    {
        _action = null;
        messageEvent = null;
    }

    public string Action
    {
        get
        {
            return _action;
        }
    }
}
