using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

namespace March
{
    /// <summary>
    /// Sends the player's march requests to the server and keeps one March for every march in the
    /// march table, its troop view while the kingdom or pit map is loaded (a speed-up opened in the
    /// city finds the march too). The views follow the table: a march that is created, updated or
    /// removed there is shown, moved or finished.
    /// Each of the player's own marches keeps a timer job, which the timers over the map list.
    /// </summary>
    public class MarchSystem
    {
        /// <summary>
        /// The missile effects a formation fires when it attacks; the names are the missile system
        /// ids registered with MissileSystemManager.
        /// </summary>
        public enum MissileType
        {
            none,
            arrow_system,
            rock_system,
        }

        /// <summary>
        /// The result of a local check before a rally or a reinforcement. none means allowed.
        /// </summary>
        public enum LocalMarchCheckType
        {
            none = 0,
            no_alliance,
            no_war_rally,
            no_march_slot,
            already_in_rally,
            other_kingdom,
            not_alliance_member,
            already_reinforced,
        }

        private const string MISSILE_PATH = "Prefab/Missiles/";
        private const string RECALL_DIALOG = "MarchCallbackDlg";

        public Dictionary<long, global::March.March> marches = new Dictionary<long, global::March.March>();

        /// <summary>
        /// The timer job of each of the player's own marches, by march id: the event of the march's
        /// leg, its times, and the data the timers over the map read ({"marchId", "marchData"}, and
        /// "rally_id" for a march waiting in its rally).
        /// </summary>
        private readonly Dictionary<long, long> _timerJobs = new Dictionary<long, long>();

        private bool _isReady;

        public MarchSystem()
        {
            DBManager.inst.DB_March.onDataCreate += OnMarchCreate;
            DBManager.inst.DB_March.onDataUpdate += OnMarchUpdate;
            DBManager.inst.DB_March.onDataRemove += OnMarchRemove;
        }

        /// <summary>
        /// True while a map scene is loaded and its marches are shown.
        /// </summary>
        public bool IsReady
        {
            get { return _isReady; }
        }

        /// <summary>
        /// How many rallies, marches and fallen knight attacks the alliance war list holds.
        /// </summary>
        public int allianceWarCount
        {
            get
            {
                AllianceWarManager manager = PlayerData.inst.allianceWarManager;
                if (manager == null)
                    return 0;
                return manager.warRallys.Count + manager.warMarchs.Count + manager.knightMarches.Count;
            }
        }

        #region scene

        /// <summary>
        /// Called when the map is set up: registers the missile effects and builds a view for every
        /// march the table already holds.
        /// </summary>
        public void LoadScene()
        {
            MissileSystemManager.Instance.RegisterMissileSystem(MissileType.arrow_system.ToString(), MISSILE_PATH + MissileType.arrow_system);
            MissileSystemManager.Instance.RegisterMissileSystem(MissileType.rock_system.ToString(), MISSILE_PATH + MissileType.rock_system);
            _isReady = true;
            List<MarchData> list = DBManager.inst.DB_March.Marches;
            for (int i = 0; i < list.Count; i++)
            {
                AddMarch(list[i].marchId);
            }
        }

        /// <summary>
        /// Called when the map is left: every view is released and the missiles are unloaded; the
        /// marches the table still holds are kept without their views.
        /// </summary>
        public void ExitScene()
        {
            _isReady = false;
            List<long> ids = new List<long>(marches.Keys);
            for (int i = 0; i < ids.Count; i++)
            {
                marches[ids[i]].DeleteView();
                if (DBManager.inst.DB_March.Get(ids[i]) == null)
                    marches.Remove(ids[i]);
            }
            MissileSystemManager.Instance.UnloadAll();
        }

