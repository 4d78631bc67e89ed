/*
 * Creates the alliance tables and registers each one under its row key, together with the handlers
 * that apply incoming rows and removals. InitAllianceTables pairs each key with an update handler
 * and, for all but the stats table, a remove handler. Most handlers belong to the instances the
 * method stores in the properties. Members, diplomacy, help and trade go instead to static methods
 * of their container types. The registration order follows the dependency stated inside the
 * method.
 */
namespace DB
{
    /// <summary>
    /// The tables of the alliance part: alliances with their members, relations, help requests
    /// and trades; rallies; the alliance buildings on the map; research, store, boss, counters,
    /// gifts, applications and invitations, and the alliance quests.
    /// </summary>
    public partial class DBManager
    {
        /// <summary>
        /// The type (AllianceBuildingStaticInfo.type) of a fortress's config row.
        /// </summary>
        public enum AllianceFortressType
        {
            FORTRESS = 0,
            WATCH_TOWER = 1,
        }

        /// <summary>
        /// Each property is assigned once in InitAllianceTables, just before its handlers are
        /// registered, and only DBManager can set it.
        /// </summary>
        public AllianceDB DB_Alliance { get; private set; }
        public RallyDB DB_Rally { get; private set; }
        public AllianceFortressDB DB_AllianceFortress { get; private set; }
        public AllianceTempleDB DB_AllianceTemple { get; private set; }
        public AllianceWarehouseDB DB_AllianceWarehouse { get; private set; }
        public AllianceHospitalDB DB_AllianceHospital { get; private set; }
        public AlliancePortalDB DB_AlliancePortal { get; private set; }
        public AllianceSuperMineDB DB_AllianceSuperMine { get; private set; }
        public AllianceTechDB DB_AllianceTech { get; private set; }
        public AllianceInviteApplyDB DB_AllianceInviteApply { get; private set; }
        public AllianceStoreDB DB_AllianceStore { get; private set; }
        public AllianceBossDB DB_AllianceBoss { get; private set; }
        public AllianceInfoStatsDB DB_AllianceStats { get; private set; }
        public AllianceGiftDB DB_AllianceGift { get; private set; }
        public LocalTimerQuestDB DB_Local_TimerQuest { get; private set; }

        partial void InitAllianceTables()
        {
            // The alliances come first: the tables after them file their rows under the
            // alliance of each row.
            DB_Alliance = new AllianceDB();
            RegisterTable(AllianceDB.KEY, DB_Alliance.UpdateDatas, DB_Alliance.RemoveDatas);
            // These four tables have no instance property; their rows go straight to the static
            // UpdateDatas and RemoveDatas of the container types.
            RegisterTable(AllianceMemberData.Params.KEY, AllianceMembersContainer.UpdateDatas, AllianceMembersContainer.RemoveDatas);
            RegisterTable(AllianceDiplomacyData.Params.KEY, AllianceDiplomacyContainer.UpdateDatas, AllianceDiplomacyContainer.RemoveDatas);
            RegisterTable(AllianceHelpData.Params.KEY, AllianceHelpContainer.UpdateDatas, AllianceHelpContainer.RemoveDatas);
            RegisterTable(AllianceTradeData.Params.KEY, AllianceTradeContainer.UpdateDatas, AllianceTradeContainer.RemoveDatas);

            // Some keys are taken from the table type's KEY and others from the data type's
            // Params.KEY. Whichever constant is named here is the key the handlers answer to.
            DB_Rally = new RallyDB();
            RegisterTable(RallyDB.KEY, DB_Rally.UpdateDatas, DB_Rally.RemoveDatas);
            DB_AllianceFortress = new AllianceFortressDB();
            RegisterTable(AllianceFortressDB.KEY, DB_AllianceFortress.UpdateDatas, DB_AllianceFortress.RemoveDatas);
            DB_AllianceTemple = new AllianceTempleDB();
            RegisterTable(AllianceTempleData.Params.KEY, DB_AllianceTemple.UpdateDatas, DB_AllianceTemple.RemoveDatas);
            DB_AllianceWarehouse = new AllianceWarehouseDB();
            RegisterTable(AllianceWareHouseData.Params.KEY, DB_AllianceWarehouse.UpdateDatas, DB_AllianceWarehouse.RemoveDatas);
            DB_AllianceHospital = new AllianceHospitalDB();
            RegisterTable(AllianceHospitalDB.KEY, DB_AllianceHospital.UpdateDatas, DB_AllianceHospital.RemoveDatas);
            DB_AlliancePortal = new AlliancePortalDB();
            RegisterTable(AlliancePortalDB.KEY, DB_AlliancePortal.UpdateDatas, DB_AlliancePortal.RemoveDatas);
            DB_AllianceSuperMine = new AllianceSuperMineDB();
            RegisterTable(AllianceSuperMineDB.KEY, DB_AllianceSuperMine.UpdateDatas, DB_AllianceSuperMine.RemoveDatas);
            DB_AllianceTech = new AllianceTechDB();
            RegisterTable(AllianceTechDB.KEY, DB_AllianceTech.UpdateDatas, DB_AllianceTech.RemoveDatas);
            DB_AllianceInviteApply = new AllianceInviteApplyDB();
            RegisterTable(AllianceInviteApplyDB.KEY, DB_AllianceInviteApply.UpdateDatas, DB_AllianceInviteApply.RemoveDatas);
            DB_AllianceStore = new AllianceStoreDB();
            RegisterTable(AllianceStoreDB.KEY, DB_AllianceStore.UpdateDatas, DB_AllianceStore.RemoveDatas);
            DB_AllianceBoss = new AllianceBossDB();
            RegisterTable(AllianceBossDB.KEY, DB_AllianceBoss.UpdateDatas, DB_AllianceBoss.RemoveDatas);
            DB_AllianceStats = new AllianceInfoStatsDB();
            // The stats table is registered with an update handler only, so no remove handler is
            // given for its key.
            RegisterTable(AllianceInfoStatsDB.KEY, DB_AllianceStats.UpdateDatas);
            DB_AllianceGift = new AllianceGiftDB();
            RegisterTable(AllianceGiftDB.KEY, DB_AllianceGift.UpdateDatas, DB_AllianceGift.RemoveDatas);
            // The local timer quest table is created and registered here alongside the alliance
            // tables, with both handlers.
            DB_Local_TimerQuest = new LocalTimerQuestDB();
            RegisterTable(LocalTimerQuestDB.KEY, DB_Local_TimerQuest.UpdateDatas, DB_Local_TimerQuest.RemoveDatas);
        }
    }
}
