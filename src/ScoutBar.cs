/*
 * Fills one row of a scout report: localized name, icon and count.
 */
using UnityEngine;

public class ScoutBar : MonoBehaviour
{
	public class Data
	{
		public string name;
		public string icon;
		public string count;
	}
	public UILabel name;
	public UITexture icon;
	public UILabel count;
	public UISprite decoration;
	
	public void SeedData(Data d)
	{
		name.text = I2.Loc.ScriptLocalization.Get(d.name,true);
		BuilderFactory.Instance.HandyBuild(icon,d.icon,null);
		count.text = d.count;
		// Only the exact string "0" hides the count and the optional decoration sprite; any other
		// text, such as "00", is shown.
		if("0" == d.count)
		{
			count.gameObject.SetActive(false);
			if(null!=decoration)
				decoration.gameObject.SetActive(false);
		}
		else
		{
			count.gameObject.SetActive(true);
			if(null!=decoration)
				decoration.gameObject.SetActive(true);
		}
	}
}
