namespace DB
{
    /// <summary>
    /// The tables of the city part: the cities, their buildings, the player's research, vault,
    /// month card and timer chest.
    /// </summary>
    public partial class DBManager
    {
        public CityDB DB_City { get; private set; }
        public CityMapDB DB_CityMap { get; private set; }
        public ResearchDB DB_Research { get; private set; }
        public TreasuryDB DB_Treasury { get; private set; }
        public MonthCardDB DB_MonthCard { get; private set; }
        public LocalTimerChestDB DB_Local_TimerChest { get; private set; }

        partial void InitCityTables()
        {
            DB_City = new CityDB();
            RegisterTable(CityDB.KEY, DB_City.UpdateDatas, DB_City.RemoveDatas);
            DB_CityMap = new CityMapDB();
            RegisterTable(CityMapDB.KEY, DB_CityMap.UpdateDatas, DB_CityMap.RemoveDatas);
            DB_Research = new ResearchDB();
            RegisterTable(ResearchDB.KEY, DB_Research.UpdateDatas, DB_Research.RemoveDatas);
            // The vault is filled from the bank that "player:loadUserBank" answers with
            // (VaultFunHelper), and from a reply's "user_bank" (the deposit's).
            DB_Treasury = new TreasuryDB();
            RegisterTable(TreasuryDB.KEY, (orgDatas, updateTime) => DB_Treasury.UpdateDatas(orgDatas as System.Collections.Hashtable, updateTime));
            DB_MonthCard = new MonthCardDB();
            RegisterTable(MonthCardDB.KEY, DB_MonthCard.UpdateDatas, DB_MonthCard.RemoveDatas);
            DB_Local_TimerChest = new LocalTimerChestDB();
            RegisterTable(LocalTimerChestDB.KEY, DB_Local_TimerChest.UpdateDatas);
        }
    }
}