        public void Dispose()
        {
            ExitScene();
            List<long> timed = new List<long>(_timerJobs.Keys);
            for (int i = 0; i < timed.Count; i++)
            {
                RemoveTimerJob(timed[i]);
            }
            if (DBManager.inst != null && DBManager.inst.DB_March != null)
            {
                DBManager.inst.DB_March.onDataCreate -= OnMarchCreate;
                DBManager.inst.DB_March.onDataUpdate -= OnMarchUpdate;
                DBManager.inst.DB_March.onDataRemove -= OnMarchRemove;
            }
        }

        /// <summary>
        /// Keeps a March for the march (a view only on the map); one kept from the city gets its view
        /// once the map is loaded.
        /// </summary>
        private void AddMarch(long marchId)
        {
            global::March.March march;
            if (!marches.TryGetValue(marchId, out march))
            {
                march = new global::March.March(marchId);
                if (march.marchData == null)
                    return;
                marches.Add(marchId, march);
            }
            else if (march.troopsView != null)
                return;
            if (_isReady)
                march.ReloadControler();
        }

        private static JobEvent TimerEvent(MarchData.MarchState state)
        {
            switch (state)
            {
                case MarchData.MarchState.marching:
                    return JobEvent.JOB_PVP_MARCHING;
                case MarchData.MarchState.returning:
                case MarchData.MarchState.scoutReturning:
                    return JobEvent.JOB_PVP_RETURNING;
                case MarchData.MarchState.gathering:
                    return JobEvent.JOB_PVP_GATHERING;
                case MarchData.MarchState.encamping:
                case MarchData.MarchState.encamped:
                    return JobEvent.JOB_PVP_ENCAMPING;
                case MarchData.MarchState.reinforcing:
                    return JobEvent.JOB_PVP_REINFORCING;
                case MarchData.MarchState.rallying:
                    return JobEvent.JOB_PVP_WAIT_RALLY;
                case MarchData.MarchState.holding_wonder:
                    return JobEvent.JOB_PVP_HODING_WONDER;
                case MarchData.MarchState.defending_fortress:
                    return JobEvent.JOB_PVP_DEFENDING_FORTRESS;
                case MarchData.MarchState.demolishing_fortress:
                    return JobEvent.JOB_PVP_DEMOLISHING_FORTRESS;
                case MarchData.MarchState.building:
                    return JobEvent.JOB_PVP_BUILDING;
                default:
                    return JobEvent.JOB_UNKNOWN;
            }
        }

        /// <summary>
        /// Keeps the timer job of the player's march in step with its state and times: the same
        /// leg moves its times, another leg takes a new job.
        /// </summary>
        private void UpdateTimerJob(long marchId)
        {
            MarchData data = DBManager.inst.DB_March.Get(marchId);
            JobEvent evt = data != null && data.ownerUid == PlayerData.inst.uid ? TimerEvent(data.state) : JobEvent.JOB_UNKNOWN;
            long jobId;
            JobHandle job = _timerJobs.TryGetValue(marchId, out jobId) ? JobManager.Instance.GetJob(jobId) : null;
            if (job != null && evt != JobEvent.JOB_UNKNOWN && job.GetJobEvent() == evt)
            {
                job.Reset(data.startTime, data.endTime);
                return;
            }
            RemoveTimerJob(marchId);
            if (evt == JobEvent.JOB_UNKNOWN)
                return;
            Hashtable table = new Hashtable { { "marchId", marchId }, { "marchData", data } };
            if (evt == JobEvent.JOB_PVP_WAIT_RALLY)
                table["rally_id"] = data.rallyId;
            _timerJobs[marchId] = JobManager.Instance.CreateClientJob(evt, data.startTime, data.endTime, table, null);
        }

        private void RemoveTimerJob(long marchId)
        {
            long jobId;
            if (_timerJobs.TryGetValue(marchId, out jobId))
            {
                _timerJobs.Remove(marchId);
                JobManager.Instance.RemoveJob(jobId);
            }
        }

        private void OnMarchCreate(long marchId)
        {
            UpdateTimerJob(marchId);
            AddMarch(marchId);
        }

