/*
 * Renders one alliance boss history line. SetData turns the event's server timestamp into elapsed
 * seconds, and UpdateUI splits that into days, hours and minutes. UpdateUI then puts the localized
 * time, the player name and the translated boss name into the history description.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

public class AllianceBossHistoryItemRenderer : MonoBehaviour {

    public UILabel historyItem;

    int time;
    string playerName; 
    string bossName;

    public void SetData(int time, string playerName, string bossName)
    {
        // Stores the seconds elapsed since the event, not the timestamp itself.
        this.time = NetServerTime.inst.ServerTimestamp - time;
        this.playerName = playerName;
        this.bossName = bossName;
        UpdateUI();
    }

    void UpdateUI()
    {
        // e.g. 93780 seconds gives day 1, hour 2 and minute 3.
        int day = time / 3600 / 24;
        int hour = (time / 3600) % 24;
        int minute = (time % 3600) / 60;
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("d", day > 0 ? day.ToString() + Utils.XLAT("chat_time_day") : string.Empty);
        para.Add("h", hour > 0 ? hour.ToString() + Utils.XLAT("chat_time_hour") : string.Empty);
        // Days and hours are left out when zero, but minutes appear even at 0, e.g. 59 seconds
        // gives "0" minutes.
        para.Add("m", minute >= 0 ? minute.ToString() + Utils.XLAT("chat_time_min") : string.Empty);

        string timeString = I2.Loc.ScriptLocalization.GetWithPara("chat_time_display", para);
        para.Clear();
        para.Add("0", timeString);
        para.Add("1", playerName);
        // The boss name is used as a translation key, while the player name is inserted as it is.
        para.Add("2", Utils.XLAT(bossName));
        historyItem.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_portal_history_description", para);
    }
}
