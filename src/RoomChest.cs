/// <summary>
/// Room chest record: chest ID, plus the item ID and count it holds.
/// </summary>
public struct RoomChest
{
	public int chestId;

	public int itemId;

	public int itemCount;
}
