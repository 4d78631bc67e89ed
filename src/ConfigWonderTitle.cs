/*
 * Holds wonder title definitions parsed by "id" and overlays live nomination state on them.
 * BuildDB fills the id and internal-ID maps, a list ordered by sort, and a backup copy of that
 * list. UpdateWonderTitleData takes a hashtable whose keys are title ids and whose values hold a
 * nominee's fields, writes a fresh NominatedUserInfo onto each matching title, restores sort order
 * and raises onWonderTitleDataUpdated. The records are shared objects, so nomination changes show
 * through Get, the list and the backup alike.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using DB;

public class WonderTitleInfo
{
	/// <summary>
	/// Holder for one nominee's details, filled from the server hashtable in UpdateWonderTitleData.
	/// </summary>
	public class NominatedUserInfo
	{
		/// <summary>
		/// On the same clock as the server timestamp it is subtracted from in
		/// TitleCoolDownLeftTime.
		/// </summary>
		private int titleCdTime;
		private long userId;
		private string userName;
		private string portrait;
		private string userImage;
		private string allianceName;

		public int TitleCdTime
		{
			get
			{
				return titleCdTime;
			}
			set
			{
				titleCdTime = value;
			}
		}

		public long UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}

		public string Portrait
		{
			get
			{
				return portrait;
			}
			set
			{
				portrait = value;
			}
		}

		public string UserImage
		{
			get
			{
				return userImage;
			}
			set
			{
				userImage = value;
			}
		}

		public string AllianceName
		{
			get
			{
				return allianceName;
            }
			set
			{
				allianceName = value;
			}
		}
	}

	/// <summary>
	/// An int here, while ConfigWonderTitle.KING_ID is the string "1" used for id-keyed lookups.
	/// </summary>
	public const int KING_ID = 1;

	public int internalId ;
	[Config(Name="id")]
	public string id;
	[Config(Name="type")]
	public int    titleType;
	[Config(Name="sort")]
	public int    sort;
	[Config(Name="cd")]
	public int    cdTime;
	[Config(Name="name")]
	public string name;
	[Config(Name="icon")]
	public string icon;
	[Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits benefits;

	private bool isNominated = false;
	private NominatedUserInfo nominatedUser;

	public List<Benefits.BenefitValuePair> GetTitleBenefits()
	{
		if(benefits != null)
		{
			return benefits.GetBenefitsPairs();
		}
		
		// Null when the row has no Benefits data.
		return null;
	}

	public string Name
	{
	    get
	    {
	        return Utils.XLAT(name);
	    }
	}

	public bool IsNominated
	{
		get
		{
			return isNominated;
		}
		set
		{
			isNominated = value;
		}
	}

	public NominatedUserInfo NominatedUser
	{
		get
		{
			return nominatedUser;
		}
		set
		{
			nominatedUser = value;
		}
	}

	public int TitleCoolDownLeftTime
	{
		get
		{
			if (nominatedUser != null)
			{
				// e.g. TitleCdTime 1000 and server time 940 give 60; the value goes negative once
				// the cooldown has passed.
				return nominatedUser.TitleCdTime - NetServerTime.inst.ServerTimestamp;
			}
			// -1 marks a missing nominee record, though the subtraction above can also produce -1.
			return -1;
		}
	}
}

public class ConfigWonderTitle
{
	public const string KING_ID = "1";

	private Dictionary<string, WonderTitleInfo> datas;
	private Dictionary<int, WonderTitleInfo> dicByUniqueId;

	private List<WonderTitleInfo> backupWonderTitleInfoList;
	private List<WonderTitleInfo> wonderTitleInfoList = new List<WonderTitleInfo>();

	public Action onWonderTitleDataUpdated;

	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<WonderTitleInfo, string>(res as System.Collections.Hashtable, "id", out datas, out dicByUniqueId);

		foreach(var data in datas.Values)
		{
			if(data == null)
				continue;

			if(string.IsNullOrEmpty(data.id))
				continue;
			wonderTitleInfoList.Add(data);
		}

		wonderTitleInfoList.Sort(
			delegate (WonderTitleInfo a, WonderTitleInfo b) {
				return a.sort.CompareTo (b.sort);
			}
		);

		// The copy holds the same WonderTitleInfo objects, so it keeps membership and order but
		// not nomination values, which forceUpdate resets separately.
		backupWonderTitleInfoList = new List<WonderTitleInfo>(wonderTitleInfoList.ToArray());
	}

	public List<WonderTitleInfo> GetWonderTitleInfoList()
	{
		return wonderTitleInfoList;
	}

	public List<WonderTitleInfo> GetWonderTitleInfoListByType(int titleType)
	{
		if(wonderTitleInfoList != null)
		{
			// FindAll returns a new list, so sorting it below leaves wonderTitleInfoList
			// untouched.
			List<WonderTitleInfo> titles = wonderTitleInfoList.FindAll(
				delegate(WonderTitleInfo x) {
				return x.titleType == titleType;
			});
			if(titles != null)
            {
                titles.Sort(
                    delegate(WonderTitleInfo a, WonderTitleInfo b) {
                        return a.sort.CompareTo(b.sort);
                    }
                );

                return titles;
            }
		}

		return null;
	}

	public WonderTitleInfo Get(int interalId)
	{
		if(dicByUniqueId.ContainsKey(interalId))
			return dicByUniqueId[interalId];
		return null;
	}

	public WonderTitleInfo Get(string id)
	{
		if(datas.ContainsKey(id))
			return datas[id];
		return null;
	}

	public void UpdateWonderTitleData(Hashtable data, bool forceUpdate = false)
	{
		if (forceUpdate)
		{
			// Rebuilds the list from the backup, then gives every title an empty nominee and
			// clears IsNominated, so titles absent from data end up unnominated.
			wonderTitleInfoList = new List<WonderTitleInfo>(backupWonderTitleInfoList.ToArray());
			wonderTitleInfoList.ForEach(x =>{
				x.IsNominated = false;
				x.NominatedUser = new WonderTitleInfo.NominatedUserInfo();
			});
		}

		// With null data the method returns before the callback, even after a forced reset.
		if(data == null)
		    return;

		IEnumerator enumerator = data.Keys.GetEnumerator();
		while(enumerator.MoveNext())
		{
			string key = enumerator.Current.ToString();
			int cdTime = 0;
			long uid = 0;
			string name = string.Empty;
			string portrait = "0";
            string avatar = string.Empty;
            string alliance = string.Empty;

            Hashtable val = data[key] as Hashtable;
			if(val == null)
				continue;

			// cd_time and alliance are read only when present; the other fields are read
			// unconditionally.
			if(val.ContainsKey("cd_time"))
				DatabaseTools.UpdateData(val, "cd_time", ref cdTime);
			DatabaseTools.UpdateData(val, "uid", ref uid);
			DatabaseTools.UpdateData(val, "name", ref name);
			DatabaseTools.UpdateData(val, "portrait", ref portrait);
			DatabaseTools.UpdateData(val, "icon", ref avatar);
			if (val.ContainsKey("alliance"))
			    DatabaseTools.UpdateData(val, "alliance", ref alliance);

			// Keys that match no title id are ignored.
			WonderTitleInfo updateInfo = wonderTitleInfoList.Find(
				delegate(WonderTitleInfo x) {
				return x.id == key;
			});
			if (updateInfo != null)
			{
				// Removing and re-adding moves the title to the end; the sort after the loop
				// restores sort order.
				wonderTitleInfoList.Remove(updateInfo);

				WonderTitleInfo.NominatedUserInfo userInfo = new WonderTitleInfo.NominatedUserInfo();
				userInfo.TitleCdTime = cdTime;
				userInfo.Portrait = portrait;
				userInfo.UserId = uid;
				userInfo.UserName = name;
                userInfo.UserImage = avatar;
                userInfo.AllianceName = alliance;

				// A uid of 0 or below marks the title as not nominated while still storing the
				// nominee record.
				updateInfo.IsNominated = userInfo.UserId > 0 ? true : false;
				updateInfo.NominatedUser = userInfo;

				wonderTitleInfoList.Add(updateInfo);
			}
		}

		wonderTitleInfoList.Sort(
			delegate (WonderTitleInfo a, WonderTitleInfo b) {
				return a.sort.CompareTo (b.sort);
			}
		);

		// Listeners run once per call, after the list is sorted.
		if(onWonderTitleDataUpdated != null)
			onWonderTitleDataUpdated();
	}
}
