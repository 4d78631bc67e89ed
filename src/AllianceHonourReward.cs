/*
 * Represents an alliance honour quest reward. The amount given to the constructor never changes,
 * and it is returned both as the numeric value and as its display text; the icon is a fixed name
 * under the UI text path.
 */
using UnityEngine;

public class AllianceHonourReward : QuestReward
{
    public readonly int honour;

    public AllianceHonourReward(int inExp)
    {
        honour = inExp;
    }

    public int activeValue { get { return honour; } }

    public override int GetValue()
    {
        return honour;
    }

    public override void Claim()
    {
        base.Claim();
    }

    public override string GetRewardIconName()
    {
        string path = Utils.GetUITextPath() + "alliancequest_reward_honor";
        return path;
    }

    public override string GetRewardTypeName()
    {
        return I2.Loc.ScriptLocalization.Get("alliance_honor", true);
    }

    public override string GetValueText()
    {
        return activeValue.ToString();
    }
}
