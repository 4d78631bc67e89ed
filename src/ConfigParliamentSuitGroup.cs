/*
 * Loads the suit group table keyed by "id" and keeps a list of the entries with a non-empty id.
 * Unlike the other tables, this list is not sorted, so it follows dictionary enumeration order.
 * Each entry packs its four tiers into arrays that are built on first access and then cached, so
 * later changes to the tier fields are not reflected. Each array is a single shared instance, so a
 * caller that writes into one changes it for all readers. BuildDB must run first.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class ParliamentSuitGroupInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "name")]
    public string name;

    [Config(Name = "suit_benefit")]
    public int suitBenefit;

    [Config(Name = "suit_req_1")]
    public int suit1Req;

    [Config(Name = "benefit_1_value")]
    public float suit1BenefitValue;

    [Config(Name = "suit_req_2")]
    public int suit2Req;

    [Config(Name = "benefit_2_value")]
    public float suit2BenefitValue;

    [Config(Name = "suit_req_3")]
    public int suit3Req;

    [Config(Name = "benefit_3_value")]
    public float suit3BenefitValue;

    [Config(Name = "suit_req_4")]
    public int suit4Req;

    [Config(Name = "benefit_4_value")]
    public float suit4BenefitValue;

    private int[] _AllSuitRequirement;
    private int[] _AllSuitBenefit;
    private float[] _AllSuitBenefitValue;

    /// <summary>
    /// Looks up the localized text through I2 ScriptLocalization on each access, using the name
    /// column as the term.
    /// </summary>
    public string Name
    {
        get
        {
            return ScriptLocalization.Get(name, true);
        }
    }

    public int[] AllSuitRequirement
    {
        get
        {
            // Built once from the four requirement fields, with index 0 holding tier 1.
            if (_AllSuitRequirement == null)
            {
                _AllSuitRequirement = new int[] {
                    suit1Req,
                    suit2Req,
                    suit3Req,
                    suit4Req,
                };
            }

            return _AllSuitRequirement;
        }
    }

    public int[] AllSuitBenefit
    {
        get
        {
            if (_AllSuitBenefit == null)
            {
                // Gives a tier the benefit id only when that tier has a non-zero requirement. For
                // example, suit3Req = 0 puts 0 at index 2.
                _AllSuitBenefit = new int[] {
                    suit1Req != 0 ? suitBenefit : 0,
                    suit2Req != 0 ? suitBenefit : 0,
                    suit3Req != 0 ? suitBenefit : 0,
                    suit4Req != 0 ? suitBenefit : 0,
                };
            }

            return _AllSuitBenefit;
        }
    }

    public float[] AllSuitBenefitValue
    {
        get
        {
            if (_AllSuitBenefitValue == null)
            {
                // Each tier holds the running total of the values up to and including that tier.
                // For example, 0.05, 0.05, 0.1 and 0.2 become 0.05, 0.1, 0.2 and 0.4 in float
                // arithmetic.
                _AllSuitBenefitValue = new float[] {
                    suit1BenefitValue,
                    suit1BenefitValue + suit2BenefitValue,
                    suit1BenefitValue + suit2BenefitValue + suit3BenefitValue,
                    suit1BenefitValue + suit2BenefitValue + suit3BenefitValue + suit4BenefitValue,
                };
            }

            return _AllSuitBenefitValue;
        }
    }
}

public class ConfigParliamentSuitGroup
{
    private Dictionary<string, ParliamentSuitGroupInfo> _datas;
    private Dictionary<int, ParliamentSuitGroupInfo> _dicByUniqueId;

    private List<ParliamentSuitGroupInfo> _parliamentSuitGroupInfoList = new List<ParliamentSuitGroupInfo>();

    public ConfigParliamentSuitGroup()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ParliamentSuitGroupInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        // Entries that are null or have an empty id stay in the dictionaries but are left out of
        // the list.
        foreach (ParliamentSuitGroupInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (!string.IsNullOrEmpty(item.id))
            {
                _parliamentSuitGroupInfoList.Add(item);
            }
        }
    }

    /// <summary>
    /// Returns the stored, unsorted list itself.
    /// </summary>
    public List<ParliamentSuitGroupInfo> GetParliamentSuitGroupInfoList()
    {
        return _parliamentSuitGroupInfoList;
    }

    public ParliamentSuitGroupInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ParliamentSuitGroupInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
