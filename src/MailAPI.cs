/*
 * Builds one Hashtable per mail operation and sends it through the MessageHub port for that
 * action. The class holds no state, so every method is a single request that stands alone. Batch
 * calls share MailIds, which puts the category and an ArrayList of ids under "category" and
 * "mail_ids". Callbacks get the success flag and the reply payload. TagRead and TagFavorite pass
 * no callback and don't block the screen, so their callers change local state themselves.
 */
using System;
using System.Collections;

/// <summary>
/// The mail requests to the server. Mails come as rows of strings ("mail_id", "category", "type",
/// "status", ...; see AbstractMailEntry.ApplyData), a list of them under "mails" or as the
/// payload itself.
/// </summary>
public class MailAPI
{
    /// <summary>
    /// Mails asked for at a time.
    /// </summary>
    public const int PAGE_COUNT = 20;

    /// <summary>
    /// The newest mails of a category older than lowMailId (0 for the newest).
    /// </summary>
    public void GetList(int category, long lowMailId, Action<bool, object> callback, bool blockScreen)
    {
        // Paging: lowMailId 0 asks for the newest 20 of the category, and passing the lowest id
        // already held asks for the 20 below it.
        Hashtable postData = new Hashtable();
        postData["category"] = category;
        postData["mail_id"] = lowMailId;
        // Always PAGE_COUNT; callers cannot ask for another page size.
        postData["count"] = PAGE_COUNT;
        MessageHub.inst.GetPortByAction(PortType.MAIL_GET_LIST).SendRequest(postData, callback, blockScreen);
    }

    public void GetUnReadCount()
    {
        // No callback is given; the reply reaches the listeners registered on this port, such as
        // MailController's unread-count handler.
        MessageHub.inst.GetPortByAction(PortType.MAIL_GET_UNREAD_COUNT).SendLoader(null, null, true, false);
    }

    public void GetSharedMail(long uid, long mailId, int reportType, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["uid"] = uid;
        postData["mail_id"] = mailId;
        postData["type"] = reportType;
        MessageHub.inst.GetPortByAction(PortType.MAIL_GET_SHARED_MAIL).SendRequest(postData, callback, true);
    }

    public void TagRead(int category, ArrayList mailIds)
    {
        // Only the ids are sent, with no callback, so the caller must already have marked the
        // mails read locally.
        MessageHub.inst.GetPortByAction(PortType.MAIL_TAG_READ).SendRequest(MailIds(category, mailIds), null, false);
    }

    public void TagFavorite(int category, long mailId, bool favorite)
    {
        Hashtable postData = new Hashtable();
        postData["category"] = category;
        postData["mail_id"] = mailId;
        // The flag goes to the server as the integer 1 or 0, not as a boolean.
        postData["favorite"] = favorite ? 1 : 0;
        MessageHub.inst.GetPortByAction(PortType.MIAL_TAG_FAVORITE).SendRequest(postData, null, false);
    }

    public void BatchUnTagFavorite(int category, ArrayList mailIds, Action<bool, object> callback)
    {
        MessageHub.inst.GetPortByAction(PortType.MAIL_BATCH_UNTAG_FAVORITE).SendRequest(MailIds(category, mailIds), callback, true);
    }

    public void DeleteMail(int category, ArrayList mailIds, Action<bool, object> callback)
    {
        // Only the category and ids are sent; which mails may be deleted is left to the caller.
        MessageHub.inst.GetPortByAction(PortType.MAIL_DELETE_MAIL).SendRequest(MailIds(category, mailIds), callback, true);
    }

    public void GainAttachment(int category, long mailId, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["category"] = category;
        postData["mail_id"] = mailId;
        MessageHub.inst.GetPortByAction(PortType.MAIL_GAIN_ATTACHMENT).SendRequest(postData, callback, true);
    }

    public void BatchGainAttachment(int category, ArrayList mailIds, Action<bool, object> callback)
    {
        MessageHub.inst.GetPortByAction(PortType.MAIL_BATCH_GAIN_ATTACHMENT).SendRequest(MailIds(category, mailIds), callback, true);
    }

    /// <summary>
    /// The reply maps each name to its player's uid ("0" for no such player).
    /// </summary>
    public void ValidateRecipient(ArrayList names, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["names"] = names;
        MessageHub.inst.GetPortByAction(PortType.MAIL_VALIDATE_RECIPENT).SendRequest(postData, callback, true);
    }

    public void SendMail(ArrayList uids, string content, int itemId, int itemCount, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["to_uids"] = uids;
        postData["content"] = content;
        // The item fields are sent only for a positive itemId, so itemId 0 with itemCount 5 sends
        // neither field.
        if (itemId > 0)
        {
            postData["item_id"] = itemId;
            postData["item_count"] = itemCount;
        }
        MessageHub.inst.GetPortByAction(PortType.MAIL_SEND_MAIL).SendRequest(postData, callback, true);
    }

    public void SendAllianceMail(long allianceId, string content, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceId;
        postData["content"] = content;
        MessageHub.inst.GetPortByAction(PortType.MAIL_SEND_ALLIANCE_MAIL).SendRequest(postData, callback, true);
    }

    /// <summary>
    /// A mail between a player and the moderators: to players by uid, or to an alliance.
    /// </summary>
    public void SendModMail(ArrayList uids, long allianceId, string content, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        // Either target, both or neither may be sent: null uids with allianceId 0 sends only
        // "content".
        if (uids != null)
            postData["to_uids"] = uids;
        if (allianceId != 0)
            postData["alliance_id"] = allianceId;
        postData["content"] = content;
        MessageHub.inst.GetPortByAction(PortType.MAIL_SEND_MODS).SendRequest(postData, callback, true);
    }

    /// <summary>
    /// The caller's ArrayList goes into the request as it is, with no copy made here.
    /// </summary>
    private static Hashtable MailIds(int category, ArrayList mailIds)
    {
        Hashtable postData = new Hashtable();
        postData["category"] = category;
        postData["mail_ids"] = mailIds;
        return postData;
    }
}
