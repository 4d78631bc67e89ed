/*
 * Drives the map view of one march. UpdateData turns server MarchData into Data snapshots and
 * picks a phase (move, attack, returning or done) from the march's server state. It hands those
 * snapshots to phase objects held in a StateMachine, which Oscillator's update event ticks through
 * Process. Phases advance in enum order through NextState, unless RecallHandler or SetFinishState
 * first queue an explicit next phase. The controller also builds the matching MarchView, positions
 * and fades it, draws the march path and click collider, and ReleaseTroops tears all of this down.
 * InitMarchSate must run before any phase lookup.
 */
using System;
using System.Collections.Generic;
using DB;
using March.View;
using UnityEngine;

public class MarchViewControler : MonoBehaviour
{
    public const float DEFAULT_FADE_OUT_TIME = 2f;
    public const float DEFAULT_ATTACKT_MIN_TIME = 10f;
    public const float DEFAULT_ATTACK_TIME = 10f;
    public const float DEFAULT_ENCAMP_TIME = 2f;
    public const float DEFAULT_RETURN_TIME = 3f;

    public Transform _modelsParent;
    public Transform _circleBtnParent;
    public BoxCollider _clickCollider;    //玩家自己新建部队的旗帜碰撞盒
    /// <summary>
    /// The values are consecutive (Done is 4), so NextState and HasNextState reach the following
    /// phase by adding one to the integer value.
    /// </summary>
    public enum StateIndex
    {
        NONE = 0,
        Move =1,
        Attack = 2,
        Returning = 3,
        Done,
    }
    /// <summary>
    /// ChangeToTroopViewType maps only four of these names; count equals the number of real entries
    /// (8).
    /// </summary>
    public enum TroopViewType
    {
        class_infantry = 0,      // 步兵
        class_ranged,            // 远程
        class_dragon,            // 龙
        class_cavalry,           // 骑兵
        class_artyfar,           // 攻城

        class_darkKnight_1,      //黑骑士1
        class_darkKnight_2,      //黑骑士2
        class_darkKnight_3,      //黑骑士3

        count,                   // 计数
    }

    public enum TroopViewState
    {
        none = 0,
        invalid = 1,
        hide = 2,
        moveTo = 3,
        attackTo = 4,
        attacking = 5,
        attackEnd = 6
    }

    private const float MIN_DISTANCE = 1f;
    public const float CITY_RADIUS = 2f;
    /// <summary>
    /// ENCAMP_RADIUS, CITY_RADIUS and MONSTER_RADIUS are the stand-off distances GetDeltaPosition
    /// returns for each attack type.
    /// </summary>
    public const float ENCAMP_RADIUS = 1f;
    public const float MONSTER_RADIUS = 1.6f;
    public const float MINI_RADIUS = 0.5f;          // 遭遇战行军线
    /// <summary>
    /// CalcVector3 buckets each normalized component against this threshold: below -0.38 gives -1,
    /// below 0.38 gives 0, otherwise 1.
    /// </summary>
    public const float MARCH_DIR_SEPERATE = 0.38f;  // cos(67.5).

    [NonSerialized]
    protected StateMachine _stateMachine;
    public bool needRelease = false;
    public March.March owner;
    public List<long> rallyJoinMarchId;
    private IMarchBaseState _moveSate;
    private IMarchBaseState _attackSate;
    private IMarchBaseState _returningState;
    private IMarchBaseState _doneSate;
    /// <summary>
    /// Guards InitMarchSate so the states and the Oscillator subscription are created once per
    /// cycle; ReleaseTroops resets it.
    /// </summary>
    private bool initState =false;
    /// <summary>
    /// Current phase. While it is Attack, UpdateData stores new data but does not switch phases.
    /// </summary>
    private StateIndex _stateIndex = StateIndex.NONE;
    /// <summary>
    /// One-shot override that NextState consumes instead of stepping to the next enum value.
    /// </summary>
    private StateIndex _nextIndex =StateIndex.NONE;
    /// <summary>
    /// Holds entries only for Move, Attack, Returning and Done, so NONE must never be looked up
    /// here.
    /// </summary>
    private Dictionary<StateIndex, IMarchBaseState> _stateDict;
    /// <summary>
    /// Set when a rally's attack march can no longer be found, or through SetRallyAttackDone; read
    /// by RallyIsDone.
    /// </summary>
    private bool rallyAttackDone = false;
    private bool fortressAttackDone = false;

