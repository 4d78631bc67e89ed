/// <summary>
/// Holds one row of main achievement config: the id, the image, the category, and the localisation
/// keys for the name and description.
/// </summary>
public class AchievementMainInfo
{
	public int internalId;
	[ConfigAttribute(Name = "id")]		public string ID;
	[ConfigAttribute(Name = "image")]		public string Image;
	[ConfigAttribute(Name = "category")]		public string Category;
    [ConfigAttribute(Name = "loc_name_id")]		public string LocName;
    [ConfigAttribute(Name = "loc_description_id")]		public string LocDesc;
}
