/// <summary>
/// Shows the resources of a report, each stored amount followed by the uncollected amount of
/// that resource when there is one.
/// </summary>
public class ResourceWithUnCollectComponent : ComponentRenderBase
{
    public UILabel foodLabel;
    public UILabel woodLabel;
    public UILabel oreLabel;
    public UILabel silverLabel;

    public override void Init()
    {
        // Data of another type leaves the labels as they were.
        ResourceWithUnCollectComponentData resources = data as ResourceWithUnCollectComponentData;
        if (resources == null)
        {
            return;
        }
        SetAmount(foodLabel, resources, "food", resources.food);
        SetAmount(woodLabel, resources, "wood", resources.wood);
        SetAmount(oreLabel, resources, "ore", resources.ore);
        SetAmount(silverLabel, resources, "silver", resources.silver);
    }

    private static void SetAmount(UILabel label, ResourceWithUnCollectComponentData resources, string name, long amount)
    {
        if (label == null)
        {
            return;
        }
        string text = Utils.FormatThousands(amount.ToString());
        string uncollected;
        // The uncollected amount arrives as text keyed by the resource name. A null dictionary, a
        // missing key, an empty string or 0 shows the stored amount alone.
        if (resources.collect != null && resources.collect.TryGetValue(name, out uncollected) && !string.IsNullOrEmpty(uncollected) && uncollected != "0")
        {
            // For food 12000 with 300 uncollected, the label shows the formatted 12000, then (+,
            // the formatted 300 and ).
            text += " (+" + Utils.FormatThousands(uncollected) + ")";
        }
        label.text = text;
    }
}
