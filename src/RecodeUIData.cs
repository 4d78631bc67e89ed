using System.Collections;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// One line of a throne's or tower's war log: who attacked whom and when. Type says what
/// happened (1 attack won by the attacker, 2 attack repelled, 3 occupied); IsWonder marks lines
/// of the throne's own log.
/// </summary>
public class RecodeUIData
{
    public static class Params
    {
        public const string ATTACKER = "attacker";
        public const string DEFENDER = "defender";
        public const string NAME = "name";
        public const string TIME = "time";
        public const string TYPE = "type";
    }

    public string Attacker = string.Empty;

    public string Defender = string.Empty;

    /// <summary>
    /// The name of the throne or tower the line is about.
    /// </summary>
    public string Name = string.Empty;

    public int Time;

    public int Type;

    public bool IsWonder;

    public bool Decode(object orgData)
    {
        Hashtable data = orgData as Hashtable;
        if (data == null)
            return false;
        DB.DatabaseTools.UpdateData(data, Params.ATTACKER, ref Attacker);
        DB.DatabaseTools.UpdateData(data, Params.DEFENDER, ref Defender);
        DB.DatabaseTools.UpdateData(data, Params.NAME, ref Name);
        DB.DatabaseTools.UpdateData(data, Params.TIME, ref Time);
        DB.DatabaseTools.UpdateData(data, Params.TYPE, ref Type);
        return true;
    }

    /// <summary>
    /// The line's text: the log term of its type, filled with attacker, defender and name.
    /// </summary>
    public string GetContent()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("0", Attacker);
        parameters.Add("1", Defender);
        parameters.Add("2", IsWonder ? ScriptLocalization.Get("throne_wonder_name", true) : Name);
        return ScriptLocalization.GetWithPara("throne_war_log_type_" + Type, parameters, true);
    }
}
