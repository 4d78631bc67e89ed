/// <summary>
/// Shows whether the player's city has unlocked the rural block tied to a stronghold level. When
/// the formula holds '&amp;', the text after its last '=' is parsed as that level; otherwise level
/// 0 is used. The block for that level is looked up in config. Progress is 1/1 only if the city's
/// blockInfo entry for the block's internal id reads "1"; an absent block or entry gives 0/1.
/// </summary>
public class PlaceBasePresent : BasePresent
{
    public PlaceBasePresent()
    {
    }
    
    public override void Refresh()
    {
        int strongholdLevel = 0;
        string formula = this.Formula;
        int and = formula.IndexOf('&');
        int equalIndex = formula.LastIndexOf('=');
        if(and > -1)
        {
            string subStr =formula.Substring(equalIndex + 1);
            strongholdLevel = int.Parse(subStr);
        }
        RuralBlockInfo block = ConfigManager.inst.DB_RuralBlock.GetDataByStrongholdLev(strongholdLevel);
        if(block != null)
        {
            DB.CityData cityData = DB.DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
            string blockId = block.internalId.ToString();
            if(cityData.blockInfo != null && cityData.blockInfo.ContainsKey(blockId) && "1" ==cityData.blockInfo[blockId].ToString() )
            {
                ProgressValue = 1.0f;
                ProgressContent = 1+"/"+1;
            }
            else
            {
                ProgressValue = 0.0f;
                ProgressContent = 0+"/"+1;
            }
        }
        else
        {
            ProgressValue = 0.0f;
            ProgressContent = 0+"/"+1;
        }
    }

	public override int IconType
	{
		get{
			return ICON_UITEXTURE;
		}
	}
}
