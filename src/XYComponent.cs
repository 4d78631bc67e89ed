/// <summary>
/// Shows a pair of numbers, x and y.
/// </summary>
public class XYComponent : ComponentRenderBase
{
    public UILabel xLabel;
    public UILabel yLabel;

    public override void Init()
    {
        XYComponentData xy = data as XYComponentData;
        if (xy == null)
        {
            return;
        }
        if (xLabel != null)
        {
            xLabel.text = xy.x.ToString();
        }
        if (yLabel != null)
        {
            yLabel.text = xy.y.ToString();
        }
    }
}
