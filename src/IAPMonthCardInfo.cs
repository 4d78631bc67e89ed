/*
 * One month card row. productId looks up the platform row for the running platform using this
 * row's id as the pay id, and returns an empty string when none matches.
 */
using UnityEngine;

public class IAPMonthCardInfo
{
	public long internalId;
	
	[Config(Name = "id")] 
	public string id;
	
	[Config(Name = "name")] 
	public string name;
	
	[Config(Name = "days")]
	public int days;
	
	[Config(Name = "prosperity")]
	public int prosperity;
	
	[Config(Name = "description")]
	public string description;

	public string productId
	{
		get 
		{
			IAPPlatformInfo platformInfo = ConfigManager.inst.DB_IAPPlatform.Get(Application.platform, id);
			if(platformInfo != null)
			{
				return platformInfo.product_id;
			}
			return string.Empty;
		}
	}
}
