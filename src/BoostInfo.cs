/*
 * Displays one boost row: SeedData sets the name label and a signed value formatted as a percent
 * or a plain number, and SetHigherArrow toggles the up and down arrow children.
 */
using System;
using UnityEngine;

public class BoostInfo : MonoBehaviour
{
	public class Data
	{
		public string name;

		public string icon;

		public float enhance;

		public int pri;

		public bool isHigher;

		public bool showArrow;

		public bool ispercent = true;

		public Data()
		{
		}

		/// <summary>
		/// Copies name, icon, enhance, pri and ispercent; isHigher and showArrow keep their default
		/// of false.
		/// </summary>
		public Data(BoostInfo.Data data)
		{
			this.name = data.name;
			this.icon = data.icon;
			this.enhance = data.enhance;
			this.pri = data.pri;
			this.ispercent = data.ispercent;
		}
	}

	public UILabel name;

	public UITexture icon;

	public UILabel enhance;

	public void SeedData(BoostInfo.Data d)
	{
		this.name.text = d.name;
		// Only positive values get "+". Zero and negative values get a space, and negatives keep
		// the minus sign produced by formatting.
		string sign = (d.enhance <= 0f) ? " " : "+";
		if (d.ispercent)
		{
			// "P" multiplies by 100 and shows two decimals in the current culture, so 0.15 shows
			// as 15.00 with a percent sign, and the ".00" is then stripped.
			string percent = d.enhance.ToString("P");
			percent = percent.Replace(".00", string.Empty);
			this.enhance.text = sign + percent;
		}
		else
		{
			this.enhance.text = sign + d.enhance;
		}
		this.SetHigherArrow(d.isHigher, d.showArrow);
	}

	public void SetHigherArrow(bool isHigher, bool isShow)
	{
		
		// Either arrow child may be missing, and both are hidden when isShow is false.
		Transform arrow = base.transform.Find("arrow");
		if (arrow)
		{
			NGUITools.SetActive(arrow.gameObject, isHigher && isShow);
		}
		arrow = base.transform.Find("arrow_down");
		if (arrow)
		{
			NGUITools.SetActive(arrow.gameObject, !isHigher && isShow);
		}
	}
}
