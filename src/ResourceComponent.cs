/// <summary>
/// Shows the four resources of a report, one label each.
/// </summary>
public class ResourceComponent : ComponentRenderBase
{
    public UILabel foodLabel;
    public UILabel woodLabel;
    public UILabel oreLabel;
    public UILabel silverLabel;

    public override void Init()
    {
        ResourceComponentData resources = data as ResourceComponentData;
        // Data of another type leaves the labels as they were.
        if (resources == null)
        {
            return;
        }
        SetAmount(foodLabel, resources.food);
        SetAmount(woodLabel, resources.wood);
        SetAmount(oreLabel, resources.ore);
        SetAmount(silverLabel, resources.silver);
    }

    /// <summary>
    /// A missing label is skipped, so a layout may show fewer than four resources; it is protected
    /// so subclasses can reuse it.
    /// </summary>
    protected static void SetAmount(UILabel label, long amount)
    {
        if (label != null)
        {
            label.text = Utils.FormatThousands(amount.ToString());
        }
    }
}
