namespace DB
{
    /// <summary>
    /// The tables of the activity part: quests, achievements, the daily activities, the seven-day
    /// event, the treasure maps and the player's profile counters.
    /// </summary>
    public partial class DBManager
    {
        public QuestDB DB_Quest { get; private set; }
        public AchievementDB DB_Achievements { get; private set; }
        public DailyActivesDB DB_DailyActives { get; private set; }
        public SevenDaysDB DB_SevenDays { get; private set; }
        public SevenQuestsDB DB_SevenQuests { get; private set; }
        public TreasureMapDB DB_Treasure { get; private set; }
        public UserProfileDB DB_UserProfileDB { get; private set; }

        partial void InitActivityTables()
        {
            DB_Quest = new QuestDB();
            RegisterTable(QuestData2.Params.KEY, DB_Quest.UpdateDatas, DB_Quest.RemoveDatas);
            DB_Achievements = new AchievementDB();
            RegisterTable(AchievementDB.KEY, DB_Achievements.UpdateDatas, DB_Achievements.RemoveDatas);
            DB_DailyActives = new DailyActivesDB();
            RegisterTable(DailyActivesDB.KEY, DB_DailyActives.UpdateDatas, DB_DailyActives.RemoveDatas);
            RegisterTable(DailyActivesDB.POINT_KEY, DB_DailyActives.UpdatePointDatas);
            // Days before quests: a quest reads its event's last day to know if it expired.
            DB_SevenDays = new SevenDaysDB();
            RegisterTable(SevenDaysDB.KEY, DB_SevenDays.UpdateDatas, DB_SevenDays.RemoveDatas);
            DB_SevenQuests = new SevenQuestsDB();
            RegisterTable(SevenQuestsDB.KEY, DB_SevenQuests.UpdateDatas, DB_SevenQuests.RemoveDatas);
            DB_Treasure = new TreasureMapDB();
            RegisterTable(TreasureMapDB.KEY, DB_Treasure.UpdateDatas, DB_Treasure.RemoveDatas);
            DB_UserProfileDB = new UserProfileDB();
            RegisterTable(UserProfileDB.KEY, DB_UserProfileDB.UpdateDatas);
        }
    }
}
