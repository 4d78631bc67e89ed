/*
 * Shows a dragon altar spell report. OnShow deserializes the mail hashtable into
 * DragonAltarReportContent. Init shows the spell's icon, name and description, adds a donation bar
 * when the spell takes donations, and shows a detail button when defender troops are listed.
 * OnLoadTroopDetail hands the defender summary built in Init to the detail popup. Sharing sends an
 * attack or a being-attacked chat message depending on is_attacker.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class DragonAltarReportPopup : BaseReportPopup
{
	public class DragonAltarReportContent
	{
		public int spell_id;
		public int mana_donation;
		public List<TroopDetail> defender;
		public int is_attacker;

		/// <summary>
		/// Adds one summary per troop name to the caller's dictionary. A null list adds nothing,
		/// and an entry whose name is already present is skipped, so only the first one is kept.
		/// </summary>
		public void SummarizeAllTroopDetail(List<TroopDetail> tds, ref Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail)
		{
			if(tds == null) return;
			foreach (var item in tds)
			{
				if(!allmytroopdetail.ContainsKey(item.name))
				{
					Dictionary<string, List<SoldierInfo.Data>> troopSummary = new Dictionary<string, List<SoldierInfo.Data>>();
					item.SummarizeTroopDetail(ref troopSummary);
					allmytroopdetail.Add(item.name, troopSummary);
				}
			}
		}
	}

	private DragonAltarReportContent darc;
	public Icon skilldetail;
	public Icon donateratio;
	public UILabel donateprocess;
	public UIProgressBar bar;
	public GameObject donategroup;
	public GameObject detailBtn;
	/// <summary>
	/// Defender summary keyed by troop name; Init rebuilds it and OnLoadTroopDetail passes it on.
	/// </summary>
	private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();

	public DragonAltarReportPopup ()
	{
	}

	private void Init ()
	{
		BuilderFactory.Instance.HandyBuild (headerTexture, "Texture/GUI_Textures/mail_report_alliance_hospital");

		TempleSkillInfo skillInfo = ConfigManager.inst.DB_TempleSkill.GetById(darc.spell_id);
		string description = ConfigManager.inst.DB_TempleSkill.GetSkillDescription(darc.spell_id);
		// Without a config entry for the spell, only the header is set and the donation and
		// defender sections are not updated.
		if (skillInfo == null) 
			return;

		skilldetail.SetData(skillInfo.IconPath,new string[]{skillInfo.Name, description});
		if(skillInfo.NeedDonation != 0)
		{
			donategroup.SetActive(true);
			// Example: 250 donated of a MaxDonation of 1000 gives a rate of 0.25, the label
			// "250/1000 (25.0%)" and a quarter-filled bar.
			var rate = (float)darc.mana_donation / (float)skillInfo.MaxDonation;
			donateprocess.text = darc.mana_donation.ToString()+ "/"+skillInfo.MaxDonation + " (" + (rate* 100f).ToString("F1")+"%)";
			bar.value = rate;
		}
		else
		{
			donategroup.SetActive(false);
		}


		if (darc.defender != null)
		{
			detailBtn.SetActive(true);
			// The summary goes into a fresh dictionary, so entries from an earlier show
			// of this popup do not remain.
			allmytroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
			darc.SummarizeAllTroopDetail(darc.defender, ref allmytroopdetail);
		}
		else
		{
			detailBtn.SetActive(false);
		}
	}

	public void OnLoadTroopDetail()
	{
		WarReportDetail.Parameter detailParam = new WarReportDetail.Parameter();
		// The detail popup receives this same dictionary, not a copy.
		detailParam.pdefendertroopdetail = allmytroopdetail;
		detailParam.mail = param.mail;
		UIManager.inst.OpenPopup("Report/WarReportDetail", detailParam);
	}

	public override void OnShareBtnClicked ()
	{
		base.OnShareBtnClicked ();
		// canShare is set by the base handler called just above.
		if (canShare)
		{
			TempleSkillInfo skillInfo = ConfigManager.inst.DB_TempleSkill.GetById(darc.spell_id);
			string skillname = skillInfo.NameKey;

			// An is_attacker of 1 sends the attack report; any other value sends the
			// being-attacked report.
			if (darc.is_attacker == 1)
			{
				ChatMessageManager.SendDragonAltarAttackReport(maildata.mailID, PlayerData.inst.uid, skillname);
			}
			else {
				ChatMessageManager.SendDragonAltarBeAttackReport(maildata.mailID, PlayerData.inst.uid, skillname);
			}
		}
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		string jsonstr = Utils.Object2Json (param.hashtable);
		darc = JsonReader.Deserialize<DragonAltarReportContent> (jsonstr);
		Init ();
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
	}
}
