/*
 * Receives the pay result message sent to this GameObject and passes the string unchanged to the
 * WechatPayAndroid singleton.
 */
using UnityEngine;

using Pathfinding.Serialization.JsonFx;
using HSMiniJSON;

/// <summary>
/// 微信支付，返回回调的GameObject
/// </summary>
public class WechatAndroidMonoHelper : MonoBehaviour
{
    private void OnCallWechatBuyCallback(string result)
    {
        WechatPayAndroid.Instance.OnCallWechatBuyCallback(result);
    }
}
