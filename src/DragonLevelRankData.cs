/*
 * Player rank row that carries a dragon level and experience, with its image path taken from the
 * inherited Portrait value.
 */
using DB;

public class DragonLevelRankData : PlayerRankData
{
    public int DragonLevel {
		get;
		set;
	}

	public long DragonExp {
		get;
		set;
	}

	public override string Image {
		get {
			return UserData.GetPortraitIconPath(Portrait);
		}
	}
}
