/// <summary>
/// Event information, for entry.
/// </summary>
public class FestivalInfo
{
	/// <summary>
	/// Size of innerItems; matches the four reward_id columns.
	/// </summary>
	public const int INNER_ITEM_MAX_COUNT = 4;
	
	public int internalId;
	
	/// <summary>
	/// ActiveEvent ID (follow a common naming convention)
	/// </summary>
	[Config(Name = "id")]
	public string ID;
	
	/// <summary>
	/// 活动类型
	/// </summary>
	[Config(Name = "festival_type")]
	public string type;
	
	[Config(Name = "image_big")]
	public string outImage;
	/// <summary>
	/// Resource path under Texture/Events, e.g. "banner" gives "Texture/Events/banner".
	/// </summary>
	public string outImagePath { get { return string.Format("Texture/Events/{0}", outImage); } }
	
	/// <summary>
	/// Item icon image name
	/// </summary>
	[Config(Name = "image_icon")]
	public string outIcon;
	public string outIconPath { get { return string.Format("Texture/Events/{0}", outIcon); } }
	
	/// <summary>
	/// Display name of event type, per event
	/// </summary>
	[Config(Name = "entry_title")]
	public string outTitle;
	/// <summary>
	/// Translated on every read; outTitle holds the lookup key.
	/// </summary>
	public string Loc_outTitle { get { return Utils.XLAT(outTitle); } }
	
	/// <summary>
	/// Description of the basic information for the event, per event
	/// </summary>
	[Config(Name = "entry_description")]
	public string outDescription;
	public string Loc_outDescription { get { return Utils.XLAT(outDescription); } }

    /// <summary>
    /// 节日兑换id
    /// </summary>
    [Config(Name = "exchange_group_id")]
    public int exchange_group_id;
	
	[Config(Name = "event_drop_out")]
	public string innerTitleId;

	[Config(Name = "event_background")]
	public string innerDescriptionId;
	
	/// <summary>
	/// reward item id among drop
	/// </summary>
	[Config(Name = "reward_id_1")]
	public int innerItemId1;
	
	/// <summary>
	/// reward item id among drop
	/// </summary>
	[Config(Name = "reward_id_2")]
	public int innerItemId2;
	
	/// <summary>
	/// reward item id among drop
	/// </summary>
	[Config(Name = "reward_id_3")]
	public int innerItemId3;
	
	/// <summary>
	/// reward item id among drop
	/// </summary>
	[Config(Name = "reward_id_4")]
	public int innerItemId4;
	
	/// <summary>
	/// Filled from innerItemId1..4 by ConfigFestivalActives.BuildDB; stays all zeros until then.
	/// </summary>
	public int[] innerItems = new int[INNER_ITEM_MAX_COUNT];
}
