/*
 * Pressing F3 flips a display flag, counted only once more than 0.2 seconds have passed since
 * lastClickTime.
 */
using UnityEngine;


public class DebugMenu3 : MonoBehaviour
{
	private float lastClickTime = 0f;
	private bool _isDisplay = false;

	private int _checkInternalId = 0;
	private string checkID = string.Empty;

	void Start()
	{
	}

	void Update()
	{
		if ((Time.time - lastClickTime) > 0.2f)
		{
			if (Input.GetKeyUp(KeyCode.F3))
			{
				_isDisplay = !_isDisplay;
			}
		}
	}
}
