/*
 * Holds the local player's contacts, each keyed by uid: friends, pending invites, players they
 * blocked and players who blocked them. It also keeps a list of recent contacts, newest first,
 * stored in PlayerPrefsEx. LoadData restores the recent contacts and sorts the server's contact
 * rows into the maps by status. AddContact, AgreeInvited, BlockUser and RemoveUser change the maps
 * locally and then queue the matching Player request on NetApi with no callback. AddCurrents
 * changes only memory, so SaveCurrents must be called to store the recent contacts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class ContactData
{
    /// <summary>
    /// Newest first; AddCurrents keeps each uid in the list only once.
    /// </summary>
    public List<PlayerInfo> currents;
    public Dictionary<long, PlayerInfo> friends;
    public Dictionary<long, PlayerInfo> inviteds;
    public Dictionary<long, PlayerInfo> blockeds;
    /// <summary>
    /// Filled only by LoadData; none of the methods here add to it or remove from it.
    /// </summary>
    public Dictionary<long, PlayerInfo> blockedBy;
    public ContactData()
    {
        currents = new List<PlayerInfo>();
        friends = new Dictionary<long, PlayerInfo>();
        inviteds = new Dictionary<long, PlayerInfo>();
        blockeds = new Dictionary<long, PlayerInfo>();
        blockedBy = new Dictionary<long, PlayerInfo>();
    }

    /// <summary>
    /// Matches on userName, not uid, by scanning every friend.
    /// </summary>
    public bool IsFriend(string userName)
    {
        foreach (var info in friends.Values)
        {
            if (info.userName == userName)
            {
                return true;
            }
        }
        return false;
    }

    public void LoadData(System.Object data)
    {
        // Recent contacts are loaded even when data is null.
        LoadCurrents();

        if (data == null)
        {
            Debug.LogError("NULL Contact content");
            return;
        }

        ArrayList arrayList = data as ArrayList;

        for (int i = 0; i < arrayList.Count; i++)
        {
            // data must be an ArrayList; entries that are not Hashtables are skipped.
            if (arrayList[i] as Hashtable != null)
            {
                Hashtable playerData = arrayList[i] as Hashtable;
                // Each row needs contacts_uid, contact_status and name. A missing key throws on
                // ToString, and a non-numeric uid or status throws FormatException.
                long uid = Int64.Parse(playerData["contacts_uid"].ToString());
                int contactsStatus = int.Parse(playerData["contact_status"].ToString());
                string userName = playerData["name"].ToString();

                PlayerInfo info = new PlayerInfo(uid);
                info.userName = userName;
                // Statuses outside the four handled relationships are ignored, and a uid repeated
                // within one map makes Dictionary.Add throw.
                switch (contactsStatus)
                {
                    case (int)ContactsRelationship.ContactsRelationship_Friends:
                        friends.Add(info.uid, info);
                        break;
                    case (int)ContactsRelationship.ContactsRelationship_Requested:
                        inviteds.Add(info.uid, info);
                        break;
                    case (int)ContactsRelationship.ContactsRelationship_Blocked:
                        blockeds.Add(info.uid, info);
                        break;
                    case (int)ContactsRelationship.ContactsRelationship_BlockedBy:
                        blockedBy.Add(info.uid, info);
                        break;
                }
            }
        }
    }

    // add
    public void AddContact(PlayerInfo player)
    {
        if (player != null)
        {
            Debug.LogError("Adding playing: " + player.uid);

            // A uid that is already a friend changes nothing and sends no request.
            if (!friends.ContainsKey(player.uid))
            {
                friends.Add(player.uid, player);
                Hashtable param = new Hashtable();
                param.Add("uid", PlayerData.inst.hostPlayer.uid);
                param.Add("contacts_uid", player.uid);
                NetApi.inst.Enqueue("Player:addContacts", param, null);
            }
        }
    }
    // inviteds
    public void AgreeInvited(PlayerInfo player)
    {
        if (player != null)
        {
            // Only a pending invite can be accepted; for any other uid nothing changes and no
            // request is sent.
            if (!inviteds.ContainsKey(player.uid))
            {
                return;
            }

            inviteds.Remove(player.uid);
            // Add throws if this uid is already in friends.
            friends.Add(player.uid, player);

            Hashtable param = new Hashtable();
            param.Add("uid", PlayerData.inst.hostPlayer.uid);
            param.Add("contacts_uid", player.uid);
            NetApi.inst.Enqueue("Player:acceptContacts", param, null);
        }
    }

    /// <summary>
    /// Skips players with uid -1 and players already in the requested block state.
    /// </summary>
    public void BlockUser(PlayerInfo player, bool block = true)
    {
        if (player != null && player.uid != -1 && blockeds.ContainsKey(player.uid) != block)
        {
            if (block)
                blockeds.Add(player.uid, player);
            else
                blockeds.Remove(player.uid);

            // Friend and invite entries are removed on both block and unblock.
            if (friends.ContainsKey(player.uid))
                friends.Remove(player.uid);

            if (inviteds.ContainsKey(player.uid))
                inviteds.Remove(player.uid);

            // Passing block false removes the player from the local blocked list and sends
            // "unblock".
            string operate = block ? "block" : "unblock";

            Hashtable param = new Hashtable();
            param.Add("uid", PlayerData.inst.hostPlayer.uid);
            param.Add("operate", operate);
            // This request sends the key contact_uid, while the add, accept and remove requests
            // send contacts_uid.
            param.Add("contact_uid", player.uid);
            NetApi.inst.Enqueue("Player:blockOrUnblockContacts", param, null);
        }
    }

    //delete
    public void RemoveUser(PlayerInfo player)
    {
        bool removed = false;

        // blockedBy is left untouched, and the server request goes out only if at least one local
        // map actually held the uid.
        if (player != null && player.uid != -1)
        {
            if (friends.ContainsKey(player.uid))
            {
                friends.Remove(player.uid);
                removed = true;
            }
            if (inviteds.ContainsKey(player.uid))
            {
                inviteds.Remove(player.uid);
                removed = true;
            }
            if (blockeds.ContainsKey(player.uid))
            {
                blockeds.Remove(player.uid);
                removed = true;
            }

            if (removed)
            {
                Hashtable param = new Hashtable();
                param.Add("uid", PlayerData.inst.hostPlayer.uid);
                param.Add("contacts_uid", player.uid);
                NetApi.inst.Enqueue("Player:removeContacts", param, null);
            }
        }
    }

    public bool AddCurrents(PlayerInfo player)
    {
        // Example: with [A, B, C], adding B gives [B, A, C] and adding a new D gives [D, A, B, C].
        // There is no size limit and the result is always true.
        for (int i = 0, n = currents.Count; i < n; ++i)
        {
            if (currents[i].uid == player.uid)
            {
                currents.RemoveAt(i);
                break;
            }
        }

        currents.Insert(0, player);

        return true;
    }

    public void SaveCurrents()
    {
        string uids = string.Empty;
        for (int i = 0, n = currents.Count; i < n; ++i)
        {
            // Example: uids 7 and 9 give "7,9,", and LoadCurrents drops the trailing empty entry.
            // Each player's encoded record is stored under the prefix key followed by its uid.
            uids += currents[i].uid + ",";
            PlayerPrefsEx.SetString(string.Format("{0}{1}", LocalPreferenceConst.contact_currents_user_pre, currents[i].uid), currents[i].encode());
        }
        PlayerPrefsEx.SetString(LocalPreferenceConst.contact_currents_uid_list, uids);

        PlayerPrefsEx.Save();
    }

    public void LoadCurrents()
    {
        string uids = PlayerPrefsEx.GetString(LocalPreferenceConst.contact_currents_uid_list);
        if (uids != null)
        {
            // RemoveEmptyEntries drops the blank entry after the trailing comma that SaveCurrents
            // writes.
            string[] assist = uids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0, n = assist.Length; i < n; ++i)
            {
                string content = PlayerPrefsEx.GetString(string.Format("{0}{1}", LocalPreferenceConst.contact_currents_user_pre, assist[i]));

                // A listed uid with no stored record is skipped.
                if (content == null)
                    continue;

                PlayerInfo info = new PlayerInfo();
                info.decodeFromString(content);
                // Entries are appended without clearing currents first.
                currents.Add(info);
            }
        }
    }
}
