/// <summary>
/// Rank row that adds an alliance id, a language string and an integer Member value.
/// </summary>
public class AllianceRankData : RankData
{
    public int AllianceId {
		get;
		set;
	}

	public string Lang {
		get;
		set;
	}

    public int Member {
		get;
		set;
	}
}
