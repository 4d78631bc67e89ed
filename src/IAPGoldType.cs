/// <summary>
/// Integer purchase-limit codes: 0 is no limit, 1 is once, 2 is daily.
/// </summary>
public struct IAPGoldType
{
	public const int NO_LIMIT = 0;

	public const int ONLY_ONCE = 1;

	public const int DAILY_LIMIT = 2;
}
