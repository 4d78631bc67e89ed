/*
 * Shows an auction reward mail: it sets the header texture and, when the mail has an attachment
 * table, lists the rewards and shows the first attached item in itemIconRender; without one, both
 * views are hidden.
 */
using System.Linq;
using System.Collections;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class AuctionRewardsPopup : BaseReportPopup
{
	// Must have
	public RewardItemComponent ric;
	public ItemIconRenderer itemIconRender;

	// Use this for initialization
	private void Init ()
	{
		// Set header
		BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null);
		
		Hashtable rewards = param.mail.data["attachment"] as Hashtable;
		
		if (rewards == null) {
			ric.gameObject.SetActive(false);
			itemIconRender.gameObject.SetActive(false);
			return;
		}

		IconListComponentData data = AnalyzeCollectedRewards();
		ric.FeedData(data);
		
		string json = Utils.Object2Json(rewards);
		RewardData awardData = JsonReader.Deserialize<RewardData>(json);
		// First throws if the item map is empty, and the key must parse as an integer id.
		itemIconRender.SetData(int.Parse(awardData.item.First().Key), "", false);
	}
	
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		Init();
	}
}
