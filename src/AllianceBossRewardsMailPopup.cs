/*
 * Shows the alliance boss rewards mail. OnShow deserializes the mail's hashtable into
 * AllianceBossRewardsContent, and Init then spawns at most two groups from rewardsTemplate. The
 * first is a rank group, made only when rank_reward has entries. The second is a victory group,
 * made only when base_reward has entries. Init stacks the groups downward and then moves the
 * button block below the last one. OnHide calls Reset, which destroys the spawned groups and shows
 * the template again.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UI;

public class AllianceBossRewardsMailPopup : BaseReportPopup {
	public class AllianceBossRewardsContent
	{
		public string rank;
		/// <summary>
		/// The keys are item ids written as strings, and SummarizeRewards parses them as ints.
		/// </summary>
		public Dictionary<string, int> rank_reward = new Dictionary<string, int>();
		public int boss_id;
		public Dictionary<string, int> base_reward = new Dictionary<string, int>();
		public string damage_rate;
		public int fund;
		public int honor;
	}

	private AllianceBossRewardsContent grc;

	public UIScrollView sv;
	public GameObject rewardsTemplate;

	List<GameObject> pool = new List<GameObject>();

	private void Init()
	{
		BuilderFactory.Instance.HandyBuild(this.headerTexture, "Texture/GUI_Textures/mail_report_winner", null, true, false, string.Empty);

		float height = NGUIMath.CalculateRelativeWidgetBounds(this.rewardsTemplate.transform).size.y;
		float allHeight = height;
		
		// Starts at the template's top edge, and each group takes its height plus a 15 unit gap.
		float ltly = this.rewardsTemplate.transform.localPosition.y + allHeight / 2;

		if(grc.rank_reward.Count > 0)
		{
			AllianceBossRewardsGroup.Data d1 = new AllianceBossRewardsGroup.Data();
			string str1 = I2.Loc.ScriptLocalization.Get("mail_subtitle_damage_rewards", true);
			Dictionary<string, string> pars = new Dictionary<string, string>(){{"0", grc.rank}};
			string str2 = I2.Loc.ScriptLocalization.GetWithPara("mail_subject_damage_rewards", pars, true);
			d1.header = new string[2]{str1, str2};
			
			
			List<IconData> iconDataList = this.SummarizeRewards(grc.rank_reward);
			// With no config row for this rank, the rate stays 0 and the fund entry below shows
			// "+0".
			AllianceBossRankRewardInfo info = ConfigManager.inst.DB_AllianceBossRankReward.Get(grc.rank);
			float rate = 0;
			if (info != null) {
				rate = info.fundRatio;
			}

			if(grc.fund != 0)
			{
				string imagepath = "Texture/Alliance/alliance_fund";
				string name = I2.Loc.ScriptLocalization.Get("id_fund", true);
				// The fund is scaled by the rank's fund ratio and cut to an int, for example 1000
				// × 0.25 gives 250.
				int count = (int)(grc.fund * rate);
				IconData iconData = new IconData(imagepath, new string[2]{name, "+"+count});
				iconDataList.Add(iconData);
			}

			d1.ilcd = new IconListComponentData(iconDataList);

			GameObject obj1 = PrefabManagerEx.Instance.Spawn(this.rewardsTemplate, this.rewardsTemplate.transform.parent);
			this.pool.Add(obj1);
			
			AllianceBossRewardsGroup group1 = obj1.GetComponent<AllianceBossRewardsGroup>();
			group1.SeedData(d1);
			
			allHeight = height + 15;
			ltly -= allHeight/2;
			
			Vector3 lps1 = rewardsTemplate.transform.localPosition;
			lps1.y = ltly;
			obj1.transform.localPosition = lps1;
			
			ltly -= allHeight/2;
		}

		if (grc.base_reward.Count > 0)
		{
			AllianceBossRewardsGroup.Data d2 = new AllianceBossRewardsGroup.Data();
			string str3 = I2.Loc.ScriptLocalization.Get("mail_subtitle_victory_rewards", true);
			AllianceBossInfo info = ConfigManager.inst.DB_AllianceBoss.Get(grc.boss_id);
			Dictionary<string, string> param = new Dictionary<string, string>(){{"0", I2.Loc.ScriptLocalization.Get(info.name, true)}};
			string str4 = I2.Loc.ScriptLocalization.GetWithPara("mail_subject_victory_rewards", param, true);
			d2.header = new string[2]{str3, str4};

			List<IconData> iconDataList = this.SummarizeRewards(grc.base_reward);

			if(grc.fund != 0)
			{
				string imagepath = "Texture/Alliance/alliance_fund";
				string name = I2.Loc.ScriptLocalization.Get("id_fund", true);
				// In the victory group the full fund is shown, with no rank ratio applied.
				IconData iconData = new IconData(imagepath, new string[2]{name, "+"+grc.fund});
				iconDataList.Add(iconData);
			}

			if(grc.honor != 0)
			{
				string imagepath = "Texture/Alliance/alliance_honor";
				string name = I2.Loc.ScriptLocalization.Get("id_honor", true);
				IconData iconData = new IconData(imagepath, new string[2]{name, "+"+grc.honor});
				iconDataList.Add(iconData);
			}

			d2.ilcd = new IconListComponentData(iconDataList);
			
			GameObject obj2 = PrefabManagerEx.Instance.Spawn(rewardsTemplate, this.rewardsTemplate.transform.parent);
			pool.Add(obj2);
			
			AllianceBossRewardsGroup group2 = obj2.GetComponent<AllianceBossRewardsGroup>();
			group2.SeedData(d2);
			
			allHeight = height + 15;
			ltly -= allHeight/2;
			
			Vector3 lps2 = rewardsTemplate.transform.localPosition;
			lps2.y = ltly;
			obj2.transform.localPosition = lps2;
			
			ltly -= allHeight/2;
		}

		// The button block sits where the last group ended. If no group was made, it sits at the
		// template's top edge.
		Vector3 lbnps = btnCollectionBase.transform.localPosition;
		lbnps.y = ltly;
		btnCollectionBase.transform.localPosition = lbnps;
		
		// Hidden after spawning, because both groups are spawned from this template.
		this.HideTemplate(true);
	}

	private void HideTemplate(bool hide)
	{
		this.rewardsTemplate.SetActive(!hide);
	}

	/// <summary>
	/// Builds one icon per reward, labelled "X" followed by the amount times scale, for example a
	/// value of 3 gives "X3". Returns null when rewards is null, and int.Parse throws on a key that
	/// is not numeric.
	/// </summary>
	private List<IconData> SummarizeRewards(Dictionary<string, int> rewards, int scale = 1){
		if(rewards != null){
			List<IconData> iconDataList = new List<IconData>();
			foreach(KeyValuePair<string, int> kvp in rewards){
				int itemid = int.Parse(kvp.Key);
				int count = kvp.Value * scale;
				ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(itemid);
				string imagepath = staticInfo.ImagePath;
				string name = I2.Loc.ScriptLocalization.Get(staticInfo.Loc_Name_Id, true);
				IconData iconData = new IconData(imagepath, new string[2]{name, "X"+count});
				iconDataList.Add(iconData);
			}
			return iconDataList;
		}
		return null;
	}

	private void Reset()
	{
		sv.ResetPosition();

		// The template is shown again, so that the next Init spawns visible groups from it.
		this.HideTemplate(false);
		
		if(pool.Count > 0)
		{
			foreach(GameObject obj in pool)
			{
				obj.transform.parent = null;
				PrefabManagerEx.Instance.Destroy(obj);
			}
		}
		
		pool.Clear();
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		
		string json = Utils.Object2Json(this.param.hashtable);
		this.grc = JsonReader.Deserialize<AllianceBossRewardsContent>(json);
		
		Init();
	}
	
	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		Reset();
	}
}
