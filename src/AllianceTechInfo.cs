/// <summary>
/// One level of an alliance research: the donations it takes (Exp1 to Exp5 are the cumulative
/// goals of its maxExpIndex stages; TotalExp the last), the resource it is donated in, the tier
/// it belongs to and the benefits it gives. A row of alliance_research_main.json.
/// </summary>
public class AllianceTechInfo
{
    public int internalId;

    [Config(Name = "research_type")]
    public string ResearchType;

    [Config(Name = "level")]
    public int Level;

    /// <summary>
    /// The tier's row (AllianceTechTier.internalId).
    /// </summary>
    [Config(Name = "tier_id")]
    public int TierId;

    [Config(Name = "loc_name_id")]
    public string LocNameId;

    [Config(Name = "loc_description_id")]
    public string LocDescriptionId;

    [Config(Name = "image")]
    public string Image;

    /// <summary>
    /// The resource donated to the research ("food", "wood", "ore", "silver" or "gold").
    /// </summary>
    [Config(Name = "init_resources")]
    public string InitResources;

    [Config(Name = "max_exp_index")]
    public int maxExpIndex;

    [Config(Name = "exp_1")]
    public int Exp1;

    [Config(Name = "exp_2")]
    public int Exp2;

    [Config(Name = "exp_3")]
    public int Exp3;

    [Config(Name = "exp_4")]
    public int Exp4;

    [Config(Name = "exp_5")]
    public int Exp5;

    [Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
    public Benefits Benefits;

    /// <summary>
    /// The goal of the last stage: the donations the level takes.
    /// </summary>
    public int TotalExp
    {
        get
        {
            int[] exps = new int[] { Exp1, Exp2, Exp3, Exp4, Exp5 };
            int index = maxExpIndex < 1 ? 1 : (maxExpIndex > exps.Length ? exps.Length : maxExpIndex);
            return exps[index - 1];
        }
    }

    /// <summary>
    /// The number of the research's tier.
    /// </summary>
    public int TierIndex
    {
        get
        {
            AllianceTechTier tier = ConfigManager.inst.DB_AllianceTech.GetAllianceTechTier(TierId);
            return tier == null ? 0 : tier.Tier;
        }
    }

    public string LocName
    {
        get { return I2.Loc.ScriptLocalization.Get(LocNameId, true); }
    }

    public string LocDescription
    {
        get { return I2.Loc.ScriptLocalization.Get(LocDescriptionId, true); }
    }

    public string ImagePath
    {
        get { return "Texture/AllianceTech/" + Image; }
    }
}
