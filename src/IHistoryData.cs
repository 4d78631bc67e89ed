/// <summary>
/// History entry with a read-only start time plus editable content and ally flag.
/// </summary>
public interface IHistoryData
{
    int StartTime
    {
        get;
    }

	string Content
	{
		get;
		set;
	}

	bool IsAlly
	{
		get;
		set;
	}
}
