/*
 * Fills the summary panel of a monster battle report from a Data object: name, icon, K/X/Y
 * position and the attacker's troop totals.
 */
using System.Collections;
using UnityEngine;

public class MonsterOverview : MonoBehaviour
{
	public class Data
	{
		public string name;
		public string icon;
		public string k;
		public string x;
		public string y;
		public long powerlost;
		public long totalTroop;
		public long wounded;
		public long survived;
		
		public Hashtable dsht;
	}
	public UILabel playername;
	public UITexture icon;
	public UILabel position;
	public UILabel powerlost;
	public UILabel totalTroop;
	public UILabel wounded;
	public UILabel survived;
	
	public DragonSkillForWarReportComponent dsc;
	
	
	public void SeedData(Data d)
	{
		playername.text = d.name;
		BuilderFactory.Instance.HandyBuild(icon,d.icon,null);
		position.text = "K: "+d.k +" X: "+d.x+" Y: "+d.y;
		// A nonzero loss is shown as negative, e.g. 1500 becomes "-1500", while 0 stays "0" so no
		// "-0" appears.
		powerlost.text = d.powerlost == 0 ? d.powerlost.ToString() :"-"+d.powerlost.ToString();
		totalTroop.text = d.totalTroop.ToString();
		wounded.text = d.wounded.ToString();
		survived.text = d.survived.ToString();
		
	}
}
