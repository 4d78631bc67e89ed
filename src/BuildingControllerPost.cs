/*
 * Shows the post's timed chest state, refreshed once a second by Oscillator's secondEvent. Each
 * tick reads TimerChestManager to show or hide the arrival animation and to write or hide the
 * remaining time. A click opens the chest popup only while a chest is ready. OnEnable runs
 * InitBuilding, which subscribes the tick, and OnDisable and Dispose unsubscribe it.
 */
using UnityEngine;

public class BuildingControllerPost : BuildingControllerNew
{
    private bool _prepare = true;
    public TimerChestManager timerChestManager;
    public Animation postChestArrived;
    public TextMesh postArriveTime;
    /// <summary>
    /// The setter shows or hides the arrival animation object only when the value changes.
    /// </summary>
    bool prepare
    {
        get
        {
            return _prepare;
        }
        set
        {
            if (value != _prepare)
            {
                _prepare = value;
                postChestArrived.gameObject.SetActive(value);
            }
        }
    }
    public void OnBuildingClick()
    {
        if (timerChestManager.isPrepare)
        {
            timerChestManager.OpenTimerChestPopup();
        }
    }
    public void OnSeconed(int serverTime)
    {
        prepare = timerChestManager.isPrepare;
        postChestArrived.gameObject.SetActive(prepare);
        postArriveTime.text = Utils.FormatTime(timerChestManager.leftTime, false, false);
        // The time text is hidden when leftTime is 0.
        postArriveTime.gameObject.SetActive(timerChestManager.leftTime != 0);
    }
    public void OnEnable()
    {
        InitBuilding();
    }
    public void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSeconed;
        }
    }
    public override void InitBuilding()
    {
        base.InitBuilding();
        timerChestManager.Init();
        // Hides the arrival object if it was shown; _prepare starts true, so the first init always
        // hides it.
        prepare = false;
        Oscillator.Instance.secondEvent += OnSeconed;
    }
    public override void Dispose()
    {
        base.Dispose();

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSeconed;
        }
    }
}
