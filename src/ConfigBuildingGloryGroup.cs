/*
 * BuildingGloryGroupInfo is one glory-group row whose getters derive the required building, its
 * level and type, and the group's top glory level from other config tables.
 * ConfigBuildingGloryGroup parses rows by "id" and internal ID and, during BuildDB, also collects
 * the rows with a non-empty id into a list. Clear empties all three.
 */
using System.Collections.Generic;
using System.Collections;

public class BuildingGloryGroupInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

	
    [Config(Name = "Requirements", CustomParse = true, CustomType = typeof(Requirements))]
    public Requirements require;

	//make sure BuildGloryGroup just has one condition, Building QueenResidence
	public int ReqBuildingId
	{
        // Uses only the first key that require.requires enumerates, parsed as a building internal
        // ID. It gives 0 when requirements are missing or empty or that key is not numeric.
        get
        {
			int re = 0;
            if (require != null && require.requires != null)
            {
                foreach (string key in require.requires.Keys)
                {
                    int.TryParse(key, out re);
					break;
                }
            }
			return re;
        }
	}

    /// <summary>
    /// Building_Lvl of the required building's row, or 1 when no row matches ReqBuildingId.
    /// </summary>
    public int ReqBuildingMinLevel
    {
        get
        {
            var data = ConfigManager.inst.DB_Building.GetData(ReqBuildingId);
            if(data!=null)
            {
                return data.Building_Lvl;
            }
            return 1;
        }
        
    }

    public string BuildingType
    {
        get
        {
            var data = ConfigManager.inst.DB_Building.GetData(ReqBuildingId);
            if (data != null)
            {
                return data.Type;
            }
            return string.Empty;
        }

    }

    /// <summary>
    /// Highest level among glory-main entries whose groupId equals this row's internalId, or 0 when
    /// none match or the list is null.
    /// </summary>
    public int BuildingGloryMaxLevel
    {
        get
        {
            int result = 0;
            var lst = ConfigManager.inst.DB_BuildingGloryMain.GetBuildingGloryMainInfoList();
            if (lst != null)
            {
                lst = lst.FindAll(x => x.groupId == internalId);
                if (lst != null)
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        if (result < lst[i].level)
                        {
                            result = lst[i].level;
                        }
                    }
                }
            }
            return result;
        }
    }
}

public class ConfigBuildingGloryGroup
{
    private Dictionary<string, BuildingGloryGroupInfo> _datas;       
    private Dictionary<int, BuildingGloryGroupInfo> _dicByUniqueId;

    private List<BuildingGloryGroupInfo> _buildingGloryGroupInfoList = new List<BuildingGloryGroupInfo>();

    public ConfigBuildingGloryGroup()
    { }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<BuildingGloryGroupInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);

        // Null rows and rows with an empty id are skipped. The list is appended to and never reset
        // here, so call Clear before running BuildDB again or rows will appear twice.
        var item = _datas.Values.GetEnumerator();
        while (item.MoveNext())
        {
			if (item.Current == null)
			{
				continue;
			}
            if (!string.IsNullOrEmpty(item.Current.id))
            {
                _buildingGloryGroupInfoList.Add(item.Current);
            }
        }
    }

    public void Clear()
    {
        if (_datas != null)
            _datas.Clear();
        if (_dicByUniqueId != null)
            _dicByUniqueId.Clear();
        if (_buildingGloryGroupInfoList != null)
            _buildingGloryGroupInfoList.Clear();
    }

    public List<BuildingGloryGroupInfo> GetBuildingGloryGroupInfoList()
    {
        return _buildingGloryGroupInfoList;
    }

    /// <summary>
    /// Returns null for unknown IDs, but throws NullReferenceException if BuildDB has not run yet.
    /// </summary>
    public BuildingGloryGroupInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
            return _dicByUniqueId[interalId];
        else
            return null;
    }

    public BuildingGloryGroupInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
            return _datas[id];
        else
            return null;
    }
}
