/*
 * Shows a reward mail with its body text and rewards and lets the player claim the attachment.
 * OnShow calls Init to fill the view; the claim button first plays the collection animation from
 * the attachment, then asks the mail API to gain the attachment, and only a successful callback
 * marks the mail collected and disables the button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeginnerRewardsPopup : BaseReportPopup
{
	// Must have
	public UILabel content;
    public RewardItemComponent ric;
	public UILabel info;

	public GameObject group;
	public GameObject btnCollection;
	
	// Use this for initialization
	private void Init ()
	{		
		content.text = param.mail.GetBodyString();
		
		// Set header
		BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null);
		
		SetInfo();

		ric.FeedData(AnalyzeCollectedRewards());
        
		UpdateBtnState();
	}
	

	private void SetInfo ()
	{
		MailType type = maildata.type;
		switch (type)
		{
		case MailType.MAIL_TYPE_PVE_BATTLE_REPORT:
			break;
		}
	}

	private void CollectRewards()
	{
        Hashtable rewards = param.mail.data["attachment"] as Hashtable;
        if(rewards == null)  return;
        string json = Utils.Object2Json(rewards);
        RewardData rData = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<RewardData>(json);
        
        var itemDatas = new List<IconData>();
        // When items are present the animator's queue is cleared and refilled; CollectItems still
        // runs when there are none.
        if (rData.item != null)
        {
            RewardsCollectionAnimator.Instance.Clear();
            foreach (var item in rData.item)
            {
                int id = int.Parse(item.Key);
                int count = item.Value;
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(id);
                var d = new ItemRewardInfo.Data();
                // GetItem must find every attached id, since the result is used here without a
                // null check.
                d.icon = itemInfo.ImagePath;
                d.count = count;
                RewardsCollectionAnimator.Instance.items.Add(d);
            }   
        }
        RewardsCollectionAnimator.Instance.CollectItems();
	}

	private void UpdateBtnState ()
	{
		if (param.mail.attachment_status == 2){ // Already collected
			btnCollection.GetComponent<UIButton>().isEnabled = false;
		}
		else{
			btnCollection.GetComponent<UIButton>().isEnabled = true;
		}
	}
	
	public void OnClaimRewardClicked(){
		// The animation runs before the server answers, so it plays even if the request later
		// fails and the button stays enabled.
		CollectRewards();
		PlayerData.inst.mail.API.GainAttachment((int)maildata.category , param.mail.mailID, GainAttachmentCallBack);
	}
	
	private void GainAttachmentCallBack(bool ok, object obj)
	{
		if (ok) {
			param.mail.attachment_status = 2; // Collected
			UpdateBtnState();
		}
	}
	
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Init();
	}

	public override void OnHide( UIControler.UIParameter orgParam )
	{
		base.OnHide( orgParam );
	}
}
