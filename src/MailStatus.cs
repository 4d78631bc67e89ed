/// <summary>
/// Mail states: normal, opened or deleted, valued 0 to 2.
/// </summary>
public enum MailStatus
{
	STATUS_NORMAL,
	STATUS_OPEN,
	STATUS_DELETE
}
