/*
 * Shows a count badge, and hides its object when the count is not positive.
 */
using UnityEngine;

public class RedDotTipItem : MonoBehaviour {

	[SerializeField]
	UILabel _labelCount;

	public void SetTipCount(int tipCount)
	{
		gameObject.SetActive (tipCount > 0);
		_labelCount.text = tipCount.ToString ();
	}
}
