/// <summary>
/// Turns a PresentData record for a quest or achievement into what a UI row shows: an icon path, a
/// reward icon, and a progress fraction with its "n/total" text. Create picks a subclass from a
/// category string and stores the config and data ids on it. Create does not set Data, so Data must
/// be assigned before any member that reads it. GetProgressBarValue and GetProgressContent only
/// return what the last Refresh stored, so Refresh must run first. Subclasses override Refresh to
/// take progress from other sources, most often through UseStats, and override IconType,
/// TexturePath or IsUpgarde to change how the icon is resolved.
/// </summary>
public class BasePresent
{
    /// <summary>
    /// Values IconType can return; subclasses pick one to choose the folder IconPath builds from.
    /// </summary>
    public const int ICON_UISPRITE = 0;
	public const int ICON_UITEXTURE = 1;
	public const int ICON_GAMEOBJECT = 2;

	private bool _upgrade;
	private bool _needDisplayCount;
	/// <summary>
	/// Starts at 1, which equals ICON_UITEXTURE, so a presenter that does not override IconType
	/// resolves its icon under TexturePath.
	/// </summary>
	private int _questIconType = 1;

    public PresentData Data { get; set; }
    protected float ProgressValue { get; set; }
    protected string ProgressContent { get; set; }
    public int ConfigID { get; set; }
    public long DataID { get; set; }

    public BasePresent()
    {
    }

	public virtual int IconType
	{
		get{
			return this._questIconType;
		}
	}

	public string IconPath
	{
		get{
			string path = string.Empty;
			// ICON_UISPRITE has no case here, so sprite presenters get an empty path.
			switch(IconType)
			{
			case ICON_UITEXTURE:
				// Example: with ImageParentPath "Texture/QuestIcons/" and Image "icon_a", the path
				// is "Texture/QuestIcons/icon_a".
				path = this.TexturePath + this.Image;
				break;
			case ICON_GAMEOBJECT:
				// Building icons join the fixed prefab prefix to the image name, e.g. image "farm"
				// gives "Prefab/UI/BuildingPrefab/ui_farm".
				path = this.BuildIconPath + this.Image;
				break;
			}
			return path;
		}
	}

	public string Image
	{
		get{
			return Data.Image;		
		}
	}

	public virtual string TexturePath
	{
		get{
			return Data.ImageParentPath;
		}
	}

	public string BuildIconPath
	{
		get{
			return "Prefab/UI/BuildingPrefab/ui_";
		}
	}
	/// <summary>
	/// LordBasePresent and QuestBuildPresent override this with their own rules.
	/// </summary>
	public virtual bool IsUpgarde{
		get{
			return this._upgrade;
		}
	}

    /// <summary>
    /// Count is the configured target Value that most Refresh variants clamp progress against and
    /// divide by.
    /// </summary>
    public int Count
    {
        get
        {
            return Data.Count;
        }
    }

	public virtual bool NeedDisplayCount
	{
		get{
			return this._needDisplayCount;
		}
	}

    /// <summary>
    /// The factory fills RewardIcon only for quest data; for achievements it leaves it unset.
    /// </summary>
    public string GetRewardIcon()
    {
        return Data.RewardIcon;
    }

    public float GetProgressBarValue()
    {
        return ProgressValue;
    }

    /// <summary>
    /// Default progress is binary: 0/1 until IsFinish reports the quest or achievement done, then
    /// 1/1; Count is not used.
    /// </summary>
    public virtual void Refresh()
    { 
        ProgressContent = "0/1";
        ProgressValue = 0.0f;
        if(this.IsFinish)
        {   
            ProgressValue = 1.0f;
            ProgressContent = "1/1";
        }
    }

    /// <summary>
    /// Delegates to the factory singleton; Data.Type picks the quest or achievement table, and a
    /// type of None gives false.
    /// </summary>
    public bool IsFinish
    {
        get
        {
            return PresentDataFactory.Instance.IsFinish(this.Data);
        }
    }

	/// <summary>
	/// Formula is the config condition string that subclasses parse or use directly as a stats key.
	/// </summary>
	public virtual string Formula
	{
		get{
			return Data.Formula;
		}
	}

    /// <summary>
    /// Looks up the stats record keyed by the raw formula string, clamps its count to Count and
    /// stores the fraction and text. Example: a stats count of 7 with Count 5 gives 5/5 and 1.0;
    /// with no stats record the count is 0, giving 0/5.
    /// </summary>
    protected void UseStats()
    {
        string formula = this.Formula;
        DB.StatsData statsData = DB.DBManager.inst.DB_Stats.Get(formula);
        int totalCount = this.Count;
        int count = 0;
        if(statsData != null)
        {
            count = (int)statsData.count;
        }
        if(count > totalCount){
            count = totalCount;
        }
        // The count is cast to float before dividing so the result is a fraction rather than an
        // integer quotient.
        ProgressValue = (float)(count)/totalCount;
        ProgressContent = count + "/" + totalCount;
    }

    public string GetProgressContent()
    {
        return ProgressContent;
    }

    /// <summary>
    /// Several categories share a class, and any unlisted category falls back to a plain
    /// BasePresent with the binary Refresh.
    /// </summary>
    public static BasePresent Create(string category, int configId, long questId)
    {
        BasePresent present = null;
        switch (category)
        {
            case "build":
                present = new QuestBuildPresent();
                break;
            case "train":
                present = new QuestTrainPresent();
                break;
            case "pve":
                present = new QuestPVEPresent();
                break;
            case "pvp":
                present = new QuestPVPPresent();
                break;
            case "research":
                present = new QuestResearchPresent();
                break;
            case "alliance_join":
            case "alliance_help":
                present = new QuestAllaincePresent();
                break;
            case "resource_collect":
            case "resource_rate":
            case "resource":
                present = new QuestResourcePresent();
                break;
            case "legend_recruit":
            case "legend_skill_up":
            case "legend_xp_item":
                present = new QuestLegendPresent();
                break;
            case "legend_quest":
                present = new AllianceQuestUIPresent();
                break;
            case "dragon":
                present = new DragonBasePresent();
                break;
            case "place":
                present = new PlaceBasePresent();
            break;
            case "wish_well":
            case "wish":
                present = new WishBasePresent();
                break;
            case "lord":
                present = new LordBasePresent();
                break;
            case "equip":
                present = new EquipBasePresent();
                break;
            case "cure_wounded":
                present = new QuestHealPresent();
                break;
            // These three categories have no dedicated logic and take progress straight from the
            // stats table through UseStats.
            case "tele":
            case "reward":
            case "wounded":
                present = new UseStatsPresent();
                break;
            default :
                present = new BasePresent();
                break;   
        }
        if(present != null){
            present.ConfigID = configId;
            present.DataID = questId;
        }
        return present;
    }
}
