/*
 * Base class for mail report popups. OnShow stores the incoming Parameter, copies the mail's time,
 * id and favourite flag, and refreshes the top bar icons, title, body and claim button from the
 * mail entry. Subclasses read param.hashtable and maildata after calling base.OnShow. Bookmark,
 * delete, share and claim handlers act on that mail through PlayerData.inst.mail and UIManager,
 * and the share handler leaves its result in canShare for overrides to read. Reward attachments
 * are deserialized from the mail's "attachment" hashtable into RewardData, either to play the
 * collection animation or to build icon lists.
 */
using I2.Loc;
using Pathfinding.Serialization.JsonFx;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// Field names match the keys of the attachment JSON so JsonReader can fill them. Item keys are
/// item ids as strings, and resource keys are resource names.
/// </summary>
public class RewardData
{
    public Dictionary<string, int> item;
    public Dictionary<string, int> resource;
    public int gold;
    public long fund;
    public long honor;
    public long kingdom_coin;
}

public class BaseReportPopup : Popup
{
    /// <summary>
    /// Holds the raw report hashtable that subclasses read and the mail entry that Init copies
    /// from.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public Hashtable hashtable;
        public AbstractMailEntry mail;
    }

    //Share
    const string shareprefix = "SharedMail";
    /// <summary>
    /// Minimum gap between shares, compared against the difference of two server timestamps.
    /// </summary>
    const int timelast = 60;

    //Top Bar
    public UILabel title;
    public UILabel coordinate;
    public UILabel time;
    public UITexture headerTexture;
    public GameObject favIcon;
    public GameObject favBaseIcon;
    public GameObject delIcon;
    public GameObject shareIcon;
    public GameObject btnCollectionBase;

    //Body
    public UILabel mailcontent;

    protected long mailtime;
    protected long mailID;
    protected Parameter param;
    protected AbstractMailEntry maildata;
    protected bool isFavorite;
    protected bool canShare;

    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup(null);
    }

    public void OnDeleteMail()
    {
        OnDeleteBtnClicked();
    }

    public void OnBookmarkMail()
    {
        // The flag is flipped locally, pushed to the mail store with the mail's category, and then
        // the icons are refreshed. maildata.isFavorite is updated only when favIcon is assigned.
        isFavorite = !isFavorite;

        if (favIcon != null)
        {
            favIcon.SetActive(isFavorite);
            maildata.isFavorite = isFavorite;
        }

        PlayerData.inst.mail.TagFavToMail(mailID, isFavorite, (int)maildata.category);
        UpdateIconState();
    }

    protected void GoToTargetPlace(int k, int x, int y)
    {
        // A target in another kingdom stops here with a toast and no navigation.
        if (!MapUtils.CanGotoTarget(k))
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4f, true);
            return;
        }
        // The pending coordinate is set first so the world map can move to it once loaded. If the
        // game is already in PVP mode, closing the popups and dialog is all that is needed.
        PVPMap.PendingGotoRequest = new Coordinate(k, x, y);
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UIManager.inst.CloseAllPopup(null);
        UIManager.inst.CloseDlg(null);
    }


    public void OnDeleteBtnClicked()
    {
        string msg = ScriptLocalization.Get("mail_delete_confirm", true);
        string yesStr = ScriptLocalization.Get("delete_mail_choice_yes", true);
        string noStr = ScriptLocalization.Get("delete_mail_choice_no", true);
        string confirmStr = ScriptLocalization.Get("id_uppercase_confirm", true);

        // Only the right (yes) button carries a callback; the left button and the close button do
        // nothing beyond closing.
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter
        {
            setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT,
            title = confirmStr,
            leftButtonText = noStr,
            leftButtonClickEvent = null,
            closeButtonCallbackEvent = null,
            rightButtonText = yesStr,
            rightButtonClickEvent = ConfirmDeleteCallBack,
            description = msg
        });
    }

    public virtual void OnShareBtnClicked()
    {
        // Players without an alliance cannot share, and canShare is reset so an override does not
        // send.
        if (PlayerData.inst.allianceId == 0)
        {
            string toast = ScriptLocalization.Get("toast_battle_report_share_no_alliance", true);
            UIManager.inst.toast.Show(toast, null, 4f, true);
            canShare = false;
            return;
        }

        int lastShareTime = PlayerPrefsEx.GetInt(shareprefix, 0);
        int offset = 0;

        // A stored value of 0 means there has been no share yet, so offset is forced to 61 and the
        // check passes.
        if (lastShareTime == 0)
        {
            offset = timelast + 1;
        }
        else
        {
            offset = NetServerTime.inst.ServerTimestamp - lastShareTime;
        }

        // A pass records the current server time as the new last share. For example, a last share
        // at 1000 with the time now at 1030 gives an offset of 30, which fails.
        if (offset > timelast)
        {
            UIManager.inst.ShowBasicToast("toast_battle_report_share_success");
            PlayerPrefsEx.SetInt(shareprefix, NetServerTime.inst.ServerTimestamp);
            canShare = true;
        }
        else
        {
            // The wait parameter uses integer division: an offset of 30 gives (60 - 30) / 60 + 1 =
            // 1.
            var para = new Dictionary<string, string>
			{
				{"0", ((timelast - offset) / timelast + 1).ToString()}
			};
            string toast = ScriptLocalization.GetWithPara("toast_battle_report_share_wait", para, true);

            UIManager.inst.toast.Show(toast, null, 4f, true);
            canShare = false;
        }
    }

    void ConfirmDeleteCallBack()
    {
        // A favourite mail is not deleted: OnBookmarkMail unmarks it and the popup closes.
        if (maildata.isFavorite)
        {
            OnBookmarkMail();
            UIManager.inst.ClosePopup(ID, null);
        }
        else
        {
            PlayerData.inst.mail.DeleteMailList((int)maildata.category, new List<AbstractMailEntry> { maildata }, OnDeleteFavCallBack);
        }
    }

    void OnDeleteFavCallBack(bool notDeleteFully)
    {
        // notDeleteFully means attachments remained, so a notice is shown and the popup stays
        // open.
        if (notDeleteFully)
        {
            MessageBoxWith1Button.Parameter parameter = new MessageBoxWith1Button.Parameter();
            parameter.Title = Utils.XLAT("embassy_uppercase_notice");
            parameter.Content = Utils.XLAT("mail_delete_attachments_not_deleted_notice");
            parameter.Okay = "OKAY";
            UIManager.inst.OpenPopup("MessageBoxWith1Button", parameter);
        }
        else
        {
            UIManager.inst.ClosePopup(ID, null);
        }
    }

    protected virtual void UpdateIconState()
    {
        if (favIcon != null)
        {
            // Shared mails hide the favourite, delete and share controls.
            favIcon.SetActive(isFavorite && !maildata.isShared);
        }

        // The favourite base is also hidden for system mail.
        if (favBaseIcon != null)
            favBaseIcon.SetActive(maildata.category != MailCategory.System && !maildata.isShared);

        if (delIcon != null)
        {
            delIcon.SetActive(!isFavorite && !maildata.isShared);
        }

        if (shareIcon != null)
        {
            shareIcon.SetActive(true && !maildata.isShared);
        }

        if (time != null)
        {
            time.text = Utils.FormatTimeForMail(mailtime);
        }

        if (coordinate != null)
        {
            // The coordinate label is filled only for war messages.
            if (maildata as WarMessage != null)
                coordinate.text = (maildata as WarMessage).Cordinate();
        }

        if (title != null)
        {
            title.text = Utils.RemoveBBCode(maildata.GetTitleString());
        }

        if (null != mailcontent)
        {
            mailcontent.text = maildata.GetBodyString();
        }

        UpdateBtnState();
    }

    public void CollectRewardsBase()
    {
        // Only item rewards are queued for the animation. Clear runs only when items exist, while
        // CollectItems2 is called either way.
        Hashtable attachment = param.mail.data["attachment"] as Hashtable;
        if (attachment == null)
            return;
        string strData = Utils.Object2Json(attachment);
        RewardData rd = JsonReader.Deserialize<RewardData>(strData);

        List<IconData> rewardList = new List<IconData>();

        //Items
        if (rd.item != null)
        {
            RewardsCollectionAnimator.Instance.Clear();
            foreach (KeyValuePair<string, int> reward in rd.item)
            {
                // Item keys must parse as integers.
                int internalID = int.Parse(reward.Key);
                int count = reward.Value;
                RewardsCollectionAnimator.Instance.items2.Add(new Item2RewardInfo.Data() { itemid = internalID, count = count });
            }
        }

        RewardsCollectionAnimator.Instance.CollectItems2(false);
    }

    private void UpdateBtnState()
    {
        if (null == btnCollectionBase)
            return;

        // An attachment_status of 2 marks the attachment as claimed and disables the claim button;
        // GainAttachmentCallBack sets it after a successful claim.
        if (2 == param.mail.attachment_status)
            btnCollectionBase.GetComponentInChildren<UIButton>().isEnabled = false;
        else
            btnCollectionBase.GetComponentInChildren<UIButton>().isEnabled = true;
    }

    public void OnClaimRewardClicked()
    {
        // The animation plays immediately, before the server call returns.
        CollectRewardsBase();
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

    protected IconListComponentData AnalyzeRewards(RewardData rd)
    {
        // Icons are added in a fixed order: items, gold, resources, fund, honor, then kingdom
        // coin. Zero amounts and missing maps are skipped.
        if (rd == null)
            return null;

        List<IconData> rewardList = new List<IconData>();

        #region Get rewardList
        //Items
        if (rd.item != null)
        {
            foreach (KeyValuePair<string, int> reward in rd.item)
            {
                int internalID = int.Parse(reward.Key);
                int count = reward.Value;
                var item = ConfigManager.inst.DB_Items.GetItem(internalID);
                string icon = item.ImagePath;
                string name = ScriptLocalization.Get(item.Loc_Name_Id, true);
                // Items show their count as "X" plus the number, while the other rewards show "+"
                // plus the amount.
                IconData data = new IconData(icon, new string[] { name, "X" + count.ToString() });
                data.Data = item.internalId;
                rewardList.Add(data);
            }
        }

        //gold
        if (rd.gold != 0)
        {
            string icon = "Texture/BuildingConstruction/gold_coin";
            string name = ScriptLocalization.Get("id_gold", true);
            IconData data = new IconData(icon, new string[] { name, "+" + rd.gold.ToString() });
            rewardList.Add(data);
        }

        //Silver
        if (rd.resource != null)
        {
            foreach (KeyValuePair<string, int> res in rd.resource)
            {
                int count = res.Value;
                // Resource icon paths and text keys are built from the key, so "food" gives
                // "Texture/BuildingConstruction/food_icon" and "id_food".
                string icon = "Texture/BuildingConstruction/" + res.Key + "_icon";
                string name = ScriptLocalization.Get("id_" + res.Key, true);
                IconData data = new IconData(icon, new string[] { name, "+" + count.ToString() });
                rewardList.Add(data);
            }
        }

        //fund
        if (rd.fund != 0)
        {
            string icon = "Texture/Alliance/alliance_fund";
            string name = ScriptLocalization.Get("id_fund", true);
            IconData data = new IconData(icon, new string[] { name, "+" + rd.fund.ToString() });
            rewardList.Add(data);
        }

        //honor
        if (rd.honor != 0)
        {
            string icon = "Texture/Alliance/alliance_honor";
            string name = ScriptLocalization.Get("id_honor", true);
            IconData data = new IconData(icon, new string[] { name, "+" + rd.honor.ToString() });
            rewardList.Add(data);
        }

        //kingdom_coin
        if (rd.kingdom_coin != 0)
        {
            string icon = "Texture/Alliance/kingdom_coin";
            string name = ScriptLocalization.Get("id_kingdom_coin", true);
            IconData data = new IconData(icon, new string[] { name, "+" + rd.kingdom_coin.ToString() });
            rewardList.Add(data);
        }
        #endregion

        return new IconListComponentData(rewardList);
    }

    protected IconListComponentData AnalyzeCollectedRewards()
    {
        // Returns null when the mail has no attachment hashtable.
        Hashtable attachment = param.mail.data["attachment"] as Hashtable;
        if (attachment == null)
            return null;
        string strData = Utils.Object2Json(attachment);
        RewardData rd = JsonReader.Deserialize<RewardData>(strData);
        return AnalyzeRewards(rd);
    }

    private void Init()
    {
        // Copies from param.mail so that subclasses and handlers can use maildata, mailID and
        // isFavorite.
        mailtime = param.mail.timeAsInt;
        mailID = param.mail.mailID;
        maildata = param.mail;

        isFavorite = param.mail.isFavorite;

        UpdateIconState();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // orgParam must be a BaseReportPopup.Parameter with mail set, since Init reads param.mail
        // right away.
        param = orgParam as Parameter;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Releases the header texture before base cleanup; subclasses release their own textures.
        if (null != headerTexture)
            BuilderFactory.Instance.Release(headerTexture);

        base.OnHide(orgParam);
    }
}
