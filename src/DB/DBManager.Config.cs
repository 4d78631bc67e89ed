namespace DB
{
    /// <summary>
    /// The player's tables that the config part's lookups read: the lord's learned talents.
    /// </summary>
    public partial class DBManager
    {
        public TalentDB DB_Talent { get; private set; }

        partial void InitConfigTables()
        {
            DB_Talent = new TalentDB();
            RegisterTable(TalentDB.KEY, DB_Talent.UpdateDatas, DB_Talent.RemoveDatas);
        }
    }
}
