/*
 * Runs a turn-based battle between a moral camp and an evil camp of RoundPlayer units, built
 * either from a group id or from a PVP uid list. Setup or SetupPVP fills the combatant
 * dictionaries and the attack queue, and Start hooks Process to the Oscillator update and asks for
 * the first round after two seconds. Each RoundNextStep first settles deaths from the last small
 * round, re-sorts the queue by speed once every living unit has acted, then builds a SmallRound
 * from the next trigger and its targets and hands it to RoundReplayService to play or step at
 * once. When a camp is empty or the round limit passes, Finish totals heal and hurt, reports the
 * result to the server and opens the result popups. The dictionaries, _targetId, the pending skill
 * and _logDatas are shared by all of these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using DunplayManagement;
using DB;
using I2.Loc;
using UI;
using System;

public class BattleManager
{
    /// <summary>
    /// Result codes stored in _isWin and sent as "is_win"; because _isWin starts at 0, a battle
    /// that ends with no other decision counts as lost.
    /// </summary>
    public const int BATTLE_RESULT_LOST = 0;
    public const int BATTLE_RESULT_WIN = 1;
    public const int BATTLE_RESULT_DRAW = 2;

    /// <summary>
    /// Raised by ChangeTarget only when the target id really changes; Clear sets it to null, so
    /// subscribers must attach again after each setup.
    /// </summary>
    public Action<long> OnTargetChanged;

    /// <summary>
    /// Every unit of the battle, dead ones included, because Check removes units only from the
    /// alive and camp dictionaries.
    /// </summary>
    private Dictionary<long, RoundPlayer> _allCombatants = new Dictionary<long, RoundPlayer>();
    /// <summary>
    /// Living units only; they are kept in step with _morals and _evils by Check.
    /// </summary>
    private Dictionary<long, RoundPlayer> _aliveCombatants = new Dictionary<long, RoundPlayer>();
    private Dictionary<long, RoundPlayer> _morals = new Dictionary<long, RoundPlayer>();
    private Dictionary<long, RoundPlayer> _evils = new Dictionary<long, RoundPlayer>();
    /// <summary>
    /// Turn order as player ids. The queue rotates as triggers are re-enqueued at the back; dead
    /// ids are dropped when they come up and are never re-enqueued.
    /// </summary>
    private Queue<long> _attackQueue = new Queue<long>();
    /// <summary>
    /// Ids that have already triggered a small round in the current big round; cleared when
    /// CalculationResults rebuilds the queue.
    /// </summary>
    private List<long> _attackFlags = new List<long>();

    private static BattleManager _instance = null;

    /// <summary>
    /// Pending skill chosen by UserSkill; it applies only when _skillOwner becomes the trigger, and
    /// CreateSmallRound resets both fields once that owner's skill round is built.
    /// </summary>
    private int _skillId = 0;
    private long _skillOwner = 0;

    /// <summary>
    /// Evil unit the moral side focuses on; 0 until AutoCheckTarget or FindTargets picks one.
    /// </summary>
    private long _targetId = 0;
    /// <summary>
    /// Copied into IsNeedToValidate for moral rounds; _nextRoundTargetChange keeps it set across
    /// one CalculationResults when the target changed after all morals had already attacked.
    /// </summary>
    private bool _needToValidate = false;
    private bool _nextRoundTargetChange = false;
    /// <summary>
    /// Set by RoundFinish when the round limit is passed; BattleIsOver then ends the battle even
    /// though both camps still have units.
    /// </summary>
    private bool _gameOver = false;

    private RoundReplayService _replay = new RoundReplayService();

    /// <summary>
    /// _roundGuid increases once per small round and identifies it for NextRound; _roundIndex
    /// counts big rounds from 1, so completed rounds equal _roundIndex - 1.
    /// </summary>
    private int _roundGuid = 1;
    private int _roundIndex = 1;

    /// <summary>
    /// Group battles set _groupId and PVP battles set _uids; AutoAttack uses them to tell whether
    /// any setup has happened.
    /// </summary>
    private int _groupId = 0;
    private bool _isFinish = false;

    private RoundPlayerCreater _creater = new RoundPlayerCreater();
    private SmallRoundResultCreater _resultCreater = new SmallRoundResultCreater();
    /// <summary>
    /// Delayed first-round call scheduled by Start; Stop and AutoAttack cancel it.
    /// </summary>
    private Coroutine _coroutine;

    /// <summary>
    /// While set, NextRound does nothing; Resume clears it.
    /// </summary>
    private bool _pause = false;
    private int _isWin = 0;

    /// <summary>
    /// Battle log: "init_attribute" holds the starting snapshot and "op_seq" maps round id to
    /// per-trigger or trigger_target tables.
    /// </summary>
    private Hashtable _logDatas = new Hashtable();

    List<long> _uids;
    private List<List<int>> _playerSkill;

    public BattleManager()
    {
    }

    /// <summary>
    /// Clears only the finish flag; all other battle state stays.
    /// </summary>
    public void SetFlag()
    {
        _isFinish = false;
    }

    /// <summary>
    /// Created on first access; Shutdown clears its state but keeps the same instance.
    /// </summary>
    public static BattleManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new BattleManager();
            return _instance;
        }
    }

    /// <summary>
    /// True when the trigger's opposing camp still has more than one living unit.
    /// </summary>
    public bool TargetIsMultiple(RoundPlayer trigger)
    {
        if (trigger.PlayerCamp == RoundPlayer.Camp.Evil)
            return _morals.Count > 1;
        else
            return _evils.Count > 1;
    }

    /// <summary>
    /// Quick battle: unhooks Process, pauses so replay callbacks into NextRound are ignored,
    /// cancels the delayed start, then plays rounds without animation until RoundNextStep reports
    /// the battle over. Does nothing when neither Setup nor SetupPVP has run.
    /// </summary>
    public void AutoAttack()
    {
        if (_groupId <= 0 && _uids == null)
            return;

        Oscillator.Instance.updateEvent -= Process;
        Pause();
        if (_coroutine != null)
        {
            Utils.StopCoroutine(_coroutine);
            _coroutine = null;
        }
        bool ret = RoundNextStep(false);

        Stopwatch sw = new Stopwatch();
        sw.Reset();
        sw.Start();

        while (ret)
        {
            ret = RoundNextStep(false);
        }

        sw.Stop();
    }

    /// <summary>
    /// The local player is looked up as id 1; returns null when no unit has that id.
    /// </summary>
    public RoundPlayer GetMyPlayer()
    {
        return GetPlayer(1);
    }

    /// <summary>
    /// Returns null for an unknown id; dead units are still found because _allCombatants keeps
    /// them.
    /// </summary>
    public RoundPlayer GetPlayer(long playerId)
    {
        RoundPlayer unit;
        _allCombatants.TryGetValue(playerId, out unit);
        return unit;
    }

    public void Pause()
    {
        _pause = true;
    }

    /// <summary>
    /// NextRound calls made while paused were dropped, so if the current round already finished,
    /// the battle is advanced here.
    /// </summary>
    public void Resume()
    {
        _pause = false;

        if (_replay.CurrentRound != null && _replay.CurrentRound.IsFinish)
            NextRound(-1);
    }

    public long TargetId
    {
        get { return _targetId; }
    }

    public RoundPlayer Trigger
    {
        get
        {
            if (_replay.CurrentRound != null)
                return _replay.CurrentRound.Trigger;
            else
                return null;
        }
    }

    /// <summary>
    /// Hit and SpellHit tell the current round its targets were struck, Finish marks it finished at
    /// most once, and every other packet goes to the living unit with the packet's PlayerId.
    /// Packets are dropped when no round exists or the unit is dead or unknown.
    /// </summary>
    public void SendPacket(DragonKnightPacket packet)
    {
        IRound round = _replay.CurrentRound;
        if (round != null)
        {
            switch (packet.Type)
            {
                case DragonKnightPacket.PacketType.Hit:
                case DragonKnightPacket.PacketType.SpellHit:
                    round.UnderAttack();
                    break;
                case DragonKnightPacket.PacketType.Finish:
                    if (!round.IsFinish)
                        round.MarkFinish();
                    break;

                default:
                    RoundPlayer unit;
                    _aliveCombatants.TryGetValue(packet.PlayerId, out unit);
                    if (unit != null)
                        unit.Receive(packet);
                    break;
            }
        }
    }

    /// <summary>
    /// A positive guid ties the request to one round: a call for a round that is no longer current
    /// is ignored. The default -1 always advances unless paused.
    /// </summary>
    public void NextRound(int guid = -1)
    {
        if (_pause)
            return;

        if(guid > 0 && _replay.CurrentRound != null && _replay.CurrentRound.GUID != guid)
            return;

        RoundNextStep(true);
    }

    /// <summary>
    /// Returns false only when the battle is over, and true otherwise even when no unit could act.
    /// The order matters: BattleIsOver settles deaths and may rebuild the queue, then
    /// AutoCheckTarget replaces a dead target before targets are chosen.
    /// </summary>
    bool RoundNextStep(bool needPlayer = true)
    {
        if (BattleIsOver() == false)
        {
            AutoCheckTarget();
            IRound round = CreateSmallRound(needPlayer);
            if (round != null)
            {
                // Marks the trigger as having acted this big round, which IsRoundFinish and
                // IsMoralAttackFinish read.
                if (!_attackFlags.Contains(round.Trigger.PlayerId))
                    _attackFlags.Add(round.Trigger.PlayerId);

                // Skill rounds carry heal and enemy-target flags from the talent config for the
                // replay.
                if (round.Trigger.SkillId > 0)
                {
                    var skillInfo = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(round.Trigger.SkillId);
                    round.SetData("isHeal", skillInfo.IsHeal());
                    round.SetData("targetIsEnemy", skillInfo.HasDamge());
                }
                _replay.AddRound(round);
                // With a player the round is played through the replay; otherwise it is stepped at
                // once, as AutoAttack needs.
                if (needPlayer)
                    _replay.Start();
                else
                    _replay.AutoStep();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Has side effects despite its name: it removes units the last round killed, ends the big
    /// round when everyone living has acted, and calls Finish when a camp is empty or the round
    /// limit was passed.
    /// </summary>
    bool BattleIsOver()
    {
        if(_replay.CurrentRound != null)
            SmallRoundFinish(_replay.CurrentRound);
        if (IsRoundFinish())
        {
            CalculationResults();
        }

        if (IsBattleFinish())
        {
            Finish();
            return true;
        }

        if (_gameOver)
        {
            Finish();
            return true;
        }
        return false;

    }

    /// <summary>
    /// Stops updates, shuts down every unit including dead ones, then resets all battle state.
    /// </summary>
    public void Shutdown()
    {
        Stop();
        var tmp = _allCombatants.GetEnumerator();
        while (tmp.MoveNext())
        {
            tmp.Current.Value.Shutdown();
        }
        Clear();

    }

    protected int IsWin
    {
        get { return _isWin; }
        set { _isWin = value; }
    }

    /// <summary>
    /// When the arena season has ended, it only switches to city mode and shows a notice, returning
    /// before Stop, the unit shutdowns and the server report.
    /// </summary>
    void Finish()
    {
        _isFinish = true;

        if (IsArenaBattle && !ActivityManager.Intance.dkArenaActivity.IsStart())
        {
            GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
            string title = ScriptLocalization.Get("dragon_knight_pvp_arena_season_finish_title");
            string description = ScriptLocalization.Get("dragon_knight_pvp_arena_season_finish_description");
            MessageBoxWith1Button.Parameter data = new MessageBoxWith1Button.Parameter();
            data.Content = description;
            data.Title = title;
            UIManager.inst.OpenPopup("MessageBoxWith1Button", data);
            return;
        }

        Stop();
        // An empty evil camp wins first, so the case where both camps are empty counts as a win;
        // with both camps alive, the value RoundFinish set (draw in arena, lost elsewhere) is
        // kept.
        if (_evils.Count == 0)
            IsWin = 1;
        else if (_morals.Count == 0)
            IsWin = 0;

        var tmpc = _allCombatants.GetEnumerator();

        int myHeal = 0;
        int myHurt = 0;
        int evilHeal = 0;
        int evilHurt = 0;

        int win = IsWin;
        // _roundIndex starts at 1 and rises per completed round, so three completed rounds give 4
        // - 1 = 3; a battle ending inside the first round would give 0 and is shown as 1.
        int totalRound = _roundIndex - 1;
        if (totalRound == 0)
            totalRound = 1;
        
        // Sums heal and hurt per camp; any unit not in the moral camp counts toward the evil
        // totals. The totals are read later inside the server callbacks.
        while (tmpc.MoveNext())
        {
            if (tmpc.Current.Value.PlayerCamp == RoundPlayer.Camp.Moral)
            {
                myHeal += tmpc.Current.Value.TotalHeal;
                myHurt += tmpc.Current.Value.TotalHurt;
            }
            else
            {
                evilHeal += tmpc.Current.Value.TotalHeal;
                evilHurt += tmpc.Current.Value.TotalHurt;
            }

            tmpc.Current.Value.Shutdown();
        }
        if (DragonKnightSystem.Instance.IsReady)
        {
            DragonKnightSystem.Instance.Controller.BattleScene.Shutdown();
            DragonKnightSystem.Instance.Controller.BattleHud.ShowBagAndItems();
            DragonKnightSystem.Instance.Controller.BattleHud.HideSpeedAndQuickBattle();

            Hashtable result = GetBattleResult();

            // On success the editor also uploads the battle log; on failure the log is uploaded
            // and the game returns to city mode.
            SendResult(win, result, _replay.GetNeedValidateData(), delegate (bool requestResult, object data) 
            {
                if (requestResult)
                {
                    if (Application.isEditor)
                        SendLogData();
                    if (DragonKnightSystem.Instance.IsReady)
                    {
                        bool isPVP = DragonKnightSystem.Instance.RoomManager.CurrentRoom.RoomType == "pvp";
                        bool isArena = DragonKnightSystem.Instance.RoomManager.CurrentRoom.RoomType == "arena";
                        if (isPVP || isArena)
                        {
                            // The opponent is taken as the first entry of the room's AllPlayer
                            // list.
                            long uid = DragonKnightSystem.Instance.RoomManager.CurrentRoom.AllPlayer[0];
                            Hashtable postData = new Hashtable();
                            postData["opp_uid"] = uid;
                           
                            MessageHub.inst.GetPortByAction("dragonKnight:getPvpCompareInfo").SendRequest(postData, delegate (bool ret, object orgData)
                            {
                                if (ret)
                                {
                                    DragonKnightPVPResultPopup.Parameter pvpResultParam = new DragonKnightPVPResultPopup.Parameter();
                                    pvpResultParam.source = PlayerData.inst.userData;
                                    pvpResultParam.sourceAlliance = PlayerData.inst.allianceData;
                                    pvpResultParam.sourceDK = PlayerData.inst.dragonKnightData;
                                    pvpResultParam.sourceEquipments = DBManager.inst.GetInventory(BagType.DragonKnight).GetEquippedItemsByID(pvpResultParam.source.uid);

                                    // Heal fields use each side's own camp total, while the damage
                                    // fields cross over: the player's damage takes the evil camp's
                                    // hurt and the opponent's damage takes the moral camp's hurt.
                                    pvpResultParam.sourceHeal = myHeal;
                                    pvpResultParam.sourceDamage = evilHurt;

                                    pvpResultParam.sourceTalent1 = DBManager.inst.DB_DragonKnightTalent.GetTalentTreeTalentCount(1);
                                    pvpResultParam.sourceTalent2 = DBManager.inst.DB_DragonKnightTalent.GetTalentTreeTalentCount(2);
                                    pvpResultParam.sourceTalent3 = DBManager.inst.DB_DragonKnightTalent.GetTalentTreeTalentCount(3);

                                    pvpResultParam.target = DBManager.inst.DB_User.Get(uid);
                                    pvpResultParam.targetAlliance = DBManager.inst.DB_Alliance.Get(pvpResultParam.target.allianceId);
                                    pvpResultParam.targetDK = DBManager.inst.DB_DragonKnight.Get(uid);
                                    pvpResultParam.targetEquipments = DBManager.inst.GetInventory(BagType.DragonKnight).GetEquippedItemsByID(pvpResultParam.target.uid);

                                    pvpResultParam.targetHeal = evilHeal;
                                    pvpResultParam.targetDamage = myHurt;

                                    // Opponent talent counts come from the server reply under keys
                                    // "1" to "3"; when the table is missing, the targetTalent
                                    // fields keep their defaults.
                                    Hashtable compareInfo = orgData as Hashtable;
                                    if (compareInfo != null && compareInfo.ContainsKey("talent"))
                                    {
                                        Hashtable talent = compareInfo["talent"] as Hashtable;
                                        if (talent != null)
                                        {
                                            DatabaseTools.UpdateData(talent, "1", ref pvpResultParam.targetTalent1);
                                            DatabaseTools.UpdateData(talent, "2", ref pvpResultParam.targetTalent2);
                                            DatabaseTools.UpdateData(talent, "3", ref pvpResultParam.targetTalent3);
                                        }
                                    }

                                    pvpResultParam.win = win;
                                    pvpResultParam.totalRounds = totalRound;

                                    UserDKArenaData meData = DBManager.inst.DB_DKArenaDB.GetCurrentData();
                                    UserDKArenaData opData = DBManager.inst.DB_DKArenaDB.GetDataById(uid);
                                    // Arena scores fall back to 0 when no arena data exists for
                                    // either side.
                                    pvpResultParam.oldSocre = meData != null ? meData.oldSocre : 0;
                                    pvpResultParam.score = meData != null ? meData.score : 0;
                                    pvpResultParam.oppScore = opData != null ? opData.score : 0;
                                    if (isArena)
                                    {
                                        pvpResultParam.isArena = true;
                                        pvpResultParam.callback = () =>
                                        {
                                            ActivityManager.Intance.ContinueDKArean();
                                        };
                                        DragonKnightUtils.SaveArenaHistory(pvpResultParam);

                                        UIManager.inst.OpenPopup("DragonKnight/DragonKnightArenaResultPopup", pvpResultParam);
                                    }
                                    else
                                    {
                                        UIManager.inst.OpenPopup("DragonKnight/DragonKnightPVPResultPopup", pvpResultParam);
                                    }
                                }
                            }, true);
                        }

                        if (!IsArenaBattle)
                            DragonKnightSystem.Instance.Controller.BattleHud.MyHUD.Reset();
                        //toast message
                        string toastkey = "toast_dragon_knight_fight_success";
                        // A win outside the arena clears the room's monsters and completes its
                        // event; a loss completes it with !isPVP. A draw touches no room event and
                        // shows no toast.
                        if (IsWin > 0)
                        {
                            if (!IsArenaBattle)
                            {
                                DragonKnightSystem.Instance.RoomManager.CurrentRoom.ClearAllMonster();
                                DragonKnightSystem.Instance.RoomManager.CurrentRoomEventCompelted(false);
                            }
                        }
                        else if (IsWin == 0)
                        {
                            toastkey = "toast_dragon_knight_fight_fail";
                            if (!IsArenaBattle)
                                DragonKnightSystem.Instance.RoomManager.CurrentRoomEventCompelted(!isPVP);
                        }
                        if (IsWin != BATTLE_RESULT_DRAW)
                        {
                            string toastDesc = ScriptLocalization.Get(toastkey);
                            UIManager.inst.toast.Show(toastDesc);
                        }

                        //show tutorial
                        if (!isArena)
                        {
                            int curHealth = AttributeCalcHelper.Instance.GetCurrentAttibuteValueInDungen(DragonKnightAttibute.Type.Health);
                            int health = AttributeCalcHelper.Instance.DragonKnightOutBattleHealthAttribute;
                            // Health ratio, e.g. 150 of 1000 gives 0.15, below 0.2, which starts
                            // the low-health tutorial unless it is finished, skipped or another
                            // tutorial is running.
                            var ratio = (float)curHealth / health;
                            if (ratio < 0.2f && !NewTutorial.skipTutorial)
                            {
                                string tutorialKey = NewTutorial.Instance.GetRecordPoint("Tutorial_magic_dragon_rider");
                                if ("finished" != tutorialKey)
                                {
                                    if (TutorialManager.Instance.IsRunning)
                                        return;
                                    NewTutorial.Instance.InitTutorial("Tutorial_magic_dragon_rider");
                                    NewTutorial.Instance.LoadTutorialData(tutorialKey);
                                }
                            }
                        }
                    }
               }
                else 
                {
                    SendLogData();
                    GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
                }
            });
        }
    }

    /// <summary>
    /// Only a win produces data (hp, mp of unit id 1 and rounds played); otherwise it returns null
    /// and SendResult sends no "result" entry. Here total_round is not raised to 1 as in Finish.
    /// </summary>
    Hashtable GetBattleResult()
    {
        Hashtable re = null;
        if (IsWin == 1)//win:hp,mp,round
        {
            re = new Hashtable();
            RoundPlayer tmp = GetMyPlayer();
            if (tmp != null)
            {
                re.Add("hp", tmp.Health);
                re.Add("mp", tmp.Mana);
            }

            re.Add("total_round", _roundIndex - 1);
        }
        return re;
    }

    /// <summary>
    /// Returns whichever living unit the dictionary enumerates first, or null when none is alive.
    /// </summary>
    RoundPlayer GetAlivePlayer()
    {
        if (_aliveCombatants.Count > 0)
            foreach (RoundPlayer player in _aliveCombatants.Values)
                return player;
        return null;
    }

    /// <summary>
    /// Reads the current room on every access, so the room must exist whenever it is used.
    /// </summary>
    bool IsArenaBattle
    {
        get
        {
            return DragonKnightSystem.Instance.RoomManager.CurrentRoom.RoomType == "arena";
        }
    }

    /// <summary>
    /// Arena battles report on their own route; empty result or sequence tables are left out, while
    /// "is_win" and "uid" are always sent.
    /// </summary>
    void SendResult(int isWin, Hashtable result = null, Hashtable roundSeq = null, Action<bool, object> callback = null)
    {
        Hashtable param = new Hashtable();
        string route = "dragonKnight:battle";
        if (IsArenaBattle)
            route = "dragonKnight:arenaBattle";
        param.Add("is_win", isWin);
        if (result != null && result.Count > 0)
            param.Add("result", result);
        if (roundSeq != null && roundSeq.Count > 0)
            param.Add("op_seq", roundSeq);
        param.Add("uid", PlayerData.inst.uid);
        RequestManager.inst.SendRequest(route, param, callback, true);
    }

    public bool IsFinish
    {
        get { return _isFinish; }
    }

    /// <summary>
    /// Returns the manager to its pre-setup state, including the round counters, the target, the
    /// pending skill, the log and the OnTargetChanged subscribers.
    /// </summary>
    void Clear()
    {
        _logDatas = new Hashtable();
        _isFinish = false;
        _isWin = 0;

        _groupId = 0;

        _uids = null;
        _playerSkill = null;

        _gameOver = false;
        _roundIndex = 1;
        _roundGuid = 1;
        _targetId = 0;
        _skillId = 0;
        _skillOwner = 0;
        _replay.Clear();
        _allCombatants.Clear();
        _aliveCombatants.Clear();
        _evils.Clear();
        _morals.Clear();

        _pause = false;

        OnTargetChanged = null;

        _attackQueue.Clear();
        _attackFlags.Clear();
    }

    /// <summary>
    /// Keyed by PlayerId, so a repeated id replaces the earlier unit in each dictionary it goes
    /// into.
    /// </summary>
    public void AddMoral(RoundPlayer unit)
    {
        _allCombatants[unit.PlayerId] = unit;
        _aliveCombatants[unit.PlayerId] = unit;
        _morals[unit.PlayerId] = unit;
    }

    public void AddEvil(RoundPlayer unit)
    {
        _allCombatants[unit.PlayerId] = unit;
        _aliveCombatants[unit.PlayerId] = unit;
        _evils[unit.PlayerId] = unit;
    }

    /// <summary>
    /// Clears the previous battle, builds the units for the group and starts the scene with the
    /// camp dictionaries; must come before Start.
    /// </summary>
    public void Setup(int groupId)
    {
        Initialize(groupId);
        DragonKnightSystem.Instance.Controller.BattleScene.Startup(_morals, _evils);
    }

    /// <summary>
    /// Same as Setup, but the units are built from the uid list and per-player skills.
    /// </summary>
    public void SetupPVP(List<long> uids, List<List<int>> playerSkill)
    {
        InitializePVP(uids, playerSkill);
        DragonKnightSystem.Instance.Controller.BattleScene.Startup(_morals, _evils);
    }

    /// <summary>
    /// Removing before adding keeps Process subscribed once if Start is called again. All units go
    /// to "guard_idle", a target is chosen, and the first round is asked for two seconds later.
    /// </summary>
    public void Start()
    {
        Oscillator.Instance.updateEvent -= Process;
        Oscillator.Instance.updateEvent += Process;
        var tmp = _allCombatants.GetEnumerator();
        while (tmp.MoveNext())
        {
            tmp.Current.Value.StateMacine.SetState("guard_idle", null);
        }
        AutoCheckTarget();
        _coroutine = Utils.ExecuteInSecs(2f, () =>
        {
            _coroutine = null;
            NextRound();
        });
    }

    /// <summary>
    /// Per-frame tick: advances every unit's state machine, dead ones included, then the replay.
    /// </summary>
    void Process(double time)
    {
        if (_allCombatants.Count > 0)
        {
            var tmp = _allCombatants.GetEnumerator();
            while (tmp.MoveNext())
            {
                tmp.Current.Value.StateMacine.Process();
            }
            _replay.Process();
        }
    }

    /// <summary>
    /// The availability check lets Stop run during teardown when the oscillator no longer exists.
    /// </summary>
    public void Stop()
    {
        if (Oscillator.IsAvailable)
            Oscillator.Instance.updateEvent -= Process;

        if (_coroutine != null)
        {
            Utils.StopCoroutine(_coroutine);
            _coroutine = null;
        }
    }

    /// <summary>
    /// Only one pending skill is kept; a later call replaces it. It is used the next time that
    /// player is the trigger and CanAttack accepts it.
    /// </summary>
    public void UserSkill(int skillId, long playerId = 1)
    {
        _skillId = skillId;
        _skillOwner = playerId;
    }

    /// <summary>
    /// Whichever branch runs, _needToValidate ends true, so moral rounds are validated until the
    /// next CalculationResults; if every moral had already attacked, _nextRoundTargetChange also
    /// keeps it true through that call.
    /// </summary>
    public void ChangeTarget(long playerId)
    {
        if (_targetId != playerId)
        {
            _targetId = playerId;

            if (OnTargetChanged != null)
                OnTargetChanged(_targetId);
        }

        if (IsMoralAttackFinish())
        {
            _nextRoundTargetChange = true;
        }
        else
        {
            _needToValidate = false;
        }

        _needToValidate = true;
    }

    /// <summary>
    /// Builds the next small round. In auto mode its results are applied here: the trigger's round
    /// state is reset and each result's buffs are added to its target. Only moral rounds get a
    /// validation flag, and skill rounds are always validated.
    /// </summary>
    IRound CreateSmallRound(bool needPlayer = true)
    {
        SmallRound round = new SmallRound();
        _resultCreater.currentRound = round;

        RoundPlayer trigger = GetNextSmallRoundTrigger(needPlayer);
        if (trigger == null)
            return null;

        round.SkillId = trigger.SkillId;
        round.Trigger = trigger;
        round.Targets = GetNextSmallRoundTargets(trigger);
        round.GUID = _roundGuid++;
        round.RoundID = _roundIndex;
        round.Results = _resultCreater.CreateSmallRoundResults(trigger, round.Targets);
        if (needPlayer == false)
        {
            trigger.ResetRoundPlayerState();
            for (int i = 0; i < round.Results.Count; i++)
            {
                RoundResult result = round.Results[i];
                if (result.Buffs != null && result.Buffs.Count > 0)
                    result.Target.AddBuffs(result.Buffs);
            }
        }
        if (trigger.PlayerCamp == RoundPlayer.Camp.Moral)
            round.IsNeedToValidate = NeedToValidate == true || round.SkillId > 0;

        round.MainTargetId = _targetId;

        // The pending skill is used up once its owner's round carries it.
        if (round.SkillId > 0 && round.Trigger.PlayerId == _skillOwner)
        {
            _skillOwner = 0;
            _skillId = 0;
        }

        return round;
    }

    /// <summary>
    /// Takes living ids from the front, drops dead ones, and re-enqueues the chosen id at the back
    /// so turns rotate. Relies on the queue holding a living id, which follows from BattleIsOver
    /// having returned false.
    /// </summary>
    RoundPlayer GetNextSmallRoundTrigger(bool needPlayer = true)
    {
        long playerID = 0;
        playerID = _attackQueue.Dequeue();

        while (_aliveCombatants.ContainsKey(playerID) == false)
        {
            playerID = _attackQueue.Dequeue();
        }
        _attackQueue.Enqueue(playerID);
        int skillId = 0;
        if (_skillOwner == playerID)
            skillId = _skillId;

        RoundPlayer trigger = _aliveCombatants[playerID];

        // At most one pass over the queue: with [A, B, C] and A unable to act, B and C are tried,
        // then A again, and null is returned when none can act.
        int attempts = _attackQueue.Count;
        while (trigger.CanAttack(skillId) == false && attempts-- > 0)
        {
            playerID = _attackQueue.Dequeue();
            if (_aliveCombatants.ContainsKey(playerID) == false)
                continue;
            _attackQueue.Enqueue(playerID);
            trigger = _aliveCombatants[playerID];
            skillId = 0;
            if (_skillOwner == playerID)
                skillId = _skillId;
        }

        if (trigger.CanAttack(skillId) == false)
            return null;

        trigger.SkillId = skillId;
        // Evil units, and every unit in auto mode, choose their own action.
        if (needPlayer == false || trigger.PlayerCamp == RoundPlayer.Camp.Evil) //Evil
            trigger.AutoAction();
        return trigger;
    }

    /// <summary>
    /// Self skills hit the trigger alone when single, otherwise only the first enumerated unit of
    /// its own camp. A single attack by an evil unit hits the first enumerated moral; one by a
    /// moral hits the evil at _targetId, which AutoCheckTarget keeps valid. Area attacks hit the
    /// whole opposing camp.
    /// </summary>
    List<RoundPlayer> GetNextSmallRoundTargets(RoundPlayer trigger)
    {
        List<RoundPlayer> re = new List<RoundPlayer>();
        bool isMyself = IsMyself(trigger);
        bool isSingleAttack = IsSingleAttack(trigger);

        bool isEvilAttack = false;
        Dictionary<long, RoundPlayer> tmp = _evils;
        if (_evils.ContainsKey(trigger.PlayerId))
        {
            isEvilAttack = true;
        }

        if (isMyself)
        {
            //is single
            if (isSingleAttack)
            {
                re.Add(trigger);
                return re;
            }

            if (isEvilAttack)
                tmp = _evils;
            else
                tmp = _morals;

            var mtmp = tmp.Keys.GetEnumerator();
            while (mtmp.MoveNext())
            {
                re.Add(tmp[mtmp.Current]);
                break;
            }
        }
        else if (isSingleAttack)
        {
            if (isEvilAttack)
            {
                var mtmp = _morals.Keys.GetEnumerator();
                while (mtmp.MoveNext())
                {
                    re.Add(_morals[mtmp.Current]);
                    break;
                }
            }
            else
                re.Add(_evils[_targetId]);
        }
        else
        {
            if (isEvilAttack)
                tmp = _morals;
            else
                tmp = _evils;

            re = FindTargets(tmp, isEvilAttack);
        }
        return re;
    }

    bool NeedToValidate
    {
        get { return _needToValidate; }
    }

    /// <summary>
    /// Returns every unit of the camp. For moral attacks the main target is swapped to index 0,
    /// e.g. keys [5, 7, 9] with target 9 give [9, 7, 5]; when the target is absent, the first unit
    /// becomes the new target.
    /// </summary>
    List<RoundPlayer> FindTargets(Dictionary<long, RoundPlayer> tmp, bool isEvilAttack = false)
    {

        List<RoundPlayer> re = new List<RoundPlayer>();

        RoundPlayer target = null;
        var mtmp = tmp.Keys.GetEnumerator();
        while (mtmp.MoveNext())
        {
            if (_targetId == mtmp.Current)
                target = tmp[mtmp.Current];
            re.Add(tmp[mtmp.Current]);
        }

        if (isEvilAttack == false)
        {
            if (target == null)
            {
                if (re.Count > 0)
                {
                    target = re[0];
                    ChangeTarget(target.PlayerId);
                }
            }
            else
            {
                int index = re.IndexOf(target);
                if (index > 0)
                {
                    RoundPlayer swap = re[0];
                    re[0] = target;
                    re[index] = swap;
                }
            }
        }

        return re;
    }

    /// <summary>
    /// Plain attacks, with no skill, never target oneself.
    /// </summary>
    bool IsMyself(RoundPlayer trigger)
    {
        if (trigger.SkillId > 0)
        {
            var skillInfo = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(trigger.SkillId);
            return skillInfo.IsMyself();
        }
        return false;
    }

    /// <summary>
    /// Plain attacks count as single-target.
    /// </summary>
    bool IsSingleAttack(RoundPlayer trigger)
    {
        if (trigger.SkillId > 0)
        {
            var skillInfo = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(trigger.SkillId);
            return skillInfo.IsSingleAttack();
        }
        return true;
    }

    /// <summary>
    /// Removes the trigger and targets that reached zero health; repeat calls for the same round
    /// change nothing.
    /// </summary>
    void SmallRoundFinish(IRound smallRound)
    {
        RoundPlayer trigger = smallRound.Trigger;
        List<RoundPlayer> targets = smallRound.Targets;
        List<RoundResult> results = smallRound.Results;

        Check(trigger);
        for (int i = 0; i < targets.Count; i++)
        {
            Check(targets[i]);
        }
    }

    /// <summary>
    /// Keeps a living target; otherwise tries id + 1, then the lowest evil id. With evils {12, 15}:
    /// target 11 gives 12; target 12 with 12 dead gives 15 after 13 misses. With no evils the
    /// target is left alone.
    /// </summary>
    void AutoCheckTarget()
    {
        List<RoundPlayer> tmp = new List<RoundPlayer>();

        RoundPlayer target = null;

        Dictionary<long, RoundPlayer> mtp = _evils;

        if (mtp.ContainsKey(_targetId))
        {
            return;
        }

        long nexTarget = _targetId + 1;

        if (mtp.ContainsKey(nexTarget))
        {
            ChangeTarget(nexTarget);
            return;
        }

        var mtmp = mtp.Keys.GetEnumerator();

        while (mtmp.MoveNext())
        {
            tmp.Add(mtp[mtmp.Current]);
        }

        tmp.Sort(CompareByPlayerId);

        if (tmp.Count > 0)
        {
            ChangeTarget(tmp[0].PlayerId);
        }
    }

    int CompareByPlayerId(RoundPlayer a, RoundPlayer b)
    {
        return a.PlayerId.CompareTo(b.PlayerId);
    }

    /// <summary>
    /// A unit at zero or less health leaves the alive and camp dictionaries but stays in
    /// _allCombatants for totals and logs.
    /// </summary>
    void Check(RoundPlayer player)
    {
        if (player.Health <= 0)
        {
            _aliveCombatants.Remove(player.PlayerId);

            if (_evils.ContainsKey(player.PlayerId))
                _evils.Remove(player.PlayerId);

            if (_morals.ContainsKey(player.PlayerId))
                _morals.Remove(player.PlayerId);
        }
    }

    /// <summary>
    /// The creator's list order is the first round's turn order.
    /// </summary>
    void Initialize(int groupId)
    {
        Clear();
        _groupId = groupId;
        List<RoundPlayer> attackQueue = _creater.CreateData(groupId);
        SetUpPlayers(attackQueue);
    }
    void InitializePVP(List<long> uids, List<List<int>> playerSkill)
    {
        Clear();
        _uids = uids;
        _playerSkill = playerSkill;
        List<RoundPlayer> attackQueue = _creater.CreateData(uids, playerSkill);
        SetUpPlayers(attackQueue);
    }
    /// <summary>
    /// Camp is decided by type: RoundPlayerEvil units are evil and all others moral. After the loop
    /// a snapshot of all units is logged under "init_attribute".
    /// </summary>
    void SetUpPlayers(List<RoundPlayer> tmp)
    {
        _attackQueue.Clear();
        for (int i = 0; i < tmp.Count; i++)
        {
            _attackQueue.Enqueue(tmp[i].PlayerId);

            if (tmp[i] is RoundPlayerEvil)
                AddEvil(tmp[i]);
            else
                AddMoral(tmp[i]);
        }

        SetPlayerLog("init_attribute");
    }

    /// <summary>
    /// Faster first, ties by lower id: A(id 3, speed 10), B(id 1, speed 10), C(id 2, speed 12) sort
    /// as C, B, A.
    /// </summary>
    int Compare(RoundPlayer a, RoundPlayer b)
    {
        if (a.Speed > b.Speed)
            return -1;
        else if (a.Speed == b.Speed)
            return a.PlayerId.CompareTo(b.PlayerId);

        return 1;
    }

    /// <summary>
    /// False before anyone has acted; true as soon as a camp is empty; otherwise true only when
    /// every living queued id has acted this big round.
    /// </summary>
    bool IsRoundFinish()
    {
        if (_attackQueue.Count == 0 || _attackFlags.Count == 0)
            return false;

        if (IsBattleFinish())
            return true;

        bool re = true;


        foreach (long id in _attackQueue)
        {
            if (!_attackFlags.Contains(id) && _aliveCombatants.ContainsKey(id))
            {
                re = false;
                break;
            }
        }

        return re;
    }

    /// <summary>
    /// Closes a big round: clears validation unless a late target change asked to keep it, lets
    /// each living unit finish its round, rebuilds the queue from living units by speed, clears the
    /// flags and advances the round count.
    /// </summary>
    void CalculationResults()
    {
        if (_nextRoundTargetChange == false)
            _needToValidate = false;

        _nextRoundTargetChange = false;

        List<RoundPlayer> tmp = new List<RoundPlayer>();

        foreach (RoundPlayer player in _aliveCombatants.Values)
        {
            player.RoundFinish();
            tmp.Add(player);
        }

        tmp.Sort(Compare);

        _attackQueue.Clear();
        _attackFlags.Clear();
        for (int i = 0; i < tmp.Count; i++)
        {
            _attackQueue.Enqueue(tmp[i].PlayerId);
        }

        RoundFinish();
    }

    /// <summary>
    /// True when every living moral has acted this big round, and also when no morals remain.
    /// </summary>
    bool IsMoralAttackFinish()
    {
        bool re = true;
        var tmp = _morals.Keys.GetEnumerator();

        while (tmp.MoveNext())
        {
            if (!_attackFlags.Contains(tmp.Current))
            {
                re = false;
                break;
            }
        }
        return re;
    }


    /// <summary>
    /// A missing config entry means no limit. With a limit of 30, finishing round 30 makes
    /// _roundIndex 31 &gt; 30, so the battle ends as a draw in the arena and as a loss elsewhere.
    /// </summary>
    void RoundFinish()
    {
        _roundIndex++;
        string maxRound = "dungeon_monster_max_round";
        if (IsArenaBattle)
            maxRound = "dk_arena_max_round";
        GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData(maxRound);
        if (info != null && _roundIndex > info.ValueInt)
        {
            _gameOver = true;
            if (IsArenaBattle)
                IsWin = BATTLE_RESULT_DRAW;
            else
                IsWin = BATTLE_RESULT_LOST;
        }

    }

    bool IsBattleFinish()
    {
        if (_evils.Count == 0 || _morals.Count == 0)
            return true;
        return false;
    }

    /// <summary>
    /// With a key, a snapshot is stored once under that key; without one, it is merged into the
    /// current small round's entry, keeping keys already there. The keyless form needs a current
    /// round. playId 0 means all units.
    /// </summary>
    public void SetPlayerLog(string key = "", long playId = 0)
    {
        Hashtable data = GetPlayerInfo(playId);
        if (!string.IsNullOrEmpty(key))
        {
            AddLogData(key, GetPlayerInfo(playId));
        }
        else
        {
            Hashtable tmp = GetSmallRoundData(_replay.CurrentRound.RoundID, _replay.CurrentRound.Trigger.PlayerId);
            var enumerator = data.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!tmp.ContainsKey(enumerator.Current))
                    tmp.Add(enumerator.Current, data[enumerator.Current]);
            }
        }
    }

    /// <summary>
    /// One target logs under the trigger id; several targets log under "trigger_target" keys.
    /// Existing keys are skipped for one target, while for several targets the loop stops at the
    /// first key already present.
    /// </summary>
    public void AddRoundLogData(IRound round, Hashtable resultData)
    {
        if (round.Targets.Count == 1)
        {
            Hashtable tmp = GetSmallRoundData(round.RoundID, round.Trigger.PlayerId);
            var enumerator = resultData.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (tmp.ContainsKey(enumerator.Current))
                    continue;
                else
                    tmp.Add(enumerator.Current, resultData[enumerator.Current]);
            }
        }
        else
        {
            for (int i = 0; i < round.Targets.Count; i++)
            {
                Hashtable tmp = GetSmallRoundData(round.RoundID, round.Trigger.PlayerId, round.Targets[i].PlayerId);
                var enumerator = resultData.Keys.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (tmp.ContainsKey(enumerator.Current))
                        break;
                    tmp.Add(enumerator.Current, resultData[enumerator.Current] );
                }
            }
        }
    }

    /// <summary>
    /// First write wins; later data for the same key is ignored.
    /// </summary>
    void AddLogData(string key, Hashtable data)
    {
        if (!_logDatas.ContainsKey(key))
        {
            _logDatas.Add(key, data);
        }
    }

    void SendLogData()
    {
        RequestManager.inst.SendLoader("dragonKnight:battleLog", Utils.Hash("uid", PlayerData.inst.uid, "log", _logDatas), null, false, false);
    }

    /// <summary>
    /// Creates the nested tables on demand: round 3, trigger 1, target 12 gives op_seq[3]["1_12"],
    /// and with no target op_seq[3]["1"].
    /// </summary>
    Hashtable GetSmallRoundData(int roundId, long playId, long targetId = 0)
    {
        Hashtable roundLogDatas = null;
        if (_logDatas.ContainsKey("op_seq"))
        {
            roundLogDatas = _logDatas["op_seq"] as Hashtable;
        }
        else
        {
            roundLogDatas = new Hashtable();
            _logDatas.Add("op_seq", roundLogDatas);
        }

        Hashtable smallRoundDatas = null;

        if (roundLogDatas.ContainsKey(roundId))
        {
            smallRoundDatas = roundLogDatas[roundId] as Hashtable;
        }
        else
        {
            smallRoundDatas = new Hashtable();
            roundLogDatas.Add(roundId, smallRoundDatas);
        }

        Hashtable data = null;
        string key = string.Concat(playId, string.Empty);
        if (targetId > 0)
            key = playId + "_" + targetId;
        if (smallRoundDatas.ContainsKey(key))
        {
            data = smallRoundDatas[key] as Hashtable;
        }
        else
        {
            data = new Hashtable();
            smallRoundDatas.Add(key, data);
        }

        return data;
    }

    /// <summary>
    /// Snapshot of unit stats keyed by player id, dead units included; playId 0 means every unit,
    /// otherwise only the matching one.
    /// </summary>
    Hashtable GetPlayerInfo(long playId = 0)
    {
        var enumerator = _allCombatants.GetEnumerator();
        Hashtable result = new Hashtable();
        while (enumerator.MoveNext())
        {
            if (playId != 0)
            {
                if (enumerator.Current.Value.PlayerId != playId)
                    continue;
            }

            Hashtable data = new Hashtable();
            data.Add("hp", enumerator.Current.Value.Health);
            data.Add("mp", enumerator.Current.Value.Mana);
            data.Add("attack", enumerator.Current.Value.Damge);
            data.Add("defens", enumerator.Current.Value.Defense);
            data.Add("magic", enumerator.Current.Value.MagicDamge);
            data.Add("strong", enumerator.Current.Value.Strong);
            data.Add("aromor", enumerator.Current.Value.Aromor);
            data.Add("intelligent", enumerator.Current.Value.Intelligent);
            data.Add("constitution", enumerator.Current.Value.Constitution);
            data.Add("fireDamge", enumerator.Current.Value.FireDamge);
            data.Add("waterDamge", enumerator.Current.Value.WaterDamge);
            data.Add("natureDamge", enumerator.Current.Value.NatureDamge);
            data.Add("rebund", enumerator.Current.Value.Rebund);
            data.Add("speed", enumerator.Current.Value.Speed);
            data.Add("skills", enumerator.Current.Value.GetAllSkills());
            result.Add(enumerator.Current.Key, data);
        }
        return result;
    }
}
