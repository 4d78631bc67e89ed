/*
 * Builds the reinforcement display data from a tier list and a Hashtable of player fields,
 * defaulting any missing key to empty text or "0".
 */
using System.Collections;
using System.Collections.Generic;


public class ReinforcePlayerWithTierComponentData : IComponentData
{
	public string name;
	public string portrait;
	public string icon;
	public string acronym;
	public string level;
	public string amount;
	public Hashtable dragon;
	public List<TierComponentData> tiers;
	public ReinforcePlayerWithTierComponentData(List<TierComponentData> tiers, Hashtable data)
	{
		this.tiers = tiers;
		this.name = data.ContainsKey("name") ? data["name"].ToString() : string.Empty;
		// Missing portrait, icon and lord_level become "0", while missing name, acronym and amount
		// become empty.
		this.portrait = data.ContainsKey("portrait") ? data["portrait"].ToString() : "0";
		this.icon = data.ContainsKey("icon") ? data["icon"].ToString() : "0";
		this.acronym = data.ContainsKey("acronym") ? data["acronym"].ToString() : string.Empty;
		// The level is read from the "lord_level" key, not "level".
		this.level = data.ContainsKey("lord_level") ? data["lord_level"].ToString() : "0";
		this.amount = data.ContainsKey("amount") ? data["amount"].ToString() : string.Empty;
		// Null when the key is absent or its value is not a Hashtable; a null dragon hides the
		// dragon panel in ReinforcePlayerWithTierComponent.
		this.dragon = data.ContainsKey("dragon") ? data["dragon"] as Hashtable : null;
	}

	public ReinforcePlayerWithTierComponentData()
	{}
}
