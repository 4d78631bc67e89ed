/*
 * Schedules local notifications through a native Android bridge and sends the player to a place in
 * the game when the app opens with notification data. Initialize resets state and starts the
 * bridge. Start then sends anything queued by PushLocalNotification and, once per Clear, builds
 * notifications from current jobs, timers and events. Each send must pass CanSend and
 * CheckIDCanSend, which check the per-type on/off settings (from SetConfig or SaveSetting) and the
 * per-id caps. Incoming JSON from the activity, OnReviceNotificationData or ReviceGCM becomes a
 * link in _gotoParam. That link goes to LinkerHub at once, or after the UI clears its windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class NotificationManager
{
	private static NotificationManager _instance;
	private bool isInit;
	/// <summary>
	/// Request code the native bridge reports after the last scheduled alarm. It is saved under
	/// notification_request_code so it can be read back and passed to Clear's alarm cancellation.
	/// </summary>
	private int ANDRIOD_REQUEST_CODE;
	private AndroidJavaObject nativeObj;
	/// <summary>
	/// Extra seconds added to every delay in _AndroidSend, read from the notification_delay_time
	/// game config. It stays 0 when that entry is missing.
	/// </summary>
	private int delayTime;
	/// <summary>
	/// Set once LoadNotifications has run. Only Clear resets it, so repeated Start calls do not
	/// schedule the built-in notifications twice.
	/// </summary>
	private bool flag;
	/// <summary>
	/// Set when a link arrives before GameEngine is ready. The next Initialize consumes it by
	/// subscribing to OnWindowClear.
	/// </summary>
	private bool needToGoto;
	/// <summary>
	/// Notifications queued by PushLocalNotification. They are sent and emptied only in Start.
	/// </summary>
	private BetterList<NotificationData> localCaches = new BetterList<NotificationData>();
	/// <summary>
	/// Maps a notification type to its switch value, where 0 means off. Types without an entry
	/// count as on.
	/// </summary>
	private Dictionary<int, int> settings = new Dictionary<int, int>();
	/// <summary>
	/// Per-id send caps. Initialize sets resource_building_full to 1. An id without an entry has no
	/// cap.
	/// </summary>
	private Dictionary<string, int> sendCount = new Dictionary<string, int>();
	/// <summary>
	/// Sends recorded against capped ids, compared with sendCount in CheckIDCanSend.
	/// </summary>
	private Dictionary<string, int> sendTime = new Dictionary<string, int>();
	/// <summary>
	/// Pending link JSON for LinkerHub.Distribute. An empty value means nothing is waiting to be
	/// dispatched.
	/// </summary>
	private string _gotoParam = string.Empty;

	public static int GAME_ID = 3;
	public static string GAME_KEY = "YOUR_GAME_KEY";
	public static string GAMEOBJECT_NAME = "NotificationManager";

	/// <summary>
	/// Created on first access and reused afterwards.
	/// </summary>
	public static NotificationManager Instance
	{
		get
		{
			if (NotificationManager._instance == null)
			{
				NotificationManager._instance = new NotificationManager();
			}
			return NotificationManager._instance;
		}
	}

	/// <summary>
	/// Replaces all settings with the server config. Keys and values are both parsed as integers,
	/// so a non-numeric entry throws FormatException, and two keys that parse to the same number
	/// throw from Add after settings was already cleared. A result that is not a Hashtable leaves
	/// settings unchanged.
	/// </summary>
	public void SetConfig(object result)
	{
		Hashtable config = result as Hashtable;
		if (config != null)
		{
			this.settings.Clear();
			IEnumerator enumerator = config.Keys.GetEnumerator();
			while (enumerator.MoveNext())
			{
				int key = int.Parse(enumerator.Current.ToString());
				int value = int.Parse(config[enumerator.Current].ToString());
				this.settings.Add(key, value);
			}
		}
	}

	/// <summary>
	/// Counts one more send, but only for ids that have a cap in sendCount; uncapped ids are not
	/// tracked.
	/// </summary>
	private void AddSendTimeCount(string id)
	{
		if (this.sendCount.ContainsKey(id))
		{
			int increment = 1;
			if (this.sendTime.ContainsKey(id))
			{
				this.sendTime[id] += increment;
			}
			else
			{
				this.sendTime.Add(id, increment);
			}
		}
	}

	private bool CanSend(NotificationData data)
	{
		// A zero or negative remaining time means the moment has passed, so nothing is scheduled.
		if (data.RemainTime <= 0)
		{
			return false;
		}
		return this.CheckIDCanSend(data.ID);
	}

	private bool CheckIDCanSend(string id)
	{
		// Notifications without a config id skip both the type switch and the caps.
		if (string.IsNullOrEmpty(id))
		{
			return true;
		}
		// The id must exist in DB_Notifications, because its type picks which switch in settings
		// applies.
		NotificationStaticInfo data = ConfigManager.inst.DB_Notifications.GetData(id);
		int type = data.type;
		// Only an explicit 0 blocks here; a missing type counts as enabled.
		if (this.settings.ContainsKey(type) && this.settings[type] == 0)
		{
			return false;
		}
		if (this.sendCount.ContainsKey(id))
		{
			// A cap of zero or less blocks the id outright.
			if (this.sendCount[id] <= 0)
			{
				return false;
			}
			// When sends are recorded, the check may count one more and then allows the id only
			// while the count after that increment is still under the cap.
			if (this.sendTime.ContainsKey(id))
			{
				if (this.sendTime[id] < this.sendCount[id])
				{
					this.AddSendTimeCount(id);
				}
				return this.sendTime[id] < this.sendCount[id];
			}
		}
		// Uncapped ids, and capped ids with no recorded sends, pass.
		return true;
	}

	/// <summary>
	/// Unlike CheckIDCanSend, a stored type counts as open only when its value is exactly 1.
	/// </summary>
	public bool IsOpen(int type)
	{
		if (this.settings.ContainsKey(type))
		{
			return this.settings[type] == 1;
		}
		return true;
	}

	/// <summary>
	/// Updates the local switch, then posts the full switch table for types 1 to 10, filling types
	/// without a stored value with 1 (on). Types outside 1 to 10 are kept locally but never posted.
	/// Example: with settings {2:0}, the posted config has "2" set to 0 and "1" and "3" to "10" set
	/// to 1.
	/// </summary>
	public void SaveSetting(int type, bool isOpen)
	{
		int value = isOpen ? 1 : 0;
		if (this.settings.ContainsKey(type))
		{
			this.settings[type] = value;
		}
		else
		{
			this.settings.Add(type, value);
		}
		Hashtable postData = new Hashtable();
		Hashtable config = new Hashtable();
		for (int i = 1; i <= 10; i++)
		{
			if (this.settings.ContainsKey(i))
			{
				config.Add(i.ToString(), this.settings[i]);
			}
			else
			{
				config.Add(i.ToString(), 1);
			}
		}
		postData.Add("config", config);
		postData.Add("uid", PlayerData.inst.uid);
		RequestManager.inst.SendRequest("player:setNotificationConfig", postData, null, false);
	}

	/// <summary>
	/// Everything before the isInit check runs on every call, so a link deferred through needToGoto
	/// is picked up even on repeated calls.
	/// </summary>
	public void Initialize()
	{
		// Read before Clear so that, when the bridge already exists, Clear can cancel the alarm
		// registered under the saved code.
		this.ANDRIOD_REQUEST_CODE = PlayerPrefsEx.GetInt("notification_request_code");
		if (this.needToGoto)
		{
			this.needToGoto = false;
			UIManager.inst.OnWindowClear += this.OnWindowClear;
		}
		if (this.isInit)
		{
			return;
		}
		// Clear also empties sendCount, so the cap below must be added after it.
		this.Clear();
		GameConfigInfo data = ConfigManager.inst.DB_GameConfig.GetData("notification_delay_time");
		if (data != null)
		{
			this.delayTime = data.ValueInt;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else if (Application.platform == RuntimePlatform.Android && this.nativeObj == null)
		{
			// The bridge is created and its service started only while nativeObj is null, so later
			// calls keep the existing object.
			this.nativeObj = new AndroidJavaObject("com.ixnelix.notification.NotificationServiceBridge", new object[0]);
			this.nativeObj.Call("startNotificationSerivce", new object[0]);
			this.ANDRIOD_REQUEST_CODE = PlayerPrefsEx.GetInt("notification_request_code");
		}
		// Caps resource_building_full at one send per reset.
		this.sendCount.Add("resource_building_full", 1);
	}

	/// <summary>
	/// Reads any notification data the app was opened with. Its link is dispatched now if no dialog
	/// or popup is open, otherwise on the UI's next OnWindowClear. Does nothing while the tutorial
	/// runs.
	/// </summary>
	public void CheckNotificationData()
	{
		if (TutorialManager.Instance.IsRunning)
		{
			return;
		}
		this.GetActivtyNotifcationData();
		if (UIManager.inst.IsDialogClear && UIManager.inst.IsPopupClear)
		{
			this.GotoFromNotificationData();
		}
		else
		{
			UIManager.inst.OnWindowClear += this.OnWindowClear;
		}
	}

	private void GotoFromNotificationData()
	{
		if (!string.IsNullOrEmpty(this._gotoParam))
		{
			// Links that arrive during the tutorial are dropped, not deferred.
			if (TutorialManager.Instance.IsRunning)
			{
				this._gotoParam = string.Empty;
				return;
			}
			LinkerHub.Instance.Distribute(this._gotoParam);
			// Cleared after dispatch so the same link is not followed twice.
			this._gotoParam = string.Empty;
		}
	}

	private void OnWindowClear()
	{
		// Unsubscribes first so the handler runs once per subscription.
		UIManager.inst.OnWindowClear -= this.OnWindowClear;
		this.GotoFromNotificationData();
	}

	/// <summary>
	/// Only queues the data; nothing reaches the platform until Start.
	/// </summary>
	public void PushLocalNotification(NotificationData data)
	{
		this.localCaches.Add(data);
	}

	/// <summary>
	/// Builds the data through NotificationFactory from the config id, a time in seconds and the
	/// message values, then queues it.
	/// </summary>
	public void PushLocalNotification(string configId, int finishTime, params string[] values)
	{
		NotificationData data = NotificationFactory.Instance.CreateData(configId, finishTime, values);
		this.PushLocalNotification(data);
	}

	/// <summary>
	/// Flushes queued notifications first, then schedules the built-in ones. The built-in ones are
	/// scheduled only once until Clear resets flag.
	/// </summary>
	public void Start()
	{
		foreach (NotificationData current in this.localCaches)
		{
			this.Send(current);
		}
		this.localCaches.Clear();
		this.LoadNotifications();
	}

	/// <summary>
	/// Only Android schedules anything; on iOS and other platforms the data is dropped.
	/// </summary>
	protected void Send(NotificationData data)
	{
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			break;
		case RuntimePlatform.Android:
			this._AndroidSend(data);
			break;
		}
	}

	protected void _AndroidSend(NotificationData data)
	{
		if (this.CanSend(data) && this.nativeObj != null)
		{
			// Argument order must match the native sendNotification call. The delay is RemainTime
			// plus delayTime, for example 600 + 30 = 630 seconds.
			this.nativeObj.Call("sendNotification", new object[]
			{
				data.MessageName,
				data.MessageTitle,
				data.Message,
				data.Data,
				data.SoundName,
				data.RemainTime + this.delayTime
			});
			// The bridge exposes the latest alarm's request code as a static field. Saving it lets
			// Initialize restore it in a later session.
			this.ANDRIOD_REQUEST_CODE = this.nativeObj.GetStatic<int>("REQUEST_CODE");
			PlayerPrefsEx.SetInt("notification_request_code", this.ANDRIOD_REQUEST_CODE);
		}
	}

	/// <summary>
	/// Converts a Unix-seconds string to local time. Appending seven zeros multiplies seconds by
	/// 10,000,000, the number of ticks per second: "90" becomes 900000000 ticks, 90 seconds past
	/// the epoch. A non-numeric string throws FormatException.
	/// </summary>
	public static DateTime GetTime(string timeStamp)
	{
		// The epoch itself is shifted to local time, so the sum is local too.
		DateTime d = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		long ticks = long.Parse(timeStamp + "0000000");
		TimeSpan t = new TimeSpan(ticks);
		return d.Add(t);
	}

	/// <summary>
	/// Inverse of GetTime: returns the seconds between time and the locally shifted epoch, dropping
	/// fractions of a second.
	/// </summary>
	public static int ConvertDateTimeInt(DateTime time)
	{
		DateTime d = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		TimeSpan timeSpan = time - d;
		return (int)timeSpan.TotalSeconds;
	}

	public void Stop()
	{
		this.Clear();
	}

	/// <summary>
	/// Skipped in the editor because it calls into the Android activity. On a device it prefers the
	/// local notification payload and falls back to the push payload only when the local one is
	/// empty.
	/// </summary>
	private void GetActivtyNotifcationData()
	{
		if (Application.isEditor)
		{
			return;
		}
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				string localJson = activity.Call<string>("getNotificationData", new object[0]);
				if (string.IsNullOrEmpty(localJson))
				{
					string json = activity.Call<string>("getGCMNotificationData", new object[0]);
					this.ReviceGCM(json);
					// Cleared after reading so the same payload is not handled again on the next
					// check.
					activity.Call("clearNotificationData", new object[0]);
				}
				else
				{
					this.OnReviceNotificationData(localJson);
					// Same clearing as the push branch, for the local payload.
					activity.Call("clearNotificationData", new object[0]);
				}
			}
		}
	}

	/// <summary>
	/// Maps a push code to a fixed building and stores a link in the same shape
	/// OnReviceNotificationData builds: a classname plus a content field holding nested, escaped
	/// JSON.
	/// </summary>
	public void ReviceGCM(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return;
		}
		Hashtable payload = Utils.Json2Object(json, true) as Hashtable;
		if (payload != null)
		{
			if (payload.ContainsKey("acme") && payload["acme"] != null)
			{
				string code = payload["acme"].ToString();
				string buildingType = string.Empty;
				switch (code)
				{
				case NotificationData.VALUT:
					buildingType = "valut";
					break;
				case NotificationData.RECEPTION:
					buildingType = "reception";
					break;
				case NotificationData.BLACK_MARKET:
					buildingType = "black_market";
					break;
				}
				// A code matching none of the three constants leaves buildingType empty, so no
				// link is set.
				if (!string.IsNullOrEmpty(buildingType))
				{
					string content = "{\"classname\":\"LPFocusConstantBuilding\",\"content\":\"{\\\"buildingType\\\":\\\"" + buildingType + "\\\"}\"}";
					this.SetGotoParam(content);
				}
			}
		}
	}

	/// <summary>
	/// Schedules one reminder after 172800 seconds (two days), then 30 more in 5-day steps: 432000,
	/// 864000 and so on up to 86400 × 30 × 5 = 12960000 seconds, or 150 days.
	/// </summary>
	public void SendReturnBackNotification()
	{
		int reminderCount = 30;
		int firstDelay = 172800;
		string message = ScriptLocalization.Get("notification_call_back", true);
		NotificationData notificationData = new NotificationData();
		notificationData.Message = message;
		notificationData.RemainTime = firstDelay;
		this.Send(notificationData);
		int secondsPerDay = 86400;
		for (int i = 0; i < reminderCount; i++)
		{
			notificationData = new NotificationData();
			notificationData.Message = message;
			notificationData.RemainTime = secondsPerDay * (i + 1) * 5;
			this.Send(notificationData);
		}
	}

	/// <summary>
	/// For each building-construction job, finds the building from the job's building_id and
	/// schedules a finish notice naming it. Jobs with missing or unparsable data, or with unknown
	/// buildings, are skipped without ending the loop.
	/// </summary>
	private void CreateBuildFinish()
	{
		if (this.CheckIDCanSend("build_finish"))
		{
			Dictionary<long, JobHandle> jobs = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_BUILDING_CONSTRUCTION);
			if (jobs != null)
			{
				Dictionary<long, JobHandle>.ValueCollection.Enumerator enumerator = jobs.Values.GetEnumerator();
				while (enumerator.MoveNext())
				{
					JobHandle job = enumerator.Current;
					if (job != null)
					{
						Hashtable jobData = job.Data as Hashtable;
						if (jobData == null)
						{
							continue;
						}
						string buildingIdText = string.Empty;
						if (jobData.ContainsKey("building_id") && jobData["building_id"] != null)
						{
							buildingIdText = jobData["building_id"].ToString();
						}
						if (string.IsNullOrEmpty(buildingIdText))
						{
							continue;
						}
						long buildingId = 0L;
						if (!long.TryParse(buildingIdText, out buildingId))
						{
							continue;
						}
						CityManager.BuildingItem buildingFromID = CityManager.inst.GetBuildingFromID(buildingId);
						if (buildingFromID == null)
						{
							continue;
						}
						BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData(buildingFromID.mType, buildingFromID.mLevel);
						if (buildingFromID != null)
						{
							// The building's localized name is passed as the message value.
							string paramString = ScriptLocalization.Get(buildingInfo.Building_LOC_ID, false);
							NotificationData notificationData = NotificationFactory.Instance.CreateData("build_finish", job.LeftTime(), new string[]
							{
								paramString
							});
							// Extra data carries the building id and type that
							// OnReviceNotificationData later turns into a link.
							notificationData.Data = this.GetNotificationExtraData(notificationData.ID, "LPFocusSpecificBuilding", new string[]
							{
								"id",
								buildingId.ToString(),
								"buildingType",
								buildingFromID.mType
							});
							this.Send(notificationData);
						}
					}
				}
			}
		}
	}

	private void CreateTimeChest()
	{
		if (this.CheckIDCanSend("timer_chest"))
		{
			// The delay is the chest's update time minus server time. A time already passed gives
			// a non-positive delay, which CanSend rejects.
			NotificationData notificationData = NotificationFactory.Instance.CreateData("timer_chest", DBManager.inst.DB_Local_TimerChest.chestUpdateTime - NetServerTime.inst.ServerTimestamp, new string[0]);
			notificationData.Data = this.GetNotificationExtraData(notificationData.ID, "LPFocusConstantBuilding", new string[]
			{
				"buildingType",
				"timer_chest"
			});
			this.Send(notificationData);
		}
	}

	private void CreateProtectedTime()
	{
		if (this.CheckIDCanSend("protection_time_up"))
		{
			// Scheduled only while a peace-shield job exists.
			JobHandle job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_PEACE_SHIELD);
			if (job != null)
			{
				NotificationData data = NotificationFactory.Instance.CreateData("protection_time_up", job.LeftTime(), new string[0]);
				this.Send(data);
			}
		}
	}

	private void CreateResearchFinish()
	{
		if (this.CheckIDCanSend("research_finish"))
		{
			// Needs an in-progress research with a live job and a university. Without a university
			// the error is logged and nothing is sent.
			if (ResearchManager.inst.CurrentResearch != null && ResearchManager.inst.CurrentResearch.IsInProgress)
			{
				long jobId = ResearchManager.inst.GetJobId(ResearchManager.inst.CurrentResearch);
				JobHandle job = JobManager.Instance.GetJob(jobId);
				if (job != null)
				{
					NotificationData data = NotificationFactory.Instance.CreateData("research_finish", job.LeftTime(), new string[]
					{
						ResearchManager.inst.CurrentResearch.Name
					});
					CityManager.BuildingItem buildingFromType = CityManager.inst.GetBuildingFromType("university");
					if (buildingFromType == null)
					{
						D.error("Can not find build from type =university", new object[0]);
						return;
					}
					data.Data = this.GetNotificationExtraData(data.ID, "LPFocusSpecificBuilding", new string[]
					{
						"buildingType",
						"university",
						"id",
						buildingFromType.mID.ToString()
					});
					this.Send(data);
				}
			}
		}
	}

	private void CreateForgeFinish()
	{
		if (this.CheckIDCanSend("equip_produced"))
		{
			JobHandle job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_FORGE);
			if (job != null)
			{
				Hashtable jobData = job.Data as Hashtable;
				if (jobData == null || !jobData.ContainsKey("item_property_id") || jobData["item_property_id"] == null)
				{
					return;
				}
				// item_property_id must be numeric, since int.Parse throws otherwise.
				int id = int.Parse(jobData["item_property_id"].ToString());
				ConfigEquipmentMainInfo equipmentInfo = ConfigManager.inst.GetEquipmentMain(BagType.Hero).GetData(id);
				NotificationData notificationData = NotificationFactory.Instance.CreateData("equip_produced", job.LeftTime(), new string[]
				{
					equipmentInfo.LocName
				});
				CityManager.BuildingItem buildingFromType = CityManager.inst.GetBuildingFromType("forge");
				if (buildingFromType == null)
				{
					D.error("Can not find build from type =forge", new object[0]);
					return;
				}
				notificationData.Data = this.GetNotificationExtraData(notificationData.ID, "LPFocusSpecificBuilding", new string[]
				{
					"id",
					buildingFromType.mID.ToString(),
					"buildingType",
					"forge"
				});
				this.Send(notificationData);
			}
		}
	}

	private void LoadNotifications()
	{
		// flag keeps this fixed batch to one run per Clear.
		if (this.flag)
		{
			return;
		}
		this.flag = true;
		this.CreateBuildFinish();
		this.CreateTimeChest();
		this.CreateProtectedTime();
		this.CheckResFull();
		this.CreateResearchFinish();
		this.CreateForgeFinish();
		this.CreateTroopNotification();
		this.CreateDragonNotification();
		this.CreatePitNotifycation();
	}

	/// <summary>
	/// Only farms are checked, and the farm that fills soonest wins. Example: farms full in 300.7
	/// and 1200 seconds give one notice at (int)300.7 = 300 seconds. With no farms, buildingItem
	/// stays null and nothing is sent.
	/// </summary>
	private void CheckResFull()
	{
		if (this.CheckIDCanSend("resource_building_full"))
		{
			List<CityManager.BuildingItem> buildingsByType = CityManager.inst.GetBuildingsByType("farm");
			CityManager.BuildingItem buildingItem = null;
			float earliestFullTime = float.MaxValue;
			for (int i = 0; i < buildingsByType.Count; i++)
			{
				ResouceGenSpeedData resouceGenSpeedData = new ResouceGenSpeedData();
				resouceGenSpeedData.SetData(buildingsByType[i]);
				float fullLeftTime = resouceGenSpeedData.GetFullLeftTime();
				if (fullLeftTime < earliestFullTime)
				{
					buildingItem = buildingsByType[i];
					earliestFullTime = fullLeftTime;
				}
			}
			if (buildingItem != null)
			{
				NotificationData notificationData = NotificationFactory.Instance.CreateData("resource_building_full", (int)earliestFullTime, new string[0]);
				notificationData.Data = this.GetNotificationExtraData(notificationData.ID, "LPFocusSpecificBuilding", new string[]
				{
					"id",
					buildingItem.mID.ToString(),
					"buildingType",
					"farm"
				});
				this.Send(notificationData);
			}
		}
	}

	/// <summary>
	/// Builds the payload JSON by concatenation, writing each value verbatim between quotes.
	/// extraData holds key/value pairs, so its length must be even. Example: id build_finish, class
	/// LPFocusSpecificBuilding and pairs id 42 and buildingType farm give
	/// {"notification_id":"build_finish","data":{"classname":"LPFocusSpecificBuilding","id":"42","buildingType":"farm"}}.
	/// With no pairs, data is an empty object.
	/// </summary>
	private string GetNotificationExtraData(string id, string className, params string[] extraData)
	{
		string json = "{\"notification_id\":";
		json = json + "\"" + id + "\",\"data\":{";
		// classname is written only when the first key is present.
		if (extraData.Length > 0 && !string.IsNullOrEmpty(extraData[0]))
		{
			int written = 0;
			json += "\"classname\":";
			json = json + "\"" + className + "\",";
			for (int i = 0; i < extraData.Length; i += 2)
			{
				if (string.IsNullOrEmpty(extraData[i]))
				{
					break;
				}
				json = json + "\"" + extraData[i] + "\":";
				json = json + "\"" + extraData[i + 1] + "\"";
				written += 2;
				// No comma follows the last pair.
				if (written < extraData.Length)
				{
					json += ",";
				}
			}
		}
		json += "}}";
		return json;
	}

	/// <summary>
	/// Makes two passes over the same training jobs. The first schedules train_finish for non-trap
	/// units and the second train_trap_finish for traps, each gated by its own CheckIDCanSend.
	/// </summary>
	private void CreateTroopNotification()
	{
		if (this.CheckIDCanSend("train_finish"))
		{
			Dictionary<long, JobHandle> jobs = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_TRAIN_TROOP);
			if (jobs != null)
			{
				Dictionary<long, JobHandle>.ValueCollection.Enumerator enumerator = jobs.Values.GetEnumerator();
				while (enumerator.MoveNext())
				{
					JobHandle job = enumerator.Current;
					if (job != null)
					{
						Hashtable jobData = job.Data as Hashtable;
						if (jobData == null)
						{
							continue;
						}
						string troopClass = string.Empty;
						if (jobData.ContainsKey("troop_class"))
						{
							troopClass = jobData["troop_class"].ToString();
						}
						if (string.IsNullOrEmpty(troopClass))
						{
							continue;
						}
						Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(troopClass);
						if (unitInfo != null && !(unitInfo.Type == "trap"))
						{
							string paramString = ScriptLocalization.Get(string.Format("{0}{1}", unitInfo.ID, "_name"), false);
							NotificationData notificationData = NotificationFactory.Instance.CreateData("train_finish", job.LeftTime(), new string[]
							{
								paramString
							});
							CityManager.BuildingItem buildingFromType = CityManager.inst.GetBuildingFromType(unitInfo.FromBuildingType);
							if (buildingFromType == null)
							{
								D.error("Can not find build from type =" + unitInfo.FromBuildingType, new object[0]);
								// A missing source building ends the whole method, so any
								// remaining jobs and the trap pass are skipped.
								return;
							}
							notificationData.Data = this.GetNotificationExtraData(notificationData.ID, "LPFocusSpecificBuilding", new string[]
							{
								"id",
								buildingFromType.mID.ToString(),
								"buildingType",
								unitInfo.FromBuildingType
							});
							this.Send(notificationData);
						}
					}
				}
			}
		}
		if (this.CheckIDCanSend("train_trap_finish"))
		{
			Dictionary<long, JobHandle> jobs = JobManager.Instance.GetJobDictByClass(JobEvent.JOB_TRAIN_TROOP);
			if (jobs != null)
			{
				Dictionary<long, JobHandle>.ValueCollection.Enumerator enumerator = jobs.Values.GetEnumerator();
				while (enumerator.MoveNext())
				{
					JobHandle job = enumerator.Current;
					if (job != null)
					{
						Hashtable jobData = job.Data as Hashtable;
						if (jobData == null)
						{
							continue;
						}
						string troopClass = string.Empty;
						if (jobData.ContainsKey("troop_class"))
						{
							troopClass = jobData["troop_class"].ToString();
						}
						if (string.IsNullOrEmpty(troopClass))
						{
							continue;
						}
						Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(troopClass);
						// The double negation matches only units whose Type is trap.
						if (unitInfo != null && !(unitInfo.Type != "trap"))
						{
							string paramString = ScriptLocalization.Get(string.Format("{0}{1}", unitInfo.ID, "_name"), false);
							NotificationData notificationData = NotificationFactory.Instance.CreateData("train_trap_finish", job.LeftTime(), new string[]
							{
								paramString
							});
							CityManager.BuildingItem buildingFromType = CityManager.inst.GetBuildingFromType(unitInfo.FromBuildingType);
							if (buildingFromType == null)
							{
								D.error("Can not find build from type =" + unitInfo.FromBuildingType, new object[0]);
								return;
							}
							notificationData.Data = this.GetNotificationExtraData(notificationData.ID, "LPFocusSpecificBuilding", new string[]
							{
								"id",
								buildingFromType.mID.ToString(),
								"buildingType",
								unitInfo.FromBuildingType
							});
							this.Send(notificationData);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True only with a pending link, a ready engine and no dialog or popup open.
	/// </summary>
	private bool CanGoto
	{
		get
		{
			return !string.IsNullOrEmpty(this._gotoParam) && GameEngine.IsReady() && UIManager.inst.IsDialogClear && UIManager.inst.IsPopupClear;
		}
	}

	/// <summary>
	/// Dispatches now when possible. If the engine is ready but windows are open, it waits for
	/// OnWindowClear; if the engine is not ready, it flags the link so the next Initialize
	/// subscribes.
	/// </summary>
	public void SetGotoParam(string content)
	{
		this._gotoParam = content;
		if (this.CanGoto)
		{
			this.GotoFromNotificationData();
		}
		else if (GameEngine.IsReady())
		{
			UIManager.inst.OnWindowClear += this.OnWindowClear;
		}
		else
		{
			this.needToGoto = true;
		}
	}

	/// <summary>
	/// Parses the JSON written by GetNotificationExtraData. When its data has a buildingType, it
	/// rebuilds the classname plus a content object (buildingType and an optional id) into link
	/// JSON. Invalid JSON is logged and ignored.
	/// </summary>
	public void OnReviceNotificationData(string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			return;
		}
		Hashtable notification = null;
		try
		{
			notification = (Utils.Json2Object(data, true) as Hashtable);
		}
		catch (Exception)
		{
			D.error("ReviceNotificationData is Illegal Json , data is " + data, new object[0]);
		}
		if (notification == null)
		{
			return;
		}
		if (notification.ContainsKey("data") && notification["data"] != null)
		{
			Hashtable target = notification["data"] as Hashtable;
			if (target.ContainsKey("buildingType") && target["buildingType"] != null)
			{
				Dictionary<string, string> linkData = new Dictionary<string, string>();
				linkData.Add("classname", target["classname"].ToString());
				Hashtable content = new Hashtable();
				content.Add("buildingType", target["buildingType"].ToString());
				if (target.ContainsKey("id") && target["id"] != null)
				{
					content.Add("id", target["id"].ToString());
				}
				linkData.Add("content", Utils.Object2Json(content));
				this._gotoParam = Utils.Object2Json(linkData);
			}
			// This decision runs even when data had no buildingType, so an earlier pending link
			// may be followed here.
			if (this.CanGoto)
			{
				this.GotoFromNotificationData();
			}
			else if (GameEngine.IsReady())
			{
				UIManager.inst.OnWindowClear += this.OnWindowClear;
			}
			else
			{
				this.needToGoto = true;
			}
		}
	}

	/// <summary>
	/// Tries the activity manager's pit data first, and falls back to the explore payload only if
	/// the first try scheduled nothing.
	/// </summary>
	public void CreatePitNotifycation()
	{
		PitActivityData pitData = ActivityManager.Intance.pitData;
		if (!this.CreatePitNotifycation(pitData))
		{
			pitData = PitExplorePayload.Instance.ActivityData;
			this.CreatePitNotifycation(pitData);
		}
	}

	private bool CreatePitNotifycation(PitActivityData pitActivityData)
	{
		if (pitActivityData != null && pitActivityData.CurSignupData != null)
		{
			int alertLead = 300;
			// The alert fires 300 seconds before the start: start 10000 and server time 9000 give
			// 10000 − 9000 − 300 = 700 seconds. A start within 300 seconds, or already past, sends
			// nothing and returns false.
			int remainTime = pitActivityData.CurSignupData.StartTime - NetServerTime.inst.ServerTimestamp - alertLead;
			if (remainTime > 0)
			{
				NotificationData data = NotificationFactory.Instance.CreateData("abyss_start", remainTime, new string[0]);
				this.Send(data);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs only for players without dragon data. It schedules a notice while the dragon lair's
	/// training job is unfinished, using the localized notification_dragon_finish text directly
	/// instead of a factory config.
	/// </summary>
	public void CreateDragonNotification()
	{
		if (PlayerData.inst.dragonData != null)
		{
			return;
		}
		CityManager.BuildingItem buildingFromType = CityManager.inst.GetBuildingFromType("dragon_lair");
		if (buildingFromType == null)
		{
			return;
		}
		long mTrainingJobID = buildingFromType.mTrainingJobID;
		if (mTrainingJobID > 0L)
		{
			JobHandle unfinishedJob = JobManager.Instance.GetUnfinishedJob(mTrainingJobID);
			if (unfinishedJob != null)
			{
				int remainTime = unfinishedJob.LeftTime();
				string message = ScriptLocalization.Get("notification_dragon_finish", false);
				NotificationData notificationData = new NotificationData();
				notificationData.RemainTime = remainTime;
				notificationData.Message = message;
				CityManager.BuildingItem buildingFromType2 = CityManager.inst.GetBuildingFromType("dragon_lair");
				if (buildingFromType2 == null)
				{
					D.error("Can not find build from type =dragon_lair", new object[0]);
					return;
				}
				// dragon_ready becomes the payload's notification_id.
				notificationData.Data = this.GetNotificationExtraData("dragon_ready", "LPFocusSpecificBuilding", new string[]
				{
					"id",
					buildingFromType2.mID.ToString(),
					"buildingType",
					"dragon_lair"
				});
				this.Send(notificationData);
			}
		}
	}

	/// <summary>
	/// Cancels native alarms when the bridge exists, resets the request code, and empties the
	/// queue, caps and send records. Resetting flag lets the next Start rebuild the built-in
	/// notifications.
	/// </summary>
	private void Clear()
	{
		if (this.nativeObj != null)
		{
			this.nativeObj.Call("clearAllNotificationAlarm", new object[]
			{
				this.ANDRIOD_REQUEST_CODE
			});
			this.nativeObj.Call("clearAllNotificationAlarm", new object[0]);
			this.ANDRIOD_REQUEST_CODE = 0;
		}
		this.localCaches.Clear();
		this.sendCount.Clear();
		this.sendTime.Clear();
		this.flag = false;
	}
}
