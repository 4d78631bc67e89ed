/*
 * One talent tree row placing a talent by tree, tier and row; ShowInfo formats those fields as
 * text.
 */
using UnityEngine;

/// <summary>
/// 天赋树：TalentTree.csv
/// </summary>
public class TalentTreeInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "tree")]
    public int tree;
    /// <summary>
    /// 天赋树分段，分成6段
    /// </summary>
    [Config(Name = "tier")]
    public int tier;
    /// <summary>
    /// 从上往下的排序，每一排最多放8个
    /// </summary>
    [Config(Name = "row")]
    public int row;

    /// <summary>
    /// Builds one "name : value" line per field, each ending in a newline, such as "tier : 2\n".
    /// </summary>
    public string ShowInfo()
    {
        string result = string.Empty;
        result += "id : " + internalId + "\n";
        result += "ID : " + ID + "\n";
        result += "tree : " + tree + "\n";
        result += "tier : " + tier + "\n";
        result += "row : " + row + "\n";
        return result;
    }
}
