/*
 * Tracks hero portrait state: whether portraits flagged new in config are still unseen, whether a
 * portrait may be used, and a server request to unlock one. Unseen status lives in per-user prefs
 * keyed "hero_profile_" plus the profile id, where 1 means unseen. HasNewHeroProfile reads these
 * prefs and SetProfileNewStatus writes them, so clearing them removes the new state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;

public class HeroProfileUtils
{
	public static bool HasNewHeroProfile()
	{
		List<HeroProfileInfo> hpinfoList = ConfigManager.inst.DB_HeroProfile.GetHeroProfileInfoList();
		if (hpinfoList != null)
		{
			for (int i = 0; i < hpinfoList.Count; i++)
			{
				if (hpinfoList[i].IsNew)
				{
					// The default of 1 means a flagged profile whose pref was never written counts
					// as unseen.
					int value = PlayerPrefsEx.GetIntByUid("hero_profile_" + hpinfoList[i].id, 1);
					if (value == 1)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// With the default argument this writes 0 for every flagged profile, which marks them all as
	/// seen.
	/// </summary>
	public static void SetProfileNewStatus(bool isNew = false)
	{
		List<HeroProfileInfo> hpinfoList = ConfigManager.inst.DB_HeroProfile.GetHeroProfileInfoList();
		if (hpinfoList != null)
		{
			for (int i = 0; i < hpinfoList.Count; i++)
			{
				if (hpinfoList[i].IsNew)
				{
					PlayerPrefsEx.SetIntByUid("hero_profile_" + hpinfoList[i].id, isNew ? 1 : 0);
				}
			}
		}
	}

	public static bool IsUnlockedHeroPortrait(int heroProfileId)
	{
		HeroProfileInfo profileInfo = ConfigManager.inst.DB_HeroProfile.GetByImageIndex(heroProfileId);
		// A portrait counts as unlocked if it has no config entry, if it is not marked locked, or
		// if the user has unlocked it.
		return profileInfo == null ||
			!profileInfo.IsLocked ||
			PlayerData.inst.userData.IsPortraitUnlocked(heroProfileId);
	}

	public static void UnlockHeroProfile(int heroProfileId, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("portrait", heroProfileId);
		MessageHub.inst.GetPortByAction("Player:unlockPortrait").SendRequest(postData, (bool ret, object data) =>
		{
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}
}
