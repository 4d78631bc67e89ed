using System.Collections.Generic;

/// <summary>
/// An NPC skill script: the take (animation) it plays and the events timed on it.
/// </summary>
public class GuardSkill
{
    public string Take;

    public List<GuardEventData> EventDataList = new List<GuardEventData>();
}
