/*
 * Data for an alliance boss fight result mail; the result popup hides its hint when is_win equals
 * 1.
 */
using UnityEngine;

public class AllianceBossResult {

	public AllianceBossResultContent data;
	public AllianceBossResult()
	{
		
	}
	
}

public class AllianceBossResultContent
{
	public string k;
	public string x;
	public string y;
	public string name;
	public string hp;
	public string times;
	public string damage;
	public int is_win; //0:lose 1:win
	public int boss_id;
	public int rally_times;
	public int boss_total_hp;
	public int boss_lost_hp;
}
