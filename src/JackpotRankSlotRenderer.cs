/*
 * Fills one jackpot ranking row and keeps its elapsed-time text current. SetData stores the
 * record, subscribes to Oscillator's secondEvent and draws the row and portrait. Each tick redraws
 * the labels. ClearData unsubscribes, and since every SetData call adds a subscription, SetData
 * and ClearData should be paired.
 */
using UnityEngine;
using System.Collections.Generic;

public class JackpotRankSlotRenderer : MonoBehaviour {
	public UILabel player;
	public UILabel winGoldAmount;
	public UILabel winTime;
	public UITexture winnerHeadPortrait;
	public UISprite dividingLineSprite;

	private JackpotRankInfo jackpotRankInfo;
	private bool showDividingLine;


	public void SetData(JackpotRankInfo jri, bool showDividingLine = true)
	{
		jackpotRankInfo = jri;
		this.showDividingLine = showDividingLine;

		AddEventHandler ();
		UpdateUI ();
		UpdateWinnerHeadInfo ();
	}

	private void UpdateUI()
	{
		if (jackpotRankInfo != null)
		{
			player.text = string.Empty; 
			// Kingdom 12 with acronym XYZ gives "K12 (XYZ)", followed directly by the winner's
			// name.
			player.text += "K" + jackpotRankInfo.winnerKingdom + " ";

			if (!string.IsNullOrEmpty (jackpotRankInfo.winnerAllianceAcronym))
			{
				player.text += "(" + jackpotRankInfo.winnerAllianceAcronym + ")";
			}
			player.text += jackpotRankInfo.winner;

			winGoldAmount.text = Utils.FormatThousands (jackpotRankInfo.winGoldAmount.ToString ());

			// Seconds since the win, split into parts: 90061 gives 1 day, 1 hour and 1 minute.
			int tempTime = NetServerTime.inst.ServerTimestamp - jackpotRankInfo.winTime;
			int day = tempTime / 3600 / 24;
			int hour = (tempTime / 3600) % 24;
			int minute = (tempTime % 3600) / 60;

			Dictionary<string, string> para = new Dictionary<string, string> ();
			// Days and hours are left empty when zero, while minutes also show at zero.
			para.Add ("d", (day > 0 ? day.ToString() + Utils.XLAT("chat_time_day") : string.Empty));
			para.Add ("h", (hour > 0 ? hour.ToString() + Utils.XLAT("chat_time_hour") : string.Empty));
			para.Add ("m", (minute >= 0 ? minute.ToString() + Utils.XLAT("chat_time_min") : string.Empty));

			winTime.text = I2.Loc.ScriptLocalization.GetWithPara ("chat_time_display", para);

			NGUITools.SetActive (dividingLineSprite.gameObject, showDividingLine);
		}
	}

	private void UpdateWinnerHeadInfo()
	{
		if (jackpotRankInfo == null)  return;

		// An empty portrait id falls back to the suffix "0" for the default icon path.
		string headPath = string.IsNullOrEmpty (jackpotRankInfo.winnerPortrait) ? "0" : jackpotRankInfo.winnerPortrait;
		string defaultPath = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + headPath;

		CustomIconLoader.Instance.requestCustomIcon (winnerHeadPortrait, defaultPath, jackpotRankInfo.winnerImage);
	}

	public void ClearData()
	{	
		RemoveEventHandler ();
	}

	private void OnSecondEventHandler(int time)
	{
		UpdateUI ();
	}

	#region AddEventHandler
	private void AddEventHandler()
	{
		Oscillator.Instance.secondEvent += OnSecondEventHandler;
	}

	private void RemoveEventHandler()
	{
		// Skipped when the Oscillator is no longer available, so clearing during teardown does not
		// touch it.
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnSecondEventHandler;
		}
	}
	#endregion
}
