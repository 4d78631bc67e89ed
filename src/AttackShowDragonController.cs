/*
 * Moves one dragon march model from source to a point short of target, then plays its attack once.
 * BeginMove calls Init, which creates an ArmyView under _modelsParent; when the view's async init
 * ends, GenerateTroops fills md from AttackShowManager's current parameters, sets up the view, and
 * the model parent is scaled by scale. Update runs a small state machine: Move interpolates the
 * position over movetime, Action fires the attack, and None idles.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

/// <summary>
/// 此类用于负责dragon的移动等APS需求的效果
/// </summary>
public class AttackShowDragonController : MonoBehaviour
{
    /// <summary>
    /// Seconds the march takes from start to the stop point; it is also stored as md.endTime.
    /// </summary>
    public float movetime = 1.0f;
    /// <summary>
    /// 城市半径
    /// </summary>
    public const float CITY_RADIUS = 2f;
    /// <summary>
    /// 模型挂载点
    /// </summary>
    public Transform _modelsParent;
    /// <summary>
    /// 龙的规模
    /// </summary>
    public float scale;
    #region 用于移动的SE
    /// <summary>    /// 目标    /// </summary>
    public Transform target;
    /// <summary>    /// 起始    /// </summary>
    public Transform source;
    /// <summary>
    /// 龙的类型
    /// </summary>
    public DragonData.Tendency dragonType;
    /// <summary>
    /// 记录每次位置用于判断朝向
    /// </summary>
    private Vector3 oldpos;
    #endregion
    #region 状态相关

    /// <summary>    /// 兵团状态    /// </summary>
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

    /// <summary>
    /// Time.time the march is measured from.
    /// </summary>
    private float beginMoveTime = 0;
    /// <summary>    /// 兵团对象状态    /// </summary>
    [HideInInspector]
    MarchView _marchView;

    #region 模型黑盒
    private MarchViewControler.Data md;
    TroopState ts;
    #endregion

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
            _modelsParent.transform.localScale = new Vector3(scale, scale, scale);
        });
    }

    void Update()
    {
        #region 状态规则
        if (ts == TroopState.Move)//行军
        {
            // Until GenerateTroops has built the troops, the start time is pushed forward each
            // frame, so the interpolation begins at 0 once the data arrives.
            if (md.troops == null)
            {
                beginMoveTime = Time.time;
                return;
            }
            // Fraction of movetime elapsed; Vector3.Lerp clamps it to 0..1, so 0.5 s into a 1 s
            // march puts the model halfway.
            double time = (Time.time - beginMoveTime) / movetime;
            _marchView.transform.position = Vector3.Lerp(md.startPosition, md.moveTargetPosition, (float)time);
            // At movetime the model snaps to the exact stop point, and in the same frame control
            // falls through to the Action branch below.
            if (Time.time - beginMoveTime >= movetime)
            {
                _marchView.transform.position = md.moveTargetPosition;
                ts = TroopState.Action;
            }
            else
            {
                oldpos = _marchView.transform.position;
            }
        }
        if (ts == TroopState.Action)//处理
        {
            AttackTarget();
            // Back to None so the attack plays only once.
            ts = TroopState.None;
        }
        #endregion
    }

    void GenerateTroops()
    {
        md = new MarchViewControler.Data();

        #region 兵团
        DB.TroopsInfo ti = new DB.TroopsInfo();
        ti.troops = new Dictionary<string, Unit>();
        // Keys are unit ids; entries whose id has no statistics row or whose count is not an
        // integer are skipped.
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

        DB.MarchData marchData = new DB.MarchData();
        // The dragon is set without checking isDragonIn, unlike the troop controller.
        marchData.dragon = AttackShowManager.Instance.Param.dragon;

        md.marchData = marchData;
        #endregion

        #region 配置
        md.startPosition = source.position;
        md.endPosition = target.position;
        // Stop point is the target moved back toward the source by CITY_RADIUS: source (0,0,0) and
        // target (10,0,0) give (8,0,0).
        md.moveTargetPosition = CalcPoint(md.endPosition, -1);
        md.startTime = 0.0;
        md.endTime = movetime;
        #endregion

        _marchView.Setup(md, true, () =>
        {
            _marchView.Show();
            transform.position = md.startPosition;
            _marchView.Rotate(md.dirV3);
            // The model goes to the Cinematic layer after setup, and AttackTarget sets it again
            // after the attack.
            Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Cinematic"));
        });
    }

    public void BeginMove()
    {
        // Init runs asynchronously, yet the Move state starts at once; Update waits for md before
        // it starts the march.
        Init();
        ts = TroopState.Move;
        beginMoveTime = Time.time;
        // _marchView already exists here because Init creates it synchronously; only its troop
        // setup is deferred.
        oldpos = _marchView.transform.position;
    }

    #region 调用逻辑工具函数
    void AttackTarget()
    {
        float radius = 0;
        // radius comes back as CITY_RADIUS, and deltDir has that length along the source-to-target
        // direction.
        Vector3 deltDir = GetDeltaPosition(ref radius);
        _marchView.Action(0, deltDir, radius);
        Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Cinematic"));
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
        // If start and end coincide, Unity's Normalize yields a zero vector, so the offset is
        // zero.
        Vector3 dir = md.endPosition - md.startPosition;
        dir.Normalize();
        radius = CITY_RADIUS;
        return dir * radius;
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
            GameObject.Destroy(_marchView.gameObject);
            _marchView = null;
        }
    }
    #endregion

}