        private void OnMarchUpdate(long marchId)
        {
            UpdateTimerJob(marchId);
            if (!_isReady)
                return;
            global::March.March march;
            if (!marches.TryGetValue(marchId, out march))
            {
                AddMarch(marchId);
                return;
            }
            MarchData data = DBManager.inst.DB_March.Get(marchId);
            march.UpdateMarchData(data);
            // A fortress attack that heads home has finished with the fortress.
            if (data != null && data.IsAttackFortress && data.IsReturn)
            {
                march.FortressAttackDone();
            }
        }

        private void OnMarchRemove(long marchId)
        {
            RemoveTimerJob(marchId);
            global::March.March march;
            if (marches.TryGetValue(marchId, out march))
            {
                march.Dispose();
            }
        }

        /// <summary>
        /// Called by a March once its data is cleared.
        /// </summary>
        public void DisposeMarch(long marchId)
        {
            marches.Remove(marchId);
        }

        /// <summary>
        /// A rally attack has ended: the marches that joined it, and every other march of the same
        /// rally, may now finish.
        /// </summary>
        public void MarchDoneHandler(long rallyId, List<long> rallyJoinMarchId)
        {
            List<global::March.March> list = new List<global::March.March>(marches.Values);
            for (int i = 0; i < list.Count; i++)
            {
                global::March.March march = list[i];
                if (march.marchData == null)
                    continue;
                if ((rallyId > 0 && march.marchData.rallyId == rallyId)
                    || (rallyJoinMarchId != null && rallyJoinMarchId.Contains(march.marchData.marchId)))
                {
                    march.RallyAttackDone();
                }
            }
        }

        /// <summary>
        /// True while the attack march of the rally is still on the map.
        /// </summary>
        public bool GetRallyAttackMarch(long rallyId)
        {
            if (rallyId <= 0)
                return false;
            foreach (global::March.March march in marches.Values)
            {
                MarchData data = march.marchData;
                if (data != null && data.rallyId == rallyId && IsRallyAttackType(data.type))
                    return true;
            }
            return false;
        }

        private static bool IsRallyAttackType(MarchData.MarchType type)
        {
            return type == MarchData.MarchType.rally_attack
                || type == MarchData.MarchType.gve_rally_attack
                || type == MarchData.MarchType.rab_rally_attack;
        }

        #endregion

        #region checks

        public void ShowMaxMarchSlotMessage()
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_march_slot_full"), null, 4f, false);
        }

        private bool HasFreeMarchSlot()
        {
            return DBManager.inst.DB_March.marchOwner.Count < PlayerData.inst.playerCityData.marchSlot;
        }

        /// <summary>
        /// A rally needs an alliance, a war rally building, a free march slot, a target in the
        /// player's kingdom, and no other rally of the player still gathering.
        /// </summary>
        public LocalMarchCheckType CanRally(Coordinate target)
        {
            if (PlayerData.inst.allianceId == 0)
                return LocalMarchCheckType.no_alliance;
            if (CityManager.inst.GetHighestBuildingLevelFor("war_rally") <= 0)
                return LocalMarchCheckType.no_war_rally;
            if (!HasFreeMarchSlot())
                return LocalMarchCheckType.no_march_slot;
            if (target.K != PlayerData.inst.playerCityData.cityLocation.K)
                return LocalMarchCheckType.other_kingdom;
            if (DBManager.inst.DB_March.GetOwnerListByType(MarchData.MarchType.rally).Count > 0
                || DBManager.inst.DB_March.GetOwnerListByType(MarchData.MarchType.gve_rally).Count > 0
                || DBManager.inst.DB_March.GetOwnerListByType(MarchData.MarchType.rab_rally).Count > 0)
                return LocalMarchCheckType.already_in_rally;
            return LocalMarchCheckType.none;
        }

