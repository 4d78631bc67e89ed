/*
 * Shows the result of an alliance boss fight. OnShow deserializes the mail's hashtable into
 * AllianceBossResultContent and then calls Init. Init looks up the boss config by boss_id and
 * fills the icon with the boss's name, total HP, rally count and HP lost.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using UI;

public class AllianceBossResultPopup : BaseReportPopup {

	private const string bossiconpath = "Texture/AllianceBoss/";

	private AllianceBossResultContent abrc;

	public UILabel body;
	public Icon    content;
	public UILabel hint;

	private void Init()
	{
		BuilderFactory.Instance.HandyBuild(this.headerTexture, "Texture/AllianceBoss/mail_report_alliance_boss", null, true, false, string.Empty);
		
		this.body.text = this.param.mail.GetBodyString();

		// The name and image come from the config entry for boss_id, not from the mail's own name
		// field.
		AllianceBossInfo bossInfo = ConfigManager.inst.DB_AllianceBoss.Get(abrc.boss_id);

		string name = I2.Loc.ScriptLocalization.Get (bossInfo.name, true);

		this.content.SetData(bossInfo.ImagePath, new string[4] { name, this.abrc.boss_total_hp.ToString (), this.abrc.rally_times.ToString (), this.abrc.boss_lost_hp.ToString () });

		// Any value other than 1 counts as a loss and shows the hint.
		if (abrc.is_win == 1) {
			hint.gameObject.SetActive (false);
		}
		else {
			hint.gameObject.SetActive (true);
		}
	}



	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		string json = Utils.Object2Json(this.param.hashtable);
		this.abrc = JsonReader.Deserialize<AllianceBossResultContent>(json);

		Init();
	}
	
	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
	}
}
