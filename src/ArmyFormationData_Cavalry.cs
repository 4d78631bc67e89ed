/*
 * Gives cavalry its config table and an attack layout that places units along two lines between
 * three of four formation_action corners, chosen by the side the army faces. The points are then
 * scaled and moved by RecalcAttackFormation.
 */
using UnityEngine;

/// <summary>
/// 队列排序规则是：自定义单位bonePos depType armyType id
/// </summary>
public class ArmyFormationData_Cavalry : ArmyFormationData
{
    protected override MarchConfig.MarchInfo configInfo
    {
        get
        {
            return MarchConfig.cavalryInfo;
        }
    }

    public override Vector3[] CalcAttackFormation(Vector3 deltaPos, float radius, Vector3 dir)
    {
        centerDeltaPos = deltaPos;
        dir.Normalize();
        Vector3[] formation = new Vector3[curUnitCount];

        Vector3[] startFormation = new Vector3[3];
        float cosX = Mathf.Abs(dir.x);
        float cosY = Mathf.Abs(dir.y);
        // A direction counts as sideways when |x| is more than twice |y|, e.g. (1, 0.4) gives 1 >
        // 0.8; each of the four cases takes three consecutive corners, wrapping around, with the
        // middle one as the shared end.
        if (cosX > cosY * 2)
        {
            if (dir.x > 0)
            {
                startFormation[0] = configInfo.formation_action[1];
                startFormation[1] = configInfo.formation_action[2];
                startFormation[2] = configInfo.formation_action[3];
            }
            else
            {
                startFormation[0] = configInfo.formation_action[3];
                startFormation[1] = configInfo.formation_action[0];
                startFormation[2] = configInfo.formation_action[1];
            }
        }
        else
        {
            if (dir.y > 0)
            {
                startFormation[0] = configInfo.formation_action[2];
                startFormation[1] = configInfo.formation_action[3];
                startFormation[2] = configInfo.formation_action[0];
            }
            else
            {
                startFormation[0] = configInfo.formation_action[0];
                startFormation[1] = configInfo.formation_action[1];
                startFormation[2] = configInfo.formation_action[2];
            }
        }

        float curFormationIndex = 1f / maxUnitCount;
        int curUnitIndex_odd = 0;
        int curUnitIndex_even = 0;
        for (int i = 0; i < curUnitFormation_x; i++)
        {
            for (int y = 0; y < curUnitFormation_y; y++)
            {
                // Columns below half (integer division, so 5 columns give 2) step from corner 0
                // toward the middle corner, the rest from corner 2 toward it; the counters run
                // across all rows with t = 2 * count / maxUnitCount, e.g. 0, 0.2, 0.4 for
                // maxUnitCount 10.
                if (y < curUnitFormation_y / 2)
                {
                    formation[i * curUnitFormation_y + y] = Vector3.Lerp(startFormation[0], startFormation[1], curFormationIndex * 2 * curUnitIndex_odd);
                    curUnitIndex_odd++;
                }
                else
                {
                    formation[i * curUnitFormation_y + y] = Vector3.Lerp(startFormation[2], startFormation[1], curFormationIndex * 2 * curUnitIndex_even);
                    curUnitIndex_even++;
                }
            }
        }

        RecalcAttackFormation(ref formation, deltaPos, radius);


        return formation;
    }
}
