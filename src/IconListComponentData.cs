/*
 * Carries the list of IconData that IconListComponent binds to its icons by index.
 */
using System.Collections.Generic;

public class IconListComponentData : IComponentData
{
    public List<IconData> data;

    public IconListComponentData(List<IconData> data)
    {
        this.data = data;
    }

    public IconListComponentData()
    {}

}
