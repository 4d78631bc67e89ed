namespace DB
{
    /// <summary>
    /// The tables of the dragon, the dragon knight, the legends, the hero cards and the artifacts:
    /// the dragons and their learned skills, the dragon knights, their dungeon runs, learned
    /// talents and arena records, the recruited legends and their slots, the council's hero cards,
    /// the temple's summoning and the kingdoms' artifacts.
    /// </summary>
    public partial class DBManager
    {
        public DragonDB DB_Dragon { get; private set; }
        public DragonSkillDB DB_DragonSkill { get; private set; }
        public DragonKnightDB DB_DragonKnight { get; private set; }
        public DragonKnightDungeonDB DB_DragonKnightDungeon { get; private set; }
        public DragonKnightTalentDB DB_DragonKnightTalent { get; private set; }
        public DKArenaDB DB_DKArenaDB { get; private set; }
        public LegendDB DB_Legend { get; private set; }
        public LegendCardDB DB_LegendCard { get; private set; }
        public LegendTempleDB DB_LegendTemple { get; private set; }
        public ArtifactDB DB_Artifact { get; private set; }

        partial void InitDragonHeroTables()
        {
            DB_Dragon = new DragonDB();
            RegisterTable(DragonDB.KEY, DB_Dragon.UpdateDatas, DB_Dragon.RemoveDatas);
            DB_DragonSkill = new DragonSkillDB();
            RegisterTable(DragonSkillDB.KEY, DB_DragonSkill.UpdateDatas, DB_DragonSkill.RemoveDatas);
            DB_DragonKnight = new DragonKnightDB();
            RegisterTable(DragonKnightDB.KEY, DB_DragonKnight.UpdateDatas, DB_DragonKnight.RemoveDatas);
            DB_DragonKnightDungeon = new DragonKnightDungeonDB();
            RegisterTable(DragonKnightDungeonDB.KEY, DB_DragonKnightDungeon.UpdateDatas, DB_DragonKnightDungeon.RemoveDatas);
            DB_DragonKnightTalent = new DragonKnightTalentDB();
            RegisterTable(DragonKnightTalentDB.KEY, DB_DragonKnightTalent.UpdateDatas, DB_DragonKnightTalent.RemoveDatas);
            DB_DKArenaDB = new DKArenaDB();
            RegisterTable(DKArenaDB.KEY, DB_DKArenaDB.UpdateDatas);
            DB_Legend = new LegendDB();
            RegisterTable(LegendDB.KEY, DB_Legend.UpdateDatas, DB_Legend.RemoveDatas);
            RegisterTable(LegendDB.SLOT_KEY, DB_Legend.UpdateSlotDatas);
            DB_LegendCard = new LegendCardDB();
            RegisterTable(LegendCardDB.KEY, DB_LegendCard.UpdateDatas, DB_LegendCard.RemoveDatas);
            DB_LegendTemple = new LegendTempleDB();
            RegisterTable(LegendTempleDB.KEY, DB_LegendTemple.UpdateDatas);
            DB_Artifact = new ArtifactDB();
            RegisterTable(ArtifactDB.KEY, DB_Artifact.UpdateDatas, DB_Artifact.RemoveDatas);
        }
    }
}
