/*
 * Level-up popup for the lord. OnShow looks up the hero point entry for the given level, fills the
 * level, power and skill-point labels and the reward cells, then records the level in the local
 * stats table and sends it to the server. Closing queues the same rewards into
 * RewardsCollectionAnimator and closes the popup. OnClose releases the portrait texture, resumes
 * the tutorial paused in OnShow, and calls CitadelSystem.OpenLordLevelUpPopUp when it receives a
 * parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class LordLevelUp : UI.Popup
{
	[System.Serializable]
	protected class Panel
	{
		public UILabel level;
		public UILabel power;
		public UILabel talentpoint;
		/// <summary>
		/// Reward cells filled by position in OnShow. The config entry is expected to hold six
		/// rewards.
		/// </summary>
		public List<ItemRewardInfo> items = new List<ItemRewardInfo>(6);
		public UITexture lordimage;
		public UITexture headerbg;
	}

	public class Parameter : Popup.PopupParameter
	{
		public int level;
	}

	[SerializeField] Panel panel;
	/// <summary>
	/// Set from the Parameter in OnShow and reused by PlayCloseAnimation to look up the same reward
	/// list.
	/// </summary>
	public int curLevel;
	
	public void OnCloseButtonClick ()
	{
		// A coroutine runs synchronously up to its first yield, so the rewards are queued and
		// CollectItems is called before the next line closes the popup.
		StartCoroutine (PlayCloseAnimation ());
		OnAnimationFinished ();
	}
	
	IEnumerator PlayCloseAnimation ()
	{
		HeroPointData hpd = ConfigManager.inst.DB_Hero_Point.GetHeroPointData( curLevel.ToString() );
		if (hpd != null)
		{
			RewardsCollectionAnimator.Instance.Clear ();
			
			foreach (var item in hpd.Rewards.rewards)
			{
				// Reward keys are item ids stored as strings, and int.Parse throws on a key that
				// is not numeric.
				int itemid = int.Parse( item.Key );
				int itemcount = item.Value;
				
				ItemStaticInfo isi = ConfigManager.inst.DB_Items.GetItem( itemid );
				
				ItemRewardInfo.Data irid = new ItemRewardInfo.Data ();
				irid.count = itemcount;
				irid.icon = isi.ImagePath;
				RewardsCollectionAnimator.Instance.items.Add (irid);
			}

			RewardsCollectionAnimator.Instance.CollectItems (false);
		}

        yield return null;
	}
	
	void OnAnimationFinished ()
	{
		UIManager.inst.ClosePopup (ID, new Popup.PopupParameter ());
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		TutorialManager.Instance.Pause ();
		AudioManager.Instance.PlaySound ("sfx_ui_levelup", false);

		// orgParam must be a LordLevelUp.Parameter. Otherwise the "as" cast gives null and reading
		// level throws.
		curLevel = (orgParam as Parameter).level;
		
		HeroPointData hpd = ConfigManager.inst.DB_Hero_Point.GetHeroPointData( curLevel.ToString() );
		// Without a config entry for this level, the labels keep their previous text and neither
		// the stats update nor the server request is made.
		if (hpd == null)
			return;
		
		panel.level.text = I2.Loc.ScriptLocalization.Get ("barracks_02_uppercase_level", true)+" "+hpd.Level;
		panel.power.text = "+" + hpd.Power;
		panel.talentpoint.text = "+" + hpd.SkillPoints;
		BuilderFactory.Instance.HandyBuild (panel.lordimage, PlayerData.inst.userData.PortraitPath, null);
		BuilderFactory.Instance.HandyBuild (panel.headerbg, "Texture/lord_level_up_banner", null);
		
		// Only logs a warning. Cells are then filled by position, one per reward.
		if (hpd.Rewards.rewards.Count != 6)
		{
			Debug.LogWarning ("wrong rewards count!!!");
		}
		int cnt = 0;
		foreach (var item in hpd.Rewards.rewards)
		{
			int itemid = int.Parse( item.Key );
			int itemcount = item.Value;
			
			ItemRewardInfo.Data irid = new ItemRewardInfo.Data ();
			
			ItemStaticInfo isi = ConfigManager.inst.DB_Items.GetItem( itemid );
			irid.name = I2.Loc.ScriptLocalization.Get(isi.Loc_Name_Id, true);
			irid.icon = isi.ImagePath;
			irid.count = itemcount;
			irid.quality = isi.Quality;
			irid.itemId = isi.internalId;
			
			panel.items[cnt].SeedData ( irid );
			++cnt;
		}

		// Stores the notified level in the local stats table. The timestamp is UpdateTime scaled
		// by 1000 and truncated to long, so 12.3456 becomes 12345.
		Hashtable ht = new Hashtable ();
		ht ["uid"] = PlayerData.inst.uid;
		ht ["value"] = curLevel;
		ht ["name"] = "last_notify_level";
		DB.DBManager.inst.DB_Stats.Update (ht, (long)(NetServerTime.inst.UpdateTime * 1000d));

		// Reports the level to the server so the same level is recorded as notified there too.
		MessageHub.inst.GetPortByAction ("Hero:notifyLastLevel").SendRequest (
			Utils.Hash ("uid", PlayerData.inst.uid, "level", curLevel)
		);
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		BuilderFactory.Instance.Release (panel.lordimage);
		TutorialManager.Instance.Resume ();
		// Only a non-null parameter leads on to CitadelSystem.OpenLordLevelUpPopUp.
		if (orgParam != null)
		{
			CitadelSystem.inst.OpenLordLevelUpPopUp ();
		}
	}
}
