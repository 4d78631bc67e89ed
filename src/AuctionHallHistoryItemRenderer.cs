/*
 * Turns one auction history entry into a localized line. The entry's history type picks a
 * localization key, the entry's parameters fill it, and the dividing line is shown or hidden as
 * the caller asks.
 */
using I2.Loc;
using UnityEngine;

public class AuctionHallHistoryItemRenderer : MonoBehaviour
{
	public UILabel historyItem;

	public UISprite dividingLine;

	private AuctionHistoryItemInfo _historyItemInfo;

	private bool _showDividingLine;

	public void SetData(AuctionHistoryItemInfo itemInfo, bool showDividingLine = true)
	{
		// A null entry leaves the previous text and divider on screen.
		if (itemInfo == null)
		{
			return;
		}
		_historyItemInfo = itemInfo;
		_showDividingLine = showDividingLine;
		UpdateUI();
	}

	private void UpdateUI()
	{
		// A history type not listed below keeps the empty key.
		string text = string.Empty;
		switch (_historyItemInfo.HistoryType)
		{
		case AuctionHelper.AuctionHistoryType.YOU_WIN:
			text = "exchange_auction_history_bid_win";
			break;
		case AuctionHelper.AuctionHistoryType.OTHER_WIN:
			text = "exchange_auction_history_bid_lose";
			break;
		case AuctionHelper.AuctionHistoryType.AUCTION_HIGHER_PRICE_RETURN:
			text = "exchange_auction_history_bid_failed";
			break;
		case AuctionHelper.AuctionHistoryType.AUCTION_OTHER_WIN_RETURN:
			text = "exchange_black_market_history_bid_lose";
			break;
		case AuctionHelper.AuctionHistoryType.AUCTION_BLACK_MARKET_YOU_WIN:
			text = "exchange_black_market_history_bid_win";
			break;
		}
		historyItem.text = ScriptLocalization.GetWithPara(text, _historyItemInfo.HistoryParams);
		NGUITools.SetActive(dividingLine.gameObject, _showDividingLine);
	}
}
