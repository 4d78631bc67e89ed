/*
 * Holds one legend row; the Config-tagged fields are filled from the legend table, and the
 * properties derive localization keys and texture paths from ID.
 */
using System.Collections;

public class LegendInfo
{
    private const string IMAGE_FOLDER_PATH = "Texture/Legend/Image";
    private const string ICON_FOLDER_PATH = "Texture/Legend/Icon";

    public int internalId;
    [Config(Name = "id")]
    public string ID;

    [Config(Name = "priority")]
    public int priority;

    [Config(Name = "power")]
    public int power;

    /// <summary>
    /// The first required building in Requirements is the primary sort key of ConfigLegend's
    /// Legends list.
    /// </summary>
    [Config(Name = "Requirements", CustomParse = true, CustomType = typeof(Requirements))]
    public Requirements require;

    [Config(Name = "Costs", CustomParse = true, CustomType = typeof(Costs))]
    public Costs cost;

    [Config(Name = "gold")]
    public int gold;

    [Config(Name = "Skills", IsArrayList = true, NeedValueSort = true)]
    public ArrayList Skills;

    [Config(Name = "benefits_infantry")]
    public int Infantry;

    [Config(Name = "benefits_ranged")]
    public int Ranged;

    [Config(Name = "benefits_cavalry")]
    public int Cavalry;

    [Config(Name = "benefits_siege")]
    public int Siege;

    public string Loc_Name
    {
        get
        {
            // Localization keys are "<ID>_name" here and "<ID>_description" below.
            string name = string.Format("{0}_name", ID);
            return I2.Loc.ScriptLocalization.Get(name,true);
        }
    }

    public string Loc_Desc
    {
        get
        {
            string desc = string.Format("{0}_description", ID);
            return I2.Loc.ScriptLocalization.Get(desc, true);
        }
    }

    public string Image
    {
        get
        {
            // Prefixes the ID with card_ under the image folder; for example, ID "x" gives
            // "Texture/Legend/Image/card_x". Icon below uses portrait_ under the icon folder.
            return string.Format("{0}/{1}{2}", IMAGE_FOLDER_PATH, "card_", ID);
        }
    }

    public string Icon
    {
        get
        {
            return string.Format("{0}/{1}{2}", ICON_FOLDER_PATH, "portrait_", ID);
        }
    }
}
