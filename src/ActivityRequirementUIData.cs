/// <summary>
/// Carries a single settable Description text for one activity requirement.
/// </summary>
public class ActivityRequirementUIData
{
	
	
	public ActivityRequirementUIData()
	{
		
	}
	
	public string Description
	{
		get;
		set;
	}
}
