using System.Collections;

public class ResearchComponentData : IComponentData
{
    /// <summary>
    /// {short benefit id: value}.
    /// </summary>
    public Hashtable benefits;

    public ResearchComponentData(Hashtable benefits)
    {
        this.benefits = benefits;
    }
}
