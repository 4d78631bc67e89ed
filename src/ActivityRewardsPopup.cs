/*
 * Shows a reward mail. On show it fills the body text and the header texture, feeds the analyzed
 * rewards into the reward component, fits the background to the item group and sets the claim
 * button from the mail's attachment status. Claiming runs the base collection step, plays a sound
 * and asks the mail API for the attachment. Only a successful callback sets the status to 2, which
 * disables the button.
 */
using UnityEngine;

public class ActivityRewardsPopup : BaseReportPopup
{
    public UILabel content;
    public RewardItemComponent ric;
    public GameObject itemsGroup;
    public UISprite bg;
    public GameObject btnCollection;

    private void Init()
    {
        content.text = param.mail.GetBodyString();
        BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null, true, true, string.Empty);
        ric.FeedData(AnalyzeCollectedRewards());
        ArrangeLayout();
        UpdateBtnState();
    }

    private void ArrangeLayout()
    {
        // The background follows the item group's height plus 25: a group 140 units tall gives a
        // background height of 165.
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(itemsGroup.transform);
        float height = b.size.y;
        bg.height = (int)height + 25;
    }

    private void CollectRewards()
    {
        CollectRewardsBase();
    }

    private void UpdateBtnState()
    {
        if (param.mail.attachment_status == 2)
        {
            btnCollection.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            btnCollection.GetComponent<UIButton>().isEnabled = true;
        }
    }

    public void OnClaimRewardClicked()
    {
        CollectRewards();
        AudioManager.Instance.PlaySound("sfx_mail_reward", false);
        PlayerData.inst.mail.API.GainAttachment((int)maildata.category, param.mail.mailID, GainAttachmentCallBack);
    }


    private void GainAttachmentCallBack(bool ok, object obj)
    {
        if (ok)
        {
            param.mail.attachment_status = 2;
            UpdateBtnState();
        }
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Init();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
}
