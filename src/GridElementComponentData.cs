/// <summary>
/// The strings shown in one grid row and the total width their cells share.
/// </summary>
public class GridElementComponentData : IComponentData
{
    public string[] elements;
    public int totalWidth;

    public GridElementComponentData(string[] elements, int totalWidth)
    {
        this.elements = elements;
        this.totalWidth = totalWidth;
    }
}
