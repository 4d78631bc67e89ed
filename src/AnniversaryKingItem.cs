/*
 * Displays one champion slot of the anniversary tournament. The first SetData draws a player who
 * holds the slot. The second overload draws a placeholder, and the first one hands off to it when
 * the slot's Uid is above 6000000000. Both paths use CalculateTime for the challenge cooldown and
 * subscribe OnProcess to Oscillator.secondEvent while the event has started, so RefreshTime
 * redraws the countdown each second until it reaches zero. HideButtons and CanWorkship decide
 * which buttons are shown or greyed, from the owner's uid, the event state and the slot's worship
 * time. Clear must be called to drop the per-second subscription.
 */
using System.Collections.Generic;
using UI;
using I2.Loc;
using UnityEngine;

public class AnniversaryKingItem : MonoBehaviour {
	public const string IMAGE_PREFIX = "Texture/Hero/player_portrait_"; 

	public UILabel title = null;
	public UILabel userName = null;
	public UITexture playerIcon = null;
	
	public GameObject worshipBt = null;
	public GameObject benefitBt = null;

	public AllianceSymbol symbol = null;

	public UILabel worshipCount = null;

	public UILabel tip = null;

	/// <summary>
	/// Seconds left on the challenge cooldown; it is decremented by OnProcess and clamped to 0 in
	/// RefreshTime.
	/// </summary>
	private int remainTime = 0;
	public UILabel timeLabel = null;

	public GameObject challengeBt =null;
	/// <summary>
	/// Slot shown last, with -1 meaning none. The placeholder overload compares against it to skip
	/// redrawing the same slot.
	/// </summary>
	private int _slotIndex = -1;

	private AnniversaryManager.AnniversarySlotData _slotData;
	private AnniversaryChampionMainInfo _mainInfo;
	private int _worshipRemain = 0;
	public void SetData(AnniversaryManager.AnniversarySlotData data, AnniversaryChampionMainInfo info) {
		// The previous slot data is kept so the code can detect a change from a real uid to a
		// placeholder and skip reloading an unchanged portrait.
		AnniversaryManager.AnniversarySlotData oldData = _slotData;
		_slotData = data;
		CalculateTime(data.Slot);
	
		RefreshTime();

		if (AnniversaryManager.Instance.IsStart())
		{
			AddEventHandler();
		}
		long maxUid = 6000000000;

		if(_slotData.Uid > maxUid)
		{
			// The real-player path below sets _slotIndex to this same slot. Resetting it to -1
			// makes the overload's _slotIndex != slotIndex test pass, so the placeholder is
			// actually drawn.
			if (oldData != null && oldData.Uid <= maxUid)
				_slotIndex = -1;
			SetData(info, data.Slot);
			return;
		}

		NGUITools.SetActive(symbol.gameObject, false);
		if(!string.IsNullOrEmpty(data.AllianceTag))
		{
			NGUITools.SetActive(symbol.gameObject, true);
			symbol.SetSymbols(data.AllianceSymbol);
		}
		_slotIndex = data.Slot;
		title.text = info.LocalName;
		_mainInfo = info;
		userName.text = _slotData.Name;
		Color c = new Color(1f, 1f, 0.92f);
		if(_slotData.Uid == PlayerData.inst.uid)
		{
			c = new Color(1f, 0.8f, 0f);
		}
		userName.color = c;

		worshipCount.text = Utils.FormatShortThousandsLong(data.WorshippedCount);
		if (benefitBt != null)
		{
			NGUITools.SetActive(benefitBt.gameObject, _slotData.Uid == PlayerData.inst.uid);
			NGUITools.SetActive(tip.gameObject, false);
		}
		
		if(challengeBt != null)
		{
			NGUITools.SetActive(challengeBt.gameObject, true);
		}

		// CanWorkship only greys or restores the button. HideButtons below decides whether it is
		// visible at all, and once the event is finished the button is never set back to normal
		// here.
		if(!CanWorkship())
		{
			GreyUtility.Grey(worshipBt);
		}
		else
		{
			if(!AnniversaryManager.Instance.IsFinish())
				GreyUtility.Normal(worshipBt);
		}
		
		HideButtons();
		string tex = DB.UserData.GetPortraitIconPath(data.Portrait);
		// When the same player stays in the slot, the texture is not set again; only the text
		// fields above are refreshed.
		if (oldData != null && oldData.Uid == _slotData.Uid)	// avoid reload portrait
			return;
		Utils.SetPortrait(playerIcon, AnniversaryKingItem.IMAGE_PREFIX + data.Portrait);
	}

	public void Clear()
	{
		RemoveEventHandler();
	}

	private void AddEventHandler()
	{
		// Removing first keeps repeated SetData calls from adding OnProcess twice, which would
		// make the countdown drop two seconds per tick.
		RemoveEventHandler();
		Oscillator.Instance.secondEvent += OnProcess;
	}

	private void RemoveEventHandler()
	{
		// The instance is only touched when Oscillator.IsAvailable reports it, so Clear can run
		// during teardown.
		if(Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnProcess;
		}
	}

