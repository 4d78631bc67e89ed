/*
 * Parses active talent rows keyed by "ID", then builds a list indexed by activeSlotId so that slot
 * lookups are a direct index. slotCount holds the largest slot id seen, and the list is sized to
 * cover every index from 0 to that value.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigHeroTalentActive
{
    private Dictionary<string, HeroTalentActiveInfo> datas;
    private Dictionary<int, HeroTalentActiveInfo> dicByUniqueId;

    private List<HeroTalentActiveInfo> listBySlotId;
    private ConfigParse parse = new ConfigParse();

    public int slotCount
    {
        get;
        private set;
    }

    public void BuildDB(object res)
    {
        parse.Parse<HeroTalentActiveInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        listBySlotId = new List<HeroTalentActiveInfo>();
        foreach (HeroTalentActiveInfo item in datas.Values)
        {
            if (item.activeSlotId > slotCount)
            {
                slotCount = item.activeSlotId;
            }
        }
        listBySlotId = new List<HeroTalentActiveInfo>(slotCount + 1);

        // Fills every index from 0 to slotCount with an empty placeholder, so a slot with no row
        // returns a blank object instead of null. For example, slot ids 1 and 3 give a list of
        // four entries, and indices 0 and 2 are placeholders.
        for (int i = 0; i <= slotCount; i++)
        {
            listBySlotId.Add(new HeroTalentActiveInfo());
        }

        foreach (HeroTalentActiveInfo item in datas.Values)
        {
            // If two rows share a slot id, the one enumerated later replaces the earlier one.
            listBySlotId[item.activeSlotId] = item;
        }
    }

	public void Clear ()
	{
		if (datas != null) {
			datas.Clear ();
			datas = null;
		}
		
		if (dicByUniqueId != null)  {
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}
	}
	
	public bool Contains (int internalId)
	{
    	return dicByUniqueId.ContainsKey (internalId);
	}
	
	public bool Contains (string id)
	{
		return datas.ContainsKey (id);
	}
	
	public HeroTalentActiveInfo GetItem(int internalId)
    {  
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
		    return dicByUniqueId [internalId];
        }

        return null;
	}
	
	public HeroTalentActiveInfo GetItem (string id)
	{
		if (datas.ContainsKey (id)) {
			return datas [id];
		}
		
		return null;
	}

    public HeroTalentActiveInfo GetSkillBySlotIndex(int index)
    {
        // An index above slotCount returns null. A negative index reaches the list indexer, which
        // throws.
        if (index <= slotCount)
        {
            return listBySlotId[index];
        }
        return null;
    }
}
