/*
 * Draws one row of the mail list. SetMailEntry looks up the controller's own entry by the given
 * mail's id and refills every widget through OnMailUpdated. The row's selection state lives in
 * data.isSelected, which is shared through MailRenderData. The Selected property keeps that flag
 * and the select sprite in step, so data must be set before Show or Selected is used. Clicks open
 * the mail by type, toggle favourite or selection, and report selection changes through
 * EditorClick.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class MailListRender : MonoBehaviour
{
    public UILabel mailTitle;
    public UILabel contentLable;
    public UILabel mailTime;
    public GameObject giftIcon;
    public GameObject favStar;
    public GameObject favClickArea;
    public GameObject unReadGameOjbect;
    public UISprite select;
    public UITexture iconTexture;

    public MailRenderData data; 
    public AbstractMailEntry mail{
        get;
        protected set;
    }

    const int messageDisplayCount = 45;
    const string ICON_PATH = "Texture/Hero/Portrait_Icon_{0}";
    const string OTEHR_ICON_PATH = "Texture/Mail/icon_mail_{0}";

    public MailController controller;
    public MailMainDlg parentView;
    public System.Action<MailRenderData> EditorClick;

    public bool visible
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    public bool Selected
    {
        get
        {
            return data.isSelected;
        }
        set
        {
            data.isSelected = value;
            select.gameObject.SetActive(value);
        }
    }

    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
        // Applies the stored selection again after reactivation so the highlight matches data.
        Selected = data.isSelected;
    }

    public void Hide()
    {
        favStar.gameObject.SetActive(false);
        select.gameObject.SetActive(false);
        NGUITools.SetActive(gameObject,false);
        // Hands the icon texture back to BuilderFactory; ConfigIcon requests it again on the next
        // refresh.
        BuilderFactory.Instance.Release(iconTexture);
    }

    public void OnClickToRead()
    {
        // Mail types in the list below are opened as SystemMessage and MAIL_TYPE_NORMAL as
        // PlayerMessage. Every other type falls to the default branch and is treated as
        // WarMessage, so a new system type must be added to this list.
        switch (mail.type)
        {
            case MailType.MAIL_TYPE_NORMAL:
                (mail as PlayerMessage).Display();
                break;
            case MailType.MAIL_TYPE_SYSTEM_RECOMMEND_ALLIANCE:
            case MailType.MAIL_TYPE_SYSTEM_USER_SENT_ATTACHMENT:
            case MailType.MAIL_TYPE_SYSTEM_DUNGEON_RANKING_REWARD:
			case MailType.MAIL_TYPE_SYSTEM_DK_ARENA_RANKING_REWARD:
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_END:
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_WORSHIPPED_REWARD:
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_KINGS_REWARD:
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_START:
            case MailType.MAIL_TYPE_SYSTEM_ABYSS_RESULT_NOTICE:
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_KINGS_START:
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_COUNTDOWN_REWARD:
            case MailType.MAIL_TYPE_WORLD_BOSS_START:
            case MailType.MAIL_TYPE_WORLD_BOSS_END:
            case MailType.MAIL_TYPE_WORLD_BOSS_KILLED:
            case MailType.MAIL_TYPE_WORLD_BOSS_KILL_REWARD:
            case MailType.MAIL_TYPE_SYSTEM_WONDER_DISMISS:
            case MailType.MAIL_TYPE_REBATE_BY_RECHARGE:
            case MailType.MAIL_TYPE_LOSE_REWARDS:
            case MailType.MAIL_TYPE_SYSTEM_SIMPLE_PAYMENT_RETURN_REWARD:
            case MailType.MAIL_TYPE_SYSTEM_NOTICE:
			case MailType.MAIL_TYPE_SYSTEM_INTEGRAL_REWARD:
            case MailType.MAIL_TYPE_SYSTEM_VERSION:
			case MailType.MAIL_TYPE_SYSTEM_NOTICE_MULTI_LANG:
                (mail as SystemMessage).Display();
                break;
            default:
                (mail as WarMessage).Display();
                break;
        }
    }

    /// <summary>
    /// 邮箱右上角勾勾点击事件
    /// </summary>
    public void OnSelectChange()
    {
        Selected = !Selected;
        if (EditorClick != null)
        {
            EditorClick(data);
        }
    }

    public void OnStarClick()
    {
        // The flag is flipped locally and the star updated at once. The controller gets the mail
        // id, the new flag and the category as an int.
        mail.isFavorite = !mail.isFavorite;
        favStar.SetActive(mail.isFavorite);
        controller.TagFavToMail(mail.mailID,mail.isFavorite,(int)mail.category);
    }

    /// <summary>
    /// 刷新列表为选取不是编辑模式用
    /// </summary>
    public void Refresh()
    {
        OnMailUpdated();        
    }

    protected void OnMailUpdated()
    {
        ConfigTitle();
        ConfitContent();
        ConfigReadIcon();
        ConfigFavIcon();
        ConfigTime();
        ConfigIcon();
        ConfigGift();
        ConfigBackGrondImage();

        // Refresh can run before data is assigned, so selection is only restored when data exists.
        if (data != null)
        {
            Selected = data.isSelected;
        }
    }

    void ConfigTitle()
    {
        mailTitle.text = mail.GetTitleString();
    }
    void ConfitContent()
    {
        string content = mail.GetBodyString();
        //为了其他的文字能扣取出来，暂时这么写;
        if (!System.Text.RegularExpressions.Regex.IsMatch(content, @"\[\b\w{3}\b]"))
        {
            content = Utils.RemoveBBCode(content);          
        }
        contentLable.text = content;
        EmojiManager.Instance.ProcessEmojiLabel(contentLable);
    }

    void ConfigReadIcon()
    {
        //未读红点
        unReadGameOjbect.SetActive(!mail.isRead);
    }
    void ConfigFavIcon()
    {
        // System mails never show the star or its click area, whatever their favourite flag is.
        favStar.SetActive(mail.isFavorite&&!(mail.category==MailCategory.System));
        favClickArea.SetActive(!(mail.category==MailCategory.System));
    }
    void ConfigIcon()
    {
        CustomIconLoader.Instance.requestCustomIcon(iconTexture, mail.GetPotraitPath(), mail.GetCoustomIcon(), false);
    }

    void ConfigGift()
    {
        // The gift icon appears only when attachment_status is exactly 1.
        giftIcon.SetActive(mail.attachment_status == 1);
    }
    void ConfigTime()
    {
        mailTime.text = Utils.FormatTimeForMail(mail.timeAsInt);
    }

    void ConfigBackGrondImage()
    {
        
    }

    public void SetMailEntry(AbstractMailEntry inMail)
    {
        // Reads the entry from controller.mailsById by id and throws if that id is not there. The
        // row then shows the controller's copy, not the passed instance.
        this.mail = this.controller.mailsById[inMail.mailID];
        OnMailUpdated();
    }

    /// <summary>
    /// Does the same thing as OnSelectChange: it flips selection and passes the shared data to
    /// EditorClick.
    /// </summary>
    public void OnEditorClick()
    {
        Selected = !Selected;
        if(EditorClick!=null)
        {
            EditorClick(data);
        }
    }
}
/// <summary>
/// Per-row state handed to EditorClick. isSelected is the store behind MailListRender.Selected.
/// </summary>
public class MailRenderData
{
    public AbstractMailEntry mail;
    public int wrapIndex;
    public int realIndex;
    public bool isSelected;
}
