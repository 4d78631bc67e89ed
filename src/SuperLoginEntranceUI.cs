/*
 * Activity entrance button that shows or hides its own game object once a second, following
 * SuperLoginPayload.CanActivityShow for activityId. The secondEvent handler is attached in Start
 * and detached in OnDestroy, each only when Oscillator is available.
 */
using UnityEngine;
using UI;

public class SuperLoginEntranceUI : MonoBehaviour
{
    public string activityId;

    // Use this for initialization
    void Start()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent += OnSecondEvent;
        }
    }

    void OnDestroy()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    void OnSecondEvent(int time)
    {
        NGUITools.SetActive(gameObject, SuperLoginPayload.Instance.CanActivityShow(activityId));
    }

    public void OnEntranceClicked()
    {
        switch (activityId)
        {
            // Ids other than these two open nothing.
            case "super_log_in_christmas":
                UIManager.inst.OpenPopup("SuperLogin/SuperLoginChristmasEvePopup", null);
                break;
            case "super_log_in_1_year_celebration":
                UIManager.inst.OpenPopup("SuperLogin/FirstAnniversaryPopup", null);
                break;
        }
    }
}
