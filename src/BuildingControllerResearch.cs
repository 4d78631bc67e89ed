/// <summary>
/// Adds the research button only while IsBuilding() is false, and counts as idle only when the base
/// checks pass and no research is running.
/// </summary>
public class BuildingControllerResearch : BuildingControllerNew
{
    public override void AddActionButton(ref System.Collections.Generic.List<CityCircleBtnPara> ftl)
    {
        base.AddActionButton(ref ftl);
        if(!IsBuilding())
            ftl.Add(this.CCBPair["research"]);
    }

    public override bool IsIdleState()
    {
        return base.IsIdleState() && (null == ResearchManager.inst.CurrentResearch);
    }
}
