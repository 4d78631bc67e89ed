/// <summary>
/// Holds string keys for A/B test cases; ABTestManager maps some of them to condition types.
/// </summary>
public class ABTestCase
{
    public const string IOS_GATEWAY = "ios_gateway";
    public const string ANDROID_GATEWAY = "android_gateway";
    public const string CONFIG_SERVER = "config_server";
    public const string PASSPORT_SERVER = "passport_server";
    public const string PAYMENT_SERVER = "payment_server";
}
