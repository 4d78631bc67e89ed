/*
 * Shows an alliance trade mail: the sender's portrait and position, the mail body, and the
 * resources received. OnShow deserializes the "data" entry of the parameters into ATData, then
 * Init fills the sender icon and body and AnalyzeRewards builds the resource list.
 * OnLocationCliked jumps the map to the sender's coordinates.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class AllianceTradePopup : BaseReportPopup
{
	/// <summary>
	/// JSON shape of the mail's "data" entry. resource maps resource keys to amounts.
	/// </summary>
	public class ATData
	{
		public int k;
		public int x;
		public int y;
		public int portrait;
		public string icon;
		public string name;
		public Dictionary<string, long> resource;
	}
	public const string iconpath = "Texture/BuildingConstruction/";

	public Icon ai;
	public UILabel content;
	public RewardItemComponent ric;


	ATData atd;

	void Init()
	{
		// Gives a caption such as " X:120 Y:45", shown under the sender name on the icon.
		string positionstr = " X:" + atd.x.ToString() + " Y:" + atd.y.ToString();
		ai.FeedData(new IconData(
			DB.UserData.GetPortraitIconPath(atd.portrait),
			atd.icon, new string[]{atd.name, positionstr}));
		content.text = param.mail.GetBodyString();

		AnalyzeRewards();
	}

	void AnalyzeRewards()
	{
		List<IconData> items = new List<IconData>();

        // All four resources are always listed once the dictionary exists; a missing key leaves
        // amount at 0 and shows "+0".
        if (atd.resource != null)
        {
            // The four resources are added in a fixed order: food, wood, ore, silver. Amounts are
            // shortened by FormatShortThousandsLong.
            IconData iconData = null;
            long amount;
            string number = "0";
            atd.resource.TryGetValue("food", out amount);
            number = Utils.FormatShortThousandsLong(amount);
            iconData = new IconData(iconpath + "food_icon", new string[] { ScriptLocalization.Get("id_food",true), "+" + number });
            items.Add(iconData);

            atd.resource.TryGetValue("wood", out amount);
            number = Utils.FormatShortThousandsLong(amount);
            iconData = new IconData(iconpath + "wood_icon", new string[] { ScriptLocalization.Get("id_wood", true), "+" + number });
            items.Add(iconData);

            atd.resource.TryGetValue("ore", out amount);
            number = Utils.FormatShortThousandsLong(amount);
            iconData = new IconData(iconpath + "ore_icon", new string[] { ScriptLocalization.Get("id_ore", true), "+" + number });
            items.Add(iconData);

            atd.resource.TryGetValue("silver", out amount);
            number = Utils.FormatShortThousandsLong(amount);
            iconData = new IconData(iconpath + "silver_icon", new string[] { ScriptLocalization.Get("id_silver", true), "+" + number });
            items.Add(iconData);
        }

        // When resource is null the list is empty, and the component is still fed so it shows no
        // items.
        IconListComponentData iconListData = new IconListComponentData(items);
        ric.FeedData(iconListData);
    }

    public void OnLocationCliked()
    {
        GoToTargetPlace(atd.k, atd.x, atd.y);
    }

    #region override
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
		string jsonstr = Utils.Object2Json(param.hashtable["data"]);
        // atd must be set before Init, because Init and the click handler both read it.
        atd = JsonReader.Deserialize<ATData>(jsonstr); Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

	#endregion
}
