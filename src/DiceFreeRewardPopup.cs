/*
 * Shows the dice event's free-reward popup, which has a top-up gold reward panel and a daily-score
 * reward panel, both filled from the shared DicePayload.Instance.TempDiceData. OnShow stores an
 * optional claim callback and draws the panels. The two claim buttons call CollectReward with type
 * 0 or 1, which sends "casino:crapsClaim". On success the reply is decoded into the shared data,
 * the panels are redrawn, the collect effect plays and the callback runs. The other buttons close
 * the popup and either open the store or refresh daily quests before opening the daily activities
 * popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class DiceFreeRewardPopup : Popup
{	
	public UILabel freeRewardHint;
	public UILabel totalTopupGoldAmount;
	public UILabel collectedItemCount;
	public UILabel remainedItemCount;
	public UIButton topupButton;
	public UIButton topupClaimButton;

	public UILabel dailyRequiredHint;
	public UILabel dailyRewardItemCount;
	public UIButton dailyRewardClaimButton;
	public UIButton dailyRewardGotoButton;

	public UITexture freeRewardTexture;
	public UITexture dailyRewardItemTexture;
	
	/// <summary>
	/// Copy of RemainedGoldClaim taken at the last UpdateUI, and it decides which top-up button is
	/// visible.
	/// </summary>
	private long _remainedClaim = 0;
	/// <summary>
	/// If OnShow gets no Parameter, the handler from an earlier show is kept, because the field is
	/// not reset here.
	/// </summary>
	private Action _freeClaimedHandler = null;

	public class Parameter : Popup.PopupParameter
	{
		public Action freeClaimedHandler;
	}
	
	public override void OnShow(UIControler.UIParameter orgParam = null)
	{
		base.OnShow(orgParam);	
		
		// The as-cast yields null both for a null argument and for a plain PopupParameter.
		Parameter p = orgParam as Parameter;
		if(p != null){
			_freeClaimedHandler = p.freeClaimedHandler;
		}

		UpdateUI();
	}
	
	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup(ID);
	}

	public void OnTopupBtnPressed()
	{
		// The popup is closed before the store opens, so the store does not appear under it.
		OnCloseBtnPressed ();
		Utils.ShowIAPStore();
	}

	public void OnTopupClaimBtnPressed()
	{
		CollectReward (0);
	}

	public void OnDailyGotoBtnPressed()
	{
		// The popup closes and the daily activities popup opens only when the server reports
		// success; on failure nothing changes on screen.
		RequestManager.inst.SendRequest("Quest:refreshDailyQuest", null,
		(bool ret, object data) =>
		{
			if(ret)
			{
				OnCloseBtnPressed();
				UIManager.inst.OpenPopup("DailyActivy/DailyActiviesPopup", null);
			}
		});
	}

	public void OnDailyClaimBtnPressed()
	{
		CollectReward (1);
	}

	/// <summary>
	/// The type is 0 for the top-up reward and 1 for the daily reward, as the two claim handlers
	/// pass it.
	/// </summary>
	private void CollectReward(int type)
	{
		Hashtable param = new Hashtable();
		param.Add("uid", PlayerData.inst.uid);
		param.Add("type", type);
		RequestManager.inst.SendRequest("casino:crapsClaim", param,
		                                (bool ret, object data) => {
			if (ret)
			{
				// Decode updates the shared data in place, so the UpdateUI that follows draws the
				// post-claim counts.
				DicePayload.Instance.TempDiceData.Decode(data as Hashtable);

				UpdateUI();

				// The effect count is RemainedGoldClaim as decoded from the reply, cast to int.
				DicePayload.Instance.ShowCollectEffect(DicePayload.Instance.TempDiceData.PropsId, (int)DicePayload.Instance.TempDiceData.RemainedGoldClaim);

				if(_freeClaimedHandler != null)
				{
					_freeClaimedHandler();
				}
			}
		});
	}

	private void UpdateUI()
	{
		if(DicePayload.Instance.TempDiceData == null)
		{
			return;
		}

		// One dictionary is reused for every label and is cleared between lookups; keys "0" and
		// "1" fill the localized placeholders.
		var param = new Dictionary<string, string>();

		long i1 = (DicePayload.Instance.TempDiceData.GetTargetItemGold);
		long i2 = (DicePayload.Instance.TempDiceData.GetTargetItemGoldNumber);

		param.Add("0", i1.ToString());
		param.Add("1", i2.ToString());
		freeRewardHint.text = ScriptLocalization.GetWithPara ("tavern_dice_gold_topup_tip", param);

		param.Clear ();
		param.Add ("0", Utils.FormatThousands(DicePayload.Instance.TempDiceData.CurrentGold.ToString()));
		totalTopupGoldAmount.text = ScriptLocalization.GetWithPara("event_lucky_draw_gold_topup_num", param);

		param.Clear ();
		param.Add ("0", DicePayload.Instance.TempDiceData.GoldClaimNumber.ToString());
		collectedItemCount.text = ScriptLocalization.GetWithPara("event_lucky_draw_draws_taken", param);

		_remainedClaim = DicePayload.Instance.TempDiceData.RemainedGoldClaim;
		param.Clear ();
		// A negative remainder is shown as 0, for example -2 displays "0".
		param.Add ("0", (_remainedClaim > 0 ? _remainedClaim : 0).ToString());
		remainedItemCount.text = ScriptLocalization.GetWithPara("event_lucky_draw_draws_remaining", param);

		// With claims left, the claim button replaces the top-up button; with 0 or fewer, the
		// top-up button is shown.
		if(_remainedClaim > 0)
		{
			NGUITools.SetActive (topupButton.gameObject, false);
			NGUITools.SetActive (topupClaimButton.gameObject, true);
		}
		else
		{
			NGUITools.SetActive (topupButton.gameObject, true);
			NGUITools.SetActive (topupClaimButton.gameObject, false);
		}

		// Progress text is current over required, for example a score of 40 against 100 gives
		// "40/100".
		string leftScore = DicePayload.Instance.TempDiceData.CurrentDailyScore.ToString() + "/" + DicePayload.Instance.TempDiceData.GetItemDailyScore.ToString();

		param.Clear ();
		param.Add ("0", leftScore);
		dailyRequiredHint.text = ScriptLocalization.GetWithPara("event_lucky_draw_daily_reward_tip", param);

		dailyRewardItemCount.text = DicePayload.Instance.TempDiceData.GetItemDailyNumber.ToString();

		// Below the required score the goto button is shown; at or above it the claim button is
		// shown, and it is disabled when DailyIsClaim is set.
		if(DicePayload.Instance.TempDiceData.CurrentDailyScore < DicePayload.Instance.TempDiceData.GetItemDailyScore)
		{
			NGUITools.SetActive (dailyRewardClaimButton.gameObject, false);
			NGUITools.SetActive (dailyRewardGotoButton.gameObject, true);
		}
		else
		{
			NGUITools.SetActive (dailyRewardClaimButton.gameObject, true);
			NGUITools.SetActive (dailyRewardGotoButton.gameObject, false);
			if(DicePayload.Instance.TempDiceData.DailyIsClaim)
			{
				dailyRewardClaimButton.isEnabled = false;
			}
		}

		// Both textures are fed the same PropsImagePath.
		MarksmanPayload.Instance.FeedMarksmanTexture(freeRewardTexture, DicePayload.Instance.TempDiceData.PropsImagePath);
		MarksmanPayload.Instance.FeedMarksmanTexture(dailyRewardItemTexture, DicePayload.Instance.TempDiceData.PropsImagePath);
	}
}
