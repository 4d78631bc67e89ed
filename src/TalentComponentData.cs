using System.Collections;

public class TalentComponentData : IComponentData
{
    /// <summary>
    /// {short benefit id: value}.
    /// </summary>
    public Hashtable benefits;

    public TalentComponentData(Hashtable benefits)
    {
        this.benefits = benefits;
    }
}
