/*
 * Gives the ranged type its config table, arrow missiles, and an attack layout of rows stacked
 * behind the target and pulled back by a fixed forward offset.
 */
using March;
using UnityEngine;

/// <summary>
/// 队列排序规则是：自定义单位bonePos depType armyType id，用以模型排序；
/// </summary>
public class ArmyFormationData_Ranged : ArmyFormationData
{
    public override MarchSystem.MissileType missileType
    {
        get
        {
            return MarchSystem.MissileType.arrow_system;
        }
    }

    protected override MarchConfig.MarchInfo configInfo
    {
        get
        {
            return MarchConfig.rangeInfo;
        }
    }

    public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 inDir)
    {
        centerDeltaPos = deltaPos;
        Vector3[] formation = new Vector3[curUnitCount];

        Vector3 dir = inDir;
        dir.z = 0;
        dir = dir.normalized;
        Vector3 normal_Y = new Vector3();		// 垂直方向 x , y 
        normal_Y.x = dir.y;
        normal_Y.y = -dir.x;

        float lineStep = configInfo.formation_action[0].x / curUnitFormation_y;
        int unitIndex = 0;

        Vector3 startPos = Vector3.zero;

        for (int i = 0; i < curUnitFormation_x; i++)
        {
            for (int y = -curUnitFormation_y + 1; y < curUnitFormation_y && unitIndex < formation.Length; y += 2, unitIndex++)
            {
                // Row i is pushed back i * 0.4 * formation_action[0].y along the flattened
                // direction and every unit by its z; columns spread sideways over width x, e.g.
                // width 1 and 2 columns give -0.5 and 0.5.
                formation[unitIndex] = -i * dir * 0.4f * configInfo.formation_action[0].y + y * lineStep * normal_Y - configInfo.formation_action[0].z * dir;
            }
        }

        RecalcAttackFormation(ref formation, deltaPos, radius);


        return formation;
    }

}
