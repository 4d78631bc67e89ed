/*
 * Builds the reward icons for a gathering result. It adds optional dragon experience and light
 * power icons, one icon per reward item found in DB_Items, and a kingdom coin icon when param has
 * that key. The list then goes to icons and the table is repositioned. Reward IDs not found in
 * DB_Items are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using I2.Loc;
using System.Collections;


public class GatherItemComponent : ComponentRenderBase
{
    public IconListComponent icons;
    public UITable table;

    public override void Init()
    {
        base.Init();
        GatherItemComponentData d = this.data as GatherItemComponentData;

        List<IconData> iconList = new List<IconData>();

        // When dragon_attr is present, both "dragon_exp" and "light" are read from it.
        if (d.dragon_attr != null)
        {
            //exp
            IconData expIconData = new IconData("Texture/ItemIcons/item_dragon_exp", ScriptLocalization.Get("id_dragon_xp", true), d.dragon_attr["dragon_exp"].ToString());
            iconList.Add(expIconData);

            //light
            IconData lightIconData = new IconData("Texture/Dragon/icon_dragon_power_light", ScriptLocalization.Get("id_dragon_light_power", true), d.dragon_attr["light"].ToString());
            iconList.Add(lightIconData);
        }

        if (d.rewards != null)
        {
            foreach (DictionaryEntry re in d.rewards)
            {

                // Reward keys are item IDs in text form; each count is shown as "X" plus the
                // value, such as "X3".
                ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(int.Parse(re.Key.ToString()));
                if (info != null)
                {
                    IconData data = new IconData(info.ImagePath, info.LocName, "X" + re.Value.ToString());
                    // Stores the item's internalId on the icon.
                    data.Data = info.internalId;
                    iconList.Add(data);
                }
            }
        }
        // kingdom coin
        if(d.param != null && d.param.ContainsKey("kingdom_coin"))
        {
            int count = int.Parse(d.param["kingdom_coin"].ToString());
            IconData data = new IconData("Texture/Alliance/kingdom_coin", Utils.XLAT("throne_treasury_currency_name"), "X" + count);
            iconList.Add(data);
        }

        icons.FeedData(new IconListComponentData(iconList));
        // Repositions after the icons are fed so the table fits the new list.
        table.Reposition();
    }
}

public class GatherItemComponentData : IComponentData
{
    public Hashtable dragon_attr;
    public Hashtable rewards;
    public Hashtable param;
    /// <summary>
    /// param defaults to null, which leaves out the kingdom coin icon.
    /// </summary>
    public GatherItemComponentData(Hashtable dragon_attr, Hashtable rewards, Hashtable param = null)
    {
        this.dragon_attr = dragon_attr;
        this.rewards = rewards;
        this.param = param;
    }
}
