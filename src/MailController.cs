/*
 * Holds the player's mail state. There is one MailList per MailCategory, made in the constructor,
 * and mailsById holds one in-memory entry per mail id. A ClientMailStorage is made on first use.
 * Mail rows from list replies, sent-mail replies and pushes all go through StoreMails, which
 * updates or creates entries; each caller then places the ids in its lists. Reads and single
 * favorites change local state before the request is sent. Deletes, batch unfavorites and batch
 * attachment gains wait for the server's success. Every instance adds its own handlers to the push
 * and unread-count ports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

/// <summary>
/// The player's mail: one list per category (MailCategory), the mails loaded so far by id, the
/// mails kept on the device (MailStorage), and what the player does with mails (read, star,
/// delete, take attachments, write). Requests go through API; new mails come pushed ("mail") and
/// the unread counts with "Mail:getUnReadCount" ({"category": count}).
/// </summary>
public class MailController
{
    /// <summary>
    /// Mails a list holds at most.
    /// </summary>
    public const int MAIL_FULL_COUNT = 500;
    /// <summary>
    /// The attachment_status value set on mails after a successful batch gain.
    /// </summary>
    public const int ATTACHMENT_GAINED = 2;
    public const string COMPOSE_DLG = "Mail/MailComposeDlg";

    public MailAPI API { get; private set; }

    /// <summary>
    /// The mail dialog showing the lists, when open.
    /// </summary>
    public MailMainDlg mailPanel;

    /// <summary>
    /// Holds only mails that came through StoreMails; a shared report from GetSharedMail is never
    /// added. MarkMailAsRead and MailGainAttachChanged rely on this to leave such mails alone.
    /// </summary>
    public Dictionary<long, AbstractMailEntry> mailsById = new Dictionary<long, AbstractMailEntry>();

    public MailList CurrentList { get; private set; }

    private readonly Dictionary<MailCategory, MailList> _lists = new Dictionary<MailCategory, MailList>();
    private ClientMailStorage _storage;

    public MailController()
    {
        API = new MailAPI();
        // Every enum value gets a list, so GetMailListOfType finds every defined category; an int
        // cast to an undefined category throws KeyNotFoundException there.
        foreach (MailCategory category in Enum.GetValues(typeof(MailCategory)))
            _lists.Add(category, new MailList(category, this, API));
        MessageHub.inst.GetPortByAction(PortType.PUSH_MAIL).AddEvent(OnMailPush);
        MessageHub.inst.GetPortByAction(PortType.MAIL_GET_UNREAD_COUNT).AddEvent(OnUnReadCount);
    }

    /// <summary>
    /// The mails and mail partners kept on the device, opened for the player on first use.
    /// </summary>
    public IMailStorage MailStorage
    {
        get { return Storage; }
    }

    private ClientMailStorage Storage
    {
        get
        {
            // Initialize runs once, on first access through either Storage or MailStorage.
            if (_storage == null)
            {
                _storage = new ClientMailStorage();
                _storage.Initialize();
            }
            return _storage;
        }
    }

    public MailList GetMailListOfType(MailCategory category)
    {
        return _lists[category];
    }

    /// <summary>
    /// Shows the category's list in the mail dialog.
    /// </summary>
    public void SetCurrentList(MailCategory category)
    {
        CurrentList = GetMailListOfType(category);
        // When the dialog is closed, CurrentList still changes and nothing is redrawn.
        if (mailPanel != null)
            mailPanel.SetMailList(CurrentList);
    }

    public void UpdateUnReadCount()
    {
        API.GetUnReadCount();
    }

    public int FullCount()
    {
        return MAIL_FULL_COUNT;
    }

    public void ShowFullWarning()
    {
        UIManager.inst.toast.Show(Utils.XLAT("toast_mail_full"));
    }

    public void LoadMailList(MailCategory category, long lowMailId, Action callback, bool blockScene)
    {
        LoadList(GetMailListOfType(category), lowMailId, callback, blockScene);
    }

    public void LoadFavMailList(long lowMailId, Action callback, bool blockScene)
    {
        LoadList(GetMailListOfType(MailCategory.Favorite), lowMailId, callback, blockScene);
    }

    private void LoadList(MailList list, long lowMailId, Action callback, bool blockScene)
    {
        // The request asks for the list's own category, so the Favorite list pages from the
        // server's favorites.
        API.GetList((int)list.MailCategory, lowMailId, (ret, payload) =>
        {
            if (ret)
            {
                foreach (AbstractMailEntry entry in StoreMails(payload))
                {
                    // A mail goes to its own category's list; the favorites list takes the starred.
                    MailList target = list.MailCategory == MailCategory.Favorite ? list : GetMailListOfType(entry.category);
                    target.AddMailID(entry.mailID, true);
                    // Tracks the lowest id seen as the requested list's low mark, with 0 meaning
                    // none yet; the next page passes it as lowMailId. With the mark at 0, a page
                    // of ids 120, 105 and 110 sets it to 120 and then to 105.
                    if (list.LowerMailId == 0 || entry.mailID < list.LowerMailId)
                        list.LowerMailId = entry.mailID;
                }
            }
            // Runs on failure too, so the callback cannot assume new mails arrived.
            if (callback != null)
                callback();
        }, blockScene);
    }

    /// <summary>
    /// Keeps the mails of a reply: a known mail takes the new data, a new one is made for its
    /// type and kept on the device.
    /// </summary>
    private List<AbstractMailEntry> StoreMails(object payload)
    {
        List<AbstractMailEntry> entries = new List<AbstractMailEntry>();
        ArrayList rows = payload as ArrayList;
        Hashtable hash = payload as Hashtable;
        // Accepts three reply shapes: a bare list of rows, a table with a "mails" list, or one row
        // that has its own "mail_id".
        if (rows == null && hash != null)
        {
            rows = hash["mails"] as ArrayList;
            if (rows == null && hash.ContainsKey("mail_id"))
                rows = new ArrayList() { hash };
        }
        if (rows == null)
            return entries;
        ClientMailStorage storage = Storage;
        for (int i = 0; i < rows.Count; i++)
        {
            Hashtable row = rows[i] as Hashtable;
            // Rows that are not tables, or whose mail_id is missing, not a string or not a long,
            // are skipped. A mail_id held as a number rather than a string is skipped as well.
            string id = row != null ? row["mail_id"] as string : null;
            long mailId;
            if (id == null || !long.TryParse(id, out mailId))
                continue;
            AbstractMailEntry entry;
            // A known id keeps its existing object and updates it in place, so lists holding that
            // entry see the new data.
            if (mailsById.TryGetValue(mailId, out entry))
            {
                entry.ApplyData(row);
                storage.UpdateMailEntry(entry);
            }
            else
            {
                // New entries get the controller and API here, then become the one entry for that
                // id.
                entry = storage.StoreMail(row);
                entry.controller = this;
                entry.mailAPI = API;
                mailsById[mailId] = entry;
            }
            // Returned in reply order; an id given twice returns the same entry twice, the second
            // time updated from the later row.
            entries.Add(entry);
        }
        return entries;
    }

    public void MarkMailAsRead(int category, List<AbstractMailEntry> mails, bool isRead, bool sync)
    {
        ArrayList ids = new ArrayList();
        foreach (AbstractMailEntry mail in mails)
        {
            // Only the player's own mails: a shared report stays as it is.
            if (mail == null || mail.isRead == isRead || !mailsById.ContainsKey(mail.mailID))
                continue;
            mail.isRead = isRead;
            MailList list = GetMailListOfType(mail.category);
            list.UnReadCount = Math.Max(0, list.UnReadCount + (isRead ? -1 : 1));
            Storage.UpdateMailEntry(mail);
            list.UpdateMailEntry(mail);
            ids.Add(mail.mailID);
        }
        // Only marking read is sent, under the category argument rather than each mail's own;
        // marking unread changes only memory and device storage.
        if (sync && isRead && ids.Count > 0)
            API.TagRead(category, ids);
    }

    public void TagFavToMail(long mailId, bool isFavorite, int category)
    {
        AbstractMailEntry mail;
        if (!mailsById.TryGetValue(mailId, out mail))
            return;
        // Local state and storage change at once; the request has no callback, so nothing is
        // undone on failure.
        SetFavorite(mail, isFavorite);
        API.TagFavorite(category, mailId, isFavorite);
    }

    public void MarkFavToMails(List<AbstractMailEntry> mails, bool isFavorite, int category, Action callback)
    {
        ArrayList ids = new ArrayList();
        foreach (AbstractMailEntry mail in mails)
        {
            // Collects only mails whose favorite flag would change, so a call where nothing
            // changes sends no request and only runs the callback.
            if (mail != null && mail.isFavorite != isFavorite)
                ids.Add(mail.mailID);
        }
        if (ids.Count == 0)
        {
            if (callback != null)
                callback();
            return;
        }
        if (isFavorite)
        {
            // Starring sends one request per mail through TagFavToMail, which skips ids not in
            // mailsById, and the callback runs as soon as they are sent.
            foreach (long id in ids)
                TagFavToMail(id, true, category);
            if (callback != null)
                callback();
            return;
        }
        // Unstarring is one batch request; the flags change only on success, and the callback runs
        // either way.
        API.BatchUnTagFavorite(category, ids, (ret, payload) =>
        {
            if (ret)
            {
                foreach (long id in ids)
                {
                    AbstractMailEntry mail;
                    if (mailsById.TryGetValue(id, out mail))
                        SetFavorite(mail, false);
                }
            }
            if (callback != null)
                callback();
        });
    }

    private void SetFavorite(AbstractMailEntry mail, bool isFavorite)
    {
        mail.isFavorite = isFavorite;
        Storage.UpdateMailEntry(mail);
        MailList favorites = GetMailListOfType(MailCategory.Favorite);
        // The favorites list gains or loses the entry, then the mail's own list redraws its row.
        if (isFavorite)
            favorites.AddMailEntry(mail, true);
        else
            favorites.RemoveMail(mail.mailID);
        GetMailListOfType(mail.category).UpdateMailEntry(mail);
    }

    /// <summary>
    /// Deletes the mails but those whose attachments are still to be taken; the callback is told
    /// whether some were kept.
    /// </summary>
    public void DeleteMailList(int category, List<AbstractMailEntry> mails, Action<bool> callback)
    {
        ArrayList ids = new ArrayList();
        bool kept = false;
        foreach (AbstractMailEntry mail in mails)
        {
            if (mail == null)
                continue;
            // A mail with an attachment still to take is kept: of three mails where one is like
            // this, two ids are sent and the callback gets true.
            if (mail.CanReceiveAttachment())
                kept = true;
            else
                ids.Add(mail.mailID);
        }
        // With nothing to delete no request is sent, but the callback still gets the kept flag.
        if (ids.Count == 0)
        {
            if (callback != null)
                callback(kept);
            return;
        }
        API.DeleteMail(category, ids, (ret, payload) =>
        {
            if (ret)
            {
                ClientMailStorage storage = Storage;
                foreach (long id in ids)
                {
                    AbstractMailEntry mail;
                    // Ids no longer in mailsById are skipped. The rest leave their own list, the
                    // favorites list, mailsById and device storage.
                    if (!mailsById.TryGetValue(id, out mail))
                        continue;
                    GetMailListOfType(mail.category).RemoveMail(id);
                    GetMailListOfType(MailCategory.Favorite).RemoveMail(id, false);
                    mailsById.Remove(id);
                    storage.DeleteMail(id);
                }
            }
            if (callback != null)
                callback(kept);
        });
    }

    public void BatchGainAttachments(int category, List<AbstractMailEntry> mails)
    {
        ArrayList ids = new ArrayList();
        List<AbstractMailEntry> gaining = new List<AbstractMailEntry>();
        foreach (AbstractMailEntry mail in mails)
        {
            if (mail != null && mail.CanReceiveAttachment())
            {
                ids.Add(mail.mailID);
                gaining.Add(mail);
            }
        }
        if (ids.Count == 0)
            return;
        API.BatchGainAttachment(category, ids, (ret, payload) =>
        {
            if (!ret)
                return;
            // On success each collected entry gets ATTACHMENT_GAINED; on failure nothing changes.
            foreach (AbstractMailEntry mail in gaining)
                mail.attachment_status = ATTACHMENT_GAINED;
        });
    }

    /// <summary>
    /// A mail's attachments were taken: kept on the device and shown again.
    /// </summary>
    public void MailGainAttachChanged(AbstractMailEntry mail)
    {
        // Mails outside mailsById, such as a shared report, are not written to device storage or
        // to any list.
        if (!mailsById.ContainsKey(mail.mailID))
            return;
        Storage.UpdateMailEntry(mail);
        GetMailListOfType(mail.category).UpdateMailEntry(mail);
    }

    /// <summary>
    /// Opens a report another player shared in chat (0 battle, 1 scout, 2 magic).
    /// </summary>
    public void GetSharedMail(long uid, long mailId, int reportType)
    {
        API.GetSharedMail(uid, mailId, reportType, (ret, payload) =>
        {
            if (!ret)
                return;
            Hashtable row = payload as Hashtable;
            // The reply may wrap the mail under "mail" or be the row itself.
            if (row != null && row["mail"] is Hashtable)
                row = (Hashtable)row["mail"];
            if (row == null)
                return;
            // Always built as a WarMessage, whatever the reportType; the entry is shown but never
            // stored or put in mailsById.
            WarMessage mail = new WarMessage();
            mail.ApplyData(row);
            mail.controller = this;
            mail.mailAPI = API;
            mail.Display();
        });
    }

    public void ComposeMail(List<string> recipients, string subject = null, string content = null, bool isAllianceMail = false)
    {
        MailComposeDlg.Parameter param = new MailComposeDlg.Parameter();
        if (recipients != null)
            param.recipents = recipients;
        param.isAllianceMail = isAllianceMail;
        // The player's alliance id is set only for alliance mail; otherwise it is 0.
        param.allianceID = isAllianceMail ? PlayerData.inst.allianceId : 0;
        MailComposeDlg dlg = UIManager.inst.OpenDlg(COMPOSE_DLG, param, true, true, true) as MailComposeDlg;
        // Subject and content are joined with a line break when both are given, for example
        // "S\nC"; if only one is given it is used alone, and if neither is, the input keeps its
        // default.
        string text = string.IsNullOrEmpty(subject) ? content : (string.IsNullOrEmpty(content) ? subject : subject + "\n" + content);
        if (dlg != null && !string.IsNullOrEmpty(text))
            dlg.mailContentInputLabel.value = text;
    }

    /// <summary>
    /// Writes to the moderators about the player of that uid, or to that player as a moderator.
    /// </summary>
    public void SendModMail(long uid, List<string> names)
    {
        MailComposeDlg.Parameter param = new MailComposeDlg.Parameter();
        param.recipents = names;
        // The names go in as recipients and the dialog is opened in moderator mode.
        param.isModMail = true;
        UIManager.inst.OpenDlg(COMPOSE_DLG, param, true, true, true);
    }

    public void SendModMail(long allianceId, string content, Action callback)
    {
        // Sends to the alliance alone; OnSent keeps the returned mail and then runs the callback.
        API.SendModMail(null, allianceId, content, OnSent(callback));
    }

    public void SendModMails(ArrayList uids, string content, Action callback)
    {
        API.SendModMail(uids, 0, content, OnSent(callback));
    }

    /// <summary>
    /// Writes to the whole alliance.
    /// </summary>
    public void SendAllianceMail(long allianceId, List<string> recipients)
    {
        MailComposeDlg.Parameter param = new MailComposeDlg.Parameter();
        param.recipents = recipients;
        param.isAllianceMail = true;
        param.allianceID = allianceId;
        UIManager.inst.OpenDlg(COMPOSE_DLG, param, true, true, true);
    }

    public void SendAllianceMail(long allianceId, string content, Action callback)
    {
        API.SendAllianceMail(allianceId, content, OnSent(callback));
    }

    public void SendMail(ArrayList uids, string content, Action callback)
    {
        API.SendMail(uids, content, 0, 0, OnSent(callback));
    }

    public void SendMail(ArrayList uids, string content, int itemId, int itemCount, Action callback)
    {
        API.SendMail(uids, content, itemId, itemCount, OnSent(callback));
    }

    /// <summary>
    /// A sent mail comes back with the reply; it is kept and listed in its category's list (the
    /// player's messages), then the callback runs.
    /// </summary>
    private Action<bool, object> OnSent(Action callback)
    {
        // On failure nothing is stored and the callback is not run; only a success reaches the
        // callback.
        return (ret, payload) =>
        {
            if (!ret)
                return;
            foreach (AbstractMailEntry entry in StoreMails(payload))
                GetMailListOfType(entry.category).AddMailID(entry.mailID, false);
            if (callback != null)
                callback();
        };
    }

    public void ValidateRecipient(ArrayList names, Action<bool, object> callback)
    {
        API.ValidateRecipient(names, callback);
    }

    /// <summary>
    /// The names of the friends and of the players mailed before that hold the text.
    /// </summary>
    public List<string> GetMatchingContactsForSubstring(string text)
    {
        List<string> names = new List<string>();
        if (string.IsNullOrEmpty(text))
            return names;
        // Case-insensitive substring match: "ab" matches both "Crab" and "ABBY"; empty or null
        // text returns an empty list.
        string lower = text.ToLower();
        HashSet<string> known = MailStorage.InteractedUsernames();
        // Friends are added to the set of players mailed before; names met in both appear once.
        foreach (PlayerInfo friend in ContactList())
            known.Add(friend.userName);
        foreach (string name in known)
        {
            if (!string.IsNullOrEmpty(name) && name.ToLower().Contains(lower) && !names.Contains(name))
                names.Add(name);
        }
        // The result is sorted without regard to case, so "abby" and "Crab" come out in
        // alphabetical order.
        names.Sort(StringComparer.OrdinalIgnoreCase);
        return names;
    }

    /// <summary>
    /// The player's friends.
    /// </summary>
    public HashSet<PlayerInfo> ContactList()
    {
        HashSet<PlayerInfo> contacts = new HashSet<PlayerInfo>();
        foreach (long uid in DBManager.inst.DB_Contacts.friends)
        {
            // A friend whose user data is not loaded keeps a null name, which the contact search
            // skips.
            PlayerInfo info = new PlayerInfo(uid);
            UserData user = DBManager.inst.DB_User.Get(uid);
            if (user != null)
                info.userName = user.userName;
            contacts.Add(info);
        }
        return contacts;
    }

    private void OnMailPush(object orgData)
    {
        foreach (AbstractMailEntry entry in StoreMails(orgData))
        {
            // A pushed mail goes into its category's list, and into the favorites list as well
            // when it is starred.
            GetMailListOfType(entry.category).AddMailEntry(entry, false);
            if (entry.isFavorite)
                GetMailListOfType(MailCategory.Favorite).AddMailEntry(entry, true);
        }
    }

    private void OnUnReadCount(object orgData)
    {
        Hashtable counts;
        if (!DatabaseTools.CheckAndParseOrgData(orgData, out counts))
            return;
        foreach (MailCategory category in _lists.Keys)
        {
            // Counts are keyed by the category's number as a string, so {"1": 4} sets category 1's
            // unread count to 4. A missing or non-numeric value leaves that count unchanged, and a
            // value that is a number or a string both parse.
            object value = counts[((int)category).ToString()];
            int count;
            if (value != null && int.TryParse(value.ToString(), out count))
                _lists[category].UnReadCount = count;
        }
    }
}
