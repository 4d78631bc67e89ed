/// <summary>
/// Merlin chest progress: not ready, then claimable, then claimed.
/// </summary>
public enum MerlinChestStatus
{
	not_ready,
	can_claim,
	claimed
}
