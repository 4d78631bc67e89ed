/*
 * Shows the rewards from a boss fight. OnShow deserializes the "data" entry of the mail hashtable,
 * and Init reads the boss config to build three lists. Basic rewards are scaled by kill share and
 * multiplier. Kill rewards are scaled by the multiplier, with festival items and kingdom coins
 * appended. Advanced rewards appear only when has_advanced_rewards is 1. SummarizeRewards turns
 * each config reward map into icons, and the required item's name fills both the advanced and the
 * no-advanced texts.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using I2.Loc;

public class GVERewardsPopup : BaseReportPopup
{
	public class GVERewardsContent
	{
		public int kill_percents;
		public int kingdom_coin;
		/// <summary>
		/// Starts as an empty dictionary, which the Count check in Init relies on.
		/// </summary>
		public Dictionary<string, int> festival_rewards = new Dictionary<string, int>();
		public int boss_id;
		public int has_advanced_rewards;
		public int rewards_multiplier;
	}

	private GVERewardsContent grc;
	public UIScrollView sv;
	public UILabel content;
	public UILabel basicrewards;
	public UILabel killrewards;
	public UILabel limitrewards;
	public UILabel nolimitrewards;
	public IconListComponent basicilc;
	public IconListComponent killilc;
	public IconListComponent limitilc;
	public GameObject limitGroup;
	public GameObject nolimitGroup;

	public GVERewardsPopup ()
	{
	}

	private void Init()
	{
		BuilderFactory.Instance.HandyBuild (headerTexture, "Texture/GUI_Textures/mail_report_winner");
		content.text = param.mail.GetBodyString();

		ConfigGveBossData bd = ConfigManager.inst.DB_GveBoss.GetData (grc.boss_id);
		var paramDic = new Dictionary<string, string> () { { "0", grc.kill_percents.ToString() } };
		basicrewards.text = ScriptLocalization.GetWithPara ("mail_pve_boss_damage_percent_rewards_description", paramDic, true);
		// Each base reward count is multiplied by kill_percents times rewards_multiplier, so a
		// base count of 2 with 30 percent and a multiplier of 1 shows "X60".
		IconListComponentData ilcd = SummarizeRewards(bd.BaseRewards.rewards, grc.kill_percents * grc.rewards_multiplier);
		basicilc.FeedData(ilcd);

		paramDic = new Dictionary<string, string> () { { "0", bd.boss_level.ToString() } , { "1", ScriptLocalization.Get(bd.name, true)} };
		killrewards.text = ScriptLocalization.GetWithPara ("mail_pve_boss_victory_rewards_description", paramDic, true);
		// Kill rewards are scaled only by the multiplier. A null result is replaced with an empty
		// list so festival items and coins can still be appended.
		ilcd = SummarizeRewards(bd.KillRewards.rewards, grc.rewards_multiplier);
		if (ilcd == null)
			ilcd = new IconListComponentData (new List<IconData> ());

		// Festival items are added at their listed counts, without scaling.
		if (grc.festival_rewards.Count > 0)
		{
			foreach (var item in grc.festival_rewards)
			{
				int itemId = int.Parse (item.Key);
				int itemCount = item.Value;
				
				ItemStaticInfo esi = ConfigManager.inst.DB_Items.GetItem (itemId);
				string path = esi.ImagePath;
				string count =  ScriptLocalization.Get(esi.Loc_Name_Id, true);
				IconData newData = new IconData (path, new string[]{count, "X" + itemCount});
				newData.Data = itemId;
				// This appends to ilcd.data, which holds an empty list when the config has no kill
				// rewards.
				ilcd.data.Add(newData);
			}
		}

		if(grc.kingdom_coin > 0)
		{
			IconData newData = new IconData ("Texture/Alliance/kingdom_coin", new string[]{ScriptLocalization.Get("throne_treasury_currency_name",true), "X" + grc.kingdom_coin});
			ilcd.data.Add(newData);
		}

		killilc.FeedData(ilcd);
		// The required item is looked up before the branch because its name appears in both texts.
		ItemStaticInfo requiredItem = ConfigManager.inst.DB_Items.GetItem (bd.advanced_req_id);
		paramDic = new Dictionary<string, string> () { { "0", requiredItem.LocName} };
		if (grc.has_advanced_rewards == 1) 
		{
			ShowLimitRewards (true);
			limitrewards.text = ScriptLocalization.GetWithPara ("mail_pve_boss_special_item_rewards_description", paramDic, true);
			// Advanced rewards use the default scale of 1.
			ilcd = SummarizeRewards(bd.AdvanceRewards.rewards);
			limitilc.FeedData(ilcd);
		} 
		else 
		{
			ShowLimitRewards (false);
			nolimitrewards.text = ScriptLocalization.GetWithPara ("mail_pve_boss_no_special_item_description", paramDic, true);
		}
	}

	private void ShowLimitRewards(bool v)
	{
		limitGroup.SetActive (v);
		nolimitGroup.SetActive (!v);
	}
	
	/// <summary>
	/// Builds one icon per reward entry, labelled with the item's localized name and "X" followed
	/// by count times scale. Null rewards return null rather than an empty list.
	/// </summary>
	private IconListComponentData SummarizeRewards(Dictionary<string, int> rewards, int scale = 1)
	{
		if (rewards != null) 
		{
			List<IconData> rewardsIcons = new List<IconData> ();
			foreach (var item in rewards) 
			{
				int itemId = int.Parse (item.Key);
				int itemCount = item.Value * scale;

				ItemStaticInfo esi = ConfigManager.inst.DB_Items.GetItem (itemId);
				string path = esi.ImagePath;
				string count = ScriptLocalization.Get(esi.Loc_Name_Id, true);
				IconData newData = new IconData (path, new string[]{count, "X" + itemCount});
				newData.Data = itemId;
				rewardsIcons.Add (newData);
			}

			return new IconListComponentData (rewardsIcons);
		}
		return null;
	}

	private void Reset()
	{
		sv.ResetPosition ();
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		string jsonstr = Utils.Object2Json (param.hashtable ["data"]);
		grc = JsonReader.Deserialize<GVERewardsContent> (jsonstr);
		Init ();
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		// Returns the scroll view to its start for the next show.
		Reset();
	}
}
