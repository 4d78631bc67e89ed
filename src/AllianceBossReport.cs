/*
 * Plain data classes for alliance boss mail. The popups fill them from JSON through JsonReader, so
 * the field names must match the payload keys. The report, its attacker and each troop row all
 * keep their map coordinates as strings, and each builds a site label from them.
 */
using UnityEngine;

public class AllianceBossReport  {

	public AllianceBossReportContent data;

	public AllianceBossReport()
	{

	}

}

public class AllianceBossReportContent
{
	public string k;
	public string x;
	public string y;
	public MemberLeader attacker;
	public System.Collections.Generic.List<MemberDetail> attacker_troop_detail;
	public BossDetail defender;
	public string site
	{
		get
		{
			// With k "1", x "20" and y "30", this gives "K: 1 X: 20 Y: 30".
			return "K: " + k + " X: " + x + " Y: " + y;
		}
	}
}

public class MemberLeader
{
	public string k;
	public string x;
	public string y;
	public string name;
	public string acronym;
	public string portrait;
	public string icon;

	public string fullname
	{
		get
		{
			// Only a null acronym drops the prefix, so an empty acronym still yields "()name".
			if(acronym != null)
				return "(" + acronym + ")" + name;
			else
				return name;
		}
	}

	public string site
	{
		get
		{
			return "K: " + k + " X: " + x + " Y: " + y;
		}
	}
}

public class MemberDetail
{
	public string k;
	public string x;
	public string y;
	public string uid;
	public string name;
	public string acronym;
	public string portrait;
	public string icon;
	public long start_troops;
	public long kill_troops;

	public string fullname
	{
		get
		{
			if(acronym != null)
				return "(" + acronym + ")" + name;
			else
				return name;
		}
	}
	
	public string site
	{
		get
		{
			return "K: " + k + " X: " + x + " Y: " + y;
		}
	}
}

public class BossDetail
{
	public string name;
	public string portrait;
	public long start_total_troops;
	public long end_total_troops;
	public long original_total_troops;

	public string hpreduced
	{
		get {
			// With a start of 1000 and an end of 400, this returns "600".
			return (start_total_troops - end_total_troops).ToString ();
		}
	}

	public string hpremained
	{
		get {
			return this.end_total_troops.ToString ();
		}
	}
}
