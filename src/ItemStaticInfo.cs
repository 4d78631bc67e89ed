/*
 * Describes one item row: the Config-tagged fields come from the item table, and
 * ConfigItem.GetItem sets internalId. The properties derive localization keys, icon path,
 * usability, store visibility and remaining cooldown from those fields. Some of them reach into
 * player data, stats, server time and the gem config at the moment they are read.
 */
using DB;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class ItemStaticInfo
{
    private static int NOMRAL = 0;
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public ItemBag.ItemType Type;
    [Config(Name = "priority")]
    public int Priority;
    [Config(Name = "value")]
    public float Value;
    [Config(Name = "image")]
    public string Image;
    [Config(Name = "usable")]
    public int Usable;
    [Config(Name = "buff")]
    public string Buff_Id;
    [Config(Name = "loc_toast_id")]
    public string Loc_Toast_Id;
    [Config(Name = "category")]
    public string Category;
    [Config(Name = "usable_level")]
    public int RequireLev;
    [Config(Name = "use_method")]
    public string UseMethod;
    [Config(Name = "para1")]
    public string Param1;
    [Config(Name = "para2")]
    public string Param2;
    [Config(Name = "para3")]
    public string Param3;
    [Config(Name = "max_use_number")]
    public int UseMaxCount;
    [Config(Name = "dungeon_weight")]
    public int DungeonWeight;
    [Config(Name = "is_post")]
    public int isPost;
    [Config(Name = "quality")]
    public int Quality;
    [Config(Name = "image_central")]
    public string image_central;
    [Config(Name = "image_central_scaling")]
    public float image_central_scaling;
    [Config(Name = "base_image_scaling")]
    public float base_image_scaling;
    [Config(Name = "image_chip")]
    public string image_chip;
    [Config(Name = "cd_group")]
    public string CDGroup;
    [Config(Name = "cd_time")]
    public float CDTime;
    [Config(Name = "goto_buy")]
    public int gotoBuy;
    private static int USE = 1;
    private static int BUILD = 2;

    /// <summary>
    /// Keys are built from ID; for example, ID "x" gives "x_name" here and "x_description" below.
    /// </summary>
    public string Loc_Name_Id
    {
        get
        {
            return ID + "_name";
        }
    }

    public string Loc_Description_Id
    {
        get
        {
            return ID + "_description";
        }
    }

    /// <summary>
    /// Usable 1 means usable and 2 means buildable (CanBuild); any other value is neither.
    /// </summary>
    public bool CanUse
    {
        get
        {
            return Usable == USE;
        }
    }
    /// <summary>
    /// 物品冷却时间
    /// </summary>
    public int RemainTime
    {
        get
        {
        
            // Peace shields take their cooldown from the player's city data and ignore CDGroup and
            // CDTime.
            if (this.Type == ItemBag.ItemType.peaceshield) 
            {
                return PlayerData.inst.playerCityData.LeftPeaceShieldCdTime;
            }
            else 
            {
                // No group, or a non-positive CDTime, means no cooldown.
                if (string.IsNullOrEmpty(this.CDGroup) || this.CDTime <= 0) 
                {
                    return 0;
                } 
                else {
                    // Items share cooldowns by group through a stats entry whose count is read as
                    // the end timestamp; for example, count 1000 at server time 940 gives 60. The
                    // result is not clamped, so an expired entry gives a negative number, and a
                    // missing entry gives 0.
                    string cdKey = "item_cd_group_" + this.CDGroup;
                    StatsData data = DBManager.inst.DB_Stats.Get(cdKey);
                    if (data != null)
                    {
                        int remainTime = (int)(data.count - NetServerTime.inst.ServerTimestamp);
                        return remainTime;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }
    }
    
    public bool CanBuild
    {
        get
        {
            return Usable == BUILD;
        }
    }

    public string ImagePath
    {
        get
        {
            // The icon path uses ID, not the Image field.
            return string.Format("Texture/ItemIcons/{0}", ID);
        }
    }

    public string LocName
    {
        get
        {
            return ScriptLocalization.Get(Loc_Name_Id,true);
        }
    }

    public string LocDescription
    {
        get
        {
            // Gem items with a benefit type other than None get their benefit text, preceded by a
            // newline, passed as parameter "1" to the description. All other items, and gems
            // without such info, use the plain description.
            if(this.Type == ItemBag.ItemType.equipment_gem)
            {
                ConfigEquipmentGemInfo gemInfo = ConfigManager.inst.DB_EquipmentGem.GetDataByItemId(this.internalId);
                if(gemInfo != null && gemInfo.gemType != Benefits.BenefitType.None)
                {
                    string str = string.Format("\n{0}", GemManager.Instance.GetGemBenefitsDescription(gemInfo.benefits));
                    Dictionary<string, string> para = new Dictionary<string, string>();
                    para.Add("1", str);
                    return ScriptLocalization.GetWithPara(Loc_Description_Id, para, true);
                }
            }
            return ScriptLocalization.Get(Loc_Description_Id,true);
        }
    }

    //判断物品是否在道具商店显示
    public bool InStore
    {
        get
        {
            // Equipment, equipment scrolls, chips and materials, both regular and dk, and the two
            // parliament hero types are hidden from the item store; every other type shows.
            switch (Type)
            {
                case ItemBag.ItemType.equipment:
                case ItemBag.ItemType.equipment_scroll_chip:
                case ItemBag.ItemType.equipment_material:
                case ItemBag.ItemType.equipment_scroll:
                case ItemBag.ItemType.dk_equipment:
                case ItemBag.ItemType.dk_equipment_scroll_chip:
                case ItemBag.ItemType.dk_equipment_scroll:
                case ItemBag.ItemType.dk_equipment_material:
                case ItemBag.ItemType.parliament_hero_exp:
                case ItemBag.ItemType.parliament_hero_card_chip:
                    return false;
                default:
                    return true;
            }
        }
    }
}
