/*
 * Wraps the server requests for adding, removing, blocking and unblocking contacts and for
 * answering contact invites. AddContact and BlockUser first check the local contact lists and
 * config limits; when a check fails they show a one-button error popup and send nothing. The other
 * public methods send at once. Each request goes through MessageHub with the contact uid and an
 * operate string, and the caller's callback, if any, receives the result.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;
using DB;

public class ContactManager
{
	/// <summary>
	/// The checks run in order: self, already a friend, blocked in either direction, list full. The
	/// first one that matches shows its popup and returns without a request.
	/// </summary>
	public static void AddContact (long uid, System.Action<bool, object> callback = null)
	{
		if (uid == PlayerData.inst.uid) {
			var parameter = new MessageBoxWith1Button.Parameter ();
			parameter.Title = Utils.XLAT ("chat_contacts_error_popup_title");
			parameter.Content = "Can't add yourself to contact.";
			parameter.Okay = Utils.XLAT ("id_uppercase_okay");
			parameter.OkayCallback = null;
			UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameter);
			return;
		}

		if (DBManager.inst.DB_Contacts.friends.Contains (uid)) {
			var friendName = DBManager.inst.DB_User.Get (uid).userName;
			var parameter = new MessageBoxWith1Button.Parameter ();
			parameter.Title = Utils.XLAT ("chat_contacts_error_popup_title");
			var para = new Dictionary<string, string> ();
			para.Add ("0", friendName);
			// The friend's name fills placeholder 0 of the localized text.
			parameter.Content = ScriptLocalization.GetWithPara ("chat_contacts_already_added_description", para, true);
			parameter.Okay = Utils.XLAT ("id_uppercase_okay");
			parameter.OkayCallback = null;
			UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameter);
			return;
		}

		// Either direction counts: the contact has blocked this player (beBlocked), or this player
		// blocks the contact (blocking).
		if (DBManager.inst.DB_Contacts.beBlocked.Contains (uid) || DBManager.inst.DB_Contacts.blocking.Contains (uid)) {
			var friendName = DBManager.inst.DB_User.Get (uid).userName;
			var parameter = new MessageBoxWith1Button.Parameter ();
			parameter.Title = Utils.XLAT ("chat_contacts_error_popup_title");
			var para = new Dictionary<string, string> ();
			para.Add ("0", friendName);
			parameter.Content = ScriptLocalization.GetWithPara ("chat_contacts_already_blocked_description", para, true);
			parameter.Okay = Utils.XLAT ("id_uppercase_okay");
			parameter.OkayCallback = null;
			UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameter);
			return;
		}
		// The list is full when the friend count reaches the configured limit. For example, with a
		// limit of 50 and 50 friends, 50 >= 50, so the popup shows and no request is sent.
		if (DBManager.inst.DB_Contacts.friends.Count >= ConfigManager.inst.DB_GameConfig.GetData ("contact_friend_limit_value").Value) {
			var parameter = new MessageBoxWith1Button.Parameter ();
			parameter.Title = Utils.XLAT ("chat_contacts_error_popup_title");
			parameter.Content = Utils.XLAT ("chat_contacts_list_full_description");
			parameter.Okay = Utils.XLAT ("id_uppercase_okay");
			parameter.OkayCallback = null;
			UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameter);
		} else {
			AddOrRemoveContact (uid, true, callback);
		}
	}

	public static void RemoveContact (long uid, System.Action<bool, object> callback = null)
	{
		AddOrRemoveContact (uid, false, callback);
	}

	/// <summary>
	/// One server action serves both directions; add only picks the operate value "add" or
	/// "remove".
	/// </summary>
	static void AddOrRemoveContact (long uid, bool add, System.Action<bool, object> callback = null)
	{
		MessageHub.inst.GetPortByAction ("Player:addOrRemoveContacts").SendRequest (Utils.Hash (
			"contact_uid", uid,
			"operate", add? "add":"remove"),
			callback);
	}


	public static void AcceptInvited (long uid, System.Action<bool, object> callback = null)
	{
		AcceptOrDenyInvited (uid, true, callback);
	}

	public static void DenyInvited (long uid, System.Action<bool, object> callback = null)
	{
		AcceptOrDenyInvited (uid, false, callback);
	}

	/// <summary>
	/// The accept flag only selects "accept" or "deny" on the shared server action.
	/// </summary>
	static void AcceptOrDenyInvited (long uid, bool accept, System.Action<bool, object> callback = null)
	{
		MessageHub.inst.GetPortByAction ("Player:acceptOrDenyContactsInvite").SendRequest (Utils.Hash (
			"contact_uid", uid,
			"operate", accept? "accept":"deny"),
			callback);
	}


	/// <summary>
	/// Unlike AddContact, only the player's own blocking list is checked, so a user who has blocked
	/// this player can still be blocked back.
	/// </summary>
	public static void BlockUser (long uid, System.Action<bool, object> callback = null)
	{
		if (uid == PlayerData.inst.uid) {
			var parameter = new MessageBoxWith1Button.Parameter ();
			parameter.Title = Utils.XLAT ("chat_contacts_error_popup_title");
			parameter.Content = "Can't Block yourself to contact.";
			parameter.Okay = Utils.XLAT ("id_uppercase_okay");
			parameter.OkayCallback = null;
			UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameter);
		} else if (DBManager.inst.DB_Contacts.blocking.Contains (uid)) {
			var friendName = DBManager.inst.DB_User.Get (uid).userName;
			var parameter = new MessageBoxWith1Button.Parameter ();
			parameter.Title = Utils.XLAT ("chat_contacts_error_popup_title");
			var para = new Dictionary<string, string> ();
			para.Add ("0", friendName);
			parameter.Content = ScriptLocalization.GetWithPara ("chat_contacts_already_blocked_description", para, true);
			parameter.Okay = Utils.XLAT ("id_uppercase_okay");
			parameter.OkayCallback = null;
			UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameter);
		}else if (DBManager.inst.DB_Contacts.blocking.Count >= ConfigManager.inst.DB_GameConfig.GetData ("contact_block_limit_value").Value) {
			var parameter = new MessageBoxWith1Button.Parameter ();
			parameter.Title = Utils.XLAT ("chat_contacts_error_popup_title");
			parameter.Content = Utils.XLAT ("chat_contacts_blocked_list_full_description");
			parameter.Okay = Utils.XLAT ("id_uppercase_okay");
			parameter.OkayCallback = null;
			UIManager.inst.OpenPopup ("MessageBoxWith1Button", parameter);
		} else {
			BlockOrUnblockUser (uid, true, callback);
		}
	}

	public static void UnblockUser (long uid, System.Action<bool, object> callback = null)
	{
		BlockOrUnblockUser (uid, false, callback);
	}

	/// <summary>
	/// block selects "block" or "unblock". No local checks happen on this path, so UnblockUser
	/// sends a request even for a uid that is not in the blocking list.
	/// </summary>
	static void BlockOrUnblockUser (long uid, bool block, System.Action<bool, object> callback = null)
	{
		MessageHub.inst.GetPortByAction ("Player:blockOrUnblockContacts").SendRequest (Utils.Hash (
			"contact_uid", uid,
			"operate", block? "block":"unblock"),
			callback);
	}
}
