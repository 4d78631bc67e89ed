/*
 * Shows a resource reward: a "+count" label and an atlas sprite chosen by resource type.
 */
using UnityEngine;

public class ResRewardsInfo : MonoBehaviour
{
	public enum ResType : int
	{
		Wood = 0,
		Food = 1,
		Ore = 2,
		Silver = 3,
		Coin = 4,
		Steel = 5,
	}
	
	public class Data
	{
		public ResType rt;
		public int count;
	}
	
	public UISprite icon;
	public UILabel enhance;
	
	public void SeedData (Data d)
	{
		if (null != enhance) {
			enhance.text = "+" + d.count;
		}
		
		// Each ResType member maps to one sprite name, and a value outside the enum leaves name
		// null.
		string name = null;
		switch (d.rt) {
		case ResType.Food:
			name = "food_icon";
			break;
		case ResType.Wood:
			name = "wood_icon";
			break;
		case ResType.Ore:
			name = "ore_icon";
			break;
		case ResType.Silver:
			name = "silver_icon";
			break;
		case ResType.Coin:
			name = "icon_currency_premium";
			break;
		case ResType.Steel:
			name = "steel_icon";
			break;
		}
		icon.spriteName = name;
	}
}
