/*
 * Drives one troop group in the battle show. The group is built at Start when needInit is set, or
 * after begintime inside BeginMove; either way Init creates an ArmyView under _modelsParent, and
 * when its async init ends GenerateTroops fills md from AttackShowManager's troops and dragon and
 * sets up the view. Half a second after setup the group's animators are switched off. BeginMove
 * waits for md, switches the animators back on only for a group built at Start, starts the move
 * and calls CreatePath. Update then interpolates toward the stop point over movetime and may
 * attack once, and ReleaseTroops disposes the model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// 此类用于负责自由战场的所有效果
/// </summary>
public class AttackShowTroopController : MonoBehaviour
{
    #region 源数据
    public enum PathType
    {
        /// <summary>        /// 无路径        /// </summary>
        None = 0,
        /// <summary>        /// 玩家路径        /// </summary>
        Player = 1,
        /// <summary>        /// 盟友路径        /// </summary>
        Ally = 2,
        /// <summary>        /// 敌人路径        /// </summary>
        Enemy = 3,
    }

    /// <summary>
    /// Seconds the march takes from start to the stop point; it is also stored as md.endTime.
    /// </summary>
    public float movetime = 1.0f;
    /// <summary>
    /// Seconds BeginMove waits before building or moving, which lets groups start at staggered
    /// times.
    /// </summary>
    public float begintime = 1.0f;
    public bool hasCavalry = true;
    public bool hasRanged = true;
    public bool hasInfantry = true;
    public bool hasSiege = true;
    /// <summary>
    /// When false, the group halts at the stop point without playing the attack.
    /// </summary>
    public bool needAttack = true;
    /// <summary>
    /// Distance the group halts short of the target; unlike the dragon's constant, it can be set
    /// per instance.
    /// </summary>
    public float CITY_RADIUS = 2f;

    /// <summary>
    /// 模型挂载点
    /// </summary>
    public Transform _modelsParent;
    #region 用于移动的SE
    /// <summary>
    /// 目标
    /// </summary>
    public Transform target;            /*temp */
    /// <summary>
    /// 起始
    /// </summary>
    public Transform source;            /*temp */
    /// <summary>
    /// 初始化开关
    /// </summary>
    public bool needInit = false;
    /// <summary>
    /// 龙
    /// </summary>
    public bool hasDragon = false;
    /// <summary>
    /// 龙的类型
    /// </summary>
    public DragonData.Tendency dragonType;
    #endregion
    #region 动态路径对象
    public GameObject PathPlayer;
    public GameObject PathAlly;
    public GameObject PathEnemy;
    #endregion
    #endregion

    #region 状态相关
    /// <summary>
    /// Chooses which path prefab CreatePath instantiates; None makes no path.
    /// </summary>
    public PathType pt;   /*temp */

    /// <summary>
    /// 兵团状态
    /// </summary>
    enum TroopState
    {
        /// <summary>        /// 空闲        /// </summary>
None,
        /// <summary>        /// 行军        /// </summary>
        Move,
        /// <summary>        /// 处理        /// </summary>
        Action,
    }
    #endregion

    private float beginMoveTime = 0;
    /// <summary>    /// 兵团对象状态    /// </summary>
    [HideInInspector]
    MarchView _marchView;

    #region 模型黑盒
    private MarchViewControler.Data md;
    TroopState ts;
    #endregion

    private void Start()
    {
        // A group built here starts its async build at once, so BeginMove only switches its
        // animators back on.
        if (needInit)
        {
            Init();
        }
    }

    public void Init()
    {
        GameObject go = new GameObject();
        go.transform.parent = _modelsParent;
        go.transform.localPosition = Vector3.zero;
        _marchView = go.AddComponent<ArmyView>();
        go.name = "army";
        _marchView.Init(delegate
        {
            GenerateTroops();
        });
    }

    void Update()
    {
        #region 状态规则
        if (ts == TroopState.Move)//行军
        {
            // Fraction of movetime elapsed, clamped to 0..1 by Lerp; no wait for md is needed
            // because BeginMove sets Move only after md.troops exists.
            double time = (Time.time - beginMoveTime) / movetime;
            _marchView.transform.position = Vector3.Lerp(md.startPosition, md.moveTargetPosition, (float)time);
            // At movetime the model snaps to the stop point, then needAttack decides between the
            // attack and idling.
            if (Time.time - beginMoveTime >= movetime)
            {
                _marchView.transform.position = md.moveTargetPosition;
                if (needAttack)
                {
                    ts = TroopState.Action;
                }
                else
                {
                    ts = TroopState.None;
                }
            }
        }
        if (ts == TroopState.Action)//处理
        {
            AttackTarget();
            ts = TroopState.None;
        }
        #endregion
    }

    void GenerateTroops()
    {
        md = new MarchViewControler.Data();

        #region 兵团
        //不必要的拷贝开销
        DB.TroopsInfo ti = new DB.TroopsInfo();
        ti.troops = new Dictionary<string, Unit>();
        // Keys are unit ids; an id with no statistics row or a count that is not an integer is
        // skipped, and a valid one becomes a Unit of that type, tier and count.
        var troops = AttackShowManager.Instance.Param.troops;
        if (troops != null)
        {
            foreach (var key in troops.Keys)
            {
                var id = key.ToString();

                //数据
                Unit_StatisticsInfo statisticsData = ConfigManager.inst.DB_Unit_Statistics.GetData(id);
                var countText = troops[key].ToString();

                int count = 0;
                if (statisticsData != null && int.TryParse(countText, out count))
                {
                    Unit troop = new Unit(statisticsData.Type, statisticsData.Troop_Tier, count);
                    ti.troops.Add(statisticsData.ID, troop);
                }
            }
        }
        #endregion
        md.troops = ti;

        #region 龙
        // The dragon is added only when the parameters carry one with isDragonIn set; otherwise
        // md.marchData is left unset.
        if(AttackShowManager.Instance.Param != null && AttackShowManager.Instance.Param.dragon.isDragonIn)
        {
            MarchData marchData = new MarchData();
            marchData.dragon = AttackShowManager.Instance.Param.dragon;
            md.marchData = marchData;
        }
        

        #endregion

        #region 配置
        md.startPosition = source.position;
        md.endPosition = target.position;
        // Stop point is the target moved back toward the source by CITY_RADIUS: with the default
        // 2, source (0,0,0) and target (10,0,0) give (8,0,0).
        md.moveTargetPosition = CalcPoint(md.endPosition, -1);
        md.startTime = 0.0;
        md.endTime = movetime;
        #endregion

        _marchView.Setup(md, true, () =>
        {
            _marchView.Show();
            transform.position = md.startPosition;
            _marchView.Rotate(md.dirV3);
            Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Actor"));
            // Half a second after setup the group's animators are switched off; ShiftAnimator
            // skips this if the show has ended in the meantime.
            Utils.ExecuteInSecs(0.5f,()=>
                {
                    ShiftAnimator(false);
                });
        });
    }

    public void ShiftAnimator(bool sts)
    {
        // After the show has stopped running, the animators are left as they are.
        if(!AttackShowManager.Instance.IsRunning)
        {
            return;
        }
        // Collects every Animator on this object and its children, which includes the models
        // ArmyView created under _modelsParent.
        Animator[] wanderAnimators = GetComponentsInChildren<Animator>();
        if (wanderAnimators != null)
        {
            for (int i = 0; i < wanderAnimators.Length; i++)
            {
                wanderAnimators[i].enabled = sts;
            }
        }
    }

    public IEnumerator BeginMove()
    {
        yield return new WaitForSeconds(begintime);
        if (!needInit)
        {
            // Troops not built at Start are built now; the march waits below until their async init
            // has filled md.
            Init();
        }
        else
        {
            ShiftAnimator(true);
        }
        // Polls once per frame until GenerateTroops has filled md.troops.
        while (md.troops == null)
        {
            yield return null;
        }
        // The start time is taken after the waits, so the movetime clock leaves out both the delay
        // and the loading.
        ts = TroopState.Move;
        beginMoveTime = Time.time;
        // The path is drawn from md, which the wait above has filled.
        CreatePath();
    }

    #region 调用逻辑工具函数

    void AttackTarget()
    {
        float radius = 0;
        Vector3 deltDir = GetDeltaPosition(ref radius);
        // The attack sound plays before the attack action starts.
        AudioManager.Instance.PlaySound("sfx_march_attacking", false);
        _marchView.Action(0, deltDir, radius);
        Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Actor"));
    }
    #endregion

    #region 计算工具

    private Vector3 CalcPoint(Vector3 point, int dir)
    {
        float radius = 0;
        var deltaDir = GetDeltaPosition(ref radius);
        return point + dir * deltaDir;
    }

    private Vector3 GetDeltaPosition(ref float radius)
    {
        Vector3 dir = md.endPosition - md.startPosition;
        // If start and end coincide, Unity's Normalize yields a zero vector, so the offset is
        // zero.
        dir.Normalize();
        radius = CITY_RADIUS;
        return dir * radius;
    }
    #endregion

    #region 动态路径创立

    public void CreatePath()
    {
        GameObject path = null;
        if (pt == PathType.Player)
        {
            path = MapUtils.Instantiate("Prefab/Kingdom/MarchPathPlayer");
        }
        else if (pt == PathType.Ally)
        {
            path = MapUtils.Instantiate("Prefab/Kingdom/MarchPathAlly");
        }
        else if (pt == PathType.Enemy)
        {
            // The enemy path prefab depends on the IsDaltonOff setting: MarchPathEnemy when it is
            // set, PathEnemyDalton otherwise.
            if (SettingManager.Instance.IsDaltonOff)
            {
                path = MapUtils.Instantiate("Prefab/Kingdom/MarchPathEnemy");
            }
            else
            {
                path = MapUtils.Instantiate("Prefab/Kingdom/PathEnemyDalton");
            }
        }
        else if (pt == PathType.None)
        {
            return;
        }

        // If the prefab or its MarchPathScroll cannot be had, the group simply has no path.
        if (path == null)
        {
            return;
        }
        var script = path.GetComponent<MarchPathScroll>();
        if (script == null)
        {
            return;
        }

        // Skips the path if this group's GameObject has been destroyed in the meantime.
        if (!base.gameObject)
        {
            return;
        }

        //判断对象池回来的一定不能是空对象
        script.SetPath(md.startPosition,md.endPosition, this.transform);
        Utils.SetLayer(path,base.gameObject.layer);
    }
    #endregion

    #region 释放相关
    /// <summary>
    /// 释放兵团模型
    /// </summary>
    public void ReleaseTroops()
    {
        // The field is cleared after destruction, so a second call does nothing.
        if (_marchView != null && _marchView.gameObject != null)
        {
            _marchView.Dispose();
            Destroy(_marchView.gameObject);
            _marchView = null;
        }
    }
    #endregion
}
