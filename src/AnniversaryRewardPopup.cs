using UI;
using System.Collections.Generic;
/// <summary>
/// Popup that, on open, fills one reward container per champion config row and a separate container
/// for the worship reward, whose amounts are scaled by a factor derived from config.
/// </summary>
public class AnniversaryRewardPopup: Popup
{
	public AnniversaryRewardContainer[] rewards;
	public UILabel title;
	public UILabel desc;
	public AnniversaryRewardContainer normalRewardContainer;

	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		UpdateUI();
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(ID);
	}

	private void UpdateUI()
	{
		title.text = I2.Loc.ScriptLocalization.Get("event_1_year_tournament_rewards_name", true);
		desc.text = I2.Loc.ScriptLocalization.Get("event_1_year_tournament_rewards_description", true);

		string extDesc = string.Empty;

		GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_worshipped_times");
		Dictionary<string, string> para = new Dictionary<string, string>();
		int maxPraiseTime = 50;
		int maxPraise = 1000;
		if(gameConfigInfo != null)
		{
			maxPraiseTime = gameConfigInfo.ValueInt;
			// A zero or negative config value falls back to 50, which keeps the division below
			// from hitting zero.
			if(maxPraiseTime <= 0)
				maxPraiseTime = 50;
		}

		para.Add("1", maxPraise + string.Empty);
		// Integer division: 1000 / 50 = 20, while a configured value of 300 gives 3.
		int factor = maxPraise / maxPraiseTime;
		extDesc = I2.Loc.ScriptLocalization.GetWithPara("event_1_year_tournament_praise_rewards_description", para, true);

		List<AnniversaryChampionMainInfo> mainInfos = ConfigManager.inst.DB_AnniversaryChampionMain.GetAllData();
		int id = 0;
		Reward normalReward = null;
		for(int i = 0; i < mainInfos.Count; i ++)
		{
			AnniversaryChampionMainInfo mainInfo = mainInfos[i];
			AnniversaryChampionRewardInfo rewardInfo = ConfigManager.inst.DB_AnniversaryChampionRewards.GetItem(mainInfo.RewardId);
			// Containers are filled in config-row order, so rewards needs at least as many entries
			// as there are champion rows.
			rewards[i].SetData(mainInfo.LocalName, rewardInfo.Rewards, 1);
			if(normalReward == null)
			{
				// The worship reward is read from the first row's AnnvWorshipedRewardId only;
				// later rows are not consulted.
				rewardInfo = ConfigManager.inst.DB_AnniversaryChampionRewards.GetItem(mainInfo.AnnvWorshipedRewardId);
				normalReward = rewardInfo.Rewards;
			}
		}
		normalRewardContainer.SetData(extDesc, normalReward, factor);
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
	}
}
