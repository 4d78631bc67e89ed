/*
 * Shows a report for a newly gained artifact. OnShow reads the artifact id from the "data" entry
 * of the report hashtable, then Init loads the header and item textures and sets the icon from the
 * artifact config. Goto closes every popup and opens the player profile dialog.
 */
using Pathfinding.Serialization.JsonFx;
using UI;
using UnityEngine;

public class ArtifactReportPopup : BaseReportPopup
{
	public UITexture itemicon;
	public Icon icon;

	private int _newArtifact;

	private void Init()
	{
		BuilderFactory.Instance.HandyBuild(this.headerTexture, "Texture/GUI_Textures/mail_report_alliance_hospital", null, true, false, string.Empty);
		BuilderFactory.Instance.HandyBuild(this.itemicon, "Texture/Artifact/icon_artifact_report", null, true, false, string.Empty);

		// Init must run after OnShow has stored _newArtifact, since the config lookup uses it.
		ArtifactInfo info = ConfigManager.inst.DB_Artifact.Get(_newArtifact);

		icon.SetData(info.ImagePath, new string[] { info.Name });
	}

	public void Goto()
	{
		UIManager.inst.CloseAllPopup(null);
		UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlg",
                                                      null,
                                                      true,
                                                      true,
                                                      true);
    }

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		// The entry is round-tripped through JSON so that JsonReader can map its "artifact" field
		// onto the Artifact class.
		string strData = Utils.Object2Json(param.hashtable["data"]);
		Artifact ar = JsonReader.Deserialize<Artifact>(strData);
		_newArtifact = ar.artifact;
		Init();
	}

	public class Artifact
	{
		public int artifact;
	}
}
