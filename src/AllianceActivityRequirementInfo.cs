using System.Collections.Generic;

/// <summary>
/// One way to score in a step of the alliance activity, as the step's description lists it. A
/// row of alliance_activity_score_req.json.
/// </summary>
public class AllianceActivityRequirementInfo
{
    public int internalId;

    /// <summary>
    /// The step's row (AllianceActivitySubInfo.internalId).
    /// </summary>
    [Config(Name = "alliance_activity_step_id")]
    public int ActivityMainSubInfo_ID;

    [Config(Name = "priority")]
    public int Priority;

    [Config(Name = "req_param_1")]
    public int Unit;

    [Config(Name = "req_value_1")]
    public int ValueOneUnit;

    [Config(Name = "description")]
    public string DescriptionKey;

    /// <summary>
    /// The description with Unit as "1" and ValueOneUnit as "2".
    /// </summary>
    public string Description
    {
        get
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("1", Unit.ToString());
            param.Add("2", ValueOneUnit.ToString());
            return I2.Loc.ScriptLocalization.GetWithPara(DescriptionKey, param);
        }
    }
}
