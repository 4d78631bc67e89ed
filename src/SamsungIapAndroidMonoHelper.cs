/*
 * Receives the result messages the Java facade sends to this GameObject by name and hands each
 * string unchanged to the SamsungIapAndroid singleton for parsing.
 */
using UnityEngine;

using Pathfinding.Serialization.JsonFx;
using HSMiniJSON;

public class SamsungIapAndroidMonoHelper : MonoBehaviour
{

	#region HR
	/// <summary>
	/// Unity's message dispatch finds private methods by name, so these names must match what the
	/// Java side sends.
	/// </summary>
	private void OnPaymentCallback(string result)
	{
		SamsungIapAndroid.Instance.OnPaymentCallback(result);

	}

	private void OnGetInboxListCallback(string result) 
	{
		SamsungIapAndroid.Instance.OnGetInboxListCallback(result);
	}

	// 获取产品列表
	private void OnGetItemListCallback(string result)
	{
		SamsungIapAndroid.Instance.OnGetItemListCallback(result);
	}
	#endregion
}
