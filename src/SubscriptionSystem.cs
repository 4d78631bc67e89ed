/// <summary>
/// The store's monthly subscription, offered beside the month card at the dock: it is on offer only
/// while the store lists its product, and becomes active once a purchase of it succeeds, with that
/// day's reward waiting to be collected.
/// </summary>
public class SubscriptionSystem
{
    public const string ProductId = "subscription_monthly";

    private static SubscriptionSystem _instance;

    private bool _started;

    private bool _active;

    private bool _rewardWaiting;

    public event System.Action subscriptionSuccessEvent;

    public static SubscriptionSystem Instance
    {
        get
        {
            if (_instance == null)
                _instance = new SubscriptionSystem();
            return _instance;
        }
    }

    public bool OpenSubscribe
    {
        get { return PaymentManager.Instance.GetProduct(ProductId) != null; }
    }

    public string CircleMenuIcon
    {
        get { return "icon_city_circle_subscription"; }
    }

    public string CircleMenuTextKey
    {
        get { return "id_subscription"; }
    }

    public bool HasStarted()
    {
        return _started;
    }

    public bool IsActive()
    {
        return _active;
    }

    public bool CanCollect()
    {
        return _active && _rewardWaiting;
    }

    /// <summary>
    /// Buys the subscription when it is not active yet; an active one hands out its waiting reward.
    /// </summary>
    public void Start()
    {
        _started = true;
        if (_active)
        {
            _rewardWaiting = false;
            return;
        }
        PaymentManager.Instance.BuyProduct(ProductId, "", "", "", OnPurchased);
    }

    private void OnPurchased(bool success)
    {
        if (!success)
            return;
        _active = true;
        _rewardWaiting = true;
        if (subscriptionSuccessEvent != null)
            subscriptionSuccessEvent();
    }
}
