
/// <summary>
/// ConfigManager: the tables whose classes belong to the social part. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    public ConfigHelp DB_Help
    {
        get { return GetTable<ConfigHelp>(ConfigConst.str_json_file_help, (table, res) => table.BuildDB(res)); }
    }
}
