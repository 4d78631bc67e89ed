/*
 * Fills a scrollable table with one pooled skill item per light or dark dragon skill group,
 * showing each group's lock, mask, level and upgrade state from the config database. Refresh
 * initializes the pool once, reads the groups for the chosen power type, and on its first pass
 * after start or Clear creates an item per group and records it by group id; later passes look
 * those items up and only update them. Clear returns the items to the pool and restarts that first
 * pass. When a type icon is assigned, Refresh also sets the point labels, icon and localized
 * title.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillContainer : MonoBehaviour
{
    public enum SkillPowerType
    {
        Dark,
        Light,
    }

    public enum SkillType
    {
        None,
        Attack,
        Defense,
        Gather,
        Monster,
    }

    /// <summary>
    /// Folder prefix for the power icon textures built in Refresh.
    /// </summary>
    private const string IMAGE_PATH = "Texture/Dragon/";

    public UILabel title;

    public UITexture typeIcon;

    /// <summary>
    /// Items shown by Refresh in table order; Clear releases each one to the pool and empties the
    /// list.
    /// </summary>
    public List<DragonSkillItem> skills;

    public UITable table;

	public DragonSkillItem SkillItemPrefab;

    public UIScrollView scroll;

    public SkillPowerType type;

    /// <summary>
    /// Not serialized by Unity, so it is set in code at runtime; only GetSkillTypeName reads it.
    /// </summary>
    [System.NonSerialized]
    public SkillType subType;

    public UILabel darkValue;

    public UILabel lightValue;

    /// <summary>
    /// Guards Init so the pool is initialized once per component; Clear does not reset it.
    /// </summary>
    private bool init = false;

    private int MaxCount = 8;

    private GameObjectPool pool = new GameObjectPool();

    /// <summary>
    /// True until the first Refresh after start or Clear; items are created only on that pass and
    /// reused after.
    /// </summary>
    private bool firstTime = true;

	void Start ()
	{}

    /// <summary>
    /// Items keyed by skill group id, filled on the first pass and looked up by GetItem on later
    /// passes.
    /// </summary>
    private Dictionary<int, DragonSkillItem> items = new Dictionary<int, DragonSkillItem>();

    /// <summary>
    /// Items go back to the pool and firstTime is reset, so a later Refresh creates them again.
    /// </summary>
    public void Clear()
    {        
        for (int i = 0; i < skills.Count; i++)
        {
            var item = skills[i];            
            // Each item is cleared before its object goes back to the pool for reuse.
            item.Clear();
            pool.Release(item.gameObject);
        }

        skills.Clear();

		if(typeIcon != null)
		{
			// The icon texture is released only when an icon is assigned, matching the check in
			// Refresh.
			BuilderFactory.Instance.Release (typeIcon);        			
		}

        items.Clear();
        firstTime = true;
    }

    private void Init()
    {
        if (!init)
        {
            init = true;
            // The pool is set up with the item prefab and this object.
            pool.Initialize(SkillItemPrefab.gameObject, gameObject);            
        }
    }

    public void Refresh()
    {
        Init();

        List<ConfigDragonSkillGroupInfo> skillList = GetSkillData();

        for (int i = 0; i < skillList.Count; i++)
        {
            ConfigDragonSkillGroupInfo info = skillList[i];
            ConfigDragonSkillMainInfo skillInfo = null;
            DragonSkillItem item = GetItem(info.internalId);
            // Resets any lock a reused item still shows from an earlier pass.
            item.ShowLock(false);
            skills.Add(item);

            // Locked group: show its lowest-level skill; with learn_method 1 the lock icon appears
            // and the item is masked only if IsDragonLevelSatisfied fails for (group, 1), while
            // any other learn method is always masked.
            if (!ConfigManager.inst.DB_ConfigDragonSkillGroup.CheckDragonSkillGroupIsUnLock(info.internalId))
            {
                skillInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetCurrentMinLevSkillByGrounpId(info.internalId);
                item.SetData(skillInfo.internalId);

                if (info.learn_method == 1)
                {
                    item.ShowLock(true);
                    if(!ConfigManager.inst.DB_ConfigDragonSkillGroup.IsDragonLevelSatisfied(info.internalId, 1))
                    {
                        item.MarkMask();
                    }
                }
                else
                {
                    item.MarkMask();
                }
            }
            else
            {
                // Unlocked group: show the highest current-level skill, falling back to the lowest
                // when none is returned, and flag an upgrade when CheckCanUpgrade allows it.
                skillInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetCurrentMaxLevSkillByGrounpId(info.internalId);

                if(skillInfo == null)
                    skillInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetCurrentMinLevSkillByGrounpId(info.internalId);

                item.Reresh(skillInfo.internalId);

                if (ConfigManager.inst.DB_ConfigDragonSkillMain.CheckCanUpgrade(skillInfo.internalId))
                {
                    item.DisplayUpgrade();
                }
            }
        }

        if (firstTime)
        {
            // Layout and scroll position are reset only on the first pass, so later refreshes keep
            // the current scroll place.
            table.repositionNow = true;
            table.Reposition();
            scroll.ResetPosition();
            firstTime = false;
        }

		// Labels, icon and title are only touched when typeIcon is assigned.
		if (typeIcon != null) {
			if(darkValue != null){
                // Point totals are shown with thousands grouping through Utils.FormatThousands.
                darkValue.text = Utils.FormatThousands(PlayerData.inst.dragonData.DarkPoint.ToString());
			}
			if(lightValue != null){
                lightValue.text = Utils.FormatThousands(PlayerData.inst.dragonData.LightPoint.ToString());
			}

			// Light uses the light icon and title key; Dark, the only other value, uses the dark
			// ones.
			if (type == SkillPowerType.Light) {
				BuilderFactory.Instance.HandyBuild (typeIcon, IMAGE_PATH + "icon_dragon_power_light");	
                title.text = I2.Loc.ScriptLocalization.Get("dragon_skill_light_title", true);
			} else {
				BuilderFactory.Instance.HandyBuild (typeIcon, IMAGE_PATH + "icon_dragon_power_dark");	
                title.text = I2.Loc.ScriptLocalization.Get("dragon_skill_dark_title", true);
			}			
		}
    }

    private DragonSkillItem GetItem(int groupId)
    {
        // First pass: take an object from the pool under the table, activate it, and point its
        // UIDragScrollView at scroll so dragging an item scrolls the list.
        if (firstTime)
        {
            GameObject child = pool.AddChild(table.gameObject);
            NGUITools.SetActive(child, true);
            DragonSkillItem item = child.GetComponent<DragonSkillItem>();
            UIDragScrollView scrollview = child.GetComponent<UIDragScrollView>();

            if (scrollview != null)
            {
                scrollview.scrollView = scroll;
            }

            items.Add(groupId, item);
            return item;
        }
        else
        {
            // Later passes reuse the item recorded for this group; a group not recorded gives
            // null.
            if (items.ContainsKey(groupId))
            {
                return items[groupId];
            }            
        }

        return null;
    }

	private string GetSkillTypeName()
	{
		string skillName = string.Empty;
		// Maps subType to a name; None yields an empty string.
		switch (subType) 
		{
		case SkillType.Attack:
			skillName = "attack";
			break;
		case SkillType.Defense:
			skillName = "defend";
			break;
		case SkillType.Gather:
			skillName = "gather";
			break;
		case SkillType.Monster:
			skillName = "attack_monster";
			break;
		}
		
		return skillName;
	}

    private int CompareDragon(DragonInfo a, DragonInfo b){
        // Orders dragons by ascending level, e.g. level 3 against level 5 gives a negative result.
        return a.level.CompareTo(b.level);
    }

	protected List<ConfigDragonSkillGroupInfo>  GetSkillData()
    {
        List<ConfigDragonSkillGroupInfo> infoList = null;

		// Picks the light or dark group list from the config database by type.
		if (type == SkillPowerType.Light) {
			infoList = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetLightDragonSkillGroupInfo();
		}
		else {
			infoList = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDarkDragonSkillGroupInfo();
		}

        return infoList;
    }
}
