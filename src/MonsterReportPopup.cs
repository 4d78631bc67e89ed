/*
 * Shows the report of an attack on a world monster. OnShow deserializes the mail hashtable into a
 * WarReport, and Init picks a winner or loser header and fills MonsterOverview. It uses the
 * monster's config and location with the attacker's troop totals. Winners get a grid of reward
 * icons spawned from the reward template, and losers see a loss tip. OnHide resets the scroll view
 * and destroys the spawned icons.
 */
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UI;
using UnityEngine;

public class MonsterReportPopup : BaseReportPopup
{
	private WarReportContent wrc;
	public UIScrollView sv;
	
	public UILabel winLbl;
	public UILabel lossLbl;

	public MonsterOverview monsteroverview;
	
	/// <summary>
	/// The result group.
	/// </summary>
	public GameObject resultGroup;

	/// <summary>
	/// The reward group.
	/// </summary>
	public GameObject rewardGroup;

	/// <summary>
	/// The reward. 
	/// </summary>
	public Icon reward;

	public UILabel losstip;
	
	public UISprite bg;
	public GameObject itemgroup;
	public float gapX = 400;
	public float gapY = -200;
	
	private List<GameObject> pool = new List<GameObject>();
	
	/// <summary>
	/// The overview's position is the defender's, because the defender is the monster, while every
	/// troop figure comes from attacker_troop_detail.
	/// </summary>
	private void Init()
	{
		bool isWinner = wrc.IsWinner();
		if (isWinner)
		{
			BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null);
		}
		else
		{
			BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_loser", null);
		}

		time.text = Utils.FormatTimeForMail(mailtime);

		WorldEncounterData wed = ConfigManager.inst.DB_WorldEncount.GetData(long.Parse(wrc.defender.uid));
		string name =  I2.Loc.ScriptLocalization.Get("id_lv",true) + wed.level + " " + wed.Name;
		MonsterOverview.Data d = new MonsterOverview.Data();
		d.name = name;
		d.icon = wed.MonsterImage;
		d.k = wrc.defender.k;
		d.x = wrc.defender.x;
		d.y = wrc.defender.y;
		d.powerlost = wrc.CalculateAllPowerLost(wrc.attacker_troop_detail);
		d.totalTroop = wrc.CalculateAllTroop(wrc.attacker_troop_detail);
		d.wounded = wrc.CalculateAllTroopWound(wrc.attacker_troop_detail);
		d.survived = wrc.CalculateAllTroopSurvive(wrc.attacker_troop_detail);
		d.dsht = wrc.attacker.dragon;
		monsteroverview.SeedData(d);
		
