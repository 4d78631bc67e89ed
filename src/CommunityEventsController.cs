/*
 * Community event page. It fills localized texts, binds configured rewards to the renderer slots
 * in order, and has two buttons: one opens a survey page with the account's id, the other a
 * gallery page chosen by language. Show activates and refreshes the page; Hide deactivates it and
 * releases the bound renderers' textures.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class CommunityEventsController : AnniversaryOtherController {

	public UILabel checkArtworkLabel;
	public UILabel[] awardTitles;
	public UIButton checkArtworks;
	public UIScrollView scrollView;
	public AnniversaryCommunityRewardRenderer[] awardRenderers;

    private List<AnniversaryCommunityRewardRenderer> itemList = new List<AnniversaryCommunityRewardRenderer>();

    public override void UpdateUI ()
	{
		UpdatePageContent ();
        UpdateData();
    }

	public override void UpdatePageContent ()
	{
		base.UpdatePageContent ();
        eventDescription.text = Utils.XLAT("event_1_year_celebration_community_event_description");
        scrollView.ResetPosition();
        buttonLabel.text = Utils.XLAT("event_go_to_button");
        checkArtworkLabel.text = Utils.XLAT("event_see_artworks_button");
        // awardTitles must hold at least three labels, matching the three prize tiers.
        awardTitles[0].text = Utils.XLAT("id_participation_prize");
        awardTitles[1].text = Utils.XLAT("id_merit_prize");
        awardTitles[2].text = Utils.XLAT("id_grand_prize");
	}

    public void UpdateData()
    {
        List<AnniversaryCommunityRewardInfo> data = ConfigManager.inst.DB_AnniversaryCommunityReward.GetAnnCommunityRewardList();

        if (null != data && data.Count > 0)
        {
            for (int i = 0; i < data.Count; i++)
            {
                // Rewards beyond the number of renderers are skipped, and renderers beyond the
                // rewards stay untouched. With rewards sorted by internalId, the smallest goes to
                // renderer 0.
                if (null != awardRenderers && awardRenderers.Length > i)
                {
                    AnniversaryCommunityRewardRenderer renderer = awardRenderers[i];
                    if (null != renderer)
                    {
                        renderer.SetData(data[i]);
                        // Kept so Hide can release exactly the renderers that were filled.
                        itemList.Add(renderer);
                    }
                }
            }
        }
    }

	public override void OnBtnClicked()
	{
		string fp_id =  AccountManager.Instance.IxnelixID;
        string webLink = "https://survey.example/s/placeholder/?user={0}";
        // Inserts the account's IxnelixID into the survey link as the user parameter.
        webLink = webLink.Replace("{0}", fp_id);
		Application.OpenURL (webLink); 
	}

	public void OnCheckArtWorksBtnClicked()
	{
		string link;
		string language = LocalizationManager.CurrentLanguageCode;

		// Simplified Chinese and Russian get their own gallery; every other language uses the
		// default one.
		switch(language)
		{
		case "zh-CN":
			link = "https://gallery.example/zh-cn/photos";
			break;
		case "ru":
			link = "https://gallery.example/ru/photos";
			break;
		default:
			link = "https://gallery.example/photos";
			break;
		}
		Application.OpenURL (link); 
	}

    void Release()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].Release();
        }
        itemList.Clear();
    }

    public void Show()
	{
		NGUITools.SetActive (gameObject, true);
		UpdateUI ();
	}

	public void Hide()
	{
		NGUITools.SetActive (gameObject, false);
        // Textures are released after deactivation, and the list is emptied for the next Show.
        Release();
    }
}
