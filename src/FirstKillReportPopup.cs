/*
 * Shows the reward report for a first kill of a world monster. OnShow deserializes the "data"
 * entry of the mail hashtable into FirstKillContent. Init shows the monster's level, name, map
 * location and the mail body, and SummarizeRewards turns the item-id-to-count map into reward
 * icons. GotoMonster jumps to the stored coordinates, and hiding the popup resets the scroll view.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using I2.Loc;

/// <summary>
/// fk reward
///      {
///      	"k":0,
///      	"x":100,
///      	"y":599,
///      	"resource_id":1,
///      	"rewards":{
///      		"700006":3,
///      		"709045":1
///      	}
///      }
/// </summary>
public class FirstKillReportPopup : BaseReportPopup
{
	public class FirstKillContent
	{
		public int k;
		public int x;
		public int y;
		public int resource_id;
		public Dictionary<string, int> rewards;
	}

	private FirstKillContent fkc;
	public UIScrollView sv;
	public Icon monsteroverview;
	public RewardItemComponent ric;

	public FirstKillReportPopup ()
	{
	}

	private void Init()
	{
		// With the values in the sample above, this reads "K: 0 X: 100 Y: 599".
		string location = "K: " + fkc.k + " X: " + fkc.x + " Y: " + fkc.y;
		time.text= Utils.FormatTimeForMail(mailtime);
		BuilderFactory.Instance.HandyBuild (headerTexture, "Texture/GUI_Textures/mail_report_winner");

		// The encounter config for resource_id must exist, since its level, name and image are
		// read directly.
		WorldEncounterData data = ConfigManager.inst.DB_WorldEncount.GetData(fkc.resource_id);
		string lvlndname = ScriptLocalization.Get ("id_lv", true)+ data.level + " " + data.Name;
		IconData iconData = new IconData(data.MonsterImage, new string[]{lvlndname, location, param.mail.GetBodyString()});
		monsteroverview.FeedData (iconData);
		SummarizeRewards ();
	}

	private void SummarizeRewards()
	{
		List<ItemInfo.Data> res = new List<ItemInfo.Data> ();
		// Null rewards hide the reward list.
		if (fkc.rewards != null) 
		{
			ric.gameObject.SetActive (true);
			List<IconData> rewardsIcons = new List<IconData> ();
			foreach (var item in fkc.rewards) 
			{
				// Keys are item ids as strings and values are counts, so "700006": 3 becomes an
				// icon with the item's localized name and "X3".
				int itemId = int.Parse (item.Key);
				int itemCount = item.Value;

				ItemStaticInfo esi = ConfigManager.inst.DB_Items.GetItem (itemId);
				string path = esi.ImagePath;
				string count = ScriptLocalization.Get(esi.Loc_Name_Id, true);
				IconData newData = new IconData (path, new string[]{count, "X" + itemCount});
				newData.Data = itemId;
				rewardsIcons.Add (newData);
			}
			IconListComponentData iconlistdata = new IconListComponentData (rewardsIcons);
			ric.FeedData (iconlistdata);
		} 
		else 
		{
			ric.gameObject.SetActive (false);
		}
	}

	private void Reset()
	{
		sv.ResetPosition ();
	}

	public void GotoMonster()
	{
		GoToTargetPlace (fkc.k, fkc.x, fkc.y);
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		string jsonstr = Utils.Object2Json (param.hashtable ["data"]);
		fkc = JsonReader.Deserialize<FirstKillContent> (jsonstr);

		Init();
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		// The scroll position returns to its start, so the next show opens at the top.
		Reset ();
	}
}
