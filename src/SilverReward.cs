/// <summary>
/// Silver reward of a quest. Its value is the silver given at construction.
/// </summary>
public class SilverReward : QuestReward
{
    public readonly int value;

    public SilverReward(int inValue)
    {
        value = inValue;
    }

    public override int GetValue()
    {
        return value;
    }

    public override string GetValueText()
    {
        return Utils.FormatThousands(value.ToString());
    }

    public override string GetRewardIconName()
    {
        return "Texture/BuildingConstruction/" + Utils.GetResoureSpriteName("silver");
    }

    public override string GetRewardTypeName()
    {
        return I2.Loc.ScriptLocalization.Get("id_silver", true);
    }
}
