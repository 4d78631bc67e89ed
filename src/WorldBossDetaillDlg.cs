/*
 * Shows a world boss on a map tile and lets the player start a rally against it. OnShow resolves
 * the tile from the passed coordinate and clones a 3D preview of the boss. It then fills the
 * labels and rewards from the boss record and its config, and subscribes to per-second ticks and
 * record removal. OnSecond counts the lifetime down and closes the dialog when the boss record
 * disappears or the time runs out. OnHide unsubscribes and destroys the preview clone.
 */
using UnityEngine;
using I2.Loc;
using UI;
using DB;
using System.Collections.Generic;
using System;

public class WorldBossDetaillDlg : Dialog {
	public UILabel title;
	public UILabel desc;
	public UITexture monsterIcon;
	public RewardNormalItem[] rewardItems;
	public UILabel spirit;
	public UIButton attackBt;
	public UILabel remainTimeLabel;
	public PVEMonsterPreview previewPrefab;


	private Coordinate _targetLocation;
	private TileData _tileData;
	private GameObject monster;
	private PVEMonsterPreview preview;
	public UIProgressBar progress;
	public UILabel progressValue;
	private bool _open = false;
	private int remainTime = 0;
	private int totalTime = 1;
	public class Parameter : Dialog.DialogParameter {
		public Coordinate coordinate;
	}

	public override void OnShow(UIControler.UIParameter orgParam) {
		base.OnShow(orgParam);

		Parameter param = orgParam as Parameter;
		if (orgParam != null) {
			_targetLocation = param.coordinate;
			_tileData = PVPMapData.MapData.GetReferenceAt(_targetLocation);
		}
		monster = GameObject.Instantiate(previewPrefab.gameObject) as GameObject;
		NGUITools.SetActive(monster, true);
		preview = monster.GetComponent<PVEMonsterPreview>();
		// NGUITools.SetLayer puts the clone and its children on the UI3D layer.
		NGUITools.SetLayer(monster, LayerMask.NameToLayer("UI3D"));
		preview.InitializeCharacter(_tileData);
		UpdateUI();
		AddEventHandler();

	}

	void AddEventHandler() {
		
		Oscillator.Instance.secondEvent += OnSecond;
		DBManager.inst.DB_WorldBossDB.onDataRemoved += OnRemoveData;
	}

	void OnRemoveData()
	{
		
		// The removal event carries no id, so every removal causes a lookup, and the dialog closes
		// only when this tile's boss record is gone.
		DB.WorldBossData data = DBManager.inst.DB_WorldBossDB.Get(_tileData.ResourceId);
		if(data == null)
		{
			//有数据删除说明这个野蛮人死亡了，需要关闭UI
			OnCloseHandler();
			return;
		}
	}

	public override void OnOpen(UIControler.UIParameter orgParam) {
		base.OnOpen(orgParam);
	}

	public override void OnClose(UIControler.UIParameter orgParam) {
		base.OnClose(orgParam);
	}

	void OnSecond(int serverTime)
	{
		// The countdown is decremented once a second from the value set in UpdateUI, not
		// recomputed from server time.
		remainTime --;
		DB.WorldBossData data = DBManager.inst.DB_WorldBossDB.Get(_tileData.ResourceId);
		if(data == null)
		{
			//有数据删除说明这个野蛮人死亡了，需要关闭UI
			RemoveEventHandler();
			OnCloseHandler();
			return;
		}
		progress.value = data.Progress;
		progressValue.text = data.HP.ToString()+"%";
        // With remainTime at 1 this tick shows 0; on the next tick it becomes -1, is clamped to 0,
        // the bar empties and the dialog closes.
        if(remainTime < 0)
        {
            remainTime = 0;
            OnCloseHandler();
			progress.value = 0;
			return;
        }
        remainTimeLabel.text = Utils.FormatTime(remainTime);

	}

	void CheckAttack() {
	}

	public void OnCloseHandler() {
		UIManager.inst.CloseDlg();
	}

	public void OnInfoHandler() {
		UIManager.inst.OpenPopup("InfoKingdom", new InfoKingdom.Parameter { initIndex = 1 });
	}
	private void Clear()
	{
		for (int i = 0; i < rewardItems.Length; i++) {
			rewardItems[i].Clear();
		}
		// Destroys the preview clone made in OnShow; each show makes a new one.
		GameObject.Destroy(monster);
		preview = null;
	}
	void RemoveEventHandler() {
		// The Oscillator is touched only when it reports itself available.
		if (Oscillator.IsAvailable) {
			Oscillator.Instance.secondEvent -= OnSecond;
		}
		DBManager.inst.DB_WorldBossDB.onDataRemoved -= OnRemoveData;
	}

