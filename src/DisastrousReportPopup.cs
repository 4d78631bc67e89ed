/*
 * Shows a defeat report. OnShow turns the mail's hashtable into a WarReport and keeps its data.
 * Init then fills an icon list with four resource rows and, when dragon attributes are present,
 * rows for dragon experience and dark power gains, and finally loads the loser header.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using I2.Loc;

public class DisastrousReportPopup : BaseReportPopup
{
	/// <summary>
	/// Report content set in OnShow; Init reads it, so it must be assigned first.
	/// </summary>
	private WarReportContent wrc;
	public IconListComponent ilc;

	public DisastrousReportPopup ()
	{
	}

	private void Init()
	{
		List<IconData> temp = new List<IconData>();
		// Each resource row shows a fixed "-0" loss label.
		IconData foodData = new IconData("Texture/BuildingConstruction/food_icon", new string[]{"-0"});
		temp.Add(foodData);

		IconData woodData = new IconData("Texture/BuildingConstruction/wood_icon", new string[]{"-0"});
		temp.Add(woodData);

		IconData oreData = new IconData("Texture/BuildingConstruction/ore_icon", new string[]{"-0"});
		temp.Add(oreData);

		IconData silverData = new IconData("Texture/BuildingConstruction/silver_icon", new string[]{"-0"});
		temp.Add(silverData);

		// Dragon rows show the gains with a leading "+", so a dragon_exp of 120 is shown as
		// "+120".
		if (wrc.dragon_attr != null)
		{
			IconData expData = new IconData("Texture/ItemIcons/item_dragon_exp", new string[]{"+" + wrc.dragon_attr.dragon_exp, ScriptLocalization.Get("id_dragon_xp",true)});
			temp.Add(expData);
			
			IconData darkpowerData = new IconData("Texture/Dragon/icon_dragon_power_dark", new string[]{"+" + wrc.dragon_attr.dark, ScriptLocalization.Get("id_dragon_dark_power",true)});
			temp.Add(darkpowerData);
		}

		IconListComponentData data = new IconListComponentData(temp);
		ilc.FeedData(data);

		BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_loser");
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		WarReport tempContent = JsonReader.Deserialize<WarReport>(Utils.Object2Json(param.hashtable));
		wrc = tempContent.data;
		Init ();
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
	}
}
