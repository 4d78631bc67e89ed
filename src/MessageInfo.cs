/*
 * Carries one message through MessageHub: action name, data, payload, text, time stamp, result
 * flag and callback, each kept in a plain field behind a property. Instances come from the hub's
 * pool, and Dispose resets every field to its default so a reused instance starts empty.
 */
using UnityEngine;
using System;


public class MessageInfo
{
    
    public string Action
    {
        set { _action = value; }
        get { return _action; }
    }
    public object Data
    {
        set { _data = value; }
        get { return _data; }
    }
    public object Payload
    {
        set { _payload = value; }
        get { return _payload; }
    }
    public string Message
    {
        set { _message = value; }
        get { return _message; }
    }
    /// <summary>
    /// A value above zero makes MessageHub set the server time and pass Data on to the database
    /// manager.
    /// </summary>
    public long TimeStamp
    {
        set { _time = value; }
        get { return _time; }
    }
    public bool Ret
    {
        set { _ret = value; }
        get { return _ret; }
    }
    public Action<bool, object> Callback
    {
        set { _callback = value; }
        get { return _callback; }
    }

    public void Dispose()
    {
        _time = 0;
        _data = null;
        _action = null;
        _payload = null;
        _ret = false;
        _callback = null;
        _message = null;
    }

    #region Private Member

    long _time;
    object _data;
    string _action;
    object _payload;
    string _message;
    bool _ret;
    Action<bool, object> _callback;

    #endregion
}
