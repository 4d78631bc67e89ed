/// <summary>
/// Shows a report popup whose header and item icon are both fixed textures loaded on each show; it
/// reads no report data.
/// </summary>
public class ExcaliburReportPopup : BaseReportPopup
{
	public UITexture itemicon;

	public ExcaliburReportPopup ()
	{
	}

	private void Init()
	{
		BuilderFactory.Instance.HandyBuild (headerTexture, "Texture/GUI_Textures/mail_report_alliance_hospital");
		BuilderFactory.Instance.HandyBuild (itemicon, "Texture/Kingdom/kingdom_default_artifact");
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		Init ();
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
	}
}
