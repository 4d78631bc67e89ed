/*
 * A reward row that shows a header icon of text lines above a list of reward icons.
 */
using UnityEngine;

public class AllianceBossRewardsGroup : MonoBehaviour {

	public class Data
	{
		public string[] header;
		public IconListComponentData ilcd;
	}

	public Icon icon;
	public IconListComponent ilc;

	public void SeedData(Data d)
	{
		icon.SetData(null, d.header);
		ilc.FeedData(d.ilcd);
	}
}
