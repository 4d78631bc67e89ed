/// <summary>
/// Measures building goals. With '&amp;' in the formula, the building type is the text between the
/// first '=' and '&amp;', and the level is the text after the last '='. Without '&amp;', everything
/// after the first '=' is the type and the level stays -1. With no level, progress is the building
/// count against Count. With a level and Count above 1, progress is the GetBuildingCountOverLevel
/// result against Count. Otherwise progress is the highest level against the target, e.g.
/// "type=farm&amp;level=5", Count 1 and highest farm level 3 give 3/5. Count above 1 enables the
/// count display. IsUpgarde is true only for quests with Count 1, at least one building, and a
/// level of 0 or at least 2.
/// </summary>
public class QuestBuildPresent : BasePresent
{
	private bool _needUpgrade;
    private bool _needDisplayCount;

    public QuestBuildPresent()
    {
    }

    public override void Refresh()
    {
        string buildType = string.Empty;
        int level = -1;
        string formula = this.Formula;
        int and = formula.IndexOf('&');
        int firstEqual = formula.IndexOf('=');
        int lastEqual = formula.LastIndexOf('=');
        int totalCount = this.Count;
        this._needDisplayCount = false;
        if(and >-1)
        {
            buildType = formula.Substring(firstEqual+1, and - firstEqual -1);
            string subStr = formula.Substring(lastEqual + 1);
            level = int.Parse(subStr);
        }
        else
        {
            buildType = formula.Substring(firstEqual+1);
        }
        int currentCount = CityManager.inst.GetBuildingCount(buildType, true);
        int maxLevel = CityManager.inst.GetBuildMaxLevel(buildType);
        int overLevelCount = CityManager.inst.GetBuildingCountOverLevel(level, buildType);
		this._needDisplayCount = totalCount > 1;
		if(currentCount == 0 || level < 0 || (level == 1 && totalCount == 1))
		{
			this._needUpgrade = false;
		}
		else
		{
			this._needUpgrade = totalCount == 1;
		}
        if(level <=0)
        {
            if(currentCount > totalCount)
            {
                currentCount = totalCount;
            }
            ProgressValue = (float)(currentCount)/(float)(totalCount);
            ProgressContent = currentCount + "/" + totalCount;
        }
        else if(totalCount > 1)
        {
            if(overLevelCount > totalCount){
                overLevelCount = totalCount;
            }
            ProgressValue = (float)(overLevelCount)/(float)(totalCount);
            ProgressContent = overLevelCount + "/" + totalCount;
        }
        else
        {
            if(maxLevel > level){
                maxLevel = level;
            }
            ProgressValue = (float)(maxLevel)/(float)(level);
            ProgressContent = maxLevel + "/" + level;
        }
    }

    public override bool NeedDisplayCount
    {
        get
        {
            return _needDisplayCount;
        }
    }
	public override int IconType
	{
		get{
            if(this.Data.Type == PresentData.DataType.Achievement)
			    return base.IconType;
            else
			    return ICON_GAMEOBJECT;
		}
	}
	public override bool IsUpgarde{
		get{
            if(this.Data.Type == PresentData.DataType.Quest)
			    return this._needUpgrade;
            else
                return false;
		}
	}
}
