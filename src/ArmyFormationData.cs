/*
 * Holds the layout numbers for one troop type's formation: a config table chosen by the virtual
 * configInfo, the step picked from the troop count, the resulting row and column counts, and
 * attack positions. SetData must run first, since curUnitFormation_x, curUnitFormation_y,
 * curUnitCount and maxUnitCount are only set there and CalcAttackFormation reads them. Subclasses
 * swap the table and the attack layout; RecalcAttackFormation is the shared last step that scales
 * unit-space points by radius and moves them to deltaPos.
 */
using UnityEngine;

/// <summary>
/// 头/尾， 行/列
/// </summary>
public class ArmyFormationData
{
    protected float _unitsLength;

    public int curUnitCount;

    public Vector3 centerDeltaPos;

    public MarchViewControler.TroopViewType type { get; private set; }
    public int curTroopCount { get; private set; }								// 带兵数量
    public int maxUnitCount { get; private set; }							// 最大模型数量

    /// <summary>
    /// Every tuning property below reads through this, so overriding it alone swaps the whole
    /// table.
    /// </summary>
    protected virtual MarchConfig.MarchInfo configInfo
    {
        get
        {
            return MarchConfig.baseInfo;
        }
    }

    /// <summary>
    /// 状态配表-模型缩放
    /// </summary>
    public virtual float unitDefaultScale
    {
        get
        {
            return configInfo.unitScale_move;
        }
    }

    /// <summary>
    /// 状态配表-模型缩放
    /// </summary>
    public virtual float unitAttackScale
    {
        get
        {
            return configInfo.unitScale_action;
        }
    }


    /// <summary>
    /// 行军 配表 - 行军线左右层间距
    /// </summary>
    public virtual float formationHalfWidth
    {
        get
        {
            return configInfo.formationLineWidth;
        }
    }

    /// <summary>
    /// 行军 配表 - 行军线排头间距
    /// </summary>
    public virtual float unitLineStep
    {
        get
        {
            return configInfo.formationLineStep;
        }
    }

    /// <summary>
    /// 行军 配表 - 模型与路线起点，第N个模型间距
    /// </summary>
    public virtual float unitHeadLineStep
    {
        get
        {
            return configInfo.formationHeadStep;
        }
    }

    /// <summary>
    /// 尾空格
    /// </summary>
    public virtual float unitTailLineStep
    {
        get
        {
            return configInfo.formationTailStep;
        }
    }

    /// <summary>
    /// Space before the first row plus after the last, added once to the formation length.
    /// </summary>
    public virtual float unitEmptyLineStep
    {
        get
        {
            return configInfo.formationHeadStep + configInfo.formationTailStep;
        }
    }

    public virtual int[] unitStepCount
    {
        get
        {
            return configInfo.unitStepCount;
        }
    }

    /// <summary>
    /// 当前状态
    /// </summary>
    public int curUnitStepIndex { get; private set; }

    /// <summary>
    /// 行军 配表 - 队列长度
    /// </summary>
    public float unitsLength
    {
        get
        {
            return _unitsLength;
        }
    }

    public virtual Vector2[] unitsMoveFormation
    {
        get
        {
            return configInfo.formation_move;
        }
    }

    public virtual Vector3[] uintsActionFormation
    {
        get
        {
            return configInfo.formation_action;
        }
    }

    /// <summary>
    /// 当前状态行军阵型
    /// </summary>
    public Vector2 curUnitFormation { get; private set; }
    public int curUnitFormation_x { get; private set; }
    public int curUnitFormation_y { get; private set; }

    #region 特殊表现

    public virtual March.MarchSystem.MissileType missileType
    {
        get
        {
            return (March.MarchSystem.MissileType.none);
        }
    }
    #endregion

    #region 初始化数据

    public virtual float SetData(MarchViewControler.TroopViewType inType, int inTroopCount)
    {
        type = inType;
        curTroopCount = inTroopCount;

        // step;
        if (unitStepCount != null)
        {
            // Finds the highest step whose threshold the count exceeds, e.g. thresholds 10 and 50
            // give step 0 for 5, step 1 for 30 and step 2 for 80; without thresholds the previous
            // step index is kept.
            curUnitStepIndex = unitStepCount.Length;
            while (curUnitStepIndex > 0)
            {
                if (inTroopCount > unitStepCount[curUnitStepIndex - 1])
                {
                    break;
                }
                else
                {
                    curUnitStepIndex--;
                }
            }
        }

        _unitsLength = CalcFormationLength(curUnitStepIndex);

        if (unitsMoveFormation != null)
        {
            // unitsMoveFormation needs one more entry than unitStepCount, since the step can reach
            // its Length; x and y are truncated to row and column counts.
            curUnitFormation = unitsMoveFormation[curUnitStepIndex];
            curUnitFormation_x = (int)curUnitFormation.x;
            curUnitFormation_y = (int)curUnitFormation.y;
            curUnitCount = curUnitFormation_x * curUnitFormation_y;
        }

        if (unitsMoveFormation != null && unitStepCount != null)
        {
            // The last formation entry fixes maxUnitCount, so the view can allocate its largest
            // grid once.
            maxUnitCount = (int)(unitsMoveFormation[unitStepCount.Length].x * unitsMoveFormation[unitStepCount.Length].y);
        }

        return unitsLength;
    }

    protected virtual float CalcFormationLength(int index = 0)
    {
        // No troops gives zero length; otherwise rows times unitLineStep plus the empty ends, e.g.
        // 3 rows, step 0.5, head 0.4 and tail 0.2 give 2.1.
        if (curTroopCount == 0 || unitsMoveFormation == null)
        {
            return 0;
        }

        return unitsMoveFormation[index].x * unitLineStep + unitEmptyLineStep;
    }

    public virtual Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 dir)
    {
        centerDeltaPos = deltaPos;
        Vector3[] formation = new Vector3[curUnitCount];

        float PI = UnityEngine.Mathf.PI;
        // Spreads units over angles from PI toward 2 PI, the lower half of an ellipse with
        // semi-axes 1.2 and 0.6, each angle and radius jittered by separate Random.value draws;
        // count 0 lands at x between -1.2 and -0.96 with y 0.
        float unitStep = PI / curUnitCount;

        int count = 0;
        for (int i = 0; i < curUnitFormation_x; i++)
        {
            for (int j = 0; j < curUnitFormation_y; j++)
            {
                formation[count].x = 1.5f * UnityEngine.Mathf.Cos(PI + unitStep * count * (Random.value * 0.1f + 0.95f)) * 0.8f * (Random.value * 0.2f + 0.8f);
                formation[count].y = 1.5f * 0.5f * UnityEngine.Mathf.Sin(PI + unitStep * count * (Random.value * 0.1f + 0.95f)) * 0.8f * (Random.value * 0.2f + 0.8f);
                formation[count].z = 0;

                count++;
            }
        }

        RecalcAttackFormation(ref formation, deltaPos, radius);


        return formation;
    }

    public virtual void RecalcAttackFormation(ref Vector3[] pos, Vector3 deltaPos, float radius)
    {
        if (pos == null)
        {
            return;
        }

        // Scale first, then offset: a unit point (-1, 0) with radius 2 and deltaPos (3, 1, 0)
        // becomes (1, 1, 0).
        for (int i = 0; i < pos.Length; i++)
        {
            pos[i] *= radius;	//攻击框中的模型 半径缩放调整
            pos[i] += deltaPos;
        }
    }



    #endregion
}
