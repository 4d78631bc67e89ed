/*
 * Fills a skill unlock cell with the name text, quality-based name styling, the icon texture and a
 * quality background. All three widgets are used without null checks.
 */
using UnityEngine;

public class UnlockSkillInfo : MonoBehaviour
{
	public class Data
	{
		public string name;
		public string icon;
		public int quailty;
	}

	public UILabel name;
	public UITexture icon;
	public UITexture backgroud;

	public void SeedData(Data d)
	{
			name.text = d.name;
			Utils.SetItemNormalName( name , d.quailty );
			BuilderFactory.Instance.HandyBuild( icon , d.icon , null );
			Utils.SetItemNormalBackground( backgroud , d.quailty );
	}
}
