/*
 * Holds one local notification: message, title and name, fire time, daily repeat flag, sound, id
 * and payload string. The title and name default to the localized game name at construction, and
 * the fire date defaults to the construction time.
 */
using System;
using I2.Loc;

public class NotificationData
{
    public const string VALUT = "1";
    public const string BLACK_MARKET = "3";
    public const string RECEPTION = "2";

    private DateTime _fireDate = DateTime.Now;
    private string _message;
    /// <summary>
    /// Looked up when each instance is created, so it uses the language active at that moment.
    /// </summary>
    private string _messageName = ScriptLocalization.Get("id_game_name",true);
    private string _messageTitle = ScriptLocalization.Get("id_game_name",true);
    private bool _isRepeatDay = false;
    private string _data = string.Empty;
    private string soudName;


    public NotificationData()
    {

    }

    public NotificationData(string message)
    {
        this.Message = message;
    }

    public NotificationData(string message, DateTime fireDate)
    {
        this.Message = message;
        this.FireDate = fireDate;
    }

    public DateTime FireDate
    {
        get { return _fireDate; }
        set { _fireDate = value; }
    }

    public int RemainTime{
        get;
        set;
    }
    
    public string MessageName
    {
        get{ return _messageName; }
        set{ _messageName = value; }
    }

    public string MessageTitle
    {
        get{ return _messageTitle; }
        set{ _messageTitle = value; }
    }

    public string Message
    {
        get { return _message; }
        set { _message = value; }
    }

    public bool IsRepeatDay
    {
        get { return _isRepeatDay; }
        set { _isRepeatDay = value; }
    }

    public string Data
    {
        get { return _data; }
        set { _data = value; }
    }
    public string ID{
        get;
        set;
    }

    public string SoundName{
        get{
            return soudName;
        }
        set{
            soudName = value;
        }
    }

    /// <summary>
    /// Keeps the calendar day of FireDate and replaces its time of day. For example, a fire date at
    /// 14:30 with Delay(9) becomes 09:00:00 on the same day, which can be earlier than now. Values
    /// out of range make the DateTime constructor throw ArgumentOutOfRangeException.
    /// </summary>
    public void Delay(int hour = 0, int minute = 0, int second = 0)
    {
        int year = _fireDate.Year;
        int month = _fireDate.Month;
        int day = _fireDate.Day;
        DateTime time = new DateTime (year, month, day, hour, minute, second);
        FireDate = time;
    }

    public string GetJSonContent()
    {
        return string.Empty;
    }
}
