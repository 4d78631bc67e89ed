using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The active talents a dragon knight has set on its battle skill bar for a dungeon run (the
/// "assigned_skill" of the run: {"&lt;slot&gt;": talent internal id}), slots counted from 1.
/// </summary>
public class DragonKnightAssignedSkill
{
    /// <summary>
    /// Slot to talent internal id; the skill setting edits it in place before it sends the bar.
    /// </summary>
    public Dictionary<int, int> talentSkills = new Dictionary<int, int>();

    /// <summary>
    /// The talent on a slot, 0 for an empty slot.
    /// </summary>
    public int GetTalentSkill(int slot)
    {
        int talentId;
        return talentSkills.TryGetValue(slot, out talentId) ? talentId : 0;
    }

    public void Decode(Hashtable data)
    {
        talentSkills.Clear();
        if (data == null)
            return;
        foreach (DictionaryEntry entry in data)
        {
            int slot, talentId;
            if (entry.Value != null && int.TryParse(entry.Key.ToString(), out slot) && int.TryParse(entry.Value.ToString(), out talentId))
                talentSkills[slot] = talentId;
        }
    }
}
