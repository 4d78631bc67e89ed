/*
 * Shows one localized caption, followed by a colon, next to a raw value string.
 */
using UnityEngine;

public class PlayerProfileLabelPair : MonoBehaviour {

	public UILabel nameLabel;
	public UILabel valueLabel;

	public void UpdateUI(string nameKey, string value)
	{
		nameLabel.text = Utils.XLAT(nameKey) + ":";
		valueLabel.text = value;
	}
}
