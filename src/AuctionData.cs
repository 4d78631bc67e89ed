/*
 * Holds one auction's data, which is its auction type, a gold amount and its list of lots. The
 * type is fixed once the object is built, while the gold amount can be changed later.
 */
using System.Collections.Generic;

public class AuctionData
{
    private long _returnGoldAmount;
    private AuctionHelper.AuctionType _auctionType;
    private List<AuctionItemInfo> _auctionItemInfoList;

    public AuctionData(AuctionHelper.AuctionType auctionType, long returnGoldAmount, List<AuctionItemInfo> auctionItemInfoList)
    {
        _auctionType = auctionType;
        _returnGoldAmount = returnGoldAmount;
        _auctionItemInfoList = auctionItemInfoList;
    }

    public long ReturnGoldAmount
    {
        get { return _returnGoldAmount; }
        set { _returnGoldAmount = value; }
    }

    public AuctionHelper.AuctionType AuctionType
    {
        get { return _auctionType; }
    }

    public List<AuctionItemInfo> AuctionItemInfoList
    {
        get
        {
            // The list passed to the constructor may be null, so it is created empty on first read
            // and callers never get null back.
            if (null == _auctionItemInfoList)
            {
                _auctionItemInfoList = new List<AuctionItemInfo>();
            }

            return _auctionItemInfoList;
        }
    }
}
