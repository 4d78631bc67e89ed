/// <summary>
/// A quest's reward of one resource: its kind and amount.
/// </summary>
public class ResourceReward : QuestReward
{
    public readonly CityManager.ResourceTypes type;
    public readonly int value;

    public ResourceReward(CityManager.ResourceTypes type, int value)
    {
        this.type = type;
        this.value = value;
    }

    public override int GetValue()
    {
        return value;
    }

    public override void Claim()
    {
        base.Claim();
    }

    public override string GetRewardIconName()
    {
        // The lower-cased type name builds the icon path, so each resource type needs an icon
        // named after it with the _icon suffix in this folder.
        return "Texture/BuildingConstruction/" + type.ToString().ToLower() + "_icon";
    }

    public override string GetRewardTypeName()
    {
        // The same lower-cased name serves as the localization term.
        return I2.Loc.ScriptLocalization.Get(type.ToString().ToLower(), true);
    }

    public override string GetValueText()
    {
        // Shows the amount in shortened form, while GetValue returns the exact number.
        return Utils.FormatShortThousands(value);
    }
}