    public MarchData marchData;

    [SerializeField] private MarchView _marchView;
    [SerializeField] private Data _data;
    [System.Serializable]
    public struct Data
    {
        public long marchId;           // 这是行军id，不是配置表id.
        public long rallyId;
        public bool isInit;
        public MarchData marchData;
        public MarchData.MarchType marchType;
        public DB.TroopsInfo troops;
        public bool isDragonIn;
        public MarchData.MarchState marchState;
        public long ownerUid;
        public long ownerAllianceId;
        public Coordinate targetLocation;
        public Vector3 moveTargetPosition; // 如果是返回状态，对应开始位置设置为上一个开始位置
        public Vector3 startPosition;
        public Vector3 endPosition;
        public bool isFortressAttack;   //是在攻击要塞
        public bool isCanAttackFortress; //是否可以打工事
        public bool isInFortress;       //在要塞内
        /// <summary>
        /// CreateStateData fills these with the local UpdateTime clock, not raw server timestamps.
        /// </summary>
        public double startTime;
        public double endTime;
        public Vector3 nextStartPosition;
        public Vector3 nextEndPosition;
        public float nextStartTime;
        public float nextEndTime;
        public float nextTimeDuration;
        public float troopLength;

        /// <summary>
        /// Not normalized; its length is the full start-to-end distance.
        /// </summary>
        public Vector3 dirV3
        {
            get
            {
                return endPosition - startPosition;
            }
        }

        public Vector2 dirV2
        {
            get
            {
                return CalcVector3(dirV3);
            }
        }

        public float timeDuration
        {
            get
            {
                return (float)(endTime - startTime);
            }
        }

        /// <summary>
        /// Example: a dirV3 length of 20 over a duration of 10 gives 2; a zero or negative duration
        /// gives 0.
        /// </summary>
        public float moveSpeed
        {
            get
            {
                if (timeDuration > 0f)
                {
                    return dirV3.magnitude / timeDuration;
                }
                return 0f;
            }
        }

        /// <summary>
        /// Resets only marchData and marchType; every other field keeps its value.
        /// </summary>
        public void Clear()
        {
            marchData = null;
            marchType = MarchData.MarchType.none;
        }

        /// <summary>
        /// Builds a multi-line text dump of the times and positions, for both the current leg and
        /// the next leg.
        /// </summary>
        public string Show()
        {
            string result = String.Empty;
            result += "March Type" + marchType.ToString() + String.Empty;
            result += "Troops :" + troops.ShowInfo();
            result += "\n";
            result += "\n";
            result += "\tStart Time: " + startTime.ToString();
            result += "\n";
            result += "\tEnd   Time: " + endTime.ToString();
            result += "\n";

            result += "\tStart Pos :" + startPosition.ToString();
            result += "\n";
            result += "\tEnd   Pos :" + endPosition.ToString();
            result += "\n";

            result += "\n";
            result += "\n Next ";
            result += "\tStart Time: " + nextStartTime.ToString();
            result += "\n";
            result += "\tEnd   Time: " + nextEndTime.ToString();
            result += "\n";

            result += "\tStart Pos :" + nextStartPosition.ToString();
            result += "\n";
            result += "\tEnd   Pos :" + nextEndPosition.ToString();
            result += "\n";

            return result;
        }
    }

    [SerializeField]
    public static Data dataParam = new Data();
    private static Dictionary<string, int> byo;

    private MarchPathScroll _path;


    /// <summary>
    /// Any unlisted name, including dragon and the dark knight classes, falls back to infantry.
    /// </summary>
    static public TroopViewType ChangeToTroopViewType(string unitType)
    {
        switch (unitType)
        {
        case "class_infantry":
            return TroopViewType.class_infantry;
        case "class_ranged":
            return TroopViewType.class_ranged;
        case "class_cavalry":
            return TroopViewType.class_cavalry;
        case "class_artyfar":
            return TroopViewType.class_artyfar;
        default:
            return TroopViewType.class_infantry;
        }
    }

