/*
 * One login-reward group row: its start date columns, its length in days and its display text.
 */
using UnityEngine;

/// <summary>
/// 登陆有礼活动表
/// </summary>
public class SuperLoginGroupInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "start_date")]
    public int startDate;
    [Config(Name = "start_month")]
    public int startMonth;
    [Config(Name = "start_year")]
    public int startYear;
    [Config(Name = "max_day")]
    public int maxDay;
    [Config(Name = "description")]
    public string description;
    [Config(Name = "display")]
    public string display;


    #region 非配置表中读取的数值
    /// <summary>
    /// Translates the raw description key through Utils.XLAT on every read.
    /// </summary>
    public string Description
    {
        get
        {
            return Utils.XLAT(description);
        }
    }
    #endregion
}
