/*
 * Loads the talent tree layout and places each record in a three-dimensional array indexed by
 * tree, tier and row, alongside the two dictionaries ConfigParse fills by string ID and by
 * internal id. BuildDB sizes the array from the highest tree, tier and row it finds, so each
 * dimension covers 0 up to that maximum, and cells that no record names stay null.
 * GetTalentsByTreeIndex walks one tree tier by tier and row by row, so its list comes out ordered
 * by tier, then row. Clear drops the dictionaries and the array but keeps the three counts.
 */
using System.Collections;
using System.Collections.Generic;

public class DragonKnightTalentTreeInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "tree")]
    public int tree;
    [Config(Name = "tier")]
    public int tier;
    [Config(Name = "row")]
    public int row;

    /// <summary>
    /// Returns debug text with one "name : value" line per field, each ending in a newline.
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

public class ConfigDragonKnightTalentTree
{
    private Dictionary<string, DragonKnightTalentTreeInfo> datas;
    private Dictionary<int, DragonKnightTalentTreeInfo> dicByUniqueId;
    private DragonKnightTalentTreeInfo[,,] _talentTrees;
    public DragonKnightTalentTreeInfo[,,] talentTrees
    {
        get
        {
            return _talentTrees;
        }
    }

    public int treeCount { get; private set; }
    public int tierCount { get; private set; }
    public int rowCount { get; private set; }

    ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<DragonKnightTalentTreeInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);

        var it = datas.Values.GetEnumerator();
        while (it.MoveNext())
        {
            // The first pass keeps the largest tree, tier and row; on a first load the counts
            // start at 0, so each dimension has at least size 1.
            if (it.Current.tree > treeCount)
            {
                treeCount = it.Current.tree;
            }
            if (it.Current.tier > tierCount)
            {
                tierCount = it.Current.tier;
            }
            if (it.Current.row > rowCount)
            {
                rowCount = it.Current.row;
            }
        }

        // This turns the largest indexes into sizes; for example, a max tree of 2, tier of 4 and
        // row of 1 gives a 3 x 5 x 2 array.
        treeCount++;
        tierCount++;
        rowCount++;
        _talentTrees = new DragonKnightTalentTreeInfo[treeCount, tierCount, rowCount];

        var it1 = datas.Values.GetEnumerator();
        while (it1.MoveNext())
        {
            // Positions must be 0 or more; a later record at the same position replaces an earlier
            // one.
            _talentTrees[it1.Current.tree, it1.Current.tier, it1.Current.row] = it1.Current;
        }
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }

        _talentTrees = null;
    }

    public DragonKnightTalentTreeInfo GetTalentTreeInfoByPosition(int treeIndex, int tierIndex, int rowIndex)
    {
        // Out-of-range positions return null instead of throwing, and so do empty cells.
        if (treeIndex >= 0 && treeIndex < treeCount
            && tierIndex >= 0 && tierIndex < tierCount
            && rowIndex >= 0 && rowIndex < rowCount)
        {
            return _talentTrees[treeIndex, tierIndex, rowIndex];
        }

        return null;
    }

    public DragonKnightTalentTreeInfo GetTalentTreeInfo(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }

        return null;
    }

    public DragonKnightTalentTreeInfo GetTalentTreeInfo(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }

    public List <DragonKnightTalentTreeInfo> GetTalentsByTreeIndex(int treeIndex)
    {
        List<DragonKnightTalentTreeInfo> _container = null;
        // Only the upper bound is checked; a tree index at or past treeCount gives null rather
        // than an empty list, and the index must not be negative.
        if (treeIndex < treeCount)
        {
            _container = new List<DragonKnightTalentTreeInfo>();
            for(int i = 0; i < tierCount; ++i)
            {
                for(int j = 0; j < rowCount; ++j)
                {
                    // Empty cells are skipped, so the list holds only placed talents, ordered by
                    // tier and then row.
                    if(_talentTrees[treeIndex, i, j] != null)
                    {
                        _container.Add(_talentTrees[treeIndex, i, j]);
                    }
                }
            }
        }

        return _container;
    }
}
