/*
 * Describes one parliament hero card as read from the config table and derives display and game
 * values from it. The five per-star requirement, benefit and value columns are gathered into
 * arrays that are built on first use and cached. Other properties look up related data on each
 * call: the quality table for InitScore, the parliament table for ParliamentPosition, the item
 * database for ChipCount, and PlayerPrefsEx for the new flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParliamentHeroInfo
{
    public int internalId;

    [ConfigAttribute(Name = "id")]
    public string id;

    [ConfigAttribute(Name = "name")]
    public string name;

    [ConfigAttribute(Name = "description")]
    public string description;

    [ConfigAttribute(Name = "art_resource")]
    public string artResourceName;

    [ConfigAttribute(Name = "parliament_position")]
    public int parliamentPosition;

    [ConfigAttribute(Name = "quality")]
    public int quality;

    [ConfigAttribute(Name = "priority")]
    public int priority;

    [ConfigAttribute(Name = "disband_chips")]
    public int disbandChips;

    [ConfigAttribute(Name = "level_benefit")]
    public int levelBenefit;

    [ConfigAttribute(Name = "level_benefit_value")]
    public float levelBenefitValue;

    [ConfigAttribute(Name = "star_1_req")]
    public int star1Req;

    [ConfigAttribute(Name = "star_1_benefit")]
    public int star1Benefit;

    [ConfigAttribute(Name = "star_1_value")]
    public float star1Value;

    [ConfigAttribute(Name = "star_2_req")]
    public int star2Req;

    [ConfigAttribute(Name = "star_2_benefit")]
    public int star2Benefit;

    [ConfigAttribute(Name = "star_2_value")]
    public float star2Value;

    [ConfigAttribute(Name = "star_3_req")]
    public int star3Req;

    [ConfigAttribute(Name = "star_3_benefit")]
    public int star3Benefit;

    [ConfigAttribute(Name = "star_3_value")]
    public float star3Value;

    [ConfigAttribute(Name = "star_4_req")]
    public int star4Req;

    [ConfigAttribute(Name = "star_4_benefit")]
    public int star4Benefit;

    [ConfigAttribute(Name = "star_4_value")]
    public float star4Value;

    [ConfigAttribute(Name = "star_5_req")]
    public int star5Req;

    [ConfigAttribute(Name = "star_5_benefit")]
    public int star5Benefit;

    [ConfigAttribute(Name = "star_5_value")]
    public float star5Value;

    [ConfigAttribute(Name = "hero_suit_group")]
    public int heroSuitGroup;

    [ConfigAttribute(Name = "chip_item")]
    public int chipItem;

    [ConfigAttribute(Name = "is_new")]
    public int isNew;

    [ConfigAttribute(Name ="grade_rate")]
    public float gradeRate;

    private int[] _AllStarRequirement;
    private int[] _AllStarBenefit;
    private float[] _AllStarBenefitValue;

    /// <summary>
    /// Reads the key "hero_card_is_new_" plus internalId, such as "hero_card_is_new_12", and falls
    /// back to the table's isNew; only a stored 1 counts as new.
    /// </summary>
    public bool IsNew
    {
        get { return PlayerPrefsEx.GetInt("hero_card_is_new_" + internalId, isNew) == 1; }
    }

    /// <summary>
    /// Colors for qualities 1 to 3; QualityColor shows white for any other quality.
    /// </summary>
    private static Dictionary<int, Color> _QualityColor = new Dictionary<int, Color> {
        { 1, new Color32(97, 255, 21, 255) },
        { 2, new Color32(11, 144, 255, 255) },
        { 3, new Color32(255, 0, 206, 255) }
    };

    /// <summary>
    /// Returns gradeRate times one more than the quality's initialStar, truncated toward zero:
    /// gradeRate 1.5 and initialStar 2 give 4.5, so 4. The quality is looked up by its text form,
    /// such as "2", and the result is 0 when it has no row.
    /// </summary>
    public long InitScore
    {
        get
        {
            ParliamentHeroQualityInfo info = ConfigManager.inst.DB_ParliamentHeroQuality.Get(quality.ToString());
            if (info != null) return (long)(gradeRate * (1 + info.initialStar));
            return 0;
        }
    }

    /// <summary>
    /// Built once from the five star columns and then cached, with index 0 holding star 1. The same
    /// array is returned each time, so writes to it persist and later changes to the star fields
    /// are not seen.
    /// </summary>
    public int[] AllStarRequirement
    {
        get
        {
            if (_AllStarRequirement == null)
            {
                _AllStarRequirement = new int[] { star1Req, star2Req, star3Req, star4Req, star5Req };
            }
            return _AllStarRequirement;
        }
    }

    /// <summary>
    /// Uses the same caching as AllStarRequirement, for the benefit ids.
    /// </summary>
    public int[] AllStarBenefit
    {
        get
        {
            if (_AllStarBenefit == null)
            {
                _AllStarBenefit = new int[] { star1Benefit, star2Benefit, star3Benefit, star4Benefit, star5Benefit };
            }
            return _AllStarBenefit;
        }
    }

    /// <summary>
    /// Uses the same caching, for the benefit values.
    /// </summary>
    public float[] AllStarBenefitValue
    {
        get
        {
            if (_AllStarBenefitValue == null)
            {
                _AllStarBenefitValue = new float[] { star1Value, star2Value, star3Value, star4Value, star5Value };
            }
            return _AllStarBenefitValue;
        }
    }

    public string Name { get { return Utils.XLAT(name); } }
    public Color QualityColor
    {
        get
        {
            Color result = Color.white;
            // TryGetValue sets result to default(Color), which is black, when the quality is
            // missing, so white is set again in that case.
            if (!_QualityColor.TryGetValue(quality, out result)) result = Color.white;
            return result;
        }
    }
    public string Description { get { return Utils.XLAT(description); } }
    /// <summary>
    /// The small and large art share artResourceName, with s_ and l_ prefixes in different folders.
    /// </summary>
    public string SmallIcon { get { return "Texture/ItemIcons/s_" + artResourceName; } }
    public string BigIcon { get { return "Texture/HeroCard/l_" + artResourceName; } }
    /// <summary>
    /// Quantity of the chip item currently held, or 0 when the item database has no entry for
    /// chipItem.
    /// </summary>
    public int ChipCount
    {
        get
        {
            DB.ConsumableItemData item = DB.DBManager.inst.DB_Item.Get(chipItem);
            if (item != null)
            {
                return item.quantity;
            }
            return 0;
        }
    }
    /// <summary>
    /// parliamentPosition is used as a parliament internal id, and the result is that seat's id
    /// read as a number. With no such seat the result is 1; with a seat whose id is not an integer,
    /// TryParse sets it to 0.
    /// </summary>
    public int ParliamentPosition
    {
        get
        {
            int position = 1;
            ParliamentInfo parliament = ConfigManager.inst.DB_Parliament.Get(parliamentPosition);
            if (parliament != null)
            {
                int.TryParse(parliament.id, out position);
            }
            return position;
        }
    }

    /// <summary>
    /// Grows linearly with level: a value of 0.5 at level 4 gives 2.
    /// </summary>
    public float GetLevelBenefitByLevel(int level)
    {
        return levelBenefitValue * level;
    }
}
