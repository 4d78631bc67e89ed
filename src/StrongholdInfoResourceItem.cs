/*
 * Fills one resource building row; the production label may be absent and otherwise shows the rate
 * per hour.
 */
using UnityEngine;

public class StrongholdInfoResourceItem : MonoBehaviour {

	public UILabel mResourceName, mProduction, mLevel;
	
	public void SetDetails(string name, int production, int level)
	{
		mResourceName.text = name;
		if (mProduction != null)
			mProduction.text = Utils.FormatThousands(production.ToString()) + " / hr";
		mLevel.text = level.ToString();
	}
}
