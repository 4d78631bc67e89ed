/*
 * Tracks the player's hero level against a target level held in Count and shows a clamped
 * level/target fraction; the icon is a texture.
 */
using DB;

public class LordBasePresent : BasePresent
{
    public LordBasePresent()
    {
    }

    public override void Refresh()
    {
        int totalCount = this.Count;
        DB.HeroData hd = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        int level = hd.level;
        if( level > totalCount){
            level = totalCount;
        }
        // Example: hero level 8 with a target of 10 shows 8/10 and 0.8; level 14 is clamped to
        // 10/10.
        ProgressValue = (float)(level)/(float)(totalCount);
        ProgressContent = level + "/" + totalCount;
    }

	/// <summary>
	/// True only once the hero level has passed the target, e.g. level 12 against Count 10; level
	/// 10 gives false.
	/// </summary>
	public override bool IsUpgarde{
		get{
			int totalCount = this.Count;
	        DB.HeroData hd = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
	        int level = hd.level;
	        return totalCount < level;
		}
	}

	public override int IconType
	{
		get{
			return ICON_UITEXTURE;
		}
	}
}
