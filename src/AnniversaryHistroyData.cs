/*
 * Turns one pipe-separated history record into a localized line prefixed with how long ago it
 * happened. Parse reads the timestamp, the record type, a Base64-encoded name and a slot id. It
 * picks a text key by type, fills it with the name and the slot's localized name, and stores the
 * result in Content. GetFormatTime measures elapsed time against the server clock using the parsed
 * StartTime, so it only gives a meaningful value after Parse.
 */
using System.Collections.Generic;
using I2.Loc;
using System;
using System.Text;
public class AnniversaryHistroyData : IHistoryData
{
    private int _time;
    private string _content = string.Empty;
    public int StartTime
    {
        get
        {
            return _time;
        }
    }
    public string Content
    {
        get
        {
            return _content;
        }
        set
        {
            _content = value;
        }
    }
    /// <summary>
    /// Elapsed seconds split into days, hours and minutes. Example: 90061 seconds gives d=1, h=(25
    /// % 24)=1, m=61/60=1. Days and hours are left empty when zero, but minutes are added even when
    /// zero.
    /// </summary>
    private string GetFormatTime()
    {
        int ti = NetServerTime.inst.ServerTimestamp - StartTime;
        // Anything under a minute shows a single "less than a minute" text instead of the
        // breakdown.
        if (ti < 60)
        {
            return Utils.XLAT("chat_time_less_than_min");
        }
        int day = ti / 3600 / 24;
        int hor = (ti / 3600) % 24;
        int min = (ti % 3600) / 60;
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("d", day > 0 ? day.ToString() + Utils.XLAT("chat_time_day") : string.Empty);
        param.Add("h", hor > 0 ? hor.ToString() + Utils.XLAT("chat_time_hour") : string.Empty);
        param.Add("m", min >= 0 ? min.ToString() + Utils.XLAT("chat_time_min") : string.Empty);
        return ScriptLocalization.GetWithPara("chat_time_display", param,true);
    }
    public bool Parse(string json)
    {
        // Parse returns false only for empty input or fewer than four fields. A bad number in a
        // field just parses as 0.
        if (string.IsNullOrEmpty(json))
        {
            return false;
        }
        string[] index = json.Split('|');
        if (index.Length < 4)
        {
            return false;
        }
        int.TryParse(index[0], out _time);
        int type = 0;
        int.TryParse(index[1], out type);
        string content = Utils.XLAT(index[2]);
        // Field 2 goes through XLAT and is then Base64-decoded with Encoding.Default. Text that is
        // not valid Base64 makes Convert throw FormatException instead of returning false.
        byte[] bApllyAlliance = Convert.FromBase64String(content);
        content = Encoding.Default.GetString(bApllyAlliance);
        content = ScriptLocalization.Get(content, true);
        int slotId = 0;
        int.TryParse(index[3], out slotId);

        string contentKey = string.Empty;
        // The slot id is looked up as a string key. Types 1 and 3 read ainfo.LocalName, so they
        // need a matching config row.
        AnniversaryChampionMainInfo ainfo = ConfigManager.inst.DB_AnniversaryChampionMain.GetData(slotId + string.Empty);
        var paramer = new Dictionary<string, string>();
        switch (type)
        {
            case 1:
                contentKey = "event_1_year_tournament_tournament_victory_description";
                paramer.Add("1", content);
                paramer.Add("2", ainfo.LocalName);
                // Only a type 1 record sets IsAlly. Other types leave it unchanged.
                IsAlly = true;
                break;
            case 2:
                contentKey = "event_1_year_tournament_tournament_defeat_description";
                paramer.Add("1", content);
                break;
            case 3:
                contentKey = "event_1_year_tournament_tournament_defeat_result_description";
                // Type 3 puts the name under placeholder "0" and the slot under "1", unlike types
                // 1 and 2.
                paramer.Add("0", content);
                paramer.Add("1", ainfo.LocalName);
                break;
        }
        // Any other type leaves contentKey empty, but Content is still set and Parse still returns
        // true.
        Content = GetFormatTime()+" "+ScriptLocalization.GetWithPara(contentKey, paramer, true);
        return true;
    }
    public bool IsAlly { get; set; }
}
