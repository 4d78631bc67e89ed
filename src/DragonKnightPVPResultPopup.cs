/*
 * Shows the outcome of a dragon knight PVP fight. OnOpen plays a win or lose sound, sets the
 * banner, and fills the left panel with the player's side and the right panel with the opponent's,
 * whose result is the inverse from GetOppWin. For arena fights it also shows the old and new score
 * with the change, and sets m_PlayVFX; Update consumes that flag on a later frame to play the
 * tier-up effect. OnClose runs the callback and clears the third-party inventory, and OnCompare
 * opens the comparison popup with the same fighters.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class DragonKnightPVPResultPopup : Popup
{
	public class Parameter : PopupParameter
	{
		public DB.UserData source;

		public DB.AllianceData sourceAlliance;

		public DB.DragonKnightData sourceDK;

		public List<DB.InventoryItemData> sourceEquipments;

		public int sourceDamage;

		public int sourceHeal;

		public int sourceTalent1;

		public int sourceTalent2;

		public int sourceTalent3;

		public DB.UserData target;

		public DB.AllianceData targetAlliance;

		public DB.DragonKnightData targetDK;

		public List<DB.InventoryItemData> targetEquipments;

		public int targetDamage;

		public int targetHeal;

		public int targetTalent1;

		public int targetTalent2;

		public int targetTalent3;

		public int win;

		public int totalRounds;

		public int time;

		public long oldSocre;

		public long score;

		public long oppScore;

		public bool isArena;

		/// <summary>
		/// The callback is left out when the parameter is serialized to JSON.
		/// </summary>
		[Pathfinding.Serialization.JsonFx.JsonIgnore]
		public Action callback;
	}

	public const string WIN_IMAGE = "Texture/DragonKnight/DungeonTexture/dragon_knight_pvp_result_win";

	public const string LOSE_IMAGE = "Texture/DragonKnight/DungeonTexture/dragon_knight_pvp_result_lose";

	public DragonKnightPVPResultPanel m_LeftPanel;

	public DragonKnightPVPResultPanel m_RightPanel;

	public UITexture m_Result;

	public UILabel m_TotalRound;

	public UILabel m_OldScore;

	public UILabel m_NewScore;

	public UILabel m_ScoreDiff;

	public UISprite m_Up;

	public UISprite m_Down;

	public DKArenaTierUpVFX m_VFX;

	public bool m_PlayVFX;

	private Parameter m_Parameter;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		m_Parameter = orgParam as Parameter;
		if (m_Parameter != null)
		{
			// Only win == 1 plays the win sound; a draw plays the lose sound.
			if (m_Parameter.win == 1)
			{
				AudioManager.Instance.StopAndPlaySound("sfx_dragon_knight_pvp_win");
			}
			else
			{
				AudioManager.Instance.StopAndPlaySound("sfx_dragon_knight_pvp_lose");
			}
			// A draw (2) or any other value keeps the empty path.
			string resultPath = string.Empty;
			switch (m_Parameter.win)
			{
			case 0:
				resultPath = LOSE_IMAGE;
				break;
			case 1:
				resultPath = WIN_IMAGE;
				break;
			}
			BuilderFactory.Instance.HandyBuild(m_Result, resultPath, null, false);
			m_LeftPanel.SetData(m_Parameter.source, m_Parameter.sourceAlliance, m_Parameter.sourceDK, m_Parameter.sourceDamage, m_Parameter.sourceHeal, m_Parameter.score, m_Parameter.win);
			m_RightPanel.SetData(m_Parameter.target, m_Parameter.targetAlliance, m_Parameter.targetDK, m_Parameter.targetDamage, m_Parameter.targetHeal, m_Parameter.oppScore, GetOppWin());
			m_TotalRound.text = string.Format(Utils.XLAT("dragon_knight_pvp_round_num"), m_Parameter.totalRounds);
			// Non-arena fights stop here and leave the score labels unset.
			if (!m_Parameter.isArena)
			{
				return;
			}
			m_OldScore.text = m_Parameter.oldSocre.ToString();
			m_NewScore.text = m_Parameter.score.ToString();
			// Example: old 1200, new 1185 gives -15, so the label reads "15" in red with the down
			// arrow. A change of zero also shows red and the down arrow.
			long scoreDiff = m_Parameter.score - m_Parameter.oldSocre;
			m_ScoreDiff.text = Math.Abs(scoreDiff).ToString();
			m_ScoreDiff.color = ((scoreDiff > 0) ? Color.green : Color.red);
			m_Up.gameObject.SetActive(scoreDiff > 0);
			m_Down.gameObject.SetActive(scoreDiff <= 0);
			// The effect is deferred to Update, which acts once and clears the flag.
			m_PlayVFX = true;
		}
	}

	private void Update()
	{
		if (m_PlayVFX)
		{
			m_PlayVFX = false;
			DKArenaTitleReward oldTitleReward = ConfigManager.inst.DB_DKArenaTitleReward.GetTitleRewardByScore(m_Parameter.oldSocre);
			DKArenaTitleReward newTitleReward = ConfigManager.inst.DB_DKArenaTitleReward.GetTitleRewardByScore(m_Parameter.score);
			// The effect plays only if the new title's minimum score is above the old title's
			// maximum, that is, a move up a tier. Staying in a tier or dropping shows nothing.
			if (oldTitleReward != null && newTitleReward != null && newTitleReward.ScoreMin > oldTitleReward.ScoreMax)
			{
				m_VFX.SetData(oldTitleReward.ImagePath, newTitleReward.ImagePath);
				m_VFX.Play();
			}
		}
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		if (m_Parameter != null && m_Parameter.callback != null)
		{
			m_Parameter.callback();
		}
		DB.DBManager.inst.DB_Gems.ClearThirdPartyInventory();
	}

	private int GetOppWin()
	{
		// Mirrors the result for the opponent: a loss becomes a win and a win a loss, a draw stays
		// a draw, and an unknown value becomes 0 (loss).
		switch (m_Parameter.win)
		{
		case 0:
			return 1;
		case 1:
			return 0;
		case 2:
			return 2;
		default:
			return 0;
		}
	}

	public void OnCompare()
	{
		// The player's new score goes in as sourceScore and oppScore as targetScore. The
		// comparison popup shows them in its knight panels.
		UIManager.inst.OpenPopup("DragonKnight/DragonKnightPVPComparisonPopup", new DragonKnightPVPComparisonPopup.Parameter
		{
			source = m_Parameter.source,
			sourceDK = m_Parameter.sourceDK,
			sourceEquipments = m_Parameter.sourceEquipments,
			sourceTalent1 = m_Parameter.sourceTalent1,
			sourceTalent2 = m_Parameter.sourceTalent2,
			sourceTalent3 = m_Parameter.sourceTalent3,
			sourceScore = m_Parameter.score,
			target = m_Parameter.target,
			targetDK = m_Parameter.targetDK,
			targetEquipments = m_Parameter.targetEquipments,
			targetTalent1 = m_Parameter.targetTalent1,
			targetTalent2 = m_Parameter.targetTalent2,
			targetTalent3 = m_Parameter.targetTalent3,
			targetScore = m_Parameter.oppScore
		});
	}

	public void OnOkay()
	{
		UIManager.inst.ClosePopup(ID);
	}
}
