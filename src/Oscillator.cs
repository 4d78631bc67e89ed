using System;
using UnityEngine;

/// <summary>
/// The game's clock tick. updateEvent runs every frame with Time.time; secondEvent runs once each
/// time the server clock reaches a new second, with that server timestamp; threeSecondEvent every
/// third of those seconds. It lives on its own object across scene loads and is made on first use.
/// Utils runs its timed actions on it.
/// </summary>
public class Oscillator : MonoBehaviour
{
    private static Oscillator _instance;

    public event Action<double> updateEvent;
    public event Action<int> secondEvent;
    public event Action threeSecondEvent;

    private int _lastSecond = -1;
    private int _secondCount;

    public static Oscillator Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("Oscillator");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<Oscillator>();
            }
            return _instance;
        }
    }

    public static bool IsAvailable
    {
        get { return _instance != null; }
    }

    public NetServerTime ServerTime
    {
        get { return NetServerTime.inst; }
    }

    void Update()
    {
        if (updateEvent != null)
        {
            updateEvent(Time.time);
        }

        int now = NetServerTime.inst.ServerTimestamp;
        if (now != _lastSecond)
        {
            _lastSecond = now;
            if (secondEvent != null)
            {
                secondEvent(now);
            }
            _secondCount++;
            if (_secondCount % 3 == 0 && threeSecondEvent != null)
            {
                threeSecondEvent();
            }
        }
    }

    /// <summary>
    /// Drops every listener and timed action; the game restarts after this.
    /// </summary>
    public void Dispose()
    {
        updateEvent = null;
        secondEvent = null;
        threeSecondEvent = null;
        StopAllCoroutines();
        _lastSecond = -1;
        _secondCount = 0;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
