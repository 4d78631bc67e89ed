/*
 * Represents an alliance experience quest reward. The amount given to the constructor never
 * changes, and it is returned both as the numeric value and as its display text; the icon is a
 * fixed name under the UI text path.
 */
using UnityEngine;

public class AllianceXPReward : QuestReward
{
    public readonly int exp;

    public AllianceXPReward(int inExp)
    {
        exp = inExp;
    }

    public int activeValue { get { return exp; } }

    public override int GetValue()
    {
        return exp;
    }

    public override void Claim()
    {
        base.Claim(); 
    }

    public override string GetRewardIconName()
    {
        string path = Utils.GetUITextPath() + "alliancequest_reward_exp";
        return path;
    }

    public override string GetRewardTypeName()
    {
        return I2.Loc.ScriptLocalization.Get("xp_name", true);
    }

    public override string GetValueText()
    {
        return activeValue.ToString();
    }
}