	private void CalculateTime(int slotIndex)
	{
		// Before the event starts there is no cooldown, and the challenge button stays disabled.
		if (!AnniversaryManager.Instance.IsStart())
		{
			remainTime=0;
			if(challengeBt!=null)
			{
				UIButton button=challengeBt.GetComponent<UIButton>();
				button.isEnabled=false;
			}
			return;
		}

		// This is the number of seconds elapsed in the current server day.
		_worshipRemain = NetServerTime.inst.ServerTimestamp % 86400;
		int startTime = AnniversaryManager.Instance.Data.GetChallengeTime(slotIndex);
		int attackCd = 30 * 60;
		GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_attack_cd");
		if(gameConfigInfo != null)
		{
			attackCd = gameConfigInfo.ValueInt;
		}
		
		// Example: attackCd 1800, challenge start 1000, server time 2000 gives 1800 - 1000 = 800
		// seconds left, so the button is disabled until RefreshTime reaches zero.
		remainTime = attackCd - (NetServerTime.inst.ServerTimestamp - startTime);
		
		if(remainTime > 0 && challengeBt!=null)
		{
			UIButton button=challengeBt.GetComponent<UIButton>();
			button.isEnabled=false;
		}
	}

	private void OnProcess(int time)
	{
		remainTime --;
		_worshipRemain--;
		RefreshTime();
	}

	private void RefreshTime()
	{
		string timeText = ScriptLocalization.Get("event_1_year_tournament_challenge_button", true) + " " + Utils.FormatTime(remainTime, false, false);
		// At zero the countdown stops itself, and the challenge button is enabled only while the
		// event is between start and finish.
		if (remainTime <= 0)
		{
			RemoveEventHandler();
			remainTime=0;
			if (challengeBt != null)
			{
				UIButton button = challengeBt.GetComponent<UIButton>();
				button.isEnabled = AnniversaryManager.Instance.IsStart() && !AnniversaryManager.Instance.IsFinish();
			}
			timeText = ScriptLocalization.Get("event_1_year_tournament_challenge_button", true);
		}

		if (timeLabel != null)
		{
			timeLabel.text = timeText;
		}
	}

	public void SetData(AnniversaryChampionMainInfo info, int slotIndex)
	{
		if (AnniversaryManager.Instance.IsStart())
		{
			AddEventHandler();
		}

		// A repeated call for the same slot only re-subscribes the timer and leaves the
		// placeholder as drawn.
		if (_slotIndex != slotIndex)
		{
			CalculateTime(slotIndex);
			NGUITools.SetActive(symbol.gameObject, false);
			RefreshTime();
			_slotIndex = slotIndex;
			title.text = info.LocalName;
			_mainInfo = info;
			Color c = new Color(1f, 1f, 0.92f);
			userName.text = ScriptLocalization.Get("id_mysterious_troops_name", true);
			userName.color = c;
			
			worshipCount.text = "0";
			if (benefitBt != null)
			{
				NGUITools.SetActive(benefitBt.gameObject, false);
			}
			

			GreyUtility.Grey(worshipBt);
			if (tip != null)
			{
				NGUITools.SetActive(tip.gameObject, true);
			}
			
			SetDefaultIcon();
			HideButtons();
		}
	}

	public void SysBenefit()
	{
		// Only the slot's own holder can open the march dialog, with isChangellen false.
		if(_slotData.Uid == PlayerData.inst.uid)
		{
			AnniversarySendMarchDlg.Parameter parameter = new AnniversarySendMarchDlg.Parameter();
			parameter.isChangellen = false;
			UIManager.inst.OpenDlg("Anniversary/AnniversarySendMarchDlg",parameter, true, true, true);
		}
	}

