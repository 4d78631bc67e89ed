/// <summary>
/// Boost kinds covering march, combat, resources, upkeep and shields, ending with none.
/// </summary>
public enum BoostType
{
	marchsize,
	attack,
	defense,
	resourceboost,
	foodboost,
	woodboost,
	oreboost,
	silverboost,
	gatherspeed,
	upkeepreduction,
	marchspeed,
	peaceshield,
	antiscout,
	none
}
