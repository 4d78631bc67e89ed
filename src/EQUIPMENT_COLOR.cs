/// <summary>
/// Equipment color tiers, numbered 0 (WHITE) through 5 (GOLDEN) in declared order.
/// </summary>
public enum EQUIPMENT_COLOR
{
	WHITE,
	GREEN,
	BLUE,
	PURPLE,
	ORANGE,
	GOLDEN
}
