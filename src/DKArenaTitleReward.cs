/// <summary>
/// A title of the dragon knight arena (a row of dk_arena_title_reward.json): the score range
/// ScoreMin..ScoreMax that holds it, its title image and the rewards claimed on reaching it.
/// </summary>
public class DKArenaTitleReward
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "score_min")]
	public int ScoreMin;

	[Config(Name = "score_max")]
	public int ScoreMax;

	[Config(Name = "image")]
	public string image;

	[Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward Rewards;

	public string ImagePath
	{
		get { return "Texture/DragonKnight/ArenaTitle/" + image; }
	}
}
