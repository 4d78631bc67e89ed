using System;
using UnityEngine;

/// <summary>
/// The server's clock as the client sees it: the last server time received (from the manifest,
/// the login reply and every reply's "time"), moved on by the real time passed since. While the
/// sync runs, a ping every PING_INTERVAL seconds brings a fresh server time.
/// </summary>
public class NetServerTime
{
    public const int PING_INTERVAL = 60;
    private const int SecondsOfDay = 24 * 60 * 60;

    private static NetServerTime _instance;

    private bool _synced;
    private double _serverTime;
    private float _receivedAt;
    private bool _syncing;
    private int _lastPing;

    public static NetServerTime inst
    {
        get
        {
            if (_instance == null)
                _instance = new NetServerTime();
            return _instance;
        }
    }

    /// <summary>
    /// The time of the client's own clock, in Unix seconds.
    /// </summary>
    public long LocalTimestamp
    {
        get { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
    }

    /// <summary>
    /// The server time now, in Unix seconds with fractions; the client's own clock until the
    /// server has sent a time.
    /// </summary>
    public double UpdateTime
    {
        get
        {
            if (!_synced)
                return LocalTimestamp;
            return _serverTime + (Time.realtimeSinceStartup - _receivedAt);
        }
    }

    public int ServerTimestamp
    {
        get { return (int)UpdateTime; }
    }

    /// <summary>
    /// Takes a server time in seconds.
    /// </summary>
    public void SetServerTime(double seconds)
    {
        if (seconds <= 0)
            return;
        _serverTime = seconds;
        _receivedAt = Time.realtimeSinceStartup;
        _synced = true;
    }

    /// <summary>
    /// True when the given Unix time falls on the server's current UTC day.
    /// </summary>
    public bool IsToday(double timestamp)
    {
        if (timestamp <= 0)
            return false;
        return (long)timestamp / SecondsOfDay == (long)UpdateTime / SecondsOfDay;
    }

    /// <summary>
    /// Seconds left until the next UTC midnight of the server's clock.
    /// </summary>
    public int TodayLeftTimeUTC()
    {
        long now = (long)UpdateTime;
        return (int)(SecondsOfDay - now % SecondsOfDay);
    }

    public void StartSyncTime()
    {
        _syncing = true;
        _lastPing = ServerTimestamp;
        // A restart's Oscillator.Dispose drops every listener, so the sign-in after it subscribes again (once).
        Oscillator.Instance.secondEvent -= OnSecond;
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void StopSyncTime()
    {
        if (!_syncing)
            return;
        _syncing = false;
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecond;
    }

    private void OnSecond(int timestamp)
    {
        if (ServerTimestamp - _lastPing < PING_INTERVAL || RequestManager.inst == null)
            return;
        _lastPing = ServerTimestamp;
        RequestManager.inst.SendLoader(PortType.PLAYER_PING, null, null, false);
    }
}