    /// <summary>
    /// Ignores null data and marches whose server end time has already passed. Phase selection runs
    /// in the callback after the view's Init, so it may finish after this method returns.
    /// </summary>
    public void UpdateData(MarchData marchData)
    {
        if (marchData == null)
        {
            return;
        }
        if (marchData.endTime < NetServerTime.inst.ServerTimestamp)
            return;

        // The callback below indexes _stateDict, so the states must exist first.
        InitMarchSate();
        Data initData = CreateStateData(marchData);
        // The default move target is the march end; attack types move it back below.
        initData.moveTargetPosition = marchData.endPosition;
        CreateMarchView(marchData, 
        () =>
        {
            StateIndex index = GetIndex(marchData);
            switch (index)
            {
                case StateIndex.NONE:
                    return;
                case StateIndex.Move:
                    {
                        // Example: a city_attack from (0,0,0) to (10,0,0) has a delta of (2,0,0),
                        // so the troops stop at (8,0,0), on the target's rim.
                        if (NeedToChangeEndPoint(marchData))
                        {
                            initData.moveTargetPosition = CalcPoint(initData.endPosition, -1, marchData);
                        }
                        // Attack data is prepared while still moving, so the later switch into
                        // Attack already has delta and radius.
                        CheckAndCreateAttackData(marchData);
                    }
                    break;
                case StateIndex.Returning:
                    {
                        if (NeedToChangeEndPoint(marchData))
                        {
                            // Shifts the start by +delta, along the start-to-end direction, by the
                            // radius for this march type.
                            initData.startPosition = CalcPoint(initData.startPosition, 1, marchData);
                        }
                    }
                    break;
                case StateIndex.Attack:
                    {
                        CheckAndCreateAttackData(marchData);
                    }
                    break;
            }
            // index cannot be NONE here, because that case returned above.
            IMarchBaseState state = _stateDict[index];
            if (index == StateIndex.Returning || index == StateIndex.Done)
            {
                // A rally whose attack march no longer exists is treated as finished.
                if (marchData.rallyId > 0 && GameEngine.Instance.marchSystem != null 
                    && !GameEngine.Instance.marchSystem.GetRallyAttackMarch(marchData.rallyId))
                {
                    rallyAttackDone = true;
                }
            }
            // The Attack state's data is filled only once, by CheckAndCreateAttackData, so a
            // repeated update does not reset a running attack.
            if (index != StateIndex.Attack)
            {
                state.StateData = initData;
                state.IsReady = true;
            }
            // During an attack the phase change is left to NextState; otherwise the new phase
            // starts with the isInit flag set.
            if (_stateIndex != StateIndex.Attack)
            {
                _stateIndex = index;
                ChangeState(true);
            }
        });       
    }

    /// <summary>
    /// Idempotent: the first call fills StateData, delta and radius, and later calls leave them
    /// untouched.
    /// </summary>
    private void CheckAndCreateAttackData(MarchData marchData)
    {
        IMarchBaseState state = _stateDict[StateIndex.Attack];
        if (!state.IsReady)
        {
            state.StateData = CreateStateData(marchData);
            state.IsReady = true;
        }
        if (!state.Data.ContainsKey("delta"))
        {
            float radius = 0;
            state.Data.Add("delta", GetDeltaPosition(ref radius, marchData));
            state.Data.Add("radius", radius);
        }
    }

