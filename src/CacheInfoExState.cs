/// <summary>
/// Cache entry lifecycle, in order: NotReady, then Loading, then Ready.
/// </summary>
public enum CacheInfoExState
{
	NotReady,
	Loading,
	Ready
}
