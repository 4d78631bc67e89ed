/*
 * Shows the alliance boss battle report. OnShow turns the mail's hashtable into an
 * AllianceBossReportContent, and Init then fills the attacker and boss icons, sizes the damage
 * bars and spawns one row per attacking member from trooptemplate. Spawned rows are kept in pool.
 * OnHide calls Reset, which returns every pooled row and shows the template again, so that the
 * next OnShow can clone it.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UI;

public class AllianceBossReportPopup : BaseReportPopup {

	private const string bossiconpath = "Texture/AllianceBoss/";

	private AllianceBossReportContent abrc;

	public UIScrollView sv;
	public Icon        leader;
	public Icon        boss;
	public GameObject  trooptemplate;
	public UILabel     content;
	public UISlider    damageSlider;
	public UISprite    begintroops;

	/// <summary>
	/// Holds the rows spawned by Init, which Reset destroys and then empties.
	/// </summary>
	List<GameObject> pool = new List<GameObject>();

	private void Init()
	{
		BuilderFactory.Instance.HandyBuild(this.headerTexture, "Texture/AllianceBoss/mail_report_alliance_boss", null, true, false, string.Empty);

		this.content.text = this.param.mail.GetBodyString();
		this.leader.SetData("Texture/Hero/Portrait_Icon/player_portrait_icon_" + abrc.attacker.portrait, abrc.attacker.icon, new string[2] { this.abrc.attacker.fullname, this.abrc.attacker.site});
		this.boss.SetData(bossiconpath + abrc.defender.portrait, new string[]{I2.Loc.ScriptLocalization.Get(abrc.defender.name, true), this.abrc.defender.hpremained, this.abrc.defender.hpreduced});
		// Falls back to the starting total when the original total is zero, so the ratios below
		// are not divided by zero.
		if (abrc.defender.original_total_troops == 0) {
			abrc.defender.original_total_troops = abrc.defender.start_total_troops;
		}
		
		// Gives the fraction of the original total that is left, for example 300 of 1000 gives 0.3
		// on the slider.
		float ts_des = (float)(abrc.defender.end_total_troops)/((float)(abrc.defender.original_total_troops));
		this.damageSlider.value = ts_des;
		
		// Scales the starting fraction to 574 width units, for example 800 of 1000 gives 459.2,
		// which is cut to 459.
		float ts_s = (float)(abrc.defender.start_total_troops)/((float)(abrc.defender.original_total_troops))*574f;
		this.begintroops.width = (int)ts_s;
		
		float TotalHeight = 0;
		
		float height = NGUIMath.CalculateRelativeWidgetBounds(trooptemplate.transform).size.y;
		float allHeight = height;
		
		// Starts at the template's top edge, with each row taking its height plus a 15 unit gap.
		float ltly = this.trooptemplate.transform.localPosition.y + allHeight / 2;
		
		foreach(MemberDetail d in abrc.attacker_troop_detail)
		{
			GameObject obj = PrefabManagerEx.Instance.Spawn(this.trooptemplate, this.trooptemplate.transform.parent);
			this.pool.Add(obj);
			
			MemberInfoItem info = obj.GetComponent<MemberInfoItem>();
			info.SeedData(d);
			
			allHeight = height + 15;
			TotalHeight += allHeight;
			// The position steps down half a slot, places the row's centre there, then steps the
			// other half. With a height of 100, the first centre lands 7.5 below the template's
			// centre.
			ltly -= allHeight/2;
			
			Vector3 lps = trooptemplate.transform.localPosition;
			lps.y = ltly;
			obj.transform.localPosition = lps;
			
			ltly -= allHeight/2;
		}

		// Hidden only after all clones are spawned, since each row is spawned from this template.
		this.HideTemplate(true);
	}

	private void Reset()
	{
		sv.ResetPosition();
		Rigidbody body = this.sv.transform.GetComponent<Rigidbody>();
		
		if (null != body)
		{
			body.isKinematic = true;
			body.useGravity = false;
		}
		
		// The template is shown again, so that the next Init spawns visible rows from it.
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
	
	private void HideTemplate(bool hide)
	{
		this.trooptemplate.SetActive(!hide);
	}

	public void GotoMycity()
	{
		// int.Parse throws if a coordinate string is not a whole number.
		this.GoToTargetPlace (int.Parse(this.abrc.k), int.Parse(this.abrc.x), int.Parse(this.abrc.y));
	}



	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		// The hashtable goes through JSON to map it onto the typed content class, which Init
		// reads.
		string json = Utils.Object2Json(this.param.hashtable);
		this.abrc = JsonReader.Deserialize<AllianceBossReportContent>(json);

		Init();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		Reset();
	}
}
