/*
 * Shows a time string by copying it into the assigned label.
 */
using UnityEngine;

public class TimeEntryView : MonoBehaviour
{
    public UILabel timeLabel;

    public void UpdateUI(string time)
    {
        timeLabel.text = time;
    }
}
