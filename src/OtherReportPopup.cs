/*
 * Shows a plain report mail whose body is already text. The header texture is looked up by mail
 * type, with the gather report header used for types not in the table.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class OtherReportPopup :BaseReportPopup
{
	public UILabel contentLabel;
	
	
	private WarMessage message;
	
	/// <summary>
	/// Only the "be scouted" report has its own header; add mail types here to give them one.
	/// </summary>
	private Dictionary<MailType,string> texturePath = new Dictionary<MailType, string>{{MailType.MAIL_TYPE_PVP_BE_SCOUTED_REPORT,"Texture/GUI_Textures/mail_report_scoute"}};
	
	private List<GameObject> resourcesList = new List<GameObject>();
	
	private void Init()
	{
		string path = "Texture/GUI_Textures/gather_report_header";
		if(texturePath.ContainsKey(maildata.type))
		{
			path = texturePath[maildata.type];
		}
		BuilderFactory.Instance.HandyBuild(headerTexture,path,null,false,false,string.Empty);
		contentLabel.text = maildata.GetBodyString();
	}
	public void OnCloseBtnClick()
	{
		UIManager.inst.ClosePopup(ID, null);
	}
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Init();
	}
}
