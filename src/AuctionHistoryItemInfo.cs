/*
 * Holds one bidding history entry: its type, its time and its text placeholders. The history popup
 * sorts these entries newest first by HistoryTime. In HistoryParams, key "0" is the elapsed time
 * text and keys "1" onward are localized params. Every value is set in the constructor and is
 * read-only afterwards.
 */
using System.Collections.Generic;

public class AuctionHistoryItemInfo
{
    private int _historyTime;
    private Dictionary<string, string> _historyParams;
    private AuctionHelper.AuctionHistoryType _historyType;

    public AuctionHistoryItemInfo(AuctionHelper.AuctionHistoryType historyType, int historyTime,Dictionary<string, string> historyParams)
    {
        _historyType = historyType;
        _historyTime = historyTime;
        _historyParams = historyParams;
    }

    public AuctionHelper.AuctionHistoryType HistoryType
    {
        get { return _historyType; }
    }

    public int HistoryTime
    {
        get { return _historyTime; }
    }

    public Dictionary<string, string> HistoryParams
    {
        get { return _historyParams; }
    }
}
