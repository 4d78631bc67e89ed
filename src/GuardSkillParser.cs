using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads an NPC skill script (a text asset of JSON: {"take": name, "events": [{"time",
/// "function", "int", "string"}]}) into a GuardSkill.
/// </summary>
public static class GuardSkillParser
{
    /// <summary>
    /// The skill of the script, or null when there is no script, it is not JSON, it names no take
    /// or the owner's animation has no such take.
    /// </summary>
    public static GuardSkill Parse(GameObject owner, TextAsset asset)
    {
        if (asset == null || string.IsNullOrEmpty(asset.text))
            return null;
        Hashtable data = Utils.Json2Object(asset.text, true) as Hashtable;
        if (data == null || data["take"] == null)
            return null;
        GuardSkill skill = new GuardSkill();
        skill.Take = data["take"].ToString();
        Animation animation = owner != null ? owner.GetComponentInChildren<Animation>() : null;
        if (animation != null && animation.GetClip(skill.Take) == null)
        {
            D.warn("[GuardSkillParser] {0} has no take {1}", owner.name, skill.Take);
            return null;
        }
        ArrayList events = data["events"] as ArrayList;
        if (events == null)
            return skill;
        for (int i = 0; i < events.Count; i++)
        {
            Hashtable row = events[i] as Hashtable;
            if (row == null || row["function"] == null)
                continue;
            GuardEventData eventData = new GuardEventData();
            eventData.functionName = row["function"].ToString();
            if (row["time"] != null)
                float.TryParse(row["time"].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out eventData.time);
            if (row["int"] != null)
                int.TryParse(row["int"].ToString(), out eventData.intParameter);
            eventData.stringParameter = row["string"] != null ? row["string"].ToString() : string.Empty;
            skill.EventDataList.Add(eventData);
        }
        return skill;
    }
}
