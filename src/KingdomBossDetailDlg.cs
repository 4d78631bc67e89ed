/*
 * Shows the details of one kingdom boss tile. OnShow reads the tile at the given coordinate,
 * spawns a 3D preview of the boss, loads the award icons and asks the server how many attacks the
 * player has used in that kingdom. The reply handler fills in the boss details through UpdateUI,
 * then writes the used/max count and sets the attack button. Because that count check runs last,
 * it decides whether the button is enabled. AttackHandler checks march slots and the count again
 * before opening the march dialog, and OnHide destroys the preview that OnShow created.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using I2.Loc;

public class KingdomBossDetailDlg: UI.Dialog {
	private const string DAMAGE_AWARD_PATH = "Texture/ItemIcons/item_gve_kill_chest_6";
	private const string KILL_AWARD_PATH = "Texture/ItemIcons/item_gve_kill_chest_6";
	private const string AUCTION_AWARD_PATH = "Texture/ItemIcons/icon_iap_gold2";

	public class Parameter : UI.Dialog.DialogParameter {
		public Coordinate coordinate;
	}

	public UILabel title;
	public UILabel desc;
	public UITexture monsterIcon;
	public RewardNormalItem[] rewardItems;

	public UILabel spirit;
	public UIButton attackBt;
	public UILabel normalTip;

	public UIProgressBar progressBar;
	public UILabel progressDesc;
	
	public PVEMonsterPreview previewPrefab;

	private Coordinate _targetLocation;
	private TileData _tileData;
	private GameObject monster;
	private PVEMonsterPreview preview;
	private bool _open;

	public UITexture damageAwardImage;
	public UITexture killIAwardmage;
	public UITexture auctionAwardImage;

	public UITexture damageRewardBg;
	public UITexture killRewardBg;
	public UITexture auctionRewardBg;

	int _currentCount;
	/// <summary>
	/// Number of reward slots SetRewardItem may still fill. OnShow resets it to the length of
	/// rewardItems.
	/// </summary>
	int _maxReward = 3;

	private void LoadAwardsTextures() {
		BuilderFactory.Instance.HandyBuild(this.damageAwardImage, DAMAGE_AWARD_PATH, null, false, true, string.Empty);
		BuilderFactory.Instance.HandyBuild(this.killIAwardmage, KILL_AWARD_PATH, null, false, true, string.Empty);
		BuilderFactory.Instance.HandyBuild(this.auctionAwardImage, AUCTION_AWARD_PATH, null, false, true, string.Empty);

		Utils.SetItemNormalBackground(this.damageRewardBg, 0);
		Utils.SetItemNormalBackground(this.killRewardBg, 0);
		Utils.SetItemNormalBackground(this.auctionRewardBg, 0);
	}

	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		Parameter p = orgParam as Parameter;
		
		if(orgParam != null) {
			_targetLocation = p.coordinate;
			_tileData = PVPMapData.MapData.GetReferenceAt(_targetLocation);
		}

		_maxReward = rewardItems.Length;
		// Each show makes a new copy of the preview prefab on the UI3D layer, and Clear destroys
		// it on hide.
		monster = GameObject.Instantiate(previewPrefab.gameObject) as GameObject;
		NGUITools.SetActive(monster, true);
		preview = monster.GetComponent<PVEMonsterPreview>();
		NGUITools.SetLayer(monster, LayerMask.NameToLayer("UI3D"));
		preview.InitializeCharacter(_tileData);

		spirit.text = ScriptLocalization.Get ("pve_monster_uppercase_attack", true);
		
		// Title and description stay empty until the getTimes reply arrives, because UpdateUI runs
		// only from OnCallBack.
		desc.text = string.Empty;
		title.text = string.Empty;

		LoadAwardsTextures();

		CheckCount ();
	}

	public void OnViewHelp()
	{
		UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter(){ id = "help_worldboss_reward" });
	}

	private void CheckCount()
	{
		Hashtable param = new Hashtable ();
		param.Add ("kingdom_id", _targetLocation.K);
		RequestManager.inst.SendRequest ("WorldBoss:getTimes", param, OnCallBack, true);
	}

	private void OnCallBack(bool success, object result)
	{
		if (success && result != null) 
		{
			Hashtable data = result as Hashtable;
			_currentCount = Utils.TryParseInt(data, "times");
			UpdateUI();

			// Falls back to 10 when the attack_worldboss_num_max config entry is missing. UpdateUI
			// and AttackHandler repeat the same lookup.
			int maxCount = 10;
			GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("attack_worldboss_num_max");
			if ( gameConfigInfo != null  )
			{
				maxCount = gameConfigInfo.ValueInt;
			}

			// Replaces the 0 count that UpdateUI has just written. For example, times 10 with a
			// maximum of 10 turns the label red and disables the button, while times 3 keeps it
			// white and enabled.
			spirit.text = ScriptLocalization.Get ("pve_monster_uppercase_attack", true) + "    (" + _currentCount +"/" + maxCount +")";

			if(_currentCount >= maxCount) {
				spirit.color = Color.red;
				attackBt.isEnabled = false;
			} else {
				spirit.color = Color.white;
				attackBt.isEnabled = true;
			}
		}	
	}

	public void OnCloseHandler()
	{
		UIManager.inst.CloseDlg(null);
	}

	void Clear()
	{
		for(int i = 0; i < rewardItems.Length; i++) {
			rewardItems[i].Clear();
		}

		GameObject.Destroy(monster);
		preview = null;
	}

	private void UpdateUI()
	{
		if(_tileData == null) {
			return;
		}
	
		// The attack button is hidden and the tip shown in two cases: the player is a foreigner on
		// the map and PVPMap.InHeitudi is false for the target, or the player's city lies in a
		// different kingdom from the target.
		if ((PVPSystem.Instance.Map.IsForeigner() && !PVPMap.InHeitudi (_targetLocation))
		    || PlayerData.inst.playerCityData.cityLocation.K != _targetLocation.K) {
			attackBt.isEnabled = false;
			NGUITools.SetActive(attackBt.gameObject, false);
			NGUITools.SetActive(normalTip.gameObject, true);
		} else {
			attackBt.isEnabled = _tileData.Location.K == PlayerData.inst.playerCityData.cityLocation.K;
			NGUITools.SetActive(attackBt.gameObject, true);
			NGUITools.SetActive(normalTip.gameObject, false);
		}

		DB.KingdomBossData kingdomBossData = _tileData.KingdomBossData;
		// Remaining troop share as a float. For example, 450 of 1000 gives 0.45, shown as
		// "45.00%".
		float value = (float)kingdomBossData.CurrentTroopCount / (float)kingdomBossData.StartTroopCount;
		progressBar.value = value;
		progressDesc.text = string.Format("{0:0.00%}", value);

		KingdomBossStaticInfo si = ConfigManager.inst.DB_KingdomBoss.GetItem(kingdomBossData.configId);
		if(si != null) {
			int bossLevel = si.BossLevel;
			desc.text = si.GetTalk();
			
			if(title != null) {
				string name = si.LocalName;
				Dictionary<string, string> para = new Dictionary<string, string>();
				para.Add("0", bossLevel.ToString());
				// The title is the localized id_lv text followed directly by the level, a space
				// and the localized boss name.
				title.text = Utils.XLAT("id_lv") + bossLevel + " " + name;
			}

			int maxCount = 10;
			GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("attack_worldboss_num_max");
			if ( gameConfigInfo != null  )
			{
				maxCount = gameConfigInfo.ValueInt;
			}
			int current = 0;
			// The count written here is always 0, and OnCallBack overwrites it with the real count
			// as soon as this method returns.
			spirit.text = ScriptLocalization.Get ("pve_monster_uppercase_attack", true) + "    (" + current +"/" + maxCount +")";
		}
	}

	/// <summary>
	/// Fills slots in reward order while _maxReward allows and skips rewards beyond the slot array.
	/// Each filled slot uses up one unit of _maxReward, so after a show no more than the slot count
	/// is written in total across calls.
	/// </summary>
	void SetRewardItem(Reward reward)
	{
		if (reward == null) return;

		List<Reward.RewardsValuePair> rewards = reward.GetRewards();
		for (int i = 0; i < rewards.Count; ++i) {
			Reward.RewardsValuePair rvp = rewards[i];
			if(_maxReward == 0 || i >= rewardItems.Length) continue;

			ItemStaticInfo ii = ConfigManager.inst.DB_Items.GetItem(rvp.internalID);

			rewardItems[i].SetData(RewardNormalItem.RewardType.item, ii.LocName, ii.ImagePath);
			_maxReward--;
		}
	}

	public void AttackHandler()
	{
		// Refuses the attack when every march slot is in use, before the attack count is checked.
		if (DB.DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot) {
			GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage ();
			return;
		}

		int maxCount = 10;
		GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("attack_worldboss_num_max");
		if ( gameConfigInfo != null  )
		{
			maxCount = gameConfigInfo.ValueInt;
		}

		if (_currentCount >= maxCount) 
		{
			UIManager.inst.toast.Show (ScriptLocalization.Get ("monster_attack_not_enough_stamina_description", true), null, 4f, false);
		}
		else
		{
			UIManager.inst.OpenDlg ("MarchAllocDlg", 
				new MarchAllocDlg.Parameter ()
				{
					location = _targetLocation,
					marchType = MarchAllocDlg.MarchType.worldBossAttack,
					energyCost = 0,
				},
				true, true, true);
		}

	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{ 
		base.OnHide(orgParam);
		// Releases the reward slot data and the preview object that OnShow created.
		Clear();
	}
}
