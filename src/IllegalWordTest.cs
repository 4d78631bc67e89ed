/*
 * At Start, logs the filter's output for a fixed sample string.
 */
using UnityEngine;

public class IllegalWordTest : MonoBehaviour
{
	void Start ()
	{
	    Debug.Log(IllegalWordsUtils.Filter("蒋经国"));
	}
}
