/*
 * Tracks which friends are online in a uid-to-bool map and keeps a running count of the true
 * entries. Init seeds the map from initial data and subscribes to server "online" and "bye" pushes
 * and to contact removal. Each push updates one entry and raises onOnlineFriendStatuesChanged when
 * the entry is new or changes.
 */
using System.Collections;
using System.Collections.Generic;
using DB;

public class FriendStatuesManager
{
	private bool isInited = false;
	public System.Action onOnlineFriendStatuesChanged;
	public System.Action onEndFreshOnlineStatues;

	public Dictionary<long, bool> friendStatues;

	public int onlineFriendCount{ get; private set; }

	private HubPort onlinePort;
	private HubPort offlinePort;

	/// <summary>
	/// Runs once; later calls return early. The map is created before UpdateOnlineStatues, which
	/// writes into it.
	/// </summary>
	public void Init(object orgData)
	{
		if (isInited)
			return;
		MessageHub.inst.GetPortByAction("online").AddEvent (OnFriendOnlineRecived);
		MessageHub.inst.GetPortByAction("bye").AddEvent (OnFriendOfflineRecived);
		DBManager.inst.DB_Contacts.onDataRemove += OnFriendRemoved;
		friendStatues = new Dictionary<long, bool> ();
		onlineFriendCount = 0;
		UpdateOnlineStatues (orgData);
		isInited = true;
	}

	public bool IsUserOnline(long uid)
	{
		if (friendStatues.ContainsKey (uid))
			return friendStatues [uid];
		return false;
	}

	public void FreshOnlineStatues()
	{
		MessageHub.inst.GetPortByAction ("Player:getFriendsOnlineStatus").SendRequest ((System.Collections.Hashtable)null, FreshOnlineStatuesCallback);
	}

	public void FreshOnlineStatuesCallback(bool result, object orgdata)
	{
		if(result && onEndFreshOnlineStatues != null)
			onEndFreshOnlineStatues();
	}

	public void Logoff()
	{
	}

	void Publish_onlineFriendsStatuesChanged()
	{
		if (onOnlineFriendStatuesChanged != null)
			onOnlineFriendStatuesChanged ();
	}

	public void OnFriendOnline(long onlineFriendUid)
	{
		if (onlineFriendUid == 0)
			return;
		// A uid seen for the first time is added as online and counted; the next check then finds
		// it true and does nothing more.
		if (!friendStatues.ContainsKey (onlineFriendUid)) {
			friendStatues.Add (onlineFriendUid, true);
			onlineFriendCount++;
			Publish_onlineFriendsStatuesChanged ();
		}
		if (!friendStatues [onlineFriendUid]) {
			friendStatues [onlineFriendUid] = true;
			onlineFriendCount++;
			Publish_onlineFriendsStatuesChanged ();
		}
	}

	public void OnFriendOffline(long offlineFriendUid)
	{
		if (offlineFriendUid == 0)
			return;
		// A new uid is stored as offline without changing the count, since it was never counted.
		if (!friendStatues.ContainsKey (offlineFriendUid)) {
			friendStatues.Add (offlineFriendUid, false);
			Publish_onlineFriendsStatuesChanged ();
		}
		if (friendStatues [offlineFriendUid]) {
			friendStatues [offlineFriendUid] = false;
			onlineFriendCount--;
			Publish_onlineFriendsStatuesChanged ();
		}
	}
		
	void UpdateOnlineStatues(object orgdata)
	{
		Hashtable data;
		if (DatabaseTools.CheckAndParseOrgData (orgdata, out data)) {
			// Keys must parse as long and values as true/false text in any letter case; long.Parse
			// and bool.Parse throw on anything else.
			foreach (var key in data.Keys) {
				var uid = long.Parse (key.ToString ());
				var state = bool.Parse (data [key].ToString ());
				if (friendStatues.ContainsKey (uid)) {
					friendStatues [uid] = state;
				} else {
					friendStatues.Add (uid, state);
				}

			}
		}
		// The count is rebuilt from the whole map, so {5:true, 7:false, 9:true} gives 2. Listeners
		// are told only if that differs from the stored count.
		int newCount = 0;
		foreach (var u in friendStatues.Keys) {
			if (friendStatues[u])
				++newCount;
		}
		if (newCount != onlineFriendCount) {
			onlineFriendCount = newCount;
			Publish_onlineFriendsStatuesChanged ();
		}
	}

	private void OnFriendOnlineRecived(object orgdata)
	{
		OnFriendOnline (CheckUserId (orgdata));
	}

	private void OnFriendOfflineRecived(object orgdata)
	{
		OnFriendOffline (CheckUserId (orgdata));
	}

	private void OnFriendRemoved(long uid)
	{
		if (friendStatues.ContainsKey (uid)) {
			// Takes one from the count only if the removed friend was online; no change event is
			// raised here.
			onlineFriendCount -= friendStatues [uid] ? 1 : 0;
			friendStatues.Remove (uid);
		}
	}

	/// <summary>
	/// Returns 0 when the data or its uid fails to parse, and the online and offline handlers
	/// ignore 0.
	/// </summary>
	private long CheckUserId(object orgdata)
	{
		Hashtable data;
		if (!DatabaseTools.CheckAndParseOrgData (orgdata, out data))
			return 0;
		long uid;
		if (!long.TryParse (data ["uid"].ToString (), out uid))
			return 0;
		return uid;
	}
}
