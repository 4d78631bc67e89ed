/*
 * Opening splash before a dragon knight PVP fight. OnOpen fills the left side with the local
 * player and their arena score and the right side with the opponent. It also hides the battle HUD
 * buttons and shows the speed-up and skip buttons according to VIP privileges. The battle starts
 * when the popup closes, unless OnSkip was used, which auto-attacks instead.
 */
using UI;
using UnityEngine;

public class DragonKnightPVPSplashPopup : Popup
{
	public class Parameter : PopupParameter
	{
		public DB.UserData target;

		public DB.DragonKnightData targetDK;

		public DB.UserDKArenaData targetArena;
	}

	public DragonKnightUserPanel m_LeftUser;

	public DragonKnightUserPanel m_RightUser;

	public DragonKnightPanel m_LeftDK;

	public DragonKnightPanel m_RightDK;

	public UIButton SkipButton;

	public DragonKnightSpeedUpButton SpeedButton;

	private bool m_Skip;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		AudioManager.Instance.StopAndPlaySound("sfx_dragon_knight_battle_boss");
		Parameter parameter = orgParam as Parameter;
		DB.UserDKArenaData currentData = DB.DBManager.inst.DB_DKArenaDB.GetCurrentData();
		m_LeftUser.SetData(PlayerData.inst.userData);
		// 1000 is shown when there is no arena record, on both sides.
		m_LeftDK.SetData(PlayerData.inst.dragonKnightData, true, (currentData != null) ? currentData.score : 1000L);
		m_RightUser.SetData(parameter.target);
		m_RightDK.SetData(parameter.targetDK, true, (parameter.targetArena != null) ? parameter.targetArena.score : 1000L);
		VIP_Level_Info vIPLevelInfo = PlayerData.inst.hostPlayer.VIPLevelInfo;
		bool vIPActive = PlayerData.inst.hostPlayer.VIPActive;
		DragonKnightSystem.Instance.Controller.BattleHud.HideButtons();
		// The speed button needs an active VIP with either speed-up privilege; the skip button
		// needs the skip privilege.
		SpeedButton.gameObject.SetActive(vIPActive && (vIPLevelInfo.ContainsPrivilege("dk_dungeon_speedup_2") || vIPLevelInfo.ContainsPrivilege("dk_dungeon_speedup_4")));
		SkipButton.gameObject.SetActive(vIPActive && vIPLevelInfo.ContainsPrivilege("dk_dungeon_skip"));
		SpeedButton.Restore = false;
		SpeedButton.callback = delegate
		{
			DragonKnightSystem.Instance.Controller.BattleHud.SpeedButton.Reset();
		};
	}

	public void OnSkip()
	{
		Time.timeScale = 1f;
		// OnClose checks this flag and calls BattleManager.Start only when it is false.
		m_Skip = true;
		BattleManager.Instance.AutoAttack();
		UIManager.inst.ClosePopup(ID);
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		// The HUD buttons hidden in OnOpen come back on every close, skipped or not.
		DragonKnightSystem.Instance.Controller.BattleHud.ShowButtons();
		if (!m_Skip)
		{
			BattleManager.Instance.Start();
		}
	}

	public void OnStartGame()
	{
		UIManager.inst.ClosePopup(ID);
	}

	private void OnTutorialFinished()
	{
		BattleManager.Instance.Start();
		// Unsubscribes itself, so it runs once per subscription.
		TutorialManager.Instance.onTutotialFinished -= OnTutorialFinished;
	}
}
