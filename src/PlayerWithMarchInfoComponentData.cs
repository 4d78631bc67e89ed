using UnityEngine;

/// <summary>
/// Raw string fields for one watched player's march; PlayerWithMarchInfoComponent parses k, x, y,
/// end_x, end_y and end_time as integers, and a positive npc_uid switches to NPC display data.
/// </summary>
public class PlayerWithMarchInfoComponentData: IComponentData
{
    public string user_name;
    public string portrait;
    public string icon;
    public string acronym;
    public string k;
    public string x;
    public string y;
    public string end_x;
    public string end_y;
    public string end_time;
	public int npc_uid;
}
