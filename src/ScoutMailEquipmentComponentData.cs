using System.Collections;

public class ScoutMailEquipmentComponentData : IComponentData
{
    /// <summary>
    /// {short benefit id: value}.
    /// </summary>
    public Hashtable benefits;

    public ScoutMailEquipmentComponentData(Hashtable benefits)
    {
        this.benefits = benefits;
    }
}
