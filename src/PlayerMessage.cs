/*
 * Mail holding a conversation: the body's "params" list carries one table per message, which is
 * parsed on demand into PlayerMessageEntry objects and cached. ApplyData clears that cache so new
 * server data is parsed again. AddMessageEntries appends locally sent messages and notifies
 * listeners. Display opens the history dialog and then lets the base class mark the mail read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerMessage : AbstractMailEntry
{

    /// <summary>
    /// Null means not yet parsed. An empty list that exists is returned as is, without parsing.
    /// </summary>
    List<PlayerMessageEntry> playerMessageEntries;

    public string content
    {
        get
        {
            if (body == null)
            {
                return "Loading...";
            }
            return body["text"] as string;
        }
        set
        {
            if (!body.ContainsKey("text"))
            {
                body.Add("text", string.Empty);
            }
            body["text"] = value;
            if (this.mailUpdated != null)
            {
                this.mailUpdated();
            }
        }
    }

    public override void ApplyData(Hashtable ht)
    {
        // Dropped before the base raises mailUpdated, so its listeners parse the new params.
        if (playerMessageEntries != null)
        {
            playerMessageEntries.Clear();
            playerMessageEntries = null;
        }
        base.ApplyData(ht);
    }

    public List<PlayerMessageEntry> GetPlayerMessageEntries()
    {
        // The list is built from params once and cached until the next ApplyData, so entries added
        // through AddMessageEntries are kept.
        if (playerMessageEntries != null)
        {
            return playerMessageEntries;
        }
        playerMessageEntries = new List<PlayerMessageEntry>();

        ArrayList bodyParams = HtBody["params"] as ArrayList;

        // Assumes "params" is present. Each table needs "t", "c" and "u"; "g" (sent to all) and
        // "b" (blocked) are optional, and bool.Parse accepts either case, such as "True" or
        // "false".
        for (int i = 0; i < bodyParams.Count; i++)
        {
            Hashtable table = bodyParams[i] as Hashtable;
            PlayerMessageEntry chatData = new PlayerMessageEntry();
            chatData.time = int.Parse(table["t"].ToString());
            chatData.sendToAll = table.ContainsKey("g") && bool.Parse(table["g"].ToString());
            chatData.content = table["c"].ToString();
            chatData.fromUID = long.Parse(table["u"].ToString());
            // Messages from other players all take this mail's sender portrait and icon, so in a
            // thread only you and the mail's sender are told apart.
            chatData.fromPortrait = chatData.fromUID == PlayerData.inst.uid ? PlayerData.inst.userData.portrait.ToString() : from_portrait;
            chatData.fromIcon = chatData.fromUID == PlayerData.inst.uid ? PlayerData.inst.userData.Icon : from_icon;
            chatData.blocked = table.ContainsKey("b") && bool.Parse(table["b"].ToString());
            playerMessageEntries.Add(chatData);
        }
        return playerMessageEntries;
    }



    public void GetPreMessage()
    {
    }

    /// <summary>
    /// If the list was never parsed, this starts an empty one, so later calls to
    /// GetPlayerMessageEntries return only the added entries and not the server params.
    /// </summary>
    public void AddMessageEntries(PlayerMessageEntry entry)
    {
        if (playerMessageEntries == null)
        {
            playerMessageEntries = new List<PlayerMessageEntry>();
        }
        playerMessageEntries.Add(entry);
        if (this.mailUpdated != null)
        {
            this.mailUpdated();
        }
    }
    public override string GetBodyString()
    {
        // Shows the last message of the thread. An empty thread throws.
        return GetPlayerMessageEntries()[GetPlayerMessageEntries().Count - 1].Content;
    }

    public override string ToString()
    {
        return base.ToString() + "content=" + content;
    }

    public override void Display()
    {

        // The dialog opens before base.Display marks the mail read, and focuses on this mail
        // within the category.
        UI.UIManager.inst.OpenDlg("Mail/MailHistroryDlg", new MailHistrotyDlg.Parameter() { mail = this, focusMailID = this.mailID , mailCategory = this.category}, true, true, true);
        base.Display();
    }

}

    /// <summary>
    /// One message in a thread. `content` keeps the raw text even when blocked, while `Content`
    /// replaces a blocked message with the localized notice named by `blockedKey`.
    /// </summary>
    public class PlayerMessageEntry
    {
        public long time;
        public string content;
        public long fromUID;
        public string fromPortrait;
        public string fromIcon;
        public bool sendToAll;
        public bool blocked;
        public string blockedKey = "mail_blocked_send_mail_fail_notice";

        public string Content
        {
            get
            {
                if(blocked)
                {
                    return Utils.XLAT(blockedKey);
                }
                return content;
            }
        }


     }
