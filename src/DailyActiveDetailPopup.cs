/*
 * Shows the detail of one daily activity: its name, description, image, point progress and an
 * optional goto button. OnShow takes the activity id from a Parameter and builds the view from the
 * config entry and the player's stored progress, and OnHide clears the icon. Points are the
 * completed fraction times the activity's score, capped at its max and then floored. The goto
 * button appears only when a quest-link entry exists, and clicking it dispatches that link and
 * closes the popups and the dialog.
 */
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class DailyActiveDetailPopup : Popup
{
	public new class Parameter : PopupParameter
	{
		public int activy_id;
	}

	public UILabel title;

	public UILabel desc;

	public UITexture icon;

	public UIButton gotoBt;

	public UILabel completeLabel;

	public UILabel normalLabel;

	public ComplexTypeIcon complexIcon;

	private int activy_id;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter parameter = orgParam as Parameter;
		// Any other parameter type leaves the previous id and view untouched.
		if (parameter != null)
		{
			activy_id = parameter.activy_id;
			UpdateUI();
			AddEventHandler();
		}
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		Clear();
		RemoveEventHandler();
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(base.ID, null);
	}

	private void Clear()
	{
		complexIcon.Clear();
	}

	private void AddEventHandler()
	{
	}

	private void RemoveEventHandler()
	{
	}

	private void UpdateUI()
	{
		DailyActivyInfo dailyActivyInfo = ConfigManager.inst.DB_DailyActivies.GetDailyActivyInfo(activy_id);
		DailyActivyData dailyActivyData = DBManager.inst.DB_DailyActives.Get(activy_id);
		title.text = dailyActivyInfo.Name;
		desc.text = dailyActivyInfo.Desc;
		BuilderFactory.Instance.HandyBuild(icon, dailyActivyInfo.ImagePath, null);
		// With no stored progress the points stay 0, so the label reads 0/MaxScore.
		float points = 0f;
		NGUITools.SetActive(completeLabel.gameObject, false);
		NGUITools.SetActive(normalLabel.gameObject, true);
		if (dailyActivyData != null)
		{
			// Example: Progress 3 of Value 5 with Score 10 gives 0.6 × 10 = 6 points. Progress 12
			// gives 24, which is capped to a MaxScore of 20 and switches to the complete label.
			points = (float)dailyActivyData.Progress / dailyActivyInfo.Value;
			points *= dailyActivyInfo.Score;
			if (points >= dailyActivyInfo.MaxScore)
			{
				points = dailyActivyInfo.MaxScore;
				NGUITools.SetActive(normalLabel.gameObject, false);
				NGUITools.SetActive(completeLabel.gameObject, true);
			}
			points = Mathf.Floor(points);
		}
		normalLabel.text = points.ToString() + "/" + dailyActivyInfo.MaxScore.ToString();
		completeLabel.text = normalLabel.text;
		QuestLinkHUDInfo questLinkHudInfo = ConfigManager.inst.DB_QuestLinkHud.GetQuestLinkHudInfo(dailyActivyInfo.GotoId);
		ComplexTypeIcon.ImageType imageType = ComplexTypeIcon.ImageType.None;
		ComplexTypeIcon.SubType subType = ComplexTypeIcon.SubType.None;
		// "building" maps to a GameObject building icon, "daily" to a daily texture, and any other
		// value to an item texture.
		switch (dailyActivyInfo.ImageType)
		{
		case "building":
			imageType = ComplexTypeIcon.ImageType.GO;
			subType = ComplexTypeIcon.SubType.Building;
			break;
		case "daily":
			imageType = ComplexTypeIcon.ImageType.UITexture;
			subType = ComplexTypeIcon.SubType.Daily;
			break;
		default:
			imageType = ComplexTypeIcon.ImageType.UITexture;
			subType = ComplexTypeIcon.SubType.Items;
			break;
		}
		complexIcon.SetData(dailyActivyInfo.Image, imageType, subType);
		NGUITools.SetActive(gotoBt.gameObject, questLinkHudInfo != null);
	}

	public void OnGotoClickHandler()
	{
		DailyActivyInfo dailyActivyInfo = ConfigManager.inst.DB_DailyActivies.GetDailyActivyInfo(activy_id);
		QuestLinkHUDInfo questLinkHudInfo = ConfigManager.inst.DB_QuestLinkHud.GetQuestLinkHudInfo(dailyActivyInfo.GotoId);
		if (questLinkHudInfo != null)
		{
			LinkerHub.Instance.Distribute(questLinkHudInfo.Param);
		}
		// These closing calls run whether or not a link was found, so the click dismisses this
		// popup, every popup and the open dialog.
		OnCloseHandler();
		UIManager.inst.CloseAllPopup(null);
		UIManager.inst.CloseDlg();
	}
}
