/*
 * Copies three ready-made strings into three labels, one each.
 */
using UnityEngine;

public class StrongholdMainPanelItem : MonoBehaviour {

	public UILabel mItem1, mItem2, mItem3;
	
	public void SetDetails(string item1, string item2, string item3)
	{
		mItem1.text = item1;
		mItem2.text = item2;
		mItem3.text = item3;
	}
}
