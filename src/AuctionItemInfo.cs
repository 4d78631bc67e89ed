/// <summary>
/// Plain fields for one auction lot: item, count, remaining time, prices, bid state and auction
/// type. IsArtifact is true only when itemArtifactId is positive.
/// </summary>
public class AuctionItemInfo
{
    public int itemIndex;
    public int itemId;
    public int itemCount;
    public int itemRemainedTime;
    public int itemServerType;

    public long itemCurrentPrice;
    public long itemFeePrice;
    public long itemYourBidPrice;
    public long itemMinAddAmount;

    public int itemArtifactId;

    public bool isYourBiddingPrice;
    public AuctionHelper.AuctionType auctionType;

    public bool IsArtifact
    {
        get { return itemArtifactId > 0; }
    }
}
