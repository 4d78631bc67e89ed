/*
 * Fills a dragon widget: an icon built from tendency and level, a row of skill icons, and labels
 * for the owner of a march. The whole object is hidden when the dragon record is missing.
 * SetDragon and JustShow both show the icon, but only SetDragon builds the skill icons; Clear
 * releases the icon and the skill icons.
 */
using System.Collections.Generic;
using DB;
using UnityEngine;

public class DragonUIInfo :MonoBehaviour
{
    public UILabel dragonOwnerName;
    public UILabel dragonOwnerLevel;
    public UILabel dragonOwnerTroopsCount;
    public Icon dragonIcon;
    public IconGroup skillGroup;
    public void SetDragon(long dragonId, string skillType, int tendency, int level)
    {
        DragonData data = DBManager.inst.DB_Dragon.Get(dragonId);
        // The record is only checked for existence; the icon uses the tendency and level passed
        // in, not the record's own.
        if (data == null)
        {
            NGUITools.SetActive(this.gameObject, false);
            return;
        }
        NGUITools.SetActive(this.gameObject, true);
        string icon = DragonUtils.GetDragonIconPath(tendency, level);
        dragonIcon.SetSingleData(level.ToString(), icon);

        List<IconData> skillData = DragonUtils.GetSkillIconData(skillType, dragonId, true);
        skillGroup.CreateIcon(skillData);
    }

    public void JustShow(long dragonId)
    {
        DragonData data = DBManager.inst.DB_Dragon.Get(dragonId);
        if (data == null)
        {
            NGUITools.SetActive(this.gameObject, false);
            return;
        }
        NGUITools.SetActive(this.gameObject, true);
        // Tendency and level come from the record here, and the skill group is left as it was.
        string icon = DragonUtils.GetDragonIconPath((int)data.tendency, data.Level);
        dragonIcon.SetSingleData(data.Level.ToString(), icon);
    }

    public void SetDragonOwnerData(long marchId)
    {
        MarchData data = DBManager.inst.DB_March.Get(marchId);
        // Each label is optional and skipped when unassigned; a missing user or hero record writes
        // an empty string, and the troop count gets thousands separators.
        if (data != null)
        {
            if (dragonOwnerName != null)
            {
                UserData user = DBManager.inst.DB_User.Get(data.ownerUid);
                this.dragonOwnerName.text = user != null ? user.userName : string.Empty;
            }
            if (dragonOwnerLevel != null)
            {
                var hero = DBManager.inst.DB_hero.Get(data.ownerUid);
                this.dragonOwnerLevel.text = hero != null ? Utils.XLAT("id_lv") + hero.level.ToString() : string.Empty;
            }
            if (dragonOwnerTroopsCount != null)
            {
                this.dragonOwnerTroopsCount.text = Utils.XLAT("alliance_fort_troops") +Utils.FormatThousands(data.troopsInfo.totalCount.ToString());
            }
        }
    }

    public void Clear()
    {
        // The null checks let Clear run on a widget whose parts were never assigned.
        if(dragonIcon!=null)
            dragonIcon.Dispose();
        if(skillGroup!=null)
            skillGroup.Clear();
    }
}