        /// <summary>
        /// Reinforcements go to a city of the player's own alliance in the same kingdom, one march
        /// to a player at a time.
        /// </summary>
        public LocalMarchCheckType CanReinforce(Coordinate target)
        {
            if (!HasFreeMarchSlot())
                return LocalMarchCheckType.no_march_slot;
            if (target.K != PlayerData.inst.playerCityData.cityLocation.K)
                return LocalMarchCheckType.other_kingdom;
            TileData tile = PVPMapData.MapData.GetReferenceAt(target);
            if (tile != null && tile.TileType == TileType.City)
            {
                if (PlayerData.inst.allianceId == 0 || tile.AllianceID != PlayerData.inst.allianceId)
                    return LocalMarchCheckType.not_alliance_member;
                if (DBManager.inst.DB_March.IsTargetUserBeReinforced(tile.OwnerID))
                    return LocalMarchCheckType.already_reinforced;
            }
            return LocalMarchCheckType.none;
        }

        public string GetCheckTypeMsg(LocalMarchCheckType type)
        {
            switch (type)
            {
                case LocalMarchCheckType.no_alliance:
                    return Utils.XLAT("toast_alliance_rally_unavailable");
                case LocalMarchCheckType.no_war_rally:
                    return Utils.XLAT("kingdom_info_rally_description");
                case LocalMarchCheckType.no_march_slot:
                    return Utils.XLAT("toast_march_slot_full");
                case LocalMarchCheckType.already_in_rally:
                    return Utils.XLAT("march_already_in_rally_warning");
                case LocalMarchCheckType.other_kingdom:
                    return Utils.XLAT("toast_alliance_rally_in_other_kingdom");
                case LocalMarchCheckType.not_alliance_member:
                    return Utils.XLAT("embassy_target_no_embassy");
                case LocalMarchCheckType.already_reinforced:
                    return Utils.XLAT("embassy_reinforcement_capacity_full");
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region requests

        private static Hashtable MarchRequest(Coordinate target, Hashtable troops, bool withDragon)
        {
            Hashtable postData = new Hashtable();
            postData["uid"] = PlayerData.inst.uid;
            postData["k"] = target.K;
            postData["x"] = target.X;
            postData["y"] = target.Y;
            postData["troops"] = troops;
            postData["dragon"] = withDragon ? 1 : 0;
            return postData;
        }

        /// <summary>
        /// The server's march kind for a march chosen in the march dialog.
        /// </summary>
        private static MarchData.MarchType ServerMarchType(MarchAllocDlg.MarchType type)
        {
            switch (type)
            {
                case MarchAllocDlg.MarchType.cityAttack:
                    return MarchData.MarchType.city_attack;
                case MarchAllocDlg.MarchType.encampAttack:
                    return MarchData.MarchType.encamp_attack;
                case MarchAllocDlg.MarchType.gatherAttack:
                    return MarchData.MarchType.gather_attack;
                case MarchAllocDlg.MarchType.fortressAttack:
                    return MarchData.MarchType.fortress_attack;
                case MarchAllocDlg.MarchType.wonderAttack:
                    return MarchData.MarchType.wonder_attack;
                case MarchAllocDlg.MarchType.templeAttack:
                    return MarchData.MarchType.temple_attack;
                case MarchAllocDlg.MarchType.gather:
                    return MarchData.MarchType.gather;
                case MarchAllocDlg.MarchType.encamp:
                    return MarchData.MarchType.encamp;
                case MarchAllocDlg.MarchType.monsterAttack:
                    return MarchData.MarchType.monster_attack;
                case MarchAllocDlg.MarchType.worldBossAttack:
                    return MarchData.MarchType.world_boss_attack;
                case MarchAllocDlg.MarchType.miniWonderAttack:
                    return MarchData.MarchType.mini_wonder_attack;
                case MarchAllocDlg.MarchType.dig:
                    return MarchData.MarchType.dig;
                case MarchAllocDlg.MarchType.digAttack:
                    return MarchData.MarchType.dig_attack;
                case MarchAllocDlg.MarchType.allianceCityBuild:
                case MarchAllocDlg.MarchType.allianceMineBuild:
                    return MarchData.MarchType.build;
                case MarchAllocDlg.MarchType.allianceMineReinforce:
                case MarchAllocDlg.MarchType.fortressReinforce:
                    return MarchData.MarchType.fortress_reinforce;
                case MarchAllocDlg.MarchType.templeReinforce:
                    return MarchData.MarchType.temple_reinforce;
                case MarchAllocDlg.MarchType.wonderReinforce:
                case MarchAllocDlg.MarchType.wonderOccupy:
                    return MarchData.MarchType.wonder_reinforce;
                case MarchAllocDlg.MarchType.reinforce:
                    return MarchData.MarchType.reinforce;
                default:
                    return MarchData.MarchType.attack;
            }
        }

        public void StartMarch(MarchAllocDlg.MarchType marchType, Coordinate target, Hashtable troops, bool withDragon, Action<bool, object> callback)
        {
            Hashtable postData = MarchRequest(target, troops, withDragon);
            postData["march_type"] = ServerMarchType(marchType).ToString();
            MessageHub.inst.GetPortByAction(PortType.PVP_START_MARCH).SendRequest(postData, callback, true);
        }

        public void StartReinforce(Coordinate target, Hashtable troops, bool withDragon, Action<bool, object> callback)
        {
            MessageHub.inst.GetPortByAction(PortType.PVP_START_REINFORCE).SendRequest(MarchRequest(target, troops, withDragon), callback, true);
        }

        public void StartJoinFortress(Coordinate target, Hashtable troops, bool withDragon, Action<bool, object> callback)
        {
            MessageHub.inst.GetPortByAction(PortType.PVP_START_REINFORCE_FORTRESS).SendRequest(MarchRequest(target, troops, withDragon), callback, true);
        }

        public void StartJoinWonder(Coordinate target, Hashtable troops, bool withDragon, Action<bool, object> callback)
        {
            MessageHub.inst.GetPortByAction(PortType.PVP_START_REINFORCE_WONDER).SendRequest(MarchRequest(target, troops, withDragon), callback, true);
        }

        public void StartJoinTemple(Coordinate target, Hashtable troops, bool withDragon, Action<bool, object> callback)
        {
            MessageHub.inst.GetPortByAction(PortType.PVP_START_REINFORCE_TEMPLE).SendRequest(MarchRequest(target, troops, withDragon), callback, true);
        }

        public void JoinRally(long rallyId, Hashtable troops, bool withDragon, Action<bool, object> callback)
        {
            Hashtable postData = new Hashtable();
            postData["uid"] = PlayerData.inst.uid;
            postData["rally_id"] = rallyId;
            postData["troops"] = troops;
            postData["dragon"] = withDragon ? 1 : 0;
            MessageHub.inst.GetPortByAction(PortType.RALLY_JOIN_RALLY).SendRequest(postData, callback, true);
        }

        /// <summary>
        /// waitTime is the gathering time in seconds the leader picked.
        /// </summary>
        public void StartRally(Coordinate target, Hashtable troops, int waitTime, bool withDragon, Action<bool, object> callback)
        {
            Hashtable postData = MarchRequest(target, troops, withDragon);
            postData["time"] = waitTime;
            MessageHub.inst.GetPortByAction(PortType.RALLY_START_RALLY).SendRequest(postData, callback, true);
        }

        public void StartGvERally(Coordinate target, int bossIndex, Hashtable troops, int waitTime, bool withDragon, Action<bool, object> callback)
        {
            Hashtable postData = MarchRequest(target, troops, withDragon);
            postData["time"] = waitTime;
            postData["boss_index"] = bossIndex;
            MessageHub.inst.GetPortByAction(PortType.RALLY_START_GVE_RALLY).SendRequest(postData, callback, true);
        }

        public void StartRabRally(Coordinate target, Hashtable troops, int waitTime, bool withDragon, Action<bool, object> callback)
        {
            Hashtable postData = MarchRequest(target, troops, withDragon);
            postData["time"] = waitTime;
            MessageHub.inst.GetPortByAction(PortType.RALLY_START_RAB_RALLY).SendRequest(postData, callback, true);
        }

        public void StartScout(Coordinate target)
        {
            if (!HasFreeMarchSlot())
            {
                ShowMaxMarchSlotMessage();
                return;
            }
            Hashtable postData = new Hashtable();
            postData["uid"] = PlayerData.inst.uid;
            postData["k"] = target.K;
            postData["x"] = target.X;
            postData["y"] = target.Y;
            MessageHub.inst.GetPortByAction(PortType.PVP_START_SCOUT).SendRequest(postData, null, true);
        }

        /// <summary>
        /// Sends resources to an alliance member's city.
        /// </summary>
        public void StartTrade(long targetUid, Hashtable resources, Action<bool, object> callback)
        {
            Hashtable postData = new Hashtable();
            postData["uid"] = PlayerData.inst.uid;
            postData["target_uid"] = targetUid;
            postData["march_type"] = MarchData.MarchType.trade.ToString();
            postData["resources"] = resources;
            MessageHub.inst.GetPortByAction(PortType.PVP_START_MARCH).SendRequest(postData, callback, true);
        }

        /// <summary>
        /// Carries resources to the alliance warehouse for storing.
        /// </summary>
        public void StartTradeWareHouse(Coordinate warehouse, Hashtable resources, Action<bool, object> callback)
        {
            SendWarehouseMarch(MarchData.MarchType.trade_warehouse, warehouse, resources, callback);
        }

        /// <summary>
        /// Fetches stored resources back from the alliance warehouse.
        /// </summary>
        public void StartFetchWareHouse(Coordinate warehouse, Hashtable resources, Action<bool, object> callback)
        {
            SendWarehouseMarch(MarchData.MarchType.fetch_warehouse, warehouse, resources, callback);
        }

        private void SendWarehouseMarch(MarchData.MarchType type, Coordinate warehouse, Hashtable resources, Action<bool, object> callback)
        {
            Hashtable postData = new Hashtable();
            postData["uid"] = PlayerData.inst.uid;
            postData["k"] = warehouse.K;
            postData["x"] = warehouse.X;
            postData["y"] = warehouse.Y;
            postData["march_type"] = type.ToString();
            postData["resources"] = resources;
            MessageHub.inst.GetPortByAction(PortType.PVP_START_TRADE_FETCH_WAREHOUSE).SendRequest(postData, callback, true);
        }

        /// <summary>
        /// Brings a march home. A march still on its way out needs the recall item (the recall
        /// dialog uses or buys one); a scout and a march waiting in a rally are called back by
        /// their own requests; any march that has arrived simply returns.
        /// </summary>
        public void Recall(long marchId)
        {
            MarchData data = DBManager.inst.DB_March.Get(marchId);
            if (data == null)
                return;

            Hashtable postData = new Hashtable();
            postData["uid"] = PlayerData.inst.uid;
            postData["march_id"] = marchId;

            if (data.type == MarchData.MarchType.scout)
            {
                MessageHub.inst.GetPortByAction(PortType.PVP_RECALL_SCOUT).SendRequest(postData, OnRecallCallback(marchId), true);
            }
            else if (data.type == MarchData.MarchType.rally && data.state == MarchData.MarchState.rallying)
            {
                postData["rally_id"] = data.rallyId;
                MessageHub.inst.GetPortByAction(PortType.RALLY_CANCEL_JOINRALLY).SendRequest(postData, OnRecallCallback(marchId), true);
            }
            else if (data.state == MarchData.MarchState.marching)
            {
                UIManager.inst.OpenDlg(RECALL_DIALOG, new MarchCallbackDlg.Parameter()
                {
                    marchId = marchId,
                    recallHandler = OnRecalled
                }, true, true, true);
            }
            else
            {
                MessageHub.inst.GetPortByAction(PortType.PVP_RECALL_MARCH).SendRequest(postData, OnRecallCallback(marchId), true);
            }
        }

        private Action<bool, object> OnRecallCallback(long marchId)
        {
            return delegate (bool ret, object orgData)
            {
                if (ret)
                    OnRecalled(marchId);
            };
        }

        private void OnRecalled(long marchId)
        {
            global::March.March march;
            if (marches.TryGetValue(marchId, out march))
            {
                march.Recall();
            }
        }

        /// <summary>
        /// The leader calls back the attack march of a rally that has already set out.
        /// </summary>
        public void RecallRally(long rallyId, Action callback)
        {
            List<long> owned = DBManager.inst.DB_March.marchOwner;
            for (int i = 0; i < owned.Count; i++)
            {
                MarchData data = DBManager.inst.DB_March.Get(owned[i]);
                if (data != null && data.rallyId == rallyId)
                {
                    UIManager.inst.OpenDlg(RECALL_DIALOG, new MarchCallbackDlg.Parameter()
                    {
                        marchId = data.marchId,
                        recallHandler = delegate (long marchId)
                        {
                            OnRecalled(marchId);
                            if (callback != null)
                                callback();
                        }
                    }, true, true, true);
                    return;
                }
            }
        }

        /// <summary>
        /// The leader disbands a rally that is still gathering.
        /// </summary>
        public void CancelRally(long rallyId)
        {
            Hashtable postData = new Hashtable();
            postData["uid"] = PlayerData.inst.uid;
            postData["rally_id"] = rallyId;
            MessageHub.inst.GetPortByAction(PortType.RALLY_CANCEL_RALLY).SendRequest(postData, null, true);
        }

        /// <summary>
        /// Sends a reinforcement staying in the player's city back home. The id is the march's,
        /// or else the uid of the player who sent it.
        /// </summary>
        public void SendTroopHome(long id)
        {
            MarchData data = DBManager.inst.DB_March.Get(id);
            if (data == null)
            {
                List<MarchData> reinforces = DBManager.inst.DB_March.GetReinforceByUid(PlayerData.inst.uid);
                for (int i = 0; i < reinforces.Count; i++)
                {
                    if (reinforces[i].ownerUid == id)
                    {
                        data = reinforces[i];
                        break;
                    }
                }
            }
            if (data == null)
                return;
            MessageHub.inst.GetPortByAction(PortType.PVP_SEND_INCOMING_REINFORC_EBACK).SendRequest(
                Utils.Hash("uid", PlayerData.inst.uid, "march_id", data.marchId, "back_uid", data.ownerUid), null, true);
        }

        public void SendFortressTroopHome(long fortressId, long ownerUid, Action<bool, object> callback)
        {
            MessageHub.inst.GetPortByAction(PortType.ALLIANCE_SEND_FORTRESS_TROOPS_BACK).SendRequest(
                Utils.Hash("uid", PlayerData.inst.uid, "building_id", fortressId, "back_uid", ownerUid), callback, true);
        }

        public void SendAllianceBuildingTroopHome(TileType buildingType, long buildingId, long ownerUid)
        {
            MessageHub.inst.GetPortByAction(PortType.ALLIANCE_SEND_ALLIANCE_BUILDING_TROOPS_BACK).SendRequest(
                Utils.Hash("uid", PlayerData.inst.uid, "tile_type", (int)buildingType, "building_id", buildingId, "back_uid", ownerUid), null, true);
        }

        /// <summary>
        /// Sends a player's troops home from the wonder, or from a wonder tower when towerId is
        /// not 0.
        /// </summary>
        public void SendWonderTroopsHome(long towerId, long ownerUid)
        {
            MessageHub.inst.GetPortByAction(PortType.WONDER_SEND_TROOPS_BACK).SendRequest(
                Utils.Hash("uid", PlayerData.inst.uid, "tower_id", towerId, "back_uid", ownerUid), null, true);
        }

        #endregion
    }
}
