/*
 * Fills a reinforcement entry: the player summary goes to a DefaultPlayerComponent, an optional
 * dragon panel is shown or hidden, and one TierListComponent is added per tier under a container
 * that is then laid out again.
 */
using UnityEngine;

public class ReinforcePlayerWithTierComponent : ComponentRenderBase
{
	public GameObject parent;
	public GameObject container;
	public DefaultPlayerComponent user;
	public TierListComponent tierList;
	public GameObject dragon;

	public override void Init()
	{
		base.Init();
		
		ReinforcePlayerWithTierComponentData reinforceData = data as ReinforcePlayerWithTierComponentData;

		DefaultPlayerComponentData userData = new DefaultPlayerComponentData();
		userData.portrait = reinforceData.portrait;
		userData.icon = reinforceData.icon;
		userData.user_name = reinforceData.name;
		userData.acronym = reinforceData.acronym;
		userData.troopAmount = reinforceData.amount;
		// The level gains the "Lv." prefix here, so "12" is shown as "Lv.12".
		userData.level = "Lv." + reinforceData.level;
		user.GetComponent<DefaultPlayerComponent>().FeedData(userData);

		if(reinforceData.dragon != null)
		{
			dragon.SetActive(true);
			var dragonComp = dragon.GetComponent<DragonWithSkillComponent>();
			dragonComp.FeedData<DragonWithSkillComponentData>(reinforceData.dragon);
		}
		else
		{
			dragon.SetActive(false);
		}

		for(int i = 0; i < reinforceData.tiers.Count; ++i) 
		{
			// Each tier gets a fresh copy of the tierList object added under container;
			// ResetPosition then lays out all of the container's entries.
			var go = NGUITools.AddChild(container, tierList.gameObject);
			go.GetComponent<TierListComponent>().FeedData(new TierComponentData(reinforceData.tiers[i].tier, reinforceData.tiers[i].list));
		}
		container.GetComponent<TableContainer>().ResetPosition();
	}
}
