/*
 * MonoBehaviour that posts a Hashtable as a form through a coroutine, with a timeout and retries.
 * It calls back once with the parsed JSON reply or a failure, passing the caller's userData back,
 * and then destroys its own GameObject.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class HttpPostProcessor : MonoBehaviour
{
	string _url=null;
	Hashtable _postData=null;
	Hashtable _userData=null;
	PostResultCallback _callback = null;

	public delegate void PostResultCallback(bool result, Hashtable data, Hashtable userData);

	/// <summary>
	/// Meant for one request per component, because a second call overwrites the stored fields.
	/// </summary>
	public void DoPost(string url, Hashtable postData, Hashtable userData, PostResultCallback callback)
	{
		_url = url;
		_postData = postData;
		_userData = userData;
		_callback = callback;
		StartCoroutine (PostCoroutine());
	}

	/// <summary>
	/// Up to 3 attempts, each given up after 20 seconds of wall-clock time. Success calls back with
	/// true and the body parsed as a Hashtable, which is null if the body is not a JSON object.
	/// After the last failure it calls back with false and null data.
	/// </summary>
	public IEnumerator PostCoroutine()
	{
		int max_retry_time = 3;
		float time_out_time = 20;
		WWWForm form = new WWWForm ();
		foreach (string key in _postData.Keys) {
			form.AddField (key, _postData[key].ToString ());
		}
		int leftRetryTime = max_retry_time;
		while (true) {
			WWW www = new WWW(_url, form);
			DateTime startTime = DateTime.Now;
			while (!www.isDone) {
				TimeSpan costTime = DateTime.Now - startTime;
				if (costTime.TotalSeconds >= time_out_time) {
					break;
				}
				yield return null;
			}
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				if (_callback != null) {
					Hashtable returnData = Utils.Json2Object(www.text, true) as Hashtable;
					_callback (true, returnData, _userData);
				}
				break;
			}
			leftRetryTime--;
			if (leftRetryTime <= 0) {
				if (_callback != null) {
					_callback (false, null, _userData);
				}
				break;
			}
		}
		Destroy (gameObject);
	}
}