		if (isWinner)
		{
			rewardGroup.SetActive(true);
			losstip.gameObject.SetActive(false);
			SummarizeRewards();
		}
		else
		{
			rewardGroup.SetActive(false);
			losstip.gameObject.SetActive(true);
		}
		// The template icon is hidden only after any copies were spawned from it; Reset shows it
		// again.
		HideTemplate(true);
	}
	
	/// <summary>
	/// Builds the reward list in a fixed order: lord XP, dragon XP, dark power, items, then kingdom
	/// coin. Experience values are strings and are skipped when exactly "0". With no entries it
	/// returns before any layout, so the background keeps its height.
	/// </summary>
	private void SummarizeRewards()
	{
		List<IconData> datalist = new List<IconData>();
		if(wrc.dragon_attr!=null)
		{
			if("0"!=wrc.dragon_attr.lord_exp)
			{
				IconData lordxp = new IconData("Texture/ItemIcons/player_profile_xp", new string[]
				                               {
					I2.Loc.ScriptLocalization.Get("id_lord_xp",true),
					"+"+wrc.dragon_attr.lord_exp
				});
				datalist.Add(lordxp);
			}
			if("0"!=wrc.dragon_attr.dragon_exp)
			{
				IconData dragonxp = new IconData("Texture/ItemIcons/item_dragon_exp", new string[]
				                                 {
					I2.Loc.ScriptLocalization.Get("id_dragon_xp",true),
					"+"+wrc.dragon_attr.dragon_exp
				});
				datalist.Add(dragonxp);
			}
			if("0"!=wrc.dragon_attr.dark)
			{
				IconData dragonpower = new IconData("Texture/Dragon/icon_dragon_power_dark", new string[]
				                                    {
					I2.Loc.ScriptLocalization.Get("id_assault_power",true),
					"+"+wrc.dragon_attr.dark
				});
				datalist.Add(dragonpower);
			}
		}
		if(null!=wrc.attacker.rewards)
		{
			foreach (KeyValuePair<string, string> kvp in wrc.attacker.rewards)
			{
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(int.Parse(kvp.Key));
				string img = itemInfo.ImagePath;
				
				string key = I2.Loc.ScriptLocalization.Get(itemInfo.Loc_Name_Id,true);
				IconData single = new IconData(img, new string[]
				                               {
					itemInfo.LocName,
					"X"+kvp.Value
				});
				// Only item entries carry Data, an item id, which the click and press handlers
				// need to show a tooltip. Entries without Data get the default background instead.
				single.Data = itemInfo.internalId;
				datalist.Add(single);
			}
		}
		
		if(wrc.attacker.kingdom_coin>0)
		{
			IconData kingtreasury =new IconData("Texture/Alliance/kingdom_coin",new string[]
			                                    {
				I2.Loc.ScriptLocalization.Get("throne_treasury_currency_name",true),
				"X"+wrc.attacker.kingdom_coin.ToString()
			});
			datalist.Add(kingtreasury);
		}
		if(datalist.Count == 0)
		{
			return;
		}
		List<Vector3> posList = new List<Vector3>(datalist.Count);
		// Positions start at the template's local position and are spaced by gapX and gapY; the
		// loop then spawns one icon per position.
		Utils.ArrangePositionMode1(reward.transform.localPosition, datalist.Count, gapX, gapY, ref posList, 4);
		for (int i = 0; i < posList.Count; ++i)
		{
			var temp = PrefabManagerEx.Instance.Spawn(reward.gameObject, reward.transform.parent);
			pool.Add(temp);
			temp.transform.localPosition = posList[i];
			Icon icon = temp.GetComponent<Icon>();
			icon.OnIconClickDelegate = OnIconClick;
			icon.OnIconPressDelegate = OnIconPress;
			icon.OnIconRelaseDelegate = OnIconRelease;
			icon.FeedData(datalist[i]);
			if(datalist[i].Data == null)
				icon.LoadDefaultBackgroud();
		}
		// The background grows to the height of everything under itemgroup plus a 30 margin.
		var bounds = NGUIMath.CalculateRelativeWidgetBounds(itemgroup.transform);
		bg.height = (int)bounds.size.y + 30;

	}
	
	
	/// <summary>
	/// A tap shows the item tooltip at once. Icons with no Data, such as XP or coins, do nothing.
	/// </summary>
	private void OnIconClick(Icon icon)
	{
		IconData id = icon.data as IconData;
		if (id == null)
			return;
		if (id.Data != null)
		{
			int ItemID = (int)id.Data;
			// 检查此Item。
			Utils.ShowItemTip(ItemID, icon.mBorder);
		}
	}
	
	/// <summary>
	/// A press shows the tooltip after a delay, and OnIconRelease stops it.
	/// </summary>
	private void OnIconPress(Icon icon)
	{
		IconData id = icon.data as IconData;
		if (id == null)
			return;
		if (id.Data != null)
		{
			int ItemID = (int)id.Data;
			// 检查此Item。
			Utils.DelayShowTip(ItemID, icon.mBorder);
		}
	}
	
	private void OnIconRelease(Icon icon)
	{
		Utils.StopShowItemTip();
	}
	
	private void Reset()
	{
		sv.ResetPosition();
		Rigidbody rbd = sv.transform.GetComponent<Rigidbody>();
		if (null != rbd)
		{
			rbd.isKinematic = true;
			rbd.useGravity = false;
		}
		HideTemplate(false);
		foreach (var i in pool)
		{
			i.transform.parent = null;
			PrefabManagerEx.Instance.Destroy(i);
		}
		pool.Clear();
	}
	
	private void HideTemplate(bool hide)
	{
		reward.gameObject.SetActive(!hide);
	}
	
	public void GotoMonster()
	{
		GoToTargetPlace(int.Parse(wrc.defender.k),int.Parse(wrc.defender.x),int.Parse(wrc.defender.y));
	}
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		string content = Utils.Object2Json(param.hashtable);
		WarReport wr = JsonReader.Deserialize<WarReport>(content);
		wrc = wr.data;
		Init();
	}
	
	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		Reset();
	}
}
