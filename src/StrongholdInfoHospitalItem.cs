/*
 * Writes one troop name and its count, formatted with thousands separators, into two labels.
 */
using UnityEngine;

public class StrongholdInfoHospitalItem : MonoBehaviour {

	public UILabel mTroopName, mTroopCount;
	
	//Set details
	public void SetDetails(string troopName, long troopCount)
	{
		mTroopName.text = troopName;
		mTroopCount.text = Utils.FormatThousands(troopCount.ToString());
	}
}
