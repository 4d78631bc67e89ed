/*
 * Fills a mail report popup with a title texture, the mail body and a troop breakdown taken from
 * the report hashtable in param, then repositions the content table. Each Draw method checks its
 * own key in param.hashtable (or in a hashtable passed in), adds a translated subtitle and
 * instantiates prefab copies under contentTable or under a container copy, which
 * TableContainer.ResetPosition then lays out. UpdateUI runs on every OnShow after the base class
 * has set param and maildata, and OnHide releases the title texture it built. Sharing relies on
 * the base class's cooldown check setting canShare before this override reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class AllianceHospitalMailPopup : BaseReportPopup
{
	public UITexture titleImage;
	public UITable contentTable;
	public GameObject container;
	public UILabel contentLabel;
	public GameObject subTitle;
	public GameObject enemy;
	public GameObject resource;
	public GameObject troopCount;
	public GameObject tier;
	public GameObject reinforceTroop;
	public GameObject research;
	public GameObject talent;
	public GameObject oneLabel;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		UpdateUI();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		// Releases the texture that UpdateUI builds into titleImage on each show.
		BuilderFactory.Instance.Release(titleImage);
	}

	public override void OnShareBtnClicked()
	{
		base.OnShareBtnClicked();

		// canShare was just set by the base method's alliance and cooldown check; it is false when
		// the player has no alliance or shared too recently.
		if (canShare)
		{
			// Assumes the report has a "default" hashtable with "user_name". The optional acronym
			// is prefixed with no separator, so acronym "ABC" and name "Foo" give "ABCFoo". A
			// missing acronym leaves the name alone, since concatenating null adds nothing.
			Hashtable data = this.param.hashtable["default"] as Hashtable;
			string acronym = null;

			if (data.Contains("acronym"))
			{
				acronym = data["acronym"].ToString();
			}

			string userName = acronym + data["user_name"].ToString();
			ChatMessageManager.SendWarReport_Scout(maildata.mailID, PlayerData.inst.uid, userName);
		}
	}
	private void UpdateUI()
	{
		// The title texture is built here and released again in OnHide.
		BuilderFactory.Instance.HandyBuild(this.titleImage, "Texture/GUI_Textures/mail_report_alliance_hospital", null, false, false, string.Empty);
		contentLabel.text = this.maildata.GetBodyString();
		DrawTroops();
		// Reposition runs last so the table lays out every child added above it.
		this.contentTable.Reposition();
	}

	private void DrawEnemyOverView()
	{
		Hashtable data;

		if (!this.param.hashtable.ContainsKey("default"))
		{
			return;
		}

		this.AddSubtitle("mail_scout_report_uppercase_enemy_overview_subtitle");
		data = this.param.hashtable["default"] as Hashtable;

		// The container copy holds the enemy block, and ResetPosition at the end lays out its
		// children.
		GameObject tmpObj = NGUITools.AddChild(this.contentTable.gameObject, this.container);
		GameObject tmpEnemy = NGUITools.AddChild(tmpObj, this.enemy);

		DefaultPlayerComponent cou = tmpEnemy.transform.Find("enemyUser").GetComponent<DefaultPlayerComponent>();

		// The lord level is set only when a "lord" hashtable exists; otherwise cou.lv keeps
		// whatever it already held.
		if (this.param.hashtable.ContainsKey("lord"))
			cou.lv = "Lv." + (this.param.hashtable["lord"] as Hashtable)["level"].ToString();

		if (data.ContainsKey("city_defense"))
		{
			cou.cityDefence = Utils.XLAT("id_city_defense") + ": " + data["city_defense"].ToString();
		}
		else
		{
			cou.cityDefence = string.Empty;
		}
		// lv and cityDefence are assigned before FeedData receives the "default" hashtable.
		cou.FeedData<DefaultPlayerComponentData>(this.param.hashtable["default"] as Hashtable);

		// Without dragon data, the dragon child is hidden rather than left empty.
		if (this.param.hashtable.ContainsKey("dragon"))
			tmpEnemy.transform.Find("enmeyDragon").GetComponent<DragonWithSkillComponent>().FeedData<DragonWithSkillComponentData>(this.param.hashtable["dragon"] as Hashtable);
		else
			tmpEnemy.transform.Find("enmeyDragon").gameObject.SetActive(false);

		tmpObj.GetComponent<TableContainer>().ResetPosition();
	}

	private void DrawResource()
	{
		if (!this.param.hashtable.ContainsKey("resource"))
		{
			return;
		}

		this.AddSubtitle("mail_scout_report_resources_subtitle");
		GameObject tmpObj = NGUITools.AddChild(this.contentTable.gameObject, this.container);
		GameObject tmpResource = NGUITools.AddChild(tmpObj, this.resource);
		tmpResource.GetComponentInChildren<ResourceWithUnCollectComponent>().FeedData<ResourceWithUnCollectComponentData>(this.param.hashtable["resource"] as Hashtable);
		tmpObj.GetComponent<TableContainer>().ResetPosition();
	}

	private void DrawTroops()
	{
		if (!this.param.hashtable.ContainsKey("troops"))
		{
			return;
		}

		this.AddSubtitle("id_uppercase_troops");
		Hashtable data = this.param.hashtable["troops"] as Hashtable;
		// The total from "amount" is added straight to contentTable, above the tier list
		// container.
		this.AddUnitCount(this.contentTable.gameObject, data["amount"].ToString(), Utils.XLAT("id_total_troops") + ":");
		GameObject tmpTierListObj = NGUITools.AddChild(this.contentTable.gameObject, this.container);

		// Tier keys are one leading character followed by a number, and the sort compares only
		// that number. So "t1", "t10", "t2" order as 1, 2, 10 rather than as strings, and a
		// remainder that is not an integer makes int.Parse throw.
		Hashtable tierHT = data["tier"] as Hashtable;

		if (tierHT != null)
		{
			ArrayList keys = new ArrayList(tierHT.Keys);
			List<string> keyList = new List<string>((string[])keys.ToArray(typeof(string)));
			keyList.Sort((x, y) =>
            {
                return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1)));
            });

			// Iterates from the end so the highest tier is added first; the keys above come out as
			// t10, t2, t1.
			for (int t = keyList.Count - 1; t >= 0; t--)
			{
				GameObject tier1 = NGUITools.AddChild(tmpTierListObj, this.tier);
				tier1.GetComponent<TierListComponent>().FeedData(new TierComponentData(keyList[t].ToString(), tierHT[keyList[t]] as Hashtable));
			}
		}

		// Runs even when "tier" is missing, leaving the container empty apart from layout.
		tmpTierListObj.GetComponent<TableContainer>().ResetPosition();
	}

	private void DrawDefendingTroop(Hashtable data)
	{
	}

	private void DrawTrap(Hashtable data)
	{
		// Reads from the hashtable passed in, not from param.hashtable.
		if (!data.ContainsKey("traps"))
		{
			return;
		}

		this.AddSubtitle("mail_scout_report_uppercase_traps_subtitle");
		Hashtable trap = data["traps"] as Hashtable;
		GameObject tmpTierListObj = NGUITools.AddChild(this.contentTable.gameObject, this.container);
		// Unlike DrawTroops, the trap total is placed inside the container, above the tier rows.
		AddUnitCount(tmpTierListObj, trap["amount"].ToString(), Utils.XLAT("mail_scout_report_total_traps"));
		Hashtable tierHt = trap["tier"] as Hashtable;

		if (tierHt != null)
		{
			ArrayList keys = new ArrayList(tierHt.Keys);
			List<string> keyList = new List<string>((string[])keys.ToArray(typeof(string)));
			keyList.Sort((x, y) =>
            {
                return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1)));
            });

			for (int t = keyList.Count - 1; t >= 0; t--)
			{
				GameObject tier1 = NGUITools.AddChild(tmpTierListObj, this.tier);
				tier1.GetComponent<TierListComponent>().FeedData(new TierComponentData(keyList[t].ToString(), tierHt[keyList[t]] as Hashtable));
			}
		}

		tmpTierListObj.GetComponent<TableContainer>().ResetPosition();
	}

	private void DrawReinforceTroop(Hashtable data)
	{
		if (!data.ContainsKey("reinforcing_troops"))
		{
			return;
		}

		this.AddSubtitle(Utils.XLAT("mail_scout_report_uppercase_reinforcements_subtitle"));
		Hashtable reinforce = data["reinforcing_troops"] as Hashtable;
		GameObject tmpObj = NGUITools.AddChild(this.contentTable.gameObject, this.container);
		AddUnitCount(tmpObj, reinforce["amount"].ToString(), Utils.XLAT("mail_scout_report_total_troops"));

		// Every key except "amount" is treated as one reinforcing player whose value is a
		// hashtable, and players without "troops" are skipped. Their order follows Hashtable
		// enumeration, which is not sorted.
		foreach (DictionaryEntry entry in reinforce)
		{
			if (entry.Key.ToString() != "amount")
			{
				if ((entry.Value as Hashtable).ContainsKey("troops"))
				{
					Hashtable tmpReinforcePlayer = (entry.Value as Hashtable);
					Hashtable tmpTroops = (tmpReinforcePlayer["troops"] as Hashtable);

					Hashtable tierHt = tmpTroops["tier"] as Hashtable;

					// Tier data is collected into a list in descending tier order and handed to
					// the player component, instead of being instantiated here.
					List<TierComponentData> lst = new List<TierComponentData>();

					if (tierHt != null)
					{
						ArrayList keys = new ArrayList(tierHt.Keys);
						List<string> keyList = new List<string>((string[])keys.ToArray(typeof(string)));
						keyList.Sort((x, y) =>
                        {
                            return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1)));
                        });

						for (int t = keyList.Count - 1; t >= 0; t--)
						{
							TierComponentData t1 = new TierComponentData(keyList[t], tierHt[keyList[t]] as Hashtable);
							lst.Add(t1);
						}
					}

					// Player rows go under contentTable itself; rTier.parent links each one to the
					// container that holds the total.
					GameObject tmpPlayer = NGUITools.AddChild(this.contentTable.gameObject, this.reinforceTroop);
					ReinforcePlayerWithTierComponent rTier = tmpPlayer.GetComponent<ReinforcePlayerWithTierComponent>();
					rTier.parent=tmpObj;
					rTier.FeedData(new ReinforcePlayerWithTierComponentData(lst, entry.Value as Hashtable));
				}
			}
		}

		tmpObj.GetComponent<TableContainer>().ResetPosition();
	}

	private void DrawResearch()
	{
		if (!this.param.hashtable.ContainsKey("research_benefits"))
		{
			return;
		}

		this.AddSubtitle("id_uppercase_research");
		Hashtable research = this.param.hashtable["research_benefits"] as Hashtable;
		GameObject researchObj = NGUITools.AddChild(this.contentTable.gameObject, this.research);
		ResearchComponent rec = researchObj.GetComponent<ResearchComponent>();
		// parent is set before FeedData so the component already has it when it builds its
		// content.
		rec.parent = this.contentTable.gameObject;
		rec.FeedData(new ResearchComponentData(research));
	}

	private void DrawTalent()
	{
		if (!this.param.hashtable.ContainsKey("lord_benefits"))
		{
			return;
		}

		this.AddSubtitle("id_uppercase_lord_talents");
		Hashtable talent = this.param.hashtable["lord_benefits"] as Hashtable;
		GameObject te = NGUITools.AddChild(this.contentTable.gameObject, this.talent);
		TalentComponent cc = te.GetComponent<TalentComponent>();
		cc.parent = this.contentTable.gameObject;
		cc.FeedData(new TalentComponentData(talent));
	}

    private void DrawFailure()
    {
        if (!this.param.hashtable.ContainsKey("fail"))
		{
			return;
		}

		GameObject obj = NGUITools.AddChild(this.contentTable.gameObject, this.container);
		GameObject label1 = NGUITools.AddChild(obj, this.oneLabel);
		// The "fail" value picks the text key; for example, a value of 3 looks up
		// "scout_fail_reason_3".
		label1.GetComponentInChildren<UILabel>().text = Utils.XLAT("scout_fail_reason_" + this.param.hashtable["fail"].ToString());
		obj.GetComponent<TableContainer>().ResetPosition();
    }

	private void AddSubtitle(string titleKey)
	{
		// Subtitle rows are added directly to contentTable in call order, so each sits above the
		// block added after it.
		GameObject sb = NGUITools.AddChild(this.contentTable.gameObject, this.subTitle);
		sb.GetComponentInChildren<UILabel>().text = Utils.XLAT(titleKey);
	}

	private void AddUnitCount(GameObject parent, string count, string name)
	{
		// The troopCount prefab must have children named "valueLabel" and "nameLabel".
		GameObject tmpObj = NGUITools.AddChild(parent, this.troopCount);
		tmpObj.transform.Find("valueLabel").GetComponent<UILabel>().text = count;
		tmpObj.transform.Find("nameLabel").GetComponent<UILabel>().text = name;
	}
}
