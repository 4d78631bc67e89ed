/*
 * Shows one arena battle-record row from a result-popup parameter: how long ago the battle was,
 * the opponent's name with alliance, and a colored outcome. The parameter is kept so that viewing
 * the report opens the arena result popup with the same data.
 */
using System.Collections.Generic;
using DB;
using UnityEngine;

public class DKArenaRecodeItem : MonoBehaviour
{
    public UILabel time;
    public UILabel userName;
    public UILabel isWin;

    private DragonKnightPVPResultPopup.Parameter _data;

    public void OnViewReport()
    {
        UI.UIManager.inst.OpenPopup("DragonKnight/DragonKnightArenaResultPopup", _data);
    }

    public void SetData(DragonKnightPVPResultPopup.Parameter data)
    {
        _data = data;
        this.time.text = GetFormatTime(data.time);
        this.userName.text = data.target.userName_Alliance_Name;
        var playerResult = Utils.XLAT("dragon_knight_pvp_success");
        isWin.color = Color.green;
        // Outcome codes: 0 is a red loss, 2 is a white draw, and any other value is a green win.
        if(data.win == 0)
        {
            playerResult = Utils.XLAT("dragon_knight_pvp_fail");
            isWin.color = Color.red;
        }
        else if(data.win == 2)
        {
            playerResult = Utils.XLAT("dragon_knight_pvp_draw");
            isWin.color = Color.white;
        }
        isWin.text = playerResult;
    }

    private string GetFormatTime(int startTime)
    {
        int serverTime = NetServerTime.inst.ServerTimestamp;
        // Elapsed seconds since the battle; anything under a minute, including a future start
        // time, shows the "less than a minute" text.
        int disTime = serverTime - startTime;
        
        if (disTime < 60)
        {
            return Utils.XLAT("chat_time_less_than_min");
        }

        // Example: 90061 seconds gives day 90061/3600/24 = 1, hour 25 % 24 = 1 and minute 61 / 60
        // = 1.
        int day = disTime / 3600 / 24;
        int hour = disTime / 3600 % 24;
        int min = disTime % 3600 / 60;

        Dictionary<string, string> p = new Dictionary<string, string>();
        // Zero days or zero hours become empty parts, but minutes are always present because they
        // are never negative at this point.
        p.Add("d", day > 0 ? day.ToString() + Utils.XLAT("chat_time_day") : string.Empty);
        p.Add("h", hour > 0 ? hour.ToString() + Utils.XLAT("chat_time_hour") : string.Empty);
        p.Add("m", min >= 0 ? min.ToString() + Utils.XLAT("chat_time_min") : string.Empty);
        return I2.Loc.ScriptLocalization.GetWithPara("chat_time_display", p, true);
    }
}
