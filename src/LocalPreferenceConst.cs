/*
 * Holds preference key names: two for the recent contacts kept by ContactData, and two for gateway
 * URLs, one per platform.
 */
using UnityEngine;
using UI;

public class LocalPreferenceConst
{
    public const string contact_currents_uid_list = "contact_list";
    public const string contact_currents_user_pre = "contact_current_";
    public const string IOS_GATEWAY_URL = "ios_gateway_url";
    public const string ANDROID_GATEWAY_URL = "android_gateway_url";
}
