/// <summary>
/// Food, wood or ore reward of a quest: the resource and its amount, given at construction.
/// </summary>
public class ResourceReward : QuestReward
{
    public readonly CityManager.ResourceTypes type;
    public readonly int value;

    public ResourceReward(CityManager.ResourceTypes inType, int inValue)
    {
        type = inType;
        value = inValue;
    }

    private string ResourceName
    {
        get { return type.ToString().ToLowerInvariant(); }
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
        return "Texture/BuildingConstruction/" + Utils.GetResoureSpriteName(ResourceName);
    }

    public override string GetRewardTypeName()
    {
        return I2.Loc.ScriptLocalization.Get("id_" + ResourceName, true);
    }
}
