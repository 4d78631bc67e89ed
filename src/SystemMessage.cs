/*
 * Turns a system mail's payload into three things: an attached reward, a localized link, and, for
 * version mails, a numeric target app version. It then opens the popup that matches the mail type.
 * ApplyData fills these fields through ConfigReward and then either ConfigVersion or ConfigLink.
 * CanReceiveAttachment reads them later: the attachment stays locked while a link exists that has
 * not been clicked, and version mails also need the running app version to reach the target. Both
 * version numbers use the same dotted-string encoding, so they compare as plain doubles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;

public class SystemMessage : AbstractMailEntry
{
    /// <summary>
    /// Prefix of the stored key; the mail ID is appended so each mail keeps its own clicked flag.
    /// </summary>
    private const string LINK_MAIL_PREFS_KEY = "link_mail_prefs_key";


    /// <summary>
    /// Null when the mail data has no "attachment" table; its lists and gold entry stay null when
    /// their keys are absent.
    /// </summary>
    public Reward reward;
    /// <summary>
    /// Stays 0 unless ConfigVersion parses a version, and 0 lets any app version pass the check in
    /// CanReceiveAttachment.
    /// </summary>
    public double targetVersion;
    /// <summary>
    /// Empty means no link, which CanReceiveAttachment treats the same as a clicked link.
    /// </summary>
    public string link = string.Empty;

    public class ItemReward
    {
        public int internalID;
        public int amount;
    }

    public class ResourceReward
    {
        public string resourceName;
        public int amount;
    }

    public class GoldReward
    {
        public int amount;
    }

    public class Reward
    {
        public List<ItemReward> items;
        public List<ResourceReward> resources;
        public GoldReward goldReward;
    }

    /// <summary>
    /// Reads 0 when never set for this mail; CanReceiveAttachment counts only the value 1 as
    /// clicked.
    /// </summary>
    public int linkClicked
    {
        get { return PlayerPrefsEx.GetIntByUid(LINK_MAIL_PREFS_KEY + this.mailID, 0); }
        set { PlayerPrefsEx.SetIntByUid(LINK_MAIL_PREFS_KEY + this.mailID, value); }
    }

    public override void ApplyData(Hashtable ht)
    {
        // base.ApplyData runs first; the Config steps after it read data, HtBody and type.
        base.ApplyData(ht);

        ConfigReward();
        // Version mails get a target version and no link, so only the version gates their
        // attachment.
        if (this.type == MailType.MAIL_TYPE_SYSTEM_VERSION)
        {
            ConfigVersion();
        }
        else
        {
            ConfigLink();
        }
    }

    /// <summary>
    /// Picks the link for the current language from "link_list", falling back to "link". The chosen
    /// template gets the user name as {0} and IxnelixID as {1}.
    /// </summary>
    void ConfigLink()
    {
        // Only the first entry of "params" is used; a missing or empty list leaves link unchanged.
        ArrayList paras = HtBody["params"] as ArrayList;
        if (paras == null || paras.Count < 1)
            return;

        Hashtable ht = paras[0] as Hashtable;
        if (ht != null)
        {
            if (ht.ContainsKey("link_list"))
            {
                Hashtable strings = ht["link_list"] as Hashtable;
                string currentLanguage = I2.Loc.LocalizationManager.CurrentLanguageCode;
                if (strings != null)
                {
                    // If "link_list" is present but lacks the current language code, the plain
                    // "link" is used. If "link_list" is not a table, link stays as it was.
                    if (strings.ContainsKey(currentLanguage))
                    {
                        link = strings[currentLanguage].ToString();
                        link = string.Format(link, PlayerData.inst.userData.userName, AccountManager.Instance.IxnelixID);
                    }
                    else if (ht.ContainsKey("link"))
                    {
                        link = ht["link"].ToString();
                        link = string.Format(link, PlayerData.inst.userData.userName, AccountManager.Instance.IxnelixID);
                    }
                }
            }
            else if (ht.ContainsKey("link"))
            {
                link = ht["link"].ToString();
                link = string.Format(link, PlayerData.inst.userData.userName, AccountManager.Instance.IxnelixID);
            }
        }
    }

    void ConfigVersion()
    {
        ArrayList paras = HtBody["params"] as ArrayList;
        if (paras == null || paras.Count < 1)
            return;

        Hashtable ht = paras[0] as Hashtable;
        if(ht != null)
        {
            targetVersion = 0;
            // Each dot-separated part is weighted by 10^5 per position from the right. For
            // example, "1.2.3" gives 3 + 2×100000 + 1×10^10 = 10000200003.
            string version = ht["version"].ToString();
            string[] split = version.Split('.');
            for (int i = split.Length - 1; i >= 0; i--)
            {
                // Each part must stay below 100000 for the order of versions to match the order of
                // these numbers.
                targetVersion += (Math.Pow(10, (split.Length - i - 1) * 5) * int.Parse(split[i]));
            }
        }
    }

    void ConfigReward()
    {
        // A mail without an "attachment" table keeps reward null, and no lists or gold are
        // created.
        Hashtable attachment = data["attachment"] as Hashtable;
        if (attachment == null)
            return;

        reward = new SystemMessage.Reward();

        if (attachment.ContainsKey("resource"))
        {
            reward.resources = new List<ResourceReward>();
            Hashtable resources = attachment["resource"] as Hashtable;

            // Keys are resource names and values are amounts. An entry whose amount does not parse
            // as int is skipped without notice.
            foreach (DictionaryEntry de in resources)
            {
                try
                {
                    ResourceReward rr = new ResourceReward();
                    rr.resourceName = de.Key.ToString();
                    rr.amount = int.Parse(de.Value.ToString());
                    reward.resources.Add(rr);
                }
                catch { }
            }
        }

        if (attachment.ContainsKey("item"))
        {
            reward.items = new List<ItemReward>();
            Hashtable items = attachment["item"] as Hashtable;
            // Keys are item internal IDs and values are amounts. Both must parse as int or the
            // entry is dropped.
            foreach (DictionaryEntry de in items)
            {
                try
                {
                    ItemReward ir = new ItemReward();
                    ir.internalID = int.Parse(de.Key.ToString());
                    ir.amount = int.Parse(de.Value.ToString());
                    reward.items.Add(ir);
                }
                catch { }
            }
        }

        if (attachment.ContainsKey("gold"))
        {
            int gold = 0;

            // An unparsable gold value logs an error and still creates a GoldReward with amount 0.
            try
            {
                gold = int.Parse(attachment["gold"].ToString());
            }
            catch
            {
                D.error("Mail gold is not int num");
            }

            reward.goldReward = new GoldReward()
            {
                amount = gold
            };
        }
    }

    public override void Display()
    {
        // Only the integral-reward, alliance-recommend and anniversary/world-boss popups receive
        // this table holding data["data"]; the others get just the mail.
        Hashtable paras = new Hashtable();
        paras.Add("data", this.data["data"]);
        if (type == MailType.MAIL_TYPE_SYSTEM_INTEGRAL_REWARD)
        {
            UIManager.inst.OpenPopup("Activity/ActivityRewardsPopup", new BaseReportPopup.Parameter
            {
                hashtable = paras,
                mail = this
            });
        }
        else if (type == MailType.MAIL_TYPE_SYSTEM_VERSION)
        {
            UIManager.inst.OpenPopup("Mail/UpdateMailPopup", new BaseReportPopup.Parameter
            {
                mail = this
            });
        }
        else if (type == MailType.MAIL_TYPE_SYSTEM_RECOMMEND_ALLIANCE)
        {
            UIManager.inst.OpenPopup("Mail/AllianceRecommendMailPopup", new BaseReportPopup.Parameter
            {
                hashtable = paras,
                mail = this
            });
        }
        else if(type == MailType.MAIL_TYPE_SYSTEM_ABYSS_RESULT_NOTICE)
        {
            UIManager.inst.OpenPopup("Mail/AbyssMailPopup", new BaseReportPopup.Parameter
            {
                mail = this
            });
        }
        else if(type == MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_KINGS_START || type == MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_START || type == MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_END || type == MailType.MAIL_TYPE_WORLD_BOSS_START)
        {
            UIManager.inst.OpenPopup("Mail/AnnKingArenaOpenClosePopup", new BaseReportPopup.Parameter
            {
                hashtable = paras,
                mail = this
            });
        }
        else
        {
            UIManager.inst.OpenPopup("Mail/SystemMailPopup", new BaseReportPopup.Parameter
            {
                mail = this
            });
        }

        // Runs after the popup is opened, whichever branch was taken.
        base.Display();
    }

    public override bool CanReceiveAttachment()
    {
        // An unclicked link blocks the attachment for every mail type.
        if (String.IsNullOrEmpty(link) || linkClicked == 1)
        {
            if (type == MailType.MAIL_TYPE_SYSTEM_VERSION)
            {
                // For example, app "1.2.3" (10000200003) against target "1.3.0" (10000300000)
                // fails this check, so the method returns false.
                if (GetCurrentVersion() >= targetVersion)
                {
                    return base.CanReceiveAttachment();
                }
            }
            else
            {
                return base.CanReceiveAttachment();
            }
        }

        return false;
    }

    /// <summary>
    /// Parses NativeManager.inst.AppMajorVersion with the same weighting as ConfigVersion, so the
    /// two results compare directly.
    /// </summary>
    public double GetCurrentVersion()
    {
        double currentVersion = 0;
        string appVersion = NativeManager.inst.AppMajorVersion;
        string[] split = appVersion.Split('.');
        for (int i = split.Length - 1; i >= 0; i--)
        {
            currentVersion += (Math.Pow(10, (split.Length - i - 1) * 5) * int.Parse(split[i]));
        }

        return currentVersion;
    }
}