	public void OnWorkship()
	{
		if(_slotData.Uid == PlayerData.inst.uid)
			return;
		// The default level 6 applies when the config row is absent.
		int cityLevel = 6;
		GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_worship_city_level_limit");
		if(gameConfigInfo != null)
		{
			cityLevel = gameConfigInfo.ValueInt;
		}
		if(PlayerData.inst.CityData.mStronghold.mLevel < cityLevel)
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("0", cityLevel + string.Empty);
			string desc = ScriptLocalization.GetWithPara("toast_1_year_tournament_praise_level_low", para, true);
			UIManager.inst.toast.Show(desc, null, 4.0f, false);
			return;
		}
		AnniversaryManager.Instance.Workship(_slotData.Slot);
	}

	public void OnChallenge()
	{
		// A player who already holds a title gets a toast naming that slot instead of a challenge.
		if(AnniversaryManager.Instance.IsKing())
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			int slot = AnniversaryManager.Instance.GetKingSlot(PlayerData.inst.uid);
			AnniversaryChampionMainInfo mainInfo = ConfigManager.inst.DB_AnniversaryChampionMain.GetData(slot + string.Empty);
			if (mainInfo != null)
			{
				para.Add("1", mainInfo.LocalName);
			}
			string desc = ScriptLocalization.GetWithPara("toast_1_year_tournament_title_taken", para, true);
			UIManager.inst.toast.Show(desc, null, 4.0f, false);
			return;
		}
		int cityLevel = 6;
		GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_challenge_level_min");
		if (gameConfigInfo != null)
		{
			cityLevel = gameConfigInfo.ValueInt;
		}

		int currentCityLevel = PlayerData.inst.CityData.mStronghold.mLevel;
		// Example: slot holder at level 25, own level 20 and a configured gap of 5 gives 25 - 20 =
		// 5 >= 5, so the challenge is refused. The gap rule is skipped for Uids of 6000000000 and
		// above.
		int disCitylevel = _slotData.CityLevel - currentCityLevel;
		int _disCityLevel = 0;
		gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_challenge_level_disc_min");
		if (gameConfigInfo != null)
			_disCityLevel = gameConfigInfo.ValueInt;
		if (currentCityLevel < cityLevel || (disCitylevel >= _disCityLevel && _slotData.Uid < 6000000000))
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("1", cityLevel.ToString());
			para.Add("2", _disCityLevel.ToString());
			string desc = ScriptLocalization.GetWithPara("toast_1_year_tournament_level_too_low", para, true);
			UIManager.inst.toast.Show(desc, null, 4.0f, false);
			return;
		}

		AnniversaryKingDetailPopup.Parameter parameter = new AnniversaryKingDetailPopup.Parameter();
		parameter.slotData = _slotData;
		parameter.mainInfo = _mainInfo;
		parameter.slotIndex = _slotIndex;
		UIManager.inst.OpenPopup("Anniversary/AnniversaryKingDetailPopup", parameter);
	}

	private void SetDefaultIcon()
	{
		Utils.SetPortrait(playerIcon, string.Empty);
	}

	private void HideButtons()
	{
		
		// The holder cannot worship or challenge their own slot.
		if(_slotData.Uid == PlayerData.inst.uid)
		{
			NGUITools.SetActive(worshipBt.gameObject, false);
			if(challengeBt != null)
			{
				NGUITools.SetActive(challengeBt.gameObject, false);
			}
		}
			
		if(challengeBt != null && AnniversaryManager.Instance.IsFinish())
		{
			NGUITools.SetActive(challengeBt.gameObject, false);
		}

		if (_slotData.Uid == PlayerData.inst.uid && AnniversaryManager.Instance.IsStart() && !AnniversaryManager.Instance.IsFinish())
		{
			if(benefitBt != null)
			{
				NGUITools.SetActive(benefitBt.gameObject, true);	
			}
			
		}
		else
		{
			if(benefitBt != null)
			{
				NGUITools.SetActive(benefitBt.gameObject, false);	
			}
			
		}

		int workshipTime = AnniversaryManager.Instance.Data.GetWorkshipTime(_slotData.Slot);
		// Integer division then multiplication rounds down to the start of the server day. For
		// example, 100000 / 86400 = 1, and 1 * 86400 = 86400.
		int workshipT = (NetServerTime.inst.ServerTimestamp) / 86400;
		workshipT *= 86400;
		// A worship time after today's boundary means the slot was already worshipped today, so
		// the button is hidden. It is shown again only once the event has finished, if that
		// worship came before EndTime.
		if(workshipTime > workshipT)
		{
			NGUITools.SetActive(worshipBt.gameObject, false);
			if (workshipTime < AnniversaryManager.Instance.EndTime && AnniversaryManager.Instance.IsFinish())
			{
				NGUITools.SetActive(worshipBt.gameObject, true);
			}
		}
		if(_slotData.Uid > 6000000000)
		{
			NGUITools.SetActive(worshipBt.gameObject, false);
		}
	}

	private bool CanWorkship()
	{
		if(_slotData.Uid == PlayerData.inst.uid)
			return false;
		
		int workshipTime = AnniversaryManager.Instance.Data.GetWorkshipTime(_slotData.Slot);
		int workshipT = (NetServerTime.inst.ServerTimestamp) / 86400;
		workshipT *= 86400;
		// With the config row present, this branch returns the stronghold level check directly.
		// Otherwise the code falls through to the same check with the default level 6.
		if(workshipTime < workshipT || (AnniversaryManager.Instance.IsFinish() && workshipTime < AnniversaryManager.Instance.EndTime))
		{
			GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_worship_city_level_limit");
			if(gameConfigInfo != null)
				return PlayerData.inst.CityData.mStronghold.mLevel >= gameConfigInfo.ValueInt;
		}
		
		int cityLevel = 6;
		GameConfigInfo gameConfigInfo1 = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_worship_city_level_limit");
		if(gameConfigInfo1 != null)
		{
			cityLevel = gameConfigInfo1.ValueInt;
		}
		int currentCityLevel = PlayerData.inst.CityData.mStronghold.mLevel;
		if(currentCityLevel < cityLevel)
		{
			return false;
		}
		return true;
	}
}
