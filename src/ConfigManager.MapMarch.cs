
/// <summary>
/// ConfigManager: the tables whose classes belong to the map and march part. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    public ConfigFallenKnightScoreReq DB_FallenKnightScoreReq
    {
        get { return GetTable<ConfigFallenKnightScoreReq>(ConfigConst.str_json_file_fallen_knight_score_req, (table, res) => table.BuildDB(res)); }
    }

    public ConfigFallenKnightScoreReq _DB_FallenKnightScoreReq
    {
        get { return GetTable<ConfigFallenKnightScoreReq>(ConfigConst.str_json_file_fallen_knight_score_req, (table, res) => table.BuildDB(res)); }
    }
}
