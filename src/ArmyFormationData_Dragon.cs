/*
 * Gives the dragon type its config table and an attack layout with a single placed unit.
 */
using UnityEngine;

/// <summary>
/// 队列排序规则是：自定义单位bonePos depType armyType id
/// </summary>
public class ArmyFormationData_Dragon : ArmyFormationData
{
    protected override MarchConfig.MarchInfo configInfo
    {
        get
        {
            return MarchConfig.dragonInfo;
        }
    }

    public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 inDir)
    {
        Vector3[] formation = new Vector3[curUnitCount];

        Vector3 dir = inDir;
        dir.z = 0;
        dir = dir.normalized;

        // Only slot 0 is set, one unit behind along the flattened direction before scaling; any
        // other slots stay zero and end on deltaPos.
        formation[0] = -dir;

        RecalcAttackFormation(ref formation, deltaPos, radius);

        return formation;
    }
}
