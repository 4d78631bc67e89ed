/// <summary>
/// Job error codes; RemoveNonExistJob is the only value.
/// </summary>
public enum JobError
{
	RemoveNonExistJob
}
