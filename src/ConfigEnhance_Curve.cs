/*
 * Loads the enhancement curve table from a parsed Hashtable whose rows are keyed by a numeric
 * internal id. Each row is stored by that id and in a curve-then-level matrix, and is also
 * registered with ConfigManager.inst. BuildDB must run before the lookups. ExpPercent and
 * ExpPercentString find the row's curve group and compare its size with the row's Level to detect
 * the last level, then report progress as a ratio or as an "exp/diff" string. Clear empties the
 * two local maps.
 */
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// 增幅曲线表
/// </summary>
public class ConfigEnhance_Curve
{
    /// <summary>
    /// Rows by internal id; PushData keeps the first row seen for an id and drops later rows with
    /// the same id.
    /// </summary>
    Dictionary<int, EnhanceCurveInfo> m_EnhanceCurveDict = new Dictionary<int, EnhanceCurveInfo>();

    /// <summary>
    /// Curve和Level的联系
    /// </summary>
    Dictionary<int, Dictionary<int, EnhanceCurveInfo>> m_EnhanceCurveMatrix = new Dictionary<int, Dictionary<int, EnhanceCurveInfo>>();

    public ConfigEnhance_Curve() { }

    public void BuildDB(object res)
    {
        Hashtable data = res as Hashtable;
        if (null == data)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", base.GetType());
            return;
        }


        ArrayList headers = data["headers"] as ArrayList;
        if (null == headers)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", base.GetType());
            return;
        }
        // Column positions are looked up once from the header row, and each record is then read by
        // position.
        int idIndex = ConfigManager.GetIndex(headers, "id");
        int curveIndex = ConfigManager.GetIndex(headers, "curve");
        int levelIndex = ConfigManager.GetIndex(headers, "level");
        int essenceTotalIndex = ConfigManager.GetIndex(headers, "essence_total");
        int essenceDiffIndex = ConfigManager.GetIndex(headers, "essence_diff");
        int essenceSellIndex = ConfigManager.GetIndex(headers, "essence_sell");
        int benefitIncreasePercentIndex = ConfigManager.GetIndex(headers, "benefit_increase_percent");
        int criticalChanceIndex = ConfigManager.GetIndex(headers, "critical_chance");
        int criticalValueIndex = ConfigManager.GetIndex(headers, "critical_value");
        // Removing the header entry leaves only data rows for the loop below; this changes the
        // caller's Hashtable.
        data.Remove("headers");


        foreach (object key in data.Keys)
        {
            EnhanceCurveInfo desData = new EnhanceCurveInfo();

            // Keys that do not parse as an int are skipped, and so are values that are not
            // ArrayLists.
            if (!int.TryParse(key.ToString(), out desData.InternalId))
                continue;

            ArrayList recordArray = data[key] as ArrayList;
            if (recordArray == null)
                continue;

            desData.ID = ConfigManager.GetString(recordArray, idIndex);
            desData.Curve = ConfigManager.GetInt(recordArray, curveIndex);
            desData.Level = ConfigManager.GetInt(recordArray, levelIndex);
            desData.EssenceTotal = ConfigManager.GetInt(recordArray, essenceTotalIndex);
            desData.EssenceDiff = ConfigManager.GetInt(recordArray, essenceDiffIndex);
            desData.EssenceSell = ConfigManager.GetInt(recordArray, essenceSellIndex);
            desData.BenefitIncreasePercentage = ConfigManager.GetDouble(recordArray, benefitIncreasePercentIndex);
            desData.CriticalChance = ConfigManager.GetDouble(recordArray, criticalChanceIndex);
            desData.CriticalValue = ConfigManager.GetInt(recordArray, criticalValueIndex);

            PushData(desData.InternalId, desData);
        }
    }

    public void Clear()
    {
        m_EnhanceCurveDict.Clear();
        m_EnhanceCurveMatrix.Clear();
    }


    public EnhanceCurveInfo GetData(int internalId)
    {
        if (m_EnhanceCurveDict.ContainsKey(internalId))
        {
            return m_EnhanceCurveDict[internalId];
        }
        return null;
    }

    /// <summary>
    /// 获得精华百分比
    /// </summary>
    public double ExpPercent(int internalId, double exp)
    {
        // internalId must belong to a loaded row, because GetData returns null otherwise and
        // temp.Curve is read right after.
        EnhanceCurveInfo temp = GetData(internalId);
        Dictionary<int, EnhanceCurveInfo> level2CurveInfo = null;
        m_EnhanceCurveMatrix.TryGetValue(temp.Curve, out level2CurveInfo);
        if (level2CurveInfo != null)
        {
            // A curve group with N entries treats the row whose Level equals N as the last level,
            // and there the ratio is fixed at 1; this matches the last level when levels run 1..N.
            // Example: on a 10-level curve, Level 3 with exp 50 and EssenceDiff 200 gives 50 / 200
            // = 0.25, while Level 10 gives 1. The division is done in double, so an EssenceDiff of
            // 0 gives Infinity or NaN instead of an exception.
            if (level2CurveInfo.Count == temp.Level)
                return 1;
            else
                return exp / temp.EssenceDiff;

        }
        // Reached only when the row's curve has no group in the matrix.
        return 0;
    }


    /// <summary>
    /// 获得精华描述
    /// </summary>
    public string ExpPercentString(int internalId, int exp)
    {
        EnhanceCurveInfo temp = GetData(internalId);
        Dictionary<int, EnhanceCurveInfo> level2CurveInfo = null;
        m_EnhanceCurveMatrix.TryGetValue(temp.Curve, out level2CurveInfo);
        if (level2CurveInfo != null)
        {
            // At the last level the string shows the EssenceDiff of the level below, twice, so it
            // reads as full. Example: at Level 10 of a 10-level curve, with Level 9's EssenceDiff
            // at 500, the result is "500/500". Below the last level it shows the given exp over
            // the row's own EssenceDiff.
            if (level2CurveInfo.Count == temp.Level)
            {
                EnhanceCurveInfo lastLevelInfo = level2CurveInfo[temp.Level - 1];
                return string.Format("{0}/{1}", lastLevelInfo.EssenceDiff, lastLevelInfo.EssenceDiff);
            }
            else
                return string.Format("{0}/{1}", exp, temp.EssenceDiff);
        }
        // Without a curve group the result is "0/0".
        return string.Format("{0}/{1}", 0, 0);
    }

    void PushData(int internalId, EnhanceCurveInfo curveInfo)
    {
        // A duplicate internalId is ignored completely: it is not added to the matrix or to
        // ConfigManager. Within one curve, value.Add throws ArgumentException if two rows share a
        // Level.
        if (!m_EnhanceCurveDict.ContainsKey(internalId))
        {
            m_EnhanceCurveDict.Add(internalId, curveInfo);


            Dictionary<int, EnhanceCurveInfo> value = null;
            if (!m_EnhanceCurveMatrix.TryGetValue(curveInfo.Curve, out value))
            {
                value = new Dictionary<int, EnhanceCurveInfo>();
                m_EnhanceCurveMatrix.Add(curveInfo.Curve, value);
            }

            value.Add(curveInfo.Level, curveInfo);


            // The row is also handed to the shared ConfigManager store, and Clear does not undo
            // this.
            ConfigManager.inst.AddData(internalId, curveInfo);
        }
    }

}
