/*
 * Groups the caption and value labels of the profile header; PlayerProfileDlgDetail sets captions
 * in the plain labels and data in the Value labels.
 */
using UnityEngine;

[System.Serializable]
public class PlayerProfileInfo {

	public UILabel name;
	public UILabel nameValue;
	public UILabel alliance;
	public UILabel allianceValue;
	public UILabel kiongdom;
	public UILabel kingdomValue;
	public UILabel group;
	public UILabel groupValue;
	public UILabel motto;
	public UILabel mottoValue;
	public UILabel power;
	public UILabel powerValue;
	public UILabel kill;
	public UILabel killValue;
}
