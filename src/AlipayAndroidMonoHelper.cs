/*
 * Passes the Java payment result, which arrives at this object by name, on to AlipayAndroid.
 */
using UnityEngine;

public class AlipayAndroidMonoHelper : MonoBehaviour
{
    void OnCallAlipayBuyCallback(string result)
    {
        AlipayAndroid.Instance.OnCallAlipayBuyCallback(result);
    }
}
