/*
 * Represents an alliance fund quest reward. The amount given to the constructor never changes, and
 * it is returned both as the numeric value and as its display text; the icon is a fixed name under
 * the UI text path.
 */
using UnityEngine;

public class AllianceFundReward : QuestReward
{
    public readonly int fund;

    public AllianceFundReward(int inExp)
    {
        fund = inExp;
    }

    public int activeValue { get { return fund; } }

    public override int GetValue()
    {
        return fund;
    }

    public override void Claim()
    {
        base.Claim();
    }

    public override string GetRewardIconName()
    {
        string path = Utils.GetUITextPath() + "alliancequest_reward_fund";
        return path;
    }

    public override string GetRewardTypeName()
    {
        return I2.Loc.ScriptLocalization.Get("alliance_fund", true);
    }

    public override string GetValueText()
    {
        return activeValue.ToString();
    }
}