	void UpdateUI() {
		if (_tileData == null)
		{
			return;
		}
		
		// Attack is enabled only for a non-foreigner whose city is in the same kingdom K as the
		// boss tile.
		attackBt.isEnabled = !PlayerData.inst.userData.IsForeigner && _tileData.Location.K == PlayerData.inst.playerCityData.cityLocation.K;
		DB.WorldBossData data = DBManager.inst.DB_WorldBossDB.Get(_tileData.ResourceId);
		if (data != null)
		{
			var _kingdomInfo = ConfigManager.inst.DB_WorldBoss.GetData(data.configId);
			// Remaining time is the configured lifetime minus time since placement: a lifetime of
			// 3600 with the boss placed 600 seconds ago leaves 3000.
			int passTime = NetServerTime.inst.ServerTimestamp - (int)data.placeTime;
			totalTime = _kingdomInfo.DispearTime;
			remainTime = totalTime - passTime;
			remainTimeLabel.text = Utils.FormatTime(remainTime);
			progress.value = data.Progress;
			progressValue.text = data.HP.ToString()+"%";
			desc.text = _kingdomInfo.LocalDesc;
            if (title != null)
            {

                string boss = _kingdomInfo.LocalName;
                string lvl = "id_lv_num";
                Dictionary<string, string> arg = new Dictionary<string, string>();
                arg.Add("0", _kingdomInfo.Level.ToString());

                // Placeholder 0 in the level string is filled with the boss level, and the boss
                // name follows after a space.
                title.text = ScriptLocalization.GetWithPara(lvl, arg, true) + " " + boss;
            }
			spirit.text = _kingdomInfo.StaminaCost.ToString();
			// generate items
			rewardItems[0].SetData(RewardNormalItem.RewardType.item, ScriptLocalization.Get(_kingdomInfo.DisplayItemName_1, true),Utils.GetUITextPath() + _kingdomInfo.DisplayItemImage_1);
			rewardItems[1].SetData(RewardNormalItem.RewardType.item, ScriptLocalization.Get(_kingdomInfo.DisplayItemName_2, true),Utils.GetUITextPath() + _kingdomInfo.DisplayItemImage_2);
			rewardItems[2].SetData(RewardNormalItem.RewardType.item, ScriptLocalization.Get(_kingdomInfo.DisplayItemName_3, true),Utils.GetUITextPath() + _kingdomInfo.DisplayItemImage_3);
			rewardItems[3].SetData(RewardNormalItem.RewardType.item, ScriptLocalization.Get(_kingdomInfo.DisplayItemName_4, true),Utils.GetUITextPath() + _kingdomInfo.DisplayItemImage_4);
            rewardItems[4].SetData(RewardNormalItem.RewardType.item, string.Empty, Utils.GetUITextPath() + "item_mystery_box");
			DB.HeroData hero = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
			// The cost is shown in red when the hero's stamina is below it, the same case
			// AttackHandler blocks.
			if (hero.spirit < _kingdomInfo.StaminaCost)
			{
				spirit.color = Color.red;
			}
			else
			{
				spirit.color = Color.white;
			}				
			_open = PlayerData.inst.allianceId > 0;
		}
	}

	public void AttackHandler() {
		// The checks run in order: alliance, free march slot, boss still present, enough stamina;
		// the first failure returns, and only a missing boss returns with no message.
		if (PlayerData.inst.allianceId <= 0) {
			string text = "toast_not_join_alliance";
			UIManager.inst.toast.Show(ScriptLocalization.Get(text, true), null, 4f, false);
			return;
		}
		if(DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
		{
			GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
			return;
		}
        
		DB.HeroData hero =  DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
		DB.WorldBossData data = DBManager.inst.DB_WorldBossDB.Get(_tileData.ResourceId);
		var _kingdomInfo = data != null ? ConfigManager.inst.DB_WorldBoss.GetData(data.configId) : null;
		if (data != null)
		{
            int energy =  _kingdomInfo.StaminaCost;
			if (hero.spirit < energy) {
                UIManager.inst.toast.Show(ScriptLocalization.Get("monster_attack_not_enough_stamina_description", true));
				return;
			}
		}
        else
        {
            return;
        }
		// Opens a rally march aimed at the boss tile, passing on the boss id and the stamina cost.
		UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter {
			location = _targetLocation,
			marchType = MarchAllocDlg.MarchType.startGveRally,
			bossIndex = data.bossId,
            energyCost = _kingdomInfo.StaminaCost
        }, true, true, true);
	}

	public override void OnHide(UIControler.UIParameter orgParam) {
		base.OnHide(orgParam);
		// Unsubscribing here pairs with the subscription made in OnShow.
		RemoveEventHandler();
		Clear();
	}

}
