/// <summary>
/// The rewards of one step of the alliance activity for alliances of one level: three score
/// goals (RequireScore&lt;goal&gt;_1), each with five item rewards (ItemRewardID&lt;goal&gt;_&lt;n&gt;,
/// ItemRewardValue&lt;goal&gt;_&lt;n&gt;). A row of alliance_activity_score_main.json.
/// </summary>
public class AllianceActivityReward
{
    /// <summary>
    /// Carries no Config attribute, unlike every other field here, so no column name is bound to it
    /// in this class.
    /// </summary>
    public int internalId;

    /// <summary>
    /// The step's row (AllianceActivitySubInfo.internalId).
    /// </summary>
    [Config(Name = "alliance_activity_step_id")]
    public int ActivityMainSubInfo_ID;

    /// <summary>
    /// Each row applies to one alliance level; with the step id above, the row is picked by step
    /// and level.
    /// </summary>
    [Config(Name = "alliance_lv")]
    public int AllianceLev;

    /// <summary>
    /// Column names give the goal number and then the slot number, so step_req_value_1 fills
    /// RequireScore1_1 and step_1_reward_value_3 fills ItemRewardValue1_3. Each goal has one
    /// required score, so the trailing _1 is only part of the name.
    /// </summary>
    [Config(Name = "step_req_value_1")]
    public int RequireScore1_1;

    /// <summary>
    /// An ID field and a Value field with the same suffix form one reward; for example,
    /// ItemRewardID1_2 goes with ItemRewardValue1_2.
    /// </summary>
    [Config(Name = "step_1_reward_1")]
    public int ItemRewardID1_1;

    [Config(Name = "step_1_reward_value_1")]
    public int ItemRewardValue1_1;

    [Config(Name = "step_1_reward_2")]
    public int ItemRewardID1_2;

    [Config(Name = "step_1_reward_value_2")]
    public int ItemRewardValue1_2;

    [Config(Name = "step_1_reward_3")]
    public int ItemRewardID1_3;

    [Config(Name = "step_1_reward_value_3")]
    public int ItemRewardValue1_3;

    [Config(Name = "step_1_reward_4")]
    public int ItemRewardID1_4;

    [Config(Name = "step_1_reward_value_4")]
    public int ItemRewardValue1_4;

    [Config(Name = "step_1_reward_5")]
    public int ItemRewardID1_5;

    [Config(Name = "step_1_reward_value_5")]
    public int ItemRewardValue1_5;

    /// <summary>
    /// The second goal repeats the first goal's layout: one required score, then five ID and value
    /// pairs.
    /// </summary>
    [Config(Name = "step_req_value_2")]
    public int RequireScore2_1;

    [Config(Name = "step_2_reward_1")]
    public int ItemRewardID2_1;

    [Config(Name = "step_2_reward_value_1")]
    public int ItemRewardValue2_1;

    [Config(Name = "step_2_reward_2")]
    public int ItemRewardID2_2;

    [Config(Name = "step_2_reward_value_2")]
    public int ItemRewardValue2_2;

    [Config(Name = "step_2_reward_3")]
    public int ItemRewardID2_3;

    [Config(Name = "step_2_reward_value_3")]
    public int ItemRewardValue2_3;

    [Config(Name = "step_2_reward_4")]
    public int ItemRewardID2_4;

    [Config(Name = "step_2_reward_value_4")]
    public int ItemRewardValue2_4;

    [Config(Name = "step_2_reward_5")]
    public int ItemRewardID2_5;

    [Config(Name = "step_2_reward_value_5")]
    public int ItemRewardValue2_5;

    /// <summary>
    /// The third goal has the same layout, read from the step_3 columns.
    /// </summary>
    [Config(Name = "step_req_value_3")]
    public int RequireScore3_1;

    [Config(Name = "step_3_reward_1")]
    public int ItemRewardID3_1;

    [Config(Name = "step_3_reward_value_1")]
    public int ItemRewardValue3_1;

    [Config(Name = "step_3_reward_2")]
    public int ItemRewardID3_2;

    [Config(Name = "step_3_reward_value_2")]
    public int ItemRewardValue3_2;

    [Config(Name = "step_3_reward_3")]
    public int ItemRewardID3_3;

    [Config(Name = "step_3_reward_value_3")]
    public int ItemRewardValue3_3;

    [Config(Name = "step_3_reward_4")]
    public int ItemRewardID3_4;

    [Config(Name = "step_3_reward_value_4")]
    public int ItemRewardValue3_4;

    /// <summary>
    /// Slot 5 is the last of each goal; there are no further reward columns.
    /// </summary>
    [Config(Name = "step_3_reward_5")]
    public int ItemRewardID3_5;

    [Config(Name = "step_3_reward_value_5")]
    public int ItemRewardValue3_5;
}
