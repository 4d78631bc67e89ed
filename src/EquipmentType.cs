/// <summary>
/// Equipment owner kinds: PLAYER is 0 and DRAGON_KNIGHT is 1.
/// </summary>
public enum EquipmentType
{
	PLAYER,
	DRAGON_KNIGHT
}
