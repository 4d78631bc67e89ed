/*
 * Holds one mail as the server's hashtable and parses its string-valued fields into typed state.
 * ApplyData stores the table as `data`, with `body` read from and written to `data["data"]`; the
 * title, body text, attachment and language checks read other keys of the same table. Setters for
 * read, favorite and attachment status raise `mailUpdated` so views can refresh, and attachment
 * changes are also reported to the controller. Title and body text come from a localization key
 * plus parameters, or from a per-language table for system notices.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class AbstractMailEntry
{
    /// <summary>
    /// `_mailID` starts at the long default of 0, which equals this value until ApplyData reads a
    /// "mail_id".
    /// </summary>
    public const long InvalidMailID = 0;

    /// <summary>
    /// Invoked at the end of ApplyData, on every attachment_status set, and from isRead or
    /// isFavorite only when the value actually changes.
    /// </summary>
    public Action mailUpdated = null;

    /// <summary>
    /// Stay -1 until ApplyData finds "from_uid" or "uid", so -1 means the server never sent that
    /// id.
    /// </summary>
    protected long _fromUID = -1;
    protected long _toUID = -1;

    /// <summary>
    /// Both accessors index `data`, so ApplyData must have stored a table first; otherwise the
    /// access throws on null.
    /// </summary>
    public Hashtable body
    {
        get { return this.data["data"] as Hashtable; }
        set { this.data["data"] = value; }
    }

    public Hashtable data { get; protected set; }

    public MailAPI mailAPI ;

    public MailController controller;

    /// <summary>
    /// Null input is ignored and the old state is kept. Numeric and flag fields are overwritten
    /// only when their key holds a string, so a missing key or a non-string value leaves the
    /// previous value. `data`, isShared, subject, sender, recipient and body are reassigned on
    /// every call, and subject or sender become null when absent. A string that is not a number
    /// makes Parse throw partway through, leaving some fields already updated.
    /// </summary>
    public virtual void ApplyData(Hashtable ht)
    {
        if (ht == null)
        {
            return;
        }

        // The table is stored by reference, so later writes through `body` or attachment_status
        // change the caller's hashtable too.
        this.data = ht;

        string tempMailIDString = ht["mail_id"] as string;
        if (tempMailIDString != null)
        {
            this._mailID = long.Parse(tempMailIDString);
        }

        string tempStatus = ht["status"] as string;
        if (tempStatus != null)
        {
            // The numeric code is cast straight to the enum, so a value with no named member is
            // kept as a plain number.
            this._status = (MailStatus)int.Parse(tempStatus);
        }

        string tempAttachStatus = ht["attachment_status"] as string;
        if (tempAttachStatus != null)
        {
            this._attachment_status = int.Parse(tempAttachStatus);
        }

        string tempctime = ht["ctime"] as string;
        if (tempctime != null)
        {
            this._time = long.Parse(tempctime);
        }

        string tempFromUID = ht["from_uid"] as string;
        if (tempFromUID != null)
        {
            this._fromUID = long.Parse(tempFromUID);
        }

        string tempUID = ht["uid"] as string;
        if (tempUID != null)
        {
            this._toUID = long.Parse(tempUID);
        }

        // Computed from whatever `_toUID` holds now; if "uid" was never sent it is still -1, so
        // the mail counts as shared.
        this._isShared = this._toUID != PlayerData.inst.uid;

        // "status" is read a second time as the read flag: "0" means unread and any other string
        // means read. For example, "2" gives `_status` (MailStatus)2 and isRead true.
        string tempReadStatusString = ht["status"] as string;
        if (tempReadStatusString != null)
        {
            this._isRead = tempReadStatusString == "0" ? false : true;
        }

        string tempIsFav = ht["favorite"] as string;
        if (tempIsFav != null)
        {
            this._isFav = tempIsFav == "0" ? false : true;
        }

        this._subject = ht["subject"] as string;

        this._sender = ht["from_uname"] as string;

        string temptoUserName = ht["to_username"] as string;
        // A missing or empty "to_username" falls back to the player's own name.
        this._recipient = string.IsNullOrEmpty(temptoUserName) ? PlayerData.inst.userData.userName : temptoUserName;
        

        string temptype = ht["type"] as string;
        if (temptype != null)
        {
            this.type = (MailType)int.Parse(temptype);
        }

        string tempcategory = ht["category"] as string;
        if (tempcategory != null)
        {
            this._category = (MailCategory)int.Parse(tempcategory);
        }

        string tempportrait = ht["from_portrait"] as string;
        if (tempportrait != null)
        {
            _from_portrait = tempportrait;
        }

        string tempFromIcon = ht["from_icon"] as string;
        if (tempFromIcon != null)
        {
            _from_icon = tempFromIcon;
        }

        // Because `data` is `ht`, this writes `ht["data"]` back onto itself; a value there that is
        // not a Hashtable is replaced with null.
        this.body = ht["data"] as Hashtable;

        // Raised once after every field is parsed, so listeners see a consistent state.
        if (mailUpdated != null)
        {
            mailUpdated();
        }
    }

    protected MailStatus _status;

    public MailStatus status
    {
        get { return this._status; }
        set { this._status = value; }
    }

    public MailCategory category
    {
        get
        {
            return _category;
        }
    }

    public string from_portrait
    {
        get
        {
            return _from_portrait;
        }
    }

    public string from_icon
    {
        get
        {
            return _from_icon;
        }
    }
    /// <summary>
    /// The setter always notifies, even when the value is unchanged. It writes the new value into
    /// `data` as an int rather than the server's string. CanReceiveAttachment treats only status 1
    /// as receivable.
    /// </summary>
    public int attachment_status
    {
        get
        {
            return _attachment_status;
        }
        set
        {
            _attachment_status = value;
            // Requires `data` to be set; the value is mirrored there so `data` stays in step with
            // the field.
            this.data["attachment_status"] = _attachment_status;
            if (this.mailUpdated != null)
            {
                this.mailUpdated();
            }

            if (this.controller != null)
            {
                this.controller.MailGainAttachChanged(this);
            }
        }
    }

    public MailType type { get; set; }

    /// <summary>
    /// True once `data["data"]` holds a Hashtable; false before ApplyData would throw instead,
    /// since `body` reads `data`.
    /// </summary>
    public bool bodyLoaded
    {
        get
        {
            return body != null;
        }
    }

    private bool _isFav;

    public bool isFavorite
    {
        get { return this._isFav; }
        set
        {
            if (this._isFav != value)
            {
                this._isFav = value;
                if (this.mailUpdated != null)
                {
                    this.mailUpdated();
                }
            }
        }
    }

    private bool _isRead;

    public bool isRead
    {
        get { return this._isRead; }
        set
        {
            if (this._isRead != value)
            {
                this._isRead = value;
                if (this.mailUpdated != null)
                {
                    this.mailUpdated();
                }
            }
        }
    }

    private bool _isShared;
    /// <summary>
    /// A value set here lasts only until the next ApplyData recomputes it from the recipient uid.
    /// </summary>
    public bool isShared
    {
        get { return this._isShared; }
        set { this._isShared = value; }
    }

    protected string _subject;
    public string subject
    {
        get { return this._subject; }
        set { this._subject = value; }
    }
    /// <summary>
    /// Returns the text before the first colon, so "Report:Battle" shows as "Report"; a subject
    /// with no colon is returned whole. A null subject throws.
    /// </summary>
    public string displaySubject
    {
        get
        {
            if (this.subject.Contains(":"))
            {
                return this.subject.Substring(0, this.subject.IndexOf(":"));
            }
            return this.subject;
        }
    }

    protected long _mailID;

    public long mailID
    {
        get { return this._mailID; }
        set { this._mailID = value; }
    }

    protected long _time;

    /// <summary>
    /// Zero-pads each part to two digits in the form year/month/day, two spaces, then
    /// hour:minute:second, so month 3 prints as "03". The year prints in full because it already
    /// has more than two digits.
    /// </summary>
    public string time
    {
        get
        {
            DateTime date = Utils.ServerTime2DateTime(_time);
            return string.Format("{0}/{1}/{2}  {3}:{4}:{5}",
                date.Year.ToString("00"),
                date.Month.ToString("00"),
                date.Day.ToString("00"),
                date.Hour.ToString("00"),
                date.Minute.ToString("00"),
                date.Second.ToString("00"));
        }
    }

    /// <summary>
    /// Gives the raw "ctime" value as parsed, with no conversion.
    /// </summary>
    public long timeAsInt
    {
        get { return this._time; }
        set { this._time = value; }
    }

    protected MailCategory _category;

    protected string _sender = null;
    public string sender
    {
        get { return this._sender; }
        set { this._sender = value; }
    }

    public long fromUID
    {
        get { return this._fromUID; }
        set { this._fromUID = value; }
    }

    public long toUID
    {
        get { return this._toUID; }
        set { this._toUID = value; }
    }

    protected string _recipient = null;
    public string recipient
    {
        get { return this._recipient; }
        set { this._recipient = value; }
    }

    protected ArrayList _recipients = null;
    public ArrayList recipients
    {
        get { return this._recipients; }
        set { this._recipients = value; }
    }

    /// <summary>
    /// Only unread mail triggers anything: the controller is asked to mark a one-element list as
    /// read, with the category passed as its int value. `controller` must be set in that case.
    /// </summary>
    public virtual void Display()
    {
        if (!this.isRead)
        {
            this.controller.MarkMailAsRead((int)category, new System.Collections.Generic.List<AbstractMailEntry>(){this}, true, true);
        }
    }

    /// <summary>
    /// Both return null when the key is missing or is not a table; callers check for that before
    /// using them, except the multi-language paths.
    /// </summary>
    public Hashtable HtTitle
    {
        get
        {
            return data["title"] as Hashtable;
        }
    }

    public Hashtable HtBody
    {
        get
        {
            return data["body"] as Hashtable;
        }
    }


    protected string _from_portrait;
    protected string _from_icon;
    protected int _attachment_status;

    /// <summary>
    /// Multi-language notices take the title straight from a per-language table. Every other type
    /// localizes the "key" with its params and then inserts the prefix from GetTitlePrefix. A mail
    /// with no "title" table yields an empty string.
    /// </summary>
    public string GetTitleString()
    {

        if(type == MailType.MAIL_TYPE_SYSTEM_NOTICE_MULTI_LANG)
        {
            string currentLanCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
            // This path assumes the title table exists and has at least one param; otherwise it
            // throws. It tries the current language code first, then "en", and returns empty if
            // neither is present.
            ArrayList titleParams = HtTitle["params"] as ArrayList;
            Hashtable oneLangInfo = titleParams[0] as Hashtable;
            if(oneLangInfo != null)
            {
                Hashtable oneLangMessage = oneLangInfo["body"] as Hashtable;
                if(oneLangMessage.ContainsKey(currentLanCode))
                {
                    return oneLangMessage[currentLanCode].ToString();
                }
                else if(oneLangMessage.ContainsKey("en"))
                {
                    return oneLangMessage["en"].ToString();
                }
            }
            return string.Empty;
        }

        if (HtTitle != null)
        {
            ArrayList titleParams = HtTitle["params"] as ArrayList;
            string titleKey = string.Empty;
            if (HtTitle != null && HtTitle.ContainsKey("key") && HtTitle["key"] != null)
                titleKey = HtTitle["key"].ToString();

            Dictionary<string, string> titleDic = new Dictionary<string, string>();

            if (titleParams != null)
            {
                // A null param is skipped but the index still advances, so the placeholder names
                // follow positions: params [a, null, c] give keys "0" and "2".
                for(int i = 0; i < titleParams.Count; i  ++)
                {
                    if (titleParams[i] != null)
                    {
                        titleDic.Add(i.ToString(), I2.Loc.ScriptLocalization.Get(titleParams[i].ToString(), true));
                    }
                }
            }
            // Each param was itself localized before substitution, so a param may be a
            // localization key or literal text.
            string titleContent = I2.Loc.ScriptLocalization.GetWithPara(titleKey, titleDic, true);
            int startIndex = 0;
            // A leading bracketed tag keeps its place at the front and the prefix goes right after
            // it: "[Alert]Attack" with prefix P becomes "[Alert]PAttack". With "[" but no "]",
            // IndexOf gives -1, so startIndex becomes 0 and the prefix goes at the very start.
            if (titleContent.StartsWith("["))
            {
                startIndex = titleContent.IndexOf("]") + 1;
            }
            titleContent = titleContent.Insert(startIndex, GetTitlePrefix());
            return titleContent;
        }
        else
            return string.Empty;
    }


    /// <summary>
    /// The flag is compared as lowercased text, so both a boolean true (which prints "True") and
    /// the string "true" count.
    /// </summary>
    public bool IsInAbyss()
    {
        var miscInfo = data["data"] as Hashtable;
        if(miscInfo != null && miscInfo.ContainsKey("is_in_abyss"))
        {
            string inAbyssString = miscInfo["is_in_abyss"].ToString();
            if(inAbyssString.ToLower() == "true")
            {
                return true;
            }
        }
        return false;
    }

    public string GetTitlePrefix()
    {
        if(IsInAbyss())
        {
            return Utils.XLAT("mail_title_fire_kingdom_victory");
        }
        return string.Empty;
    }

    /// <summary>
    /// Chooses one of three sources by mail type: a per-language string for version and
    /// multi-language notices, raw "content" for user-sent attachment mail, or a localized key with
    /// params for everything else. With no "body" table it logs an error and returns empty.
    /// </summary>
    public virtual string GetBodyString()
    {
        if(HtBody == null)
        {
            D.error("mail body is empty.");
            return string.Empty;
        }
        if(type == MailType.MAIL_TYPE_SYSTEM_VERSION || type == MailType.MAIL_TYPE_SYSTEM_NOTICE_MULTI_LANG)
        {
            string currentLanCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
            ArrayList bodyParams = HtBody["params"] as ArrayList;
            // Like the title path, this throws when "params" is missing or empty.
            Hashtable oneLangInfo = bodyParams[0] as Hashtable;
            string specification = string.Empty;
            if (oneLangInfo != null)
            {
                Hashtable oneLangMessage = oneLangInfo["body"] as Hashtable;
                if (oneLangMessage.ContainsKey(currentLanCode))
                {
                    specification = oneLangMessage[currentLanCode].ToString();
                }
                else if(oneLangMessage.ContainsKey("en"))
                {
                    specification = oneLangMessage["en"].ToString();
                }
            }
            // The chosen string is used as a localization key in turn; when no language matched,
            // an empty key is looked up.
            return I2.Loc.ScriptLocalization.Get(specification,true);
        }
        if (type == MailType.MAIL_TYPE_SYSTEM_USER_SENT_ATTACHMENT)
        {
            string bodyContent = string.Empty;
            if(HtBody.ContainsKey("content"))
            {
                bodyContent = HtBody["content"].ToString();
            }
            return bodyContent;
        }
        // From here on the body is known to be non-null, so the later null check on HtBody always
        // passes. Params are handled as in GetTitleString, with null entries skipped but still
        // counted.
        ArrayList bodyParams2 = HtBody["params"] as ArrayList;

        string bodyKey = string.Empty;
        if (HtBody != null && HtBody.ContainsKey("key") && HtBody["key"] != null)
            bodyKey = HtBody["key"].ToString();
        
        Dictionary<string, string> party2Dic = new Dictionary<string, string>();
        if (bodyParams2 != null)
        {
            for (int i = 0; i < bodyParams2.Count; i++)
            {
                if (bodyParams2[i] != null)
                {
                    party2Dic.Add(i.ToString(), I2.Loc.ScriptLocalization.Get(bodyParams2[i].ToString(), true));
                }
            }
        }
        string bodyContent2 = I2.Loc.ScriptLocalization.GetWithPara(bodyKey, party2Dic, true);
        return bodyContent2;
    }

    /// <summary>
    /// Moderator-category mail shows a generic icon to players who are not moderators. Normal mail
    /// uses the sender's portrait number. Any other type picks an icon by its numeric type value:
    /// type 5 gives "Texture/Mail/icon_mail_5".
    /// </summary>
    public string GetPotraitPath()
    {
        if(category == MailCategory.Mod && !PlayerData.inst.moderatorInfo.IsModerator)
        {
            return "Texture/Mail/icon_mail_mod";
        }

        if(type == MailType.MAIL_TYPE_NORMAL)
        {
            return "Texture/Hero/Portrait_Icon/player_portrait_icon_" + from_portrait;
        }
        else
        {
            return "Texture/Mail/icon_mail_" + (int)type;
        }
    }
    /// <summary>
    /// Only normal mail carries the sender's custom icon; other types return null so the default
    /// portrait path is used.
    /// </summary>
    public string GetCoustomIcon()
    {
        if (type == MailType.MAIL_TYPE_NORMAL)
        {
            return from_icon;
        }
        else
        {
            return null;
        }
    }

    public string GetBackGroundPath()
    {
        // Used for every mail type alike, so a mail without "from_portrait" gets a path ending in
        // nothing.
        return "Texture/Mail/icon_background_" + from_portrait;
    }


    public override string ToString()
    {
        return String.Format("[AbstractMailView status={0}, recipient={1}, sender={2}, subject={3}, mailID={4}, isRead={5}, isFav={6}, data={7}, type={8}]", this.status, this.recipient, this.sender, this.subject, this.mailID, this.isRead, this._isFav, Utils.Object2Json(this.data), this.type.ToString());
    }
    public int AttachmentExpirationTime
    {
        get
        {
            // Throws if "attachment_expiration_time" is missing or is not an integer.
            return int.Parse(data["attachment_expiration_time"].ToString());
        }
    }
    public int AttachmentExpirationLeftTime
    {
        get
        {
            // Positive while the attachment has not expired, measured against the current server
            // timestamp.
            return AttachmentExpirationTime - NetServerTime.inst.ServerTimestamp;
        }
    }

    public virtual bool CanReceiveAttachment()
    {
        var mailAttach = this.data["attachment"] as Hashtable;
        // The && order matters: the expiration key is parsed only after a non-empty attachment
        // table is found, so mail without attachments never reaches the parse that would throw.
        return mailAttach != null && mailAttach.Count > 0 && AttachmentExpirationLeftTime > 0 && attachment_status == 1;
    }

    /// <summary>
    /// True unless the body has an "only_for_lang" entry that differs from the current language
    /// code, so mail with no such entry matches every language.
    /// </summary>
    public bool LanguageMatch()
    {
        bool bResult = true;
        var mailBody = this.data["body"] as Hashtable;
        if (mailBody != null && mailBody.ContainsKey("only_for_lang"))
        {
            string language = I2.Loc.LocalizationManager.CurrentLanguageCode;
            bResult = mailBody["only_for_lang"].ToString() == language;
        }
        
        return bResult;
    }


}