    /// <summary>
    /// Returns true for the same nine attack types that get a nonzero radius in GetDeltaPosition.
    /// </summary>
    private bool NeedToChangeEndPoint(MarchData data)
    {
        MarchData.MarchState state = data.state;
        bool result = false;
        switch (data.type)
        {
            case MarchData.MarchType.city_attack:
            case MarchData.MarchType.encamp_attack:
            case MarchData.MarchType.monster_attack:
            case MarchData.MarchType.fortress_attack:
            case MarchData.MarchType.rally_attack:
            case MarchData.MarchType.gve_rally_attack:
            case MarchData.MarchType.rab_rally_attack:
            case MarchData.MarchType.attack:
            case MarchData.MarchType.world_boss_attack:
            {
                result = true;
            }
            break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// dir -1 pulls the point back toward the start by the type's radius; +1 pushes it forward.
    /// </summary>
    private Vector3 CalcPoint(Vector3 point, int dir, MarchData marchData)
    {
        float radius = 0f;
        Vector3 deltaPosition = GetDeltaPosition(ref radius, marchData);
        return point + dir * deltaPosition;
    }

    public void SetRallyAttackDone()
    {
        rallyAttackDone = true;
    }

    public void SetFortressAttackDone()
    {
        fortressAttackDone = true;
    }

    /// <summary>
    /// False only while the Attack phase is current.
    /// </summary>
    public bool CanDone
    {
        get
        {
            if(_stateIndex == StateIndex.Attack)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Forces Returning as the next phase, even from Move.
    /// </summary>
    public void RecallHandler()
    {
        _nextIndex = StateIndex.Returning;
        NextState();
    }

    /// <summary>
    /// Checks whether the phase one step ahead already has data. From NONE it checks Move; from
    /// Attack it checks Returning.
    /// </summary>
    public bool HasNextState()
    {
        if (_stateIndex == StateIndex.Done)
        {
            return false;
        }
        int add = (int)_stateIndex;
        add++;
        StateIndex index = (StateIndex)add;
        IMarchBaseState state = _stateDict[index];
        return state.IsReady;
    }

    /// <summary>
    /// Done is terminal. Otherwise a queued _nextIndex wins over the normal step.
    /// </summary>
    public void NextState()
    {
        if (_stateIndex == StateIndex.Done)
        {
            return;
        }
        if (_nextIndex != StateIndex.NONE)
        {
            _stateIndex = _nextIndex;
            _nextIndex = StateIndex.NONE;
            ChangeState();
            return;
        }
        // Example: Move (1) steps to Attack (2).
        int add = (int)_stateIndex;
        add++;
        StateIndex index = (StateIndex)add;
        _stateIndex = index;

        ChangeState();
    }

    /// <summary>
    /// If the target state is not ready, _stateIndex still changes but the machine keeps running
    /// its previous state.
    /// </summary>
    private void ChangeState(bool isInit = false)
    {
        if (_stateIndex != StateIndex.NONE)
        {
            IMarchBaseState state = _stateDict[_stateIndex];
            state.IsInitState = isInit;
            if (state.IsReady)
            {
                _stateMachine.SetState(state);
            }
        }
    }

    /// <summary>
    /// Returns 0 when no view exists; otherwise returns whatever the view's Setup reports.
    /// </summary>
    public float SetUpMarchView(Data data, Action callback)
    {
        if(_marchView!= null)
        {
            return _marchView.Setup(data, true, callback);
        }
        return 0;
    }

    /// <summary>
    /// Copies the server fields into a fresh snapshot and converts its times into the local clock.
    /// </summary>
    private Data CreateStateData(MarchData inMarchData)
    {
        Data data = new Data();

        data.targetLocation = inMarchData.targetLocation;
        data.marchId = inMarchData.marchId;
        data.marchState = inMarchData.state;
        data.troops = CloneTroopsInfo(inMarchData);
        data.marchType = inMarchData.type;
        data.marchData = inMarchData;

        data.ownerUid = inMarchData.ownerUid;
        data.ownerAllianceId = inMarchData.ownerAllianceId;
        data.rallyId = inMarchData.rallyId;
        data.startPosition = inMarchData.startPosition;
        data.endPosition = inMarchData.endPosition;
        data.isDragonIn = inMarchData.dragon.isDragonIn;
        data.isFortressAttack = inMarchData.IsAttackFortress;
        data.isCanAttackFortress = inMarchData.IsCanAttackFortress;
        data.isInFortress = inMarchData.IsInFortress;


        // Example: UpdateTime 100, server now 5000 and server end 5030 give an endTime of 130,
        // which becomes 129 after the next subtraction.
        data.startTime = NetServerTime.inst.UpdateTime + (inMarchData.startTime - NetServerTime.inst.ServerTimestamp);
        data.endTime = NetServerTime.inst.UpdateTime + (inMarchData.endTime - NetServerTime.inst.ServerTimestamp);
        data.endTime = data.endTime - 1;

        return data;
    }

    /// <summary>
    /// Copies the entries into a new dictionary, so adding or removing units in the source
    /// dictionary later does not change this one.
    /// </summary>
    private DB.TroopsInfo CloneTroopsInfo(MarchData inMarchData)
    {
        DB.TroopsInfo info = new DB.TroopsInfo();
        info.totalCount = inMarchData.troopsInfo.totalCount;
        info.troops = new Dictionary<string, Unit>();
        Dictionary<string, Unit>.Enumerator it = inMarchData.troopsInfo.troops.GetEnumerator();
        while(it.MoveNext())
        {
            info.troops.Add(it.Current.Key, it.Current.Value);
        }
        return info;
    }

    /// <summary>
    /// Marching and rallying map to Move, the two returning states map to Returning, done maps to
    /// Done, and every other server state maps to Attack.
    /// </summary>
    private StateIndex GetIndex(MarchData data)
    {
        MarchData.MarchState state = data.state;
        StateIndex index = StateIndex.NONE;
        switch (state)
        {
            case MarchData.MarchState.marching:
            case MarchData.MarchState.rallying:
            {
                index = StateIndex.Move;
            }
            break;
            case MarchData.MarchState.returning:
            case MarchData.MarchState.scoutReturning:
            {
                index = StateIndex.Returning;
            }
            break;
            case MarchData.MarchState.done:
            {
                index = StateIndex.Done;
            }
            break;
            default:
            {
                index = StateIndex.Attack;
            }
            break;
        }
        return index;
    }

    /// <summary>
    /// Returns serverEndTime as a float; type and isReturn do not affect the result.
    /// </summary>
    private float GetEndTime(MarchData.MarchType type, int serverEndTime, bool isReturn = false)
    {
        return serverEndTime;
    }

    /// <summary>
    /// Registers all four states with the machine and the index dictionary, subscribes Process, and
    /// clears both done flags.
    /// </summary>
    private void InitMarchSate()
    {
        if (!initState)
        {
            initState = true;
            _stateMachine = new StateMachine();
            _moveSate = new MarchMoveState();
            _moveSate.Controler = this;
            _stateMachine.AddState(_moveSate);
            _attackSate = new MarchActionState();
            _attackSate.Controler = this;
            _stateMachine.AddState(_attackSate);
            _returningState = new MarchReturningState();
            _returningState.Controler = this;
            _stateMachine.AddState(_returningState);
            _doneSate = new MarchDoneState();
            _doneSate.Controler = this;
            _stateMachine.AddState(_doneSate);

            _stateDict = new Dictionary<StateIndex, IMarchBaseState>();
            _stateDict.Add(StateIndex.Move, _moveSate);
            _stateDict.Add(StateIndex.Attack, _attackSate);
            _stateDict.Add(StateIndex.Returning, _returningState);
            _stateDict.Add(StateIndex.Done, _doneSate);
            AddEventHandler();
            rallyAttackDone = false;
            fortressAttackDone = false;
        }
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.updateEvent += Process;
    }

    /// <summary>
    /// Skips unsubscribing when the Oscillator is no longer available.
    /// </summary>
    private void RemoveEventHanlder()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= Process;
        }
    }

    /// <summary>
    /// Ticks the machine only after a state has been set.
    /// </summary>
    private void Process(double time)
    {
        if (_stateMachine != null && _stateMachine.CurrState!= null)
        {
            _stateMachine.Process();
        }
    }

    //////////////////////////////////////////////////////
    //////// MarchView

    private void CreateMarchView(MarchData data, System.Action callback)
    {
        if (marchData == null || marchData.type != data.type)
        {
            if(_marchView != null)
            {
                Destroy(_marchView.gameObject);
                _marchView = null;
            }
        }

        if (_marchView == null)
        {
            GameObject go = new GameObject();
            go.transform.parent = _modelsParent;
            go.transform.localPosition = Vector3.zero;
            // Scout and NPC visits, gathering, and trade types get their own views; every other
            // type gets ArmyView.
            switch (data.type)
            {
                case MarchData.MarchType.scout:
                case MarchData.MarchType.visit_npc:
                {
                    _marchView = go.AddComponent<ScoutView>();
                    go.name = "scout";
                }
                break;
                case MarchData.MarchType.gather:
                case MarchData.MarchType.gather_attack:
                {
                    _marchView = go.AddComponent<GatherView>();
                    go.name = "gather";
                }
                break;
                case MarchData.MarchType.trade:
                case MarchData.MarchType.trade_warehouse:
                case MarchData.MarchType.fetch_warehouse:
                {
                    _marchView = go.AddComponent<TradeView>();
                    go.name = "trade";
                }
                break;
                default:
                {
                    _marchView = go.AddComponent<ArmyView>();
                    go.name = "army";
                }
                break;
            }

            
        }
        // Stored before Init, so the callback and later calls see the new march.
        marchData = data;
        if(_marchView != null)
        {
            // The callback is deferred until the view's Init calls back; without a view it runs at
            // once.
            _marchView.Init(()=> {
                if(callback != null)
                {
                    callback();
                }
            });
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
        
                
    }

    /// <summary>
    /// Only the Attack state receives delta and radius in this controller, so in other phases this
    /// does nothing.
    /// </summary>
    public void AttackAction()
    {
        if (_marchView != null)
        {
            if(_stateMachine.CurrState.Data.ContainsKey("delta"))
            {
                Vector3 delta = (Vector3)_stateMachine.CurrState.Data["delta"];
                float radius = (float)_stateMachine.CurrState.Data["radius"];
                _marchView.Action(0, delta, radius);
            }
        }
    }

    /// <summary>
    /// Falls back to the stored marchData. If start equals end, Normalize leaves a zero vector, so
    /// the result is zero.
    /// </summary>
    private Vector3 GetDeltaPosition(ref float radius, MarchData data = null)
    {
        if (data == null)
        {
            data = marchData;
        }

        Vector3 delta = data.endPosition - data.startPosition;
        delta.Normalize();
        Vector3 vec = Vector3.zero;
        radius = 0f;
        switch (data.type)
        {
            case MarchData.MarchType.city_attack:
            case MarchData.MarchType.fortress_attack:
            case MarchData.MarchType.rally_attack:
            case MarchData.MarchType.attack:
                radius = CITY_RADIUS;
                break;
            case MarchData.MarchType.encamp_attack:
            case MarchData.MarchType.gve_rally_attack:
            case MarchData.MarchType.rab_rally_attack:
                radius = ENCAMP_RADIUS;
                break;
            case MarchData.MarchType.monster_attack:
            case MarchData.MarchType.world_boss_attack:
                radius = MONSTER_RADIUS;
                break;
            default:
                radius = 0f;
                break;
        }

        // Example: a city_attack from (0,0,0) to (0,0,5) normalizes to (0,0,1) and returns
        // (0,0,2).
        vec = delta * radius;
        return vec;
    }

    public void MoveAction()
    {
        if (_marchView != null)
        {
            _marchView.Move();
        }
    }


    public bool FortressAttackDone()
    {
        return fortressAttackDone;
    }

    public bool RallyIsDone()
    {
        return rallyAttackDone;
    }

    public bool HasReturingStateData()
    {
        return _returningState.IsReady;
    }

    public bool HasFinishStateData()
    {
        return _doneSate.IsReady;
    }

    public void SetFinishState()
    {
        _nextIndex = StateIndex.Done;
        NextState();
    }

    /// <summary>
    /// Uses moveTargetPosition, so the speed reflects the shortened attack path; it returns 0
    /// outside Move.
    /// </summary>
    private float GetMarchSpeed()
    {
        float speed = 0f;
        if (_stateIndex == StateIndex.Move)
        {
            var state = (_stateMachine.CurrState) as IMarchBaseState;
            Vector3 vec = state.StateData.moveTargetPosition - state.StateData.startPosition;
            speed = vec.magnitude / (float)(state.StateData.endTime - state.StateData.startTime);
        }

        return speed;
    }

    /// <summary>
    /// Replays the stored march; if marchData is null, UpdateData returns at once.
    /// </summary>
    public void ReloadControler()
    {
        InitMarchSate();
        UpdateData(marchData);
    }

    /// <summary>
    /// Tracks whether the view has been faded in; FadeIn sets it and FadeOut clears it.
    /// </summary>
    public bool isShow { get; private set; }
    public bool isHide { get { return !isShow; } }

    public void Init()
    {
        isShow = false;
    }

    public void OnTroopsViewClick()
    {
        if (_stateMachine == null)
            return; 

        var state = _stateMachine.CurrState as IMarchBaseState;


        UI.UIManager.inst.OpenKingdomArmyCircle(state.StateData.marchData.marchId, _circleBtnParent);
    }

    /// <summary>
    /// An already visible view is only re-shown; a hidden one fades in at the current move speed.
    /// isShow is not changed here.
    /// </summary>
    public void ShowAt(Vector3 pos)
    {
        if (_marchView != null)
        {
            if (isShow)
            {
                _marchView.Show();
            }
            else
            {
                _marchView.FadeIn(pos,GetMarchSpeed());
            }
        }
        SetPosition(pos);
    }

    private void SetPosition(Vector3 pos)
    {
        transform.position = pos;
    }

    private void FadeIn(bool isDisplayByLine = true)
    {
        if (_marchView != null && isHide)
        {
            _marchView.FadeIn(Vector3.zero, 0, isDisplayByLine);
            isShow = true;
        }
    }

    public void FadeOut(bool isDisplayByline = true)
    {
        if (_marchView != null && isShow)
        {
            _marchView.FadeOut(0, isDisplayByline);
            isShow = false;
        }
    }

    /// <summary>
    /// Example: with a troopLength of 4 moving along +x, the touch circle and collider sit at
    /// (-2,0,0), the middle of the column behind the controller.
    /// </summary>
    public void Rotate(Vector3 dirV3)
    {
        var state = _stateMachine.CurrState as IMarchBaseState;
        _circleBtnParent.localPosition = -state.StateData.dirV3.normalized * (state.StateData.troopLength / 2f);
        _clickCollider.transform.position = state.StateData.startPosition;
        _clickCollider.transform.LookAt(state.StateData.endPosition);
        _clickCollider.transform.localPosition = _circleBtnParent.localPosition;
        // Depth is at least 1.32, so a short column stays clickable.
        _clickCollider.size = new Vector3(1f, 1.32f, state.StateData.troopLength < 1.32f ? 1.32f : state.StateData.troopLength);
        if (_marchView != null)
        {
            _marchView.Rotate(dirV3);
        }
    }

    /// <summary>
    /// Also closes a touch circle that is open under this controller.
    /// </summary>
    public void HideClickCollider()
    {
        _clickCollider.gameObject.SetActive(false);
        if(_circleBtnParent.GetComponentInChildren<KingdomTouchCircle>() != null)
        {
            UI.UIManager.inst.CloseKingdomTouchCircle();
        }
    }
    public void ShowClickCollider()
    {
        _clickCollider.gameObject.SetActive(true);
    }

    /// <summary>
    /// Removes the path and the Process subscription first, returns the object to the troop view
    /// manager, then clears the phases and the view.
    /// </summary>
    public void ReleaseTroops()
    {
        DestoryPath();
        RemoveEventHanlder();
        if (PVPSystem.Instance.IsAvailable && PVPSystem.Instance.troopViewManager != null)
        {
            PVPSystem.Instance.troopViewManager.ReleaseTroopView(this);
        }
        marchData = null;
        if (_stateDict != null)
        {
            _stateDict.Clear();
        }
        if (_stateMachine != null)
        {
            // initState is reset only when a machine existed, so the next UpdateData rebuilds the
            // states.
            initState = false;
            _stateMachine.Dispose();
            _stateMachine = null;
        }

        _stateIndex = StateIndex.NONE;
        _nextIndex = StateIndex.NONE;
        if (_marchView != null && _marchView.gameObject != null)
        {
            // A touch menu spawned under this controller is closed before its view is destroyed.
            Transform kingdomTouh = _circleBtnParent.Find("KingdomTouchCircle(Clone)");
            if (kingdomTouh)
            {
                UI.UIManager.inst.CloseKingdomTouchCircle();
            }
            _marchView.Dispose();
            Destroy(_marchView.gameObject);
            _marchView = null;
        }   
        owner = null;
        _data.Clear();
    }

    /// <summary>
    /// The prefab depends on relation: the player's own or alliance march, a march targeting the
    /// player or alliance (with a variant chosen by a setting), or any other march. An alliance id
    /// of 0 counts as no alliance.
    /// </summary>
    public void CreatePath()
    {
        DestoryPath();
        GameObject go;
        var state = (_stateMachine.CurrState) as IMarchBaseState;
        var stateData = state.StateData.marchData;

        if (stateData == null) {
            return;
        }

        if (stateData.ownerUid == PlayerData.inst.uid || (stateData.ownerAllianceId != 0 && stateData.ownerAllianceId == PlayerData.inst.allianceId))
        {
            go = MapUtils.Instantiate("Prefab/Kingdom/MarchPathPlayer");
        }
        else if (stateData.targetUid == PlayerData.inst.uid || (stateData.targetAllianceId != 0 && stateData.targetAllianceId == PlayerData.inst.allianceId))
        {
            if (SettingManager.Instance.IsDaltonOff)
            {
                go = MapUtils.Instantiate("Prefab/Kingdom/MarchPathEnemy");
            }
            else
            {
                go = MapUtils.Instantiate("Prefab/Kingdom/PathEnemyDalton");
            }
        }
        else
        {
            go = MapUtils.Instantiate("Prefab/Kingdom/MarchPathAlly");
        }
        var renderer = go.GetComponentInChildren<Renderer>();
        renderer.sortingOrder = 29998; //on top of premium
        renderer.sortingLayerName = "March";
        var marchPath = go.GetComponent<MarchPathScroll>();
        // Spans the current state's start and end positions, not the shortened moveTargetPosition.
        marchPath.SetPath(state.StateData.startPosition, state.StateData.endPosition, PVPSystem.Instance.Map.transform);
        _path = marchPath;
        if(_clickCollider!= null)
            _clickCollider.enabled = true;
    }

    /// <summary>
    /// Disables the click collider; CreatePath enables it again.
    /// </summary>
    public void DestoryPath()
    {
        if (_path != null)
        {
            UnityEngine.Object.Destroy(_path.gameObject);
            _path = null;
        }

        if (_clickCollider != null)
            _clickCollider.enabled = false;
    }

    /// <summary>
    /// True for the normal attacks reported by MarchData.IsNormalAttack, plus the rally, wonder,
    /// world boss and monster types.
    /// </summary>
    private bool IsAttackType(MarchData.MarchType type)
    {
        return MarchData.IsNormalAttack(type)
            || type == MarchData.MarchType.rally
            || type == MarchData.MarchType.rally_attack
            || type == MarchData.MarchType.gve_rally_attack
            || type == MarchData.MarchType.rab_rally_attack
            || type == MarchData.MarchType.wonder_attack
            || type == MarchData.MarchType.world_boss_attack
            || type == MarchData.MarchType.monster_attack;
    }
    /// <summary>
    /// 计算单位向量各维度的值(0、1、-1)。
    /// </summary>
    /// <param name="v3"></param>
    /// <returns></returns>
    static public Vector2 CalcVector3(Vector3 v3)
    {
        // Uses x and y, not z. Example: (1,1,0) normalizes to (0.707,0.707) and gives (1,1);
        // (0.3,1,0) normalizes to (0.287,0.958) and gives (0,1).
        return new Vector2
        (
            v3.normalized.x < -MARCH_DIR_SEPERATE ? -1 : v3.normalized.x < MARCH_DIR_SEPERATE ? 0 : 1,
            v3.normalized.y < -MARCH_DIR_SEPERATE ? -1 : v3.normalized.y < MARCH_DIR_SEPERATE ? 0 : 1
        );
    }

    /// <summary>
    /// Same bucketing as the method above, written into v2.
    /// </summary>
    static public void CalcVector3(Vector3 v3, ref Vector2 v2)
    {
        v2.x = v3.normalized.x < -MARCH_DIR_SEPERATE ? -1 : v3.normalized.x < MARCH_DIR_SEPERATE ? 0 : 1;
        v2.y = v3.normalized.y < -MARCH_DIR_SEPERATE ? -1 : v3.normalized.y < MARCH_DIR_SEPERATE ? 0 : 1;
    }
}
