/*
 * Answers UI questions about alliance buildings (fortress and flag, warehouse, resource super
 * mines, boss portal, hospital, temple) by combining static building config from ConfigManager
 * with the cached server records in DBManager and the map tiles in PVPMapData. Methods keyed by a
 * building config id look up the player's own alliance's instance of that building. Methods keyed
 * by a Coordinate and TileType read whatever alliance building sits on that map tile. Durability,
 * remaining job time and gathered resources are worked out on the client from a stored snapshot
 * plus NetServerTime's current server timestamp, so values move between server updates. The
 * network loaders send a request, write any returned capacity into the cached record or tile, and
 * then call the caller's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;
using I2.Loc;

using Hashtable = System.Collections.Hashtable;
using SuperMineData = DB.AllianceSuperMineData;
using UnityEngine.SocialPlatforms;
using MapHUDAlliance;

/// <summary>
/// Stateless holder of static helpers; nothing here keeps state between calls, so every result
/// reflects the config and DB caches at the moment of the call.
/// </summary>
public class AllianceBuildUtils
{
    #region Unlock functions
    /// <summary>
    /// 根据联盟建筑configid是否拥有了移除权限
    /// </summary>
    /// <param name="buildingConfigId"></param>
    public static bool CheckIsClearAwway(int buildingConfigId)
    {
        // Only warehouses and hospitals have a ClearAway flag; any other building type, a missing
        // config entry or a building that has no record returns false. A record whose ClearAway is
        // anything other than None counts as cleared away.
        AllianceBuildingStaticInfo allianceBuildingStaticInfo = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (allianceBuildingStaticInfo != null)
        {
            switch (allianceBuildingStaticInfo.type)
            {
                case (int)SubType.AllianceWarehouse:
                    {
                        AllianceWareHouseData allianceWareHouseData = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(buildingConfigId);
                        if (allianceWareHouseData != null)
                        {
                            return (allianceWareHouseData.ClearAway != (int)AllianceWareHouseData.ClearAwayState.None);
                        }
                    }
                    break;
                case (int)SubType.AllianceHospital:
                    {
                        AllianceHospitalData allianceHospitalData = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId(buildingConfigId);
                        if (allianceHospitalData != null)
                        {
                            return (allianceHospitalData.ClearAway != (int)AllianceHospitalData.ClearAwayState.None);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Walks a diamond-shaped footprint. The outer loop steps (+1,+1) from the start, and each
    /// inner pass steps (-1,+1) ySize-1 more times. For example, start (10,20) with size 2x2 yields
    /// (10,20), (9,21), (11,21), (10,22). The out list is always created, even when the method
    /// returns false.
    /// </summary>
    public static bool GetMultiTileLocations(int startX, int startY, int xSize, int ySize, int xGridSize, int yGridSize, out List<WorldCoordinate> locations)
    {
        locations = new List<WorldCoordinate>();
        for (int j = 0; j < xSize; ++j)
        {
            int curX = startX + j;
            int curY = startY + j;
            // Bounds are checked before each Add, so the first cell outside [0,gridSize) ends the
            // walk with false and leaves only the cells gathered so far in the list.
            if (curX >= xGridSize || curY >= yGridSize || curX < 0 || curY < 0)
                return false;
            locations.Add(new WorldCoordinate(curX, curY));
            for (int k = 1; k < ySize; ++k)
            {
                curX -= 1;
                curY += 1;
                if (curX >= xGridSize || curY >= yGridSize || curX < 0 || curY < 0)
                    return false;
                locations.Add(new WorldCoordinate(curX, curY));
            }
        }
        // With xSize of zero or less, the outer loop never runs and the result is false.
        return locations.Count > 0;
    }


    /// <summary>
    /// Reads the benefit from whatever fortress the player's city is marked as standing in, without
    /// checking which alliance owns it or whether it is complete. The string overload below adds
    /// those checks. A missing fortress record leaves the value at 0.
    /// </summary>
    public static float GetMyAllianceBenefit(int benefitInternalID)
    {
        float benefitValue = 0;
        long fortressId = PlayerData.inst.playerCityData.in_fortress_id;
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressId);
        if (afd != null)
            afd.Benefits.TryGetValue(benefitInternalID, out benefitValue);
        return benefitValue;
    }


    /// <summary>
    /// Returns the Troops key whose mapped value is smallest, starting the comparison from
    /// int.MaxValue. An empty Troops map, or one whose values are all at least int.MaxValue,
    /// returns 0. The fortress record must be in the cache, because afd is dereferenced unchecked.
    /// </summary>
    public static long GetFortressOwner(long fortressId)
    {
        long nMinStartTime = int.MaxValue;
        long ownerId = 0;

        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressId);
        foreach (long troopsId in afd.Troops.Keys)
        {
            long marchId = afd.Troops[troopsId];
            if (nMinStartTime > marchId)
            {
                nMinStartTime = marchId;
                ownerId = troopsId;
            }
        }
        return ownerId;
    }

    /// <summary>
    /// Same smallest-value selection as GetFortressOwner, run over a temple record's Troops map.
    /// The temple record must exist in the cache.
    /// </summary>
    public static long GetDragonAltarOwner(int fortressId)
    {
        long nMinStartTime = int.MaxValue;
        long ownerId = 0;

        AllianceTempleData afd = DBManager.inst.DB_AllianceTemple.Get(fortressId);
        foreach (long troopsId in afd.Troops.Keys)
        {
            long marchId = afd.Troops[troopsId];
            if (nMinStartTime > marchId)
            {
                nMinStartTime = marchId;
                ownerId = troopsId;
            }
        }
        return ownerId;
    }
    /// <summary>
    /// Treats each Troops value as a march id. Ids with no cached march, and marches of type
    /// rally_attack, are left out. Order follows the dictionary's enumeration, not TroopsSort. The
    /// temple record must exist.
    /// </summary>
    public static List<MarchData> GetMarchsByAllianceTempID(int fortressId)
    {
        List<MarchData> marchs = new List<MarchData>();
        AllianceTempleData afd = DBManager.inst.DB_AllianceTemple.Get(fortressId);
        foreach (long troopsId in afd.Troops.Values)
        {
            MarchData marchData = DBManager.inst.DB_March.Get(troopsId);
            if (marchData == null)
                continue;
            if (marchData.type == MarchData.MarchType.rally_attack)
            {
                //only rally will come in here
                continue;
            }

            marchs.Add(marchData);
        }

        return marchs;
    }

    /// <summary>
    /// Fortress counterpart of GetMarchsByAllianceTempID, with the same filtering. The fortress
    /// record must be in the cache.
    /// </summary>
    public static List<MarchData> GetMarchsByFortressID(long fortressId)
    {
        List<MarchData> marchs = new List<MarchData>();
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressId);

        foreach (long troopsId in afd.Troops.Values)
        {
            MarchData marchData = DBManager.inst.DB_March.Get(troopsId);
            if (marchData == null)
                continue;
            if (marchData.type == MarchData.MarchType.rally_attack)
            {
                //only rally will come in here
                continue;
            }

            marchs.Add(marchData);
        }

        return marchs;
    }

    /// <summary>
    /// A player with no alliance (id 0 or below) gets 0 before any lookup is made.
    /// </summary>
    public static float GetMyAllianceBenefit(string benefitID)
    {
        if (PlayerData.inst.allianceId <= 0)
        {
            return 0;
        }

        float benefitValue = 0;
        long fortressId = PlayerData.inst.playerCityData.in_fortress_id;
        int propInternalID = 0;
        // An unknown property id leaves the internal id at 0, so the lookup then asks the fortress
        // Benefits map for key 0.
        PropertyDefinition propDef = ConfigManager.inst.DB_Properties[benefitID];
        if (propDef != null)
        {
            propInternalID = propDef.InternalID;
        }
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressId);
        // The benefit applies only inside a fortress that belongs to the player's own alliance and
        // is complete. An enemy or unfinished fortress yields 0 even when it carries the benefit.
        if (afd != null && afd.allianceId == PlayerData.inst.allianceId && afd.IsComplete)
            afd.Benefits.TryGetValue(propInternalID, out benefitValue);
        return benefitValue;
    }

    public static string GetFortressName(long fortressId)
    {
        string name = string.Empty;
        // The loop only ever reads the first config of the Fortress total type and breaks at once,
        // so that entry's LocalName is the default. An empty list leaves the name as an empty
        // string.
        List<AllianceBuildingStaticInfo> abList = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings((int)AllianceBuildingTotalType.Fortress);

        for (int i = 0; i < abList.Count; ++i)
        {
            AllianceBuildingStaticInfo buildingInfo = abList[i];
            name = buildingInfo.LocalName;
            break;
        }
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressId);
        // A non-empty custom name on the fortress record replaces the config default. The record
        // must exist, because afd.Name is read unchecked.
        if(!string.IsNullOrEmpty(afd.Name))
        {
            name = afd.Name;
        }
        return name;
    }

    public static string GetAllianceTempleName(int fortressId)
    {
        string name = string.Empty;
        // Same pattern as GetFortressName: the first AllianceTemple config supplies the default
        // name, and a non-empty name on the temple record overrides it.
        List<AllianceBuildingStaticInfo> abList = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings((int)AllianceBuildingTotalType.AllianceTemple);

        for (int i = 0; i < abList.Count; ++i)
        {
            AllianceBuildingStaticInfo buildingInfo = abList[i];
            name = buildingInfo.LocalName;
            break;
        }
        AllianceTempleData afd = DBManager.inst.DB_AllianceTemple.Get(fortressId);
        if (!string.IsNullOrEmpty(afd.Name))
        {
            name = afd.Name;
        }
        return name;
    }

    public static bool InOtherAllianceFortressZone
    {
        get
        {
            // A fortress id of 0 means the city is outside any fortress zone.
            long fortressId = PlayerData.inst.playerCityData.in_fortress_id;
            if (fortressId == 0)
                return false;

            AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressId);
            // A zone whose fortress record is not cached counts as foreign. A cached one counts
            // only when another alliance owns it and it is complete.
            if (afd != null)
                return (afd.allianceId != PlayerData.inst.allianceId) && afd.IsComplete;
            return true;
        }
    }

    public static double BurningSpeedInSecond
    {
        get
        {
            // burning_speed must be present in game config, because cfg.ValueInt is read
            // unchecked. burning_speed_percent is optional and counts as 0 when absent.
            var cfg = ConfigManager.inst.DB_GameConfig.GetData("burning_speed");
            var cfg_percent = ConfigManager.inst.DB_GameConfig.GetData("burning_speed_percent");
            double percent = (cfg_percent != null) ? cfg_percent.Value : 0d;
            // The config value is per minute and is converted to per second below. For example, a
            // burning_speed of 30 with a percent of 0.5 gives 45 per minute inside a foreign zone,
            // which is 0.75 per second, and 30 per minute, which is 0.5 per second, elsewhere.
            double burningSpeedPerMin = InOtherAllianceFortressZone ? (cfg.ValueInt * (1 + percent)) : cfg.ValueInt;
            double burningSpeedPerSeconds = burningSpeedPerMin / 60;
            return burningSpeedPerSeconds;
        }
    }

    #region details for click
    /// <summary>
    /// A building can be built only when the alliance level meets its requirement and the alliance
    /// has not already placed it. The lock test runs first, so a locked building never reaches the
    /// placement lookup.
    /// </summary>
    public static bool CheckBuildCanBuild(int buildingConfigId)
    {
        //1 级别未达到
        if (CheckBuildIsLock(buildingConfigId))
            return false;
        //2 已经建设过了
        if (CheckBuildIsPlace(buildingConfigId))
            return false;

        return true;
    }

    public static bool CheckBuildIsPlace(int buildingConfigId)
    {
        // A missing config entry or an unlisted type counts as not placed.
        AllianceBuildingStaticInfo allianceBuildingStaticInfo = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (allianceBuildingStaticInfo != null)
        {
            switch (allianceBuildingStaticInfo.type)
            {
                case (int)SubType.City:
                case (int)SubType.Flag:
                    {
                        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressDataByBuildingConfigId(buildingConfigId);
                        return afd != null ;
                    }
                // A warehouse or hospital that has been cleared away has a record but counts as
                // not placed, which lets CheckBuildCanBuild allow it again. For the other types,
                // the existence of a record alone decides.
                case (int)SubType.AllianceWarehouse:
                    {
                        AllianceWareHouseData allianceWareHouseData = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(buildingConfigId);
                        if (allianceWareHouseData != null)
                        {
                            return (allianceWareHouseData.ClearAway == (int)AllianceWareHouseData.ClearAwayState.None);
                        }
                    }
                    break;
                case (int)SubType.AllianceFarmer:
                case (int)SubType.AllianceWorker:
                case (int)SubType.AllianceLumberyard:
                case (int)SubType.AllianceMiner:
                    {
                        AllianceSuperMineData allianceSuperMineData = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(buildingConfigId);
                        return  allianceSuperMineData != null ;
                    }
                case (int)SubType.AllianceBoss:
                    {
                        AlliancePortalData data = DBManager.inst.DB_AlliancePortal.GetAlliancePortalDataByBuildingConfigId(buildingConfigId);
                        return data != null;
                     }
                case (int)SubType.AllianceHospital:
                    {   
                        AllianceHospitalData allianceHospitalData = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId(buildingConfigId);
                        if (allianceHospitalData != null)
                        {
                            return (allianceHospitalData.ClearAway == (int)AllianceHospitalData.ClearAwayState.None);
                        }
                    }
                    break; 
                case (int)SubType.AllianceTemple:
                    {
                        AllianceTempleData afd = DBManager.inst.DB_AllianceTemple.GetAllianceTempleDataByBuildingConfigId(buildingConfigId);
                        return afd != null;
                    }
                default:
                    break;
            }
        }
        return false;
    }

    public static bool CheckBuildIsLock(int buildingConfigId)
    {

        AllianceBuildingStaticInfo allianceBuildingStaticInfo = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        // Both the building config and the alliance level entry it points at are dereferenced
        // unchecked, so the config id must be valid.
        Alliance_LevelInfo alliance_LevelInfo = ConfigManager.inst.DB_Alliance_Level.GetData(allianceBuildingStaticInfo.ReqAllianceLev);
        // The building is unlocked when the required level is at or below the player's alliance
        // level. For example, a requirement of 5 with an alliance at level 4 returns true
        // (locked), and an alliance at level 5 returns false.
        if (alliance_LevelInfo.Alliance_Level <= PlayerData.inst.allianceData.allianceLevel)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public static bool CheckBuildingIsFreeze(int buildingConfigId)
    {
        // Only resource super mines and hospitals can report a frozen state here. Every other
        // type, and a building without a record, returns false.
        AllianceBuildingStaticInfo allianceBuildingStaticInfo = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (allianceBuildingStaticInfo != null)
        {
            switch (allianceBuildingStaticInfo.type)
            {
                case (int)SubType.AllianceFarmer:
                case (int)SubType.AllianceWorker:
                case (int)SubType.AllianceLumberyard:
                case (int)SubType.AllianceMiner:
                    {
                        AllianceSuperMineData stData = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(buildingConfigId);
                        if (stData != null)
                            return stData.CurrentState == AllianceSuperMineData.State.FREEZE;
                    }
                    break;
                case (int)SubType.AllianceHospital:
                    {
                        var hospitalData = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId(buildingConfigId);
                        if(hospitalData != null)
                        {
                            return hospitalData.CurrentState == AllianceHospitalData.State.FREEZE;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        return false;
    }
    #endregion

    #region detail of marches


    /// <summary>
    /// Builds the march id list in TroopsSort order, so slots appear in a stable sequence rather
    /// than in dictionary order. A sorted id missing from Troops is logged and skipped. Marches not
    /// in the march cache, or of type rally_attack, are dropped.
    /// </summary>
    internal static List<long> GetSlotData(AllianceFortressData afd)
    {
        List<long> result = new List<long>();
        foreach (long troopId in afd.TroopsSort)
        {
            if (afd.Troops.ContainsKey(troopId))
            {
                long marchId = afd.Troops[troopId];
                MarchData marchData = DBManager.inst.DB_March.Get(marchId);
                if(marchData == null)
                {
                    continue;
                }

                if (marchData.type == MarchData.MarchType.rally_attack)
                {
                    //only rally will come in here
                    continue;
                }

                result.Add(marchId);
            }
            else
            {
                D.error("can't find troop");
            }
        }
        return result;
    }

    internal static List<long> GetAllianceBuildingMarchData(TileType type,Coordinate cor)
    {
        List<long> result = new List<long>();

        Dictionary<long, long> troopsDic = new Dictionary<long, long>();
        List<long> troopsSort = new List<long>();
        // Both collections start empty, so a tile type outside the five handled cases returns an
        // empty list without touching the tile's data.
        TileData tileData = PVPMapData.MapData.GetReferenceAt(cor);
        switch(type)
        {
            case TileType.AllianceWarehouse:
                troopsDic = tileData.WareHouseData.Troops;
                troopsSort = tileData.WareHouseData.TroopsSort;
                break;
            case TileType.AllianceSuperMine:
                troopsDic = tileData.SuperMineData.Troops;
                troopsSort = tileData.SuperMineData.TroopsSort;
                break;
            case TileType.AlliancePortal:
                troopsDic = tileData.PortalData.Troops;
                troopsSort = tileData.PortalData.TroopsSort;
                break;
            case TileType.AllianceHospital:
                troopsDic = tileData.HospitalData.Troops;
                troopsSort = tileData.HospitalData.TroopsSort;
                break;
            case TileType.AllianceTemple:
                troopsDic = tileData.TempleData.Troops;
                troopsSort = tileData.TempleData.TroopsSort;
                break;
        }

        // Same TroopsSort-ordered filtering as GetSlotData, applied to the building record held on
        // the map tile. Missing keys are logged; unknown and rally_attack marches are skipped.
        foreach(long troopId in troopsSort)
        {
            if (troopsDic.ContainsKey(troopId))
            {
                long marchId = troopsDic[troopId];
                MarchData marchData = DBManager.inst.DB_March.Get(marchId);
                if (marchData == null)
                {
                    continue;
                }

                if (marchData.type == MarchData.MarchType.rally_attack)
                {
                    //only rally will come in here
                    continue;
                }

                result.Add(marchId);
            }
            else
            {
                D.error("can't find troop");
            }
        }
        return result;
    }

    internal static string GetAllianceBuildingName(TileType type, Coordinate cor)
    {
        int constructConfigId = 0;
        TileData tileData = PVPMapData.MapData.GetReferenceAt(cor);
        switch (type)
        {
            case TileType.AllianceWarehouse:
                constructConfigId = tileData.WareHouseData.ConfigId;
                break;
            case TileType.AllianceSuperMine:
                constructConfigId = tileData.SuperMineData.ConfigId;
                break;
            case TileType.AlliancePortal:
                constructConfigId = tileData.PortalData.ConfigId;
                break;
            case TileType.AllianceHospital:
                constructConfigId = tileData.HospitalData.ConfigId;
                break;
            case TileType.AllianceTemple:
                constructConfigId = tileData.TempleData.ConfigId;
                break;
        }

        // A tile type outside the switch leaves the config id at 0. When no config entry is found,
        // null is returned rather than an empty string.
        AllianceBuildingStaticInfo allianceInfo = ConfigManager.inst.DB_AllianceBuildings.Get(constructConfigId);
        if(allianceInfo == null)
        {
            return null;
        }

        return ScriptLocalization.Get(allianceInfo.BuildName, true);
    }

    #endregion

    #region detail of Durability
    /// <summary>
    /// Routes to the fortress calculation for City and Flag, and to the generic building
    /// calculation for the other listed types. Both branches look up the player's own alliance's
    /// instance by config id. An unknown config or an unlisted type gives 0.
    /// </summary>
    internal static long CalcMyAllianceBuildingDurability(int buildingConfigId)
    {
        AllianceBuildingStaticInfo config = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (config == null)
            return 0;
        switch (config.type)
        {
            case (int)SubType.City:
            case (int)SubType.Flag:
                return CalcMyFortressDurabilityByConfigId(buildingConfigId);

            case (int)SubType.AllianceWarehouse:
            case (int)SubType.AllianceFarmer:
            case (int)SubType.AllianceWorker:
            case (int)SubType.AllianceLumberyard:
            case (int)SubType.AllianceMiner:
            case (int)SubType.AllianceBoss:
            case (int)SubType.AllianceHospital:
            case (int)SubType.AllianceTemple:
                return CalcAllianceBuildingCurrentDurability(buildingConfigId);
        }
        return 0;
    }

    /// <summary>
    /// Same dispatch as CalcMyAllianceBuildingDurability, but addressed by a specific building or
    /// fortress id, so it works for any alliance's building as well as the player's own.
    /// </summary>
    internal static long CalcAllianceBuildingDurability(int buildingConfigId, long buildingid)
    {
        AllianceBuildingStaticInfo config = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (config == null)
            return 0;
        switch (config.type)
        {
            case (int)SubType.City:
            case (int)SubType.Flag:
                return CalcCurrentFortressDurabilityByFortressId(buildingid);
            case (int)SubType.AllianceWarehouse:
            case (int)SubType.AllianceFarmer:
            case (int)SubType.AllianceWorker:
            case (int)SubType.AllianceLumberyard:
            case (int)SubType.AllianceMiner:
            case (int)SubType.AllianceBoss:
            case (int)SubType.AllianceHospital:
            case (int)SubType.AllianceTemple:
             return CalcCurrentAllianceBuildingDurabilityByBuildingId(buildingConfigId, buildingid);
        }
        return 0;
    }

    internal static long CalcAllianceBuildingCurrentDurability(int buildingConfigId)
    {
        // Each case fills a snapshot: durability at the last server update (Utime), the time the
        // current repair or demolish ends (timerEnd) and the durability change expected over that
        // span (distance). The shared code after the switch interpolates from these values.
        long currentDurability = 0;
        long timerEnd = 0;
        long Utime = 0;
        int distance = 0;

        // config is dereferenced in the switch without a check, so callers pass only ids that
        // CalcMyAllianceBuildingDurability has already validated.
        AllianceBuildingStaticInfo config = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);

        switch (config.type)
        {
            case (int)SubType.AllianceWarehouse:
                {
                    AllianceWareHouseData data = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(buildingConfigId);
                    // A building the player's alliance has not built yet is shown as fully
                    // durable.
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    timerEnd = data.TimerEnd;
                    Utime = data.Utime;
                    distance = (int)(config.MaxDurability - currentDurability);
                }
                break;
            case (int)SubType.AllianceFarmer:
            case (int)SubType.AllianceWorker:
            case (int)SubType.AllianceLumberyard:
            case (int)SubType.AllianceMiner:
                {
                    AllianceSuperMineData data = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(buildingConfigId);
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    timerEnd = data.TimerEnd;
                    Utime = data.Utime;
                    distance = (int)(config.MaxDurability - data.Durability);
                }
                break;
            case (int)SubType.AllianceHospital:
                {
                    var data = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId(buildingConfigId);
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    timerEnd = data.TimerEnd;
                    Utime = data.Utime;
                    distance = (int)(config.MaxDurability - data.Durability);
                }
                break;
            case (int)SubType.AllianceTemple:
                {
                    var data = DBManager.inst.DB_AllianceTemple.GetAllianceTempleDataByBuildingConfigId(buildingConfigId);
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    distance = (int)(config.MaxDurability - data.Durability);
                    // While the temple is being demolished, the end time comes from the first
                    // valid march found in Troops, and distance becomes minus the current
                    // durability, so the value falls to 0 by that march's end. If no valid march
                    // is found, timerEnd stays 0 and no interpolation happens.
                    if(data.State == "demolishing")
                    {
                        foreach (long troopsid in data.Troops.Values)
                        {
                            if (IsValidateMarch(troopsid))
                            {
                                MarchData marchData = DB.DBManager.inst.DB_March.Get(troopsid);
                                timerEnd = marchData.endTime;
                                break;
                            }
                        }
                        distance = (int)-(data.Durability);
                    }
                    else
                    {
                        // Outside demolition, durability climbs toward MaxDurability by the
                        // temple's FinishTime.
                        timerEnd = data.FinishTime;
                    }

                    Utime = data.UpdateDurationTime;
                }
                break;
            default:
                break;
        }

        double addPerSecond = 0;
        // serverPausedTime is the number of seconds since the snapshot. The rate is the full
        // distance spread over the span from the snapshot to the end. For example, Max 1000,
        // stored 400 at Utime 100, timerEnd 700 and now 400 give a rate of 600/600 = 1 per second
        // and a result of 400 + 300 = 700.
        int serverPausedTime = NetServerTime.inst.ServerTimestamp - (int)Utime;
        int leftTime = (int)timerEnd - NetServerTime.inst.ServerTimestamp;
        // Once timerEnd has passed, the stored durability is returned unchanged apart from
        // clamping, because the next server update is expected to carry the final value.
        if (leftTime > 0)
        {
            addPerSecond = (double)distance / (timerEnd - Utime);
            currentDurability += (long)System.Math.Round(serverPausedTime * addPerSecond);
        }
        // The result is kept within [0, MaxDurability], which absorbs rounding and any clock drift
        // past the end of the job.
        if (currentDurability < 0)
        {
            currentDurability = 0;
        }
        if (currentDurability > config.MaxDurability)
        {
            currentDurability = config.MaxDurability;
        }
        return currentDurability;
    }

    /// <summary>
    /// Mirrors CalcAllianceBuildingCurrentDurability but fetches each record by its own id instead
    /// of the player's own building for a config id. It also covers the boss portal, whose update
    /// time field is UTime. A missing record again reports MaxDurability.
    /// </summary>
    internal static long CalcCurrentAllianceBuildingDurabilityByBuildingId(int buildingConfigId, long buildingid)
    {
        long currentDurability = 0;
        long timerEnd = 0;
        long Utime = 0;
        int distance = 0;

        AllianceBuildingStaticInfo config = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);

        switch (config.type)
        {
            case (int)SubType.AllianceWarehouse:
                {
                    AllianceWareHouseData data = DBManager.inst.DB_AllianceWarehouse.Get(buildingid);
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    timerEnd = data.TimerEnd;
                    Utime = data.Utime;
                    distance = (int)(config.MaxDurability - currentDurability);
                }
                break;
            case (int)SubType.AllianceFarmer:
            case (int)SubType.AllianceWorker:
            case (int)SubType.AllianceLumberyard:
            case (int)SubType.AllianceMiner:
                {
                    AllianceSuperMineData data = DBManager.inst.DB_AllianceSuperMine.Get(buildingid);
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    timerEnd = data.TimerEnd;
                    Utime = data.Utime;
                    distance = (int)(config.MaxDurability - data.Durability);
                }
                break;
            case (int)SubType.AllianceHospital:
                {
                    var data = DBManager.inst.DB_AllianceHospital.Get(buildingid);
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    timerEnd = data.TimerEnd;
                    Utime = data.Utime;
                    distance = (int)(config.MaxDurability - data.Durability);
                }
                break;
            case (int)SubType.AllianceBoss:
                {
                    var data = DBManager.inst.DB_AlliancePortal.Get(buildingid);
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    timerEnd = data.TimerEnd;
                    Utime = data.UTime;
                    distance = (int)(config.MaxDurability - data.Durability);
                }
                break;
            case (int)SubType.AllianceTemple:
                {
                    var data = DBManager.inst.DB_AllianceTemple.Get(buildingid);
                    if (data == null)
                        return config.MaxDurability;
                    currentDurability = data.Durability;
                    distance = (int)(config.MaxDurability - data.Durability);
                    // Demolition handling matches the config-id variant: the first valid march
                    // sets the end time, and durability is driven down to 0.
                    if (data.State == "demolishing")
                    {
                        foreach (long troopsid in data.Troops.Values)
                        {
                            if (IsValidateMarch(troopsid))
                            {
                                MarchData marchData = DB.DBManager.inst.DB_March.Get(troopsid);
                                timerEnd = marchData.endTime;
                                break;
                            }
                        }
                        distance = (int)-(data.Durability);
                    }
                    else
                    {
                        timerEnd = data.FinishTime;
                    }

                    Utime = data.UpdateDurationTime;
                }
                break;
            default:
                break;
        }

        // The same linear interpolation and [0, MaxDurability] clamp as in the config-id variant
        // are applied to the snapshot chosen above.
        double addPerSecond = 0;
        int serverPausedTime = NetServerTime.inst.ServerTimestamp - (int)Utime;
        int leftTime = (int)timerEnd - NetServerTime.inst.ServerTimestamp;
        if (leftTime > 0)
        {
            addPerSecond = (double)distance / (timerEnd - Utime);
            currentDurability += (long)System.Math.Round(serverPausedTime * addPerSecond);
        }
        if (currentDurability < 0)
        {
            currentDurability = 0;
        }
        if (currentDurability > config.MaxDurability)
        {
            currentDurability = config.MaxDurability;
        }
        return currentDurability;
    }

    internal static long CalcMyFortressDurabilityByConfigId(int configId)
    {
        // An existing fortress record is interpolated; otherwise an unbuilt fortress reports its
        // config MaxDurability, and an unknown config id gives 0.
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressDataByBuildingConfigId(configId);
        if (afd != null)
            return CalcCurrentFortressDurabilityByFortressData(afd);

        //it's not exist in database
        AllianceBuildingStaticInfo config = ConfigManager.inst.DB_AllianceBuildings.Get(configId);
        if (config != null)
            return config.MaxDurability;
        return 0;
    }

    internal static long CalcCurrentFortressDurabilityByFortressId(long fortressId)
    {
        // The fortress record is passed through unchecked; a missing one makes the shared
        // calculation return 0.
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.Get(fortressId);
        return CalcCurrentFortressDurabilityByFortressData(afd);
    }

    internal static long CalcCurrentFortressDurabilityByFortressData(AllianceFortressData data)
    {
        // Unlike the generic building path, a null fortress record yields 0 rather than full
        // durability.
        if (data == null)
            return 0;
        AllianceBuildingStaticInfo config = ConfigManager.inst.DB_AllianceBuildings.Get(data.ConfigId);
        double current = data.Durability;
        double addPerSecond = 0;
        int nTimerEnd = 0;
        // The default distance repairs up to MaxDurability by FinishTime. The demolishing branch
        // replaces it with minus the current durability and takes the end time from the first
        // valid march's timeDuration.endTime.
        int distance = (int)(config.MaxDurability - data.Durability);
        if (data.State == "demolishing")
        {
            foreach (long troopsid in data.Troops.Values)
            {
                if (IsValidateMarch(troopsid))
                {
                    MarchData marchData = DB.DBManager.inst.DB_March.Get(troopsid);
                    nTimerEnd = marchData.timeDuration.endTime;
                    break;
                }
            }

            distance = (int)-(data.Durability);
        }
        else
        {
            nTimerEnd = data.FinishTime;
        }

        // The interpolation is carried out in double and rounded only at the end, so partial
        // progress is kept until the final conversion.
        int serverPausedTime = NetServerTime.inst.ServerTimestamp - data.UpdateDurationTime;
        int leftTime = nTimerEnd - NetServerTime.inst.ServerTimestamp;
        if (leftTime > 0)
        {
            addPerSecond = (double)distance / (nTimerEnd - data.UpdateDurationTime);
            current += (serverPausedTime * addPerSecond);
        }
        if (current < 0)
        {
            current = 0;
        }
        // A fortress that still has any fractional durability left shows at least 1, so it does
        // not appear destroyed before it reaches exactly 0. For example, 0.3 becomes 1.
        if(current > 0 && current < 1)
        {
            current = 1;
        }
        if (current > config.MaxDurability)
        {
            current = config.MaxDurability;
        }
        // Convert.ToInt64 rounds to the nearest integer, with ties going to the even value,
        // instead of truncating. For example, 2.5 gives 2 and 3.5 gives 4.
        return System.Convert.ToInt64(current);
    }
    #endregion

    #region detail of Troop count
    /// <summary>
    /// 当前堡垒里面的部队数量
    /// </summary>
    /// <param name="afd"></param>
    internal static long GetCurrentTroopCount(AllianceFortressData afd)
    {
        // Adds up troopsInfo.totalCount for every march in the fortress that passes
        // IsValidateMarch, so rally_attack marches and marches missing from the cache add nothing.
        // The fortress record must be non-null.
        long currentCount = 0;
        foreach (long troopsid in afd.Troops.Values)
        {
            if (IsValidateMarch(troopsid))
            {
                MarchData marchData = DB.DBManager.inst.DB_March.Get(troopsid);
                currentCount += marchData.troopsInfo.totalCount;
            }
        }
        return currentCount;
    }

    public static bool IsValidateMarch(long id)
    {
        // This is the single filter shared by the counting and timing helpers: a march counts only
        // when it is in the march cache and its type is not rally_attack.
        MarchData marchData = DBManager.inst.DB_March.Get(id);
        if (marchData == null)
        {
            return false;
        }
        if (marchData.type == MarchData.MarchType.rally_attack)
        {
            //only rally will come in here
            return false;
        }
        return true;
    }
    /// <summary>
    /// 联盟建筑里面允许的最大数量
    /// </summary>
    /// <param name="afd"></param>
    internal static long GetMaxTroopCount(AllianceFortressData afd)
    {
        // Returns the cached capacity, which starts at whatever the record holds and is refreshed
        // only by LoadMaxTroopCount.
        return afd.MaxTroopsCount;
    }

    internal static void LoadMaxTroopCount(AllianceTempleData afd, Action callback)
    {
        // Asks the server for this temple's garrison capacity and stores it on the passed record,
        // then runs the callback. The callback runs whether the request succeeded or not, so
        // callers must cope with a capacity that was not refreshed.
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.hostPlayer.uid);
        postData.Add("alliance_id", afd.allianceId);
        postData.Add("building_id", afd.templeId);
        // The building type is sent as a fixed number rather than taken from TileType, unlike
        // LoadAllianceBuildingMaxTroopCount.
        postData.Add("building_type", 23);
        RequestManager.inst.SendRequest(
            "Alliance:getAllianceBuildingCapacity",
            postData,
            (bool ret, object orgData) =>
            {
                if (ret)
                {
                    Hashtable result = orgData as Hashtable;
                    string capacity = string.Empty;
                    if (result != null && result.ContainsKey("capacity"))
                    {
                        capacity = result["capacity"].ToString();
                    }
                    // Capacity is parsed as long. Unparsable text keeps the previous value, and a
                    // negative result is raised to 0.
                    if (afd != null && !string.IsNullOrEmpty(capacity))
                    {
                        long cnt;
                        if (long.TryParse(capacity, out cnt))
                            afd.MaxTroopsCount = cnt;
                        if (afd.MaxTroopsCount < 0)
                            afd.MaxTroopsCount = 0;
                    }
                }
                if (callback != null)
                {
                    //do next
                    callback();
                }
            }, true);
    }

    internal static void LoadMaxTroopCount(AllianceFortressData afd, Action callback)
    {
        // Fortress version of the capacity load, which uses a separate endpoint keyed by
        // fortress_id. As with the temple version, the callback runs after every response.
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.hostPlayer.uid);
        postData.Add("alliance_id", afd.allianceId);
        postData.Add("fortress_id", afd.fortressId);
        RequestManager.inst.SendRequest(
            "Alliance:getFortressCapacity",
            postData,
            (bool ret, object orgData) =>
            {
                if (ret)
                {
                    Hashtable result = orgData as Hashtable;
                    string capacity = string.Empty;
                    if (result != null && result.ContainsKey("capacity"))
                    {
                        capacity = result["capacity"].ToString();
                    }
                    else
                    {
                        // A successful reply without a capacity key resets the cached capacity to
                        // 0 rather than keeping the old value.
                        afd.MaxTroopsCount = 0;
                    }
                    if (afd != null && !string.IsNullOrEmpty(capacity))
                    {
                        int cnt;
                        // The fortress capacity is parsed as int. Text that does not fit or does
                        // not parse leaves MaxTroopsCount as it was; negatives are raised to 0.
                        if(int.TryParse(capacity, out cnt))
                            afd.MaxTroopsCount = cnt;
                        if (afd.MaxTroopsCount < 0)
                            afd.MaxTroopsCount = 0;
                    }
                }
                if (callback != null)
                {
                    //do next
                    callback();
                }
            }, true);
    }

    internal static long GetAllianceBuildingMaxTroopCount(Coordinate cor,TileType tileType)
    {
        // Reads only the capacity cached on the tile's record, as filled by
        // LoadAllianceBuildingMaxTroopCount. A tile type outside the switch returns 0.
        long count = 0;
        TileData tileData = PVPMapData.MapData.GetReferenceAt(cor);
        switch(tileType)
        {
            case TileType.AllianceWarehouse:
                count = tileData.WareHouseData.MaxTroopsCount;
                break;
            case TileType.AllianceSuperMine:
                count = tileData.SuperMineData.MaxTroopsCount;
                break;
            case TileType.AlliancePortal:
                count = tileData.PortalData.MaxTroopsCount;
                break;
            case TileType.AllianceHospital:
                count = tileData.HospitalData.MaxTroopsCount;
                break;
            case TileType.AllianceTemple:
                count = tileData.TempleData.MaxTroopsCount;
                break;
        }
        return count;
    }

    internal static void LoadAllianceBuildingInfo(Coordinate cor, TileType buildingType, Action callback)
    {
        // Only the warehouse, super mine, portal and hospital cases fill in the ids; other tile
        // types send the zero values they were initialised with.
        TileData tile = PVPMapData.MapData.GetReferenceAt(cor);
        long allianceID = 0;
        long buildingID = 0;
        switch (buildingType)
        {
            case TileType.AllianceWarehouse:
                allianceID = tile.WareHouseData.AllianceId;
                buildingID = tile.WareHouseData.WarehouseId;
                break;
            case TileType.AllianceSuperMine:
                allianceID = tile.SuperMineData.AllianceId;
                buildingID = tile.SuperMineData.SuperMineId;
                break;
            case TileType.AlliancePortal:
                allianceID = tile.PortalData.AllianceId;
                buildingID = tile.PortalData.PortalId;
                break;
            case TileType.AllianceHospital:
                allianceID = tile.HospitalData.AllianceID;
                buildingID = tile.HospitalData.BuildingID;
                break;

        }
        //emit network
        Hashtable postData = new Hashtable();
        postData.Add("alliance_id", allianceID);
        postData.Add("building_id", buildingID);
        postData.Add("building_type", (int)buildingType);
        // The response body is not read here. The callback fires only on success, unlike the
        // capacity loaders, which call back after every response.
        RequestManager.inst.SendRequest(
                "Alliance:getAllianceBuildingInfo",
                postData,
                (bool ret, object orgData) =>
                {
                    if (ret && callback != null)
                    {
                        callback();
                    }
                }, false);

    }

    internal static void LoadAllianceBuildingMaxTroopCount(Coordinate cor, TileType buildingType, Action callback)
    {
        // The TileData reference is captured by the response lambda, so the capacity is written
        // onto the tile object fetched here, even if the map has changed by the time the reply
        // arrives.
        TileData tile = PVPMapData.MapData.GetReferenceAt(cor);
        long allianceID = 0;
        long buildingID = 0;
        switch (buildingType)
        {
            case TileType.AllianceWarehouse:
                allianceID = tile.WareHouseData.AllianceId;
                buildingID = tile.WareHouseData.WarehouseId;
                break;
            case TileType.AllianceSuperMine:
                allianceID = tile.SuperMineData.AllianceId;
                buildingID = tile.SuperMineData.SuperMineId;
                break;
            case TileType.AlliancePortal:
                allianceID = tile.PortalData.AllianceId;
                buildingID = tile.PortalData.PortalId;
                break;
            case TileType.AllianceHospital:
                allianceID = tile.HospitalData.AllianceID;
                buildingID = tile.HospitalData.BuildingID;
                break;
            case TileType.AllianceTemple:
                allianceID = tile.TempleData.allianceId;
                buildingID = tile.TempleData.templeId;
                break;
        }
        //emit network
        Hashtable postData = new Hashtable();
        postData.Add("alliance_id", allianceID);
        postData.Add("building_id", buildingID);
        postData.Add("building_type", (int)buildingType);
        RequestManager.inst.SendRequest(
            "Alliance:getAllianceBuildingCapacity",
            postData,
            (bool ret, object orgData) =>
            {
                if (ret)
                {
                    Hashtable result = orgData as Hashtable;
                    long count = 0;
                    if (result != null && result.ContainsKey("capacity"))
                    {
                        string capacity = result["capacity"].ToString();
                        // long.Parse throws on text that is not a valid integer. A reply without a
                        // capacity key leaves count at 0, and that 0 is written to the cache.
                        count = long.Parse(capacity);
                    }
                    //information verify
                    if (count < 0)
                    {
                        count = 0;
                    }
                    //update cache
                    switch (buildingType)
                    {
                        case TileType.AllianceWarehouse:
                            tile.WareHouseData.MaxTroopsCount = count;
                            break;
                        case TileType.AllianceSuperMine:
                            tile.SuperMineData.MaxTroopsCount = count;
                            break;
                        case TileType.AlliancePortal:
                            tile.PortalData.MaxTroopsCount = count;
                            break;
                        case TileType.AllianceHospital:
                            tile.HospitalData.MaxTroopsCount = count;
                            break;
                        case TileType.AllianceTemple:
                            tile.TempleData.MaxTroopsCount = count;
                            break;
                    }
                }
                // The callback runs after every response, including failed ones, where no cache
                // update was made.
                if (callback != null)
                {
                    //do next
                    callback();
                }
            }, true);
    }

    internal static long GetAllianceBuildingCurrentTroopCount(Coordinate cor, TileType tileType)
    {
        // The dictionary starts empty, so an unhandled tile type counts 0 troops.
        Dictionary<long, long> troops = new Dictionary<long, long>();
        TileData tileData = PVPMapData.MapData.GetReferenceAt(cor);
        switch (tileType)
        {
            case TileType.AllianceWarehouse:
                troops = tileData.WareHouseData.Troops;
                break;
            case TileType.AllianceSuperMine:
                troops = tileData.SuperMineData.Troops;
                break;
            case TileType.AlliancePortal:
                troops = tileData.PortalData.Troops;
                break;
            case TileType.AllianceHospital:
                troops = tileData.HospitalData.Troops;
                break;
            case TileType.AllianceTemple:
                troops = tileData.TempleData.Troops;
                break;
        }
        long Count = 0;
        // Counts soldiers, not marches: it adds each valid march's troopsInfo.totalCount, skipping
        // rally_attack and uncached marches in the same way as GetCurrentTroopCount.
        foreach (long troopsid in troops.Values)
        {
            if (IsValidateMarch(troopsid))
            {
                MarchData marchData = DB.DBManager.inst.DB_March.Get(troopsid);
                Count += marchData.troopsInfo.totalCount;
            }
        }
        return Count;
    }
    // 联盟建筑状态
    internal static string GetAllianceBuildingStateString(Coordinate cor, TileType tileType)
    {
        // Temple tiles return early with the temple's string-state text. Every other type's state
        // is converted to its integer value and compared against the super-mine State constants in
        // the second switch.
        int deleteState = 0;
        TileData tileData = PVPMapData.MapData.GetReferenceAt(cor);
        switch (tileType)
        {
            case TileType.AllianceWarehouse:
                deleteState = (int)tileData.WareHouseData.CurrentState;
                break;
            case TileType.AllianceSuperMine:
                deleteState = (int)tileData.SuperMineData.CurrentState;
                break;
            case TileType.AlliancePortal:
                deleteState = (int)tileData.PortalData.CurrentState;
                break;
            case TileType.AllianceHospital:
                deleteState = (int)tileData.HospitalData.CurrentState;
                break;
            case TileType.AllianceTemple:
                return GetAllianceTempleStateDescByBuildingId(tileData.TempleData.templeId);
        }
        string desc = null;
        // Unfinished and building states get a shared text. The complete state has text only for a
        // super mine, and any other state or type returns null, so callers must accept a null
        // description.
        switch (deleteState)
        {
            case (int)SuperMineData.State.UNCOMPLETE:
                desc = ScriptLocalization.Get("alliance_fort_status_unfinished", true);
                break;
            case (int)SuperMineData.State.BUILDING:
                desc = ScriptLocalization.Get("alliance_fort_player_status_constructing", true);
                break;
            case (int)SuperMineData.State.COMPLETE:
                if (tileType == TileType.AllianceSuperMine)
                {
                    desc = ScriptLocalization.Get("alliance_resource_building_status_gathering", true);
                }
                break;
        }
        return desc;
    }
    internal static int GetBuildingJobLeftTime(AllianceFortressData afd)
    {
        int nTime = 0;
        // For a fortress being demolished, the remaining time is taken from the first valid
        // march's endTime and floored at 0, which also yields 0 when no valid march is found.
        // Otherwise the time left to FinishTime is returned while it is still in the future.
        if (afd.State == "demolishing")
        {
            foreach (long troopsid in afd.Troops.Values)
            {
                if (IsValidateMarch(troopsid))
                {
                    MarchData marchData = DB.DBManager.inst.DB_March.Get(troopsid);
                    nTime = marchData.endTime;
                    break;
                }
            }
            // For example, an endTime of now+45 returns 45, and an endTime already 10 seconds past
            // returns 0 rather than -10.
            int actuallyTime = nTime - NetServerTime.inst.ServerTimestamp;
            if (actuallyTime < 0)
                actuallyTime = 0;
            return actuallyTime;

        }
        else if (afd.FinishTime > 0 && afd.FinishTime > NetServerTime.inst.ServerTimestamp)
            return afd.FinishTime - NetServerTime.inst.ServerTimestamp;
        return 0;
    }

    internal static int GetBuildingJobRemainedTime(object obj)
    {
        // The object is tested against each known record type in turn. A null reference, or a
        // record whose timer has already ended, falls through to 0. Warehouse and hospital timers
        // are cast to int before subtracting.
        if(obj is AllianceFortressData)
        {
            return GetBuildingJobLeftTime(obj as AllianceFortressData);
        }

        if (obj is AllianceSuperMineData)
        {
            var data = obj as AllianceSuperMineData;
            // A TimerEnd of 0 means no job is running. For example, a TimerEnd of now+90 returns
            // 90.
            if (data.TimerEnd > 0 && data.TimerEnd > NetServerTime.inst.ServerTimestamp)
                return data.TimerEnd - NetServerTime.inst.ServerTimestamp;
        }

        if(obj is AllianceWareHouseData)
        {
            var data = obj as AllianceWareHouseData;
            if (data.TimerEnd > 0 && data.TimerEnd > NetServerTime.inst.ServerTimestamp)
                return (int)data.TimerEnd - NetServerTime.inst.ServerTimestamp;
        }

        if (obj is AlliancePortalData)
        {
            var data = obj as AlliancePortalData;
            if (data.TimerEnd > 0 && data.TimerEnd > NetServerTime.inst.ServerTimestamp)
                return data.TimerEnd - NetServerTime.inst.ServerTimestamp;
        }

        if (obj is AllianceHospitalData)
        {
            var data = obj as AllianceHospitalData;
            if (data.TimerEnd > 0 && data.TimerEnd > NetServerTime.inst.ServerTimestamp)
                return (int)data.TimerEnd - NetServerTime.inst.ServerTimestamp;
        }

        if(obj is AllianceTempleData)
        {
            var data = obj as AllianceTempleData;
            int nTime = 0;
            // Temple timing copies the fortress rule: the first valid march sets the end during
            // demolition, and FinishTime sets it otherwise.
            if (data.State == "demolishing")
            {
                foreach (long troopsid in data.Troops.Values)
                {
                    if (IsValidateMarch(troopsid))
                    {
                        MarchData marchData = DB.DBManager.inst.DB_March.Get(troopsid);
                        nTime = marchData.endTime;
                        break;
                    }
                }
                int actuallyTime = nTime - NetServerTime.inst.ServerTimestamp;
                if (actuallyTime < 0)
                    actuallyTime = 0;
                return actuallyTime;

            }
            else if (data.FinishTime > 0 && data.FinishTime > NetServerTime.inst.ServerTimestamp)
                return data.FinishTime - NetServerTime.inst.ServerTimestamp;
        }
        return 0;
    }

    internal static int GetBuildingJobRemainedTime(Coordinate cor, TileType tileType)
    {
        // Picks the tile's record for the given type and passes it to the object overload. An
        // unhandled type passes null, which returns 0.
        TileData tileData = PVPMapData.MapData.GetReferenceAt(cor);
        object obj = null;
        switch (tileType)
        {
            case TileType.AllianceWarehouse:
                obj = tileData.WareHouseData;
                break;
            case TileType.AllianceSuperMine:
                obj = tileData.SuperMineData;
                break;
            case TileType.AlliancePortal:
                obj = tileData.PortalData;
                break;
            case TileType.AllianceHospital:
                obj = tileData.HospitalData;
                break;
            case TileType.AllianceTemple:
                obj = tileData.TempleData;
                break;
        }
        return GetBuildingJobRemainedTime(obj);
    }
    #endregion
    internal static bool HasRightToDemolish()
    {
        // Demolition rights are decided solely by Utils.IsR5Member.
        return Utils.IsR5Member();
    }



    public static string GetBuildName(int buildConfigID)
    {
        // info is dereferenced at once, so the config id must exist.
        AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(buildConfigID);
        switch (info.type)
        {
            case (int)SubType.City:
            case (int)SubType.Flag:
                {
                    // A non-empty custom name on the player's own record wins; an empty or missing
                    // one falls through to the config's LocalName at the end.
                    AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressDataByBuildingConfigId(buildConfigID);
                    if (afd != null && !string.IsNullOrEmpty(afd.Name))
                    {
                        return afd.Name;
                    }
                }
                break;
            case (int)SubType.AllianceWarehouse:
                {
                    AllianceWareHouseData data = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(buildConfigID);
                    if (data != null && !string.IsNullOrEmpty(data.Name))
                    {
                        return data.Name;
                    }
                }
                break;
            case (int)SubType.AllianceFarmer:
            case (int)SubType.AllianceWorker:
            case (int)SubType.AllianceLumberyard:
            case (int)SubType.AllianceMiner:
                {
                    AllianceSuperMineData data = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(buildConfigID);
                    if (data != null && !string.IsNullOrEmpty(data.Name))
                    {
                        return data.Name;
                    }
                }
                break;

            case (int)SubType.AllianceHospital:
                {
                    var data = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId(buildConfigID);
                    if (data != null && !string.IsNullOrEmpty(data.Name))
                    {
                        return data.Name;
                    }
                }
                break;
            case (int)SubType.AllianceBoss:
                {
                    // The portal name comes from the single cached portal record via
                    // GetAlliancePortalData, not from a lookup by this config id.
                    var data = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
                    if (data != null && !string.IsNullOrEmpty(data.Name))
                    {
                        return data.Name;
                    }
                }
                break;
            case (int)SubType.AllianceTemple:
                // Temples always use the config name, even if the record has its own name.
                return info.LocalName;
            default:
                break;
        }
        return info.LocalName;
    }

    public static Coordinate GetBuildCoordinate(int allianceBuildingConfigId)
    {
        // The zero coordinate comes back for an unbuilt building and for a type not listed below,
        // so callers cannot tell those cases apart from a real building at the origin.
        Coordinate cor = new Coordinate(0, 0, 0);
        // info is used unchecked, so the config id must exist.
        AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(allianceBuildingConfigId);
        switch (info.type)
        {
            case (int)SubType.City:
            case (int)SubType.Flag:
                AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressDataByBuildingConfigId(allianceBuildingConfigId);
                if (afd != null)
                {
                    cor = afd.Location;
                }
                break;
            case (int)SubType.AllianceWarehouse:
                AllianceWareHouseData data = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(allianceBuildingConfigId);
                if (data != null)
                {
                    cor = data.Location;
                }
                break;
            case (int)SubType.AllianceFarmer:
            case (int)SubType.AllianceWorker:
            case (int)SubType.AllianceLumberyard:
            case (int)SubType.AllianceMiner:
                AllianceSuperMineData stData = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(allianceBuildingConfigId);
                if (stData != null)
                {
                    cor = stData.Location;
                }
                break;
            case (int)SubType.AllianceBoss:
                var bossData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalDataByBuildingConfigId(allianceBuildingConfigId);
                if (bossData != null)
                {
                    cor = bossData.Location;
                }
                break;
            case (int)SubType.AllianceTemple:
                var templeData = DBManager.inst.DB_AllianceTemple.GetAllianceTempleDataByBuildingConfigId(allianceBuildingConfigId); if (templeData != null)
                {
                    cor = templeData.Location;
                }
                break;
            case (int)SubType.AllianceHospital:
                var hospitalData = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId(allianceBuildingConfigId);
                if (hospitalData != null)
                {
                    cor = hospitalData.Location;
                }
                break;
            default:
                break;
        }
        return cor;
    }

    public static string GetBuildCoordinatesDesc(int allianceBuildingConfigId)
    {
        // Returns the short form of GetBuildCoordinate, so an unbuilt building shows the zero
        // coordinate text.
        var cor = GetBuildCoordinate(allianceBuildingConfigId);
        return cor.ToShortString();
    }

    public static string GetBuildDesc(int buildingConfigId)
    {
        // Gives the extra detail line for the building panel. Warehouses show stored weight, super
        // mines and hospitals delegate, and every other case returns null.
        AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (info != null)
        {
            switch (info.type)
            {
                case (int)SubType.AllianceWarehouse:
                    {
                        AllianceWareHouseData data = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(buildingConfigId);
                        if (data != null)
                        {
                            // Stored weight is shown only while the warehouse is complete or
                            // frozen. While it is being built or unfinished, it falls through to
                            // null.
                            if (data.CurrentState == AllianceWareHouseData.State.Complete || data.CurrentState == AllianceWareHouseData.State.Freeze)
                            {
                                return string.Format("{0}\r\n{1}",
                                    ScriptLocalization.Get("alliance_storehouse_total_resources_stored", true),
                                    Utils.FormatThousands(data.TotalResourceWeightStored.ToString()));
                            }
                        }
                    }
                    break;
                case (int)SubType.AllianceFarmer:
                case (int)SubType.AllianceWorker:
                case (int)SubType.AllianceLumberyard:
                case (int)SubType.AllianceMiner:
                    {
                        return GetSuperMineBuildDesc(buildingConfigId);
                    }

                case (int)SubType.AllianceHospital:
                    {
                        return GetHospitalBuildDesc(buildingConfigId);
                    }
                default:
                    break;
            }
        }
        return null;
    }

    public static string GetBuildStateDesc(int buildingConfigId, ref bool redColor)
    {
        // redColor is reset on entry, so a value left by a previous call never carries over. It is
        // set to true for a locked building here, and for a frozen warehouse inside
        // GetWarehouseStateDesc.
        redColor = false; // decide whether the color of the string is red
        string stateDesc = string.Empty;
        AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (info != null)
        {
            // The lock check comes before the type switch, so a locked building always shows the
            // unlock requirement, whatever record exists.
            if (CheckBuildIsLock(buildingConfigId))
            {
                redColor = true;
                Alliance_LevelInfo alliance_LevelInfo = ConfigManager.inst.DB_Alliance_Level.GetData(info.ReqAllianceLev);
                Dictionary<string, string> unLockLevelPara = new Dictionary<string, string>();
                // The required alliance level is passed as the localization parameter named "0".
                // For example, a requirement of level 5 fills that slot with 5.
                unLockLevelPara.Add("0", alliance_LevelInfo.Alliance_Level.ToString());
                stateDesc = ScriptLocalization.GetWithPara("alliance_fort_status_not_unlocked", unLockLevelPara, true);
            }
            else
            {
                switch (info.type)
                {
                    case (int)SubType.City:
                    case (int)SubType.Flag:
                        return GetFortressStateDesc(buildingConfigId);
                    case (int)SubType.AllianceBoss:
                        return GetAlliancePortalStateDesc(buildingConfigId);
                    case (int)SubType.AllianceTemple:
                        return GetAllianceTempleStateDescByConfigId(buildingConfigId);
                    case (int)SubType.AllianceWarehouse:
                        return GetWarehouseStateDesc(buildingConfigId, ref redColor);                        
                    case (int)SubType.AllianceFarmer:
                    case (int)SubType.AllianceWorker:
                    case (int)SubType.AllianceLumberyard:
                    case (int)SubType.AllianceMiner:
                        return GetSuperMineStateDesc(buildingConfigId);
                    case (int)SubType.AllianceHospital:
                        return GetHospitalStateDesc(buildingConfigId);
                    default:
                        break;
                }
            }
        }
        // Reached with an empty string for an unknown config, and for an unlocked building of a
        // type not in the switch.
        return stateDesc;
    }

    protected static string GetFortressStateDesc(int buildingConfigId)
    {
        // A fortress with no record for this config is reported as not built before its state
        // string is read.
        AllianceFortressData afd = DBManager.inst.DB_AllianceFortress.GetMyFortressDataByBuildingConfigId(buildingConfigId);
        AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (afd == null)
        {
            return ScriptLocalization.Get("alliance_fort_status_not_built", true);
        }
        string localId = string.Empty;
        // Fortress states arrive as strings. An unrecognised state leaves the key empty, and that
        // empty key is still passed to ScriptLocalization.Get.
        switch (afd.State)
        {
            case "unComplete":
                localId = "alliance_fort_status_not_complete";
                break;
            case "building":
                localId = "alliance_fort_player_status_constructing";
                break;
            case "unDefend":
                localId = "alliance_fort_status_not_garrisoned";
                break;
            case "defending":
                localId = "alliance_fort_player_status_defending";
                break;
            case "broken":
                localId = "alliance_fort_status_damaged";
                break;
            case "demolishing":
                localId = "alliance_fort_status_demolishing";
                break;
            default:
                break;
        }
        return ScriptLocalization.Get(localId, true);
    }

    protected static string GetWarehouseStateDesc(int buildingConfigId, ref bool redColor)
    {
        // redColor is cleared first, so only the frozen case below turns it on.
        redColor = false;
        AllianceWareHouseData data = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(buildingConfigId);
        if (data == null)
        {
            return ScriptLocalization.Get("alliance_fort_status_not_built", true);
        }
        // A cleared-away warehouse shows the closed text before its building state is considered.
        if(data.ClearAway != (int)AllianceWareHouseData.ClearAwayState.None)
        {
            return Utils.XLAT("alliance_building_already_closed");
        }
        string localId = string.Empty;
        switch (data.CurrentState)
        {
            case AllianceWareHouseData.State.Building:
                localId = "alliance_fort_status_under_construction";
                break;                
            case AllianceWareHouseData.State.Complete:
                localId = "alliance_storehouse_status_storing";
                break;
            case AllianceWareHouseData.State.Freeze:
                localId = "alliance_storehouse_status_frozen";
                redColor = true;
                break;
            case AllianceWareHouseData.State.UnComplete:
                localId = "alliance_fort_status_unfinished";
                break;               
        }
        return ScriptLocalization.Get(localId, true);
    }

    protected static string GetSuperMineStateDesc(int buildingConfigId)
    {
        // Super-mine states map to shared construction, gathering, frozen and unfinished texts. A
        // missing record reads as not built.
        AllianceSuperMineData data = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(buildingConfigId);
        if (data == null)
        {
            return ScriptLocalization.Get("alliance_fort_status_not_built", true);
        }
        string localId = string.Empty;
        switch (data.CurrentState)
        {
            case AllianceSuperMineData.State.BUILDING:
                localId = "alliance_fort_status_under_construction";
                break;
            case AllianceSuperMineData.State.COMPLETE:
                localId = "alliance_resource_building_status_gathering";
                break;
            case AllianceSuperMineData.State.FREEZE:
                localId = "alliance_storehouse_status_frozen";
                break;
            case AllianceSuperMineData.State.UNCOMPLETE:
                localId = "alliance_fort_status_unfinished";
                break;
        }
        return ScriptLocalization.Get(localId, true);
    }

    protected static string GetAlliancePortalStateDesc(int buildingConfigId)
    {
        // The portal is looked up by config id. Only its complete state defers to the boss summon
        // status; the others use the shared building texts.
        AlliancePortalData data = DBManager.inst.DB_AlliancePortal.GetAlliancePortalDataByBuildingConfigId(buildingConfigId);
        if (data == null)
        {
            return ScriptLocalization.Get("alliance_fort_status_not_built", true);
        }
        string localId = string.Empty;
        switch (data.CurrentState)
        {
            case AlliancePortalData.State.BUILDING:
                localId = "alliance_fort_status_under_construction";
                break;
            case AlliancePortalData.State.COMPLETE:
                {
                    return GetAllianceBossSummonState();
                }
            case AlliancePortalData.State.FREEZE:
                localId = "alliance_storehouse_status_frozen";
                break;
            case AlliancePortalData.State.UNCOMPLETE:
                localId = "alliance_fort_status_unfinished";
                break;
        }
        return ScriptLocalization.Get(localId, true);
    }

    protected static string GetHospitalStateDesc(int buildingConfigId)
    {   
        // As with warehouses, a cleared-away hospital reports the closed text before its state is
        // read. A complete hospital reuses the storehouse "storing" key.
        AllianceHospitalData data = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId(buildingConfigId);
        if (data == null)
        {
            return ScriptLocalization.Get("alliance_fort_status_not_built", true);
        }
        if (data.ClearAway != (int)AllianceHospitalData.ClearAwayState.None)
        {
            return Utils.XLAT("alliance_building_already_closed");
        }
        string localId = string.Empty;
        switch (data.CurrentState)
        {
            case AllianceHospitalData.State.BUILDING:
                localId = "alliance_fort_status_under_construction";
                break;
            case AllianceHospitalData.State.COMPLETE:
                localId = "alliance_storehouse_status_storing";
                break;
            case AllianceHospitalData.State.FREEZE:
                localId = "alliance_storehouse_status_frozen";
                break;
            case AllianceHospitalData.State.UNCOMPLETE:
                localId = "alliance_fort_status_unfinished";
                break;
        }
        return ScriptLocalization.Get(localId, true);
    }

    protected static string GetAllianceTempleStateDescByConfigId(int buildingConfigId)
    {
        // Temple states use the same string-to-key table as GetFortressStateDesc. The record is
        // looked up by the alliance's temple for this config id.
        AllianceTempleData afd = DBManager.inst.DB_AllianceTemple.GetAllianceTempleDataByBuildingConfigId(buildingConfigId);
        if (afd == null)
        {
            return ScriptLocalization.Get("alliance_fort_status_not_built", true);
        }
        string localId = string.Empty;
        switch (afd.State)
        {
            case "unComplete":
                localId = "alliance_fort_status_not_complete";
                break;
            case "building":
                localId = "alliance_fort_player_status_constructing";
                break;
            case "unDefend":
                localId = "alliance_fort_status_not_garrisoned";
                break;
            case "defending":
                localId = "alliance_fort_player_status_defending";
                break;
            case "broken":
                localId = "alliance_fort_status_damaged";
                break;
            case "demolishing":
                localId = "alliance_fort_status_demolishing";
                break;
            default:
                break;
        }
        return ScriptLocalization.Get(localId, true);
    }

    protected static string GetAllianceTempleStateDescByBuildingId(long buildingId)
    {
        // Same table as GetAllianceTempleStateDescByConfigId, but the record is addressed by
        // temple id, which is how GetAllianceBuildingStateString reaches it from a map tile.
        AllianceTempleData afd = DBManager.inst.DB_AllianceTemple.Get(buildingId);
        if (afd == null)
        {
            return ScriptLocalization.Get("alliance_fort_status_not_built", true);
        }
        string localId = string.Empty;
        switch (afd.State)
        {
            case "unComplete":
                localId = "alliance_fort_status_not_complete";
                break;
            case "building":
                localId = "alliance_fort_player_status_constructing";
                break;
            case "unDefend":
                localId = "alliance_fort_status_not_garrisoned";
                break;
            case "defending":
                localId = "alliance_fort_player_status_defending";
                break;
            case "broken":
                localId = "alliance_fort_status_damaged";
                break;
            case "demolishing":
                localId = "alliance_fort_status_demolishing";
                break;
            default:
                break;
        }
        return ScriptLocalization.Get(localId, true);
    }

    protected static string GetSuperMineBuildDesc(int buildingConfigId)
    {
        AllianceSuperMineData data = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(buildingConfigId);

        if (data == null)
        {
            return string.Empty;
        }
        // Remaining resources are worked out before the state is checked, even though only the
        // complete state shows them.
        long currentRemainingResources = GetSuperMineRemainingResources(buildingConfigId);
        switch (data.CurrentState)
        {
            case AllianceSuperMineData.State.UNCOMPLETE:
            case AllianceSuperMineData.State.BUILDING:
                return string.Empty;
            case AllianceSuperMineData.State.COMPLETE:
                string desc = ScriptLocalization.Get("alliance_resource_building_resources_remaining", true);
                desc += "\n" + Utils.FormatThousands(currentRemainingResources.ToString());
                return desc;
            case AllianceSuperMineData.State.FREEZE:
                return ScriptLocalization.Get("alliance_storehouse_status_frozen", true);
        }
        return string.Empty;
    }

    private static string GetHospitalBuildDesc(int buildingConfigId)
    {
        // A complete hospital shows its injured troop count on a second line. Unfinished and
        // building hospitals show nothing, and frozen ones show the frozen text.
        AllianceHospitalData data = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId(buildingConfigId);
        if (data == null)
        {
            return string.Empty;
        }
        switch (data.CurrentState)
        {
            case AllianceHospitalData.State.UNCOMPLETE:
            case AllianceHospitalData.State.BUILDING:
                return string.Empty;
            case AllianceHospitalData.State.COMPLETE:
                return string.Format("{0}\r\n{1}",
                    ScriptLocalization.Get("alliance_hospital_wounded_troops", true),
                    Utils.FormatThousands(data.GetInjuredTroopCount().ToString()));
            case AllianceHospitalData.State.FREEZE:
                return ScriptLocalization.Get("alliance_storehouse_status_frozen", true);
        }
        return string.Empty;
    }

    public static bool HasEnemyTroop(MarchData marchData, AllianceFortressData afd)
    {
        // An absent fortress, a null Troops map or an empty garrison never counts as hostile.
        if (afd == null)
            return false;
        if (afd.Troops == null)
            return false;
        if (afd.Troops.Count == 0)
            return false;

        // A garrisoned fortress is hostile to the march when its alliance differs from the march
        // owner's alliance, unless it is being demolished. marchData must be non-null.
        if (afd.allianceId != marchData.ownerAllianceId && afd.State != "demolishing")
            return true;
        return false;
    }

    internal static bool HasMyTroop(AllianceFortressData afd)
    {
        // Matches Troops keys against the host player's uid, so the player's own entry is found by
        // key, not by the march id stored as the value.
        foreach (long troopsId in afd.Troops.Keys)
        {
            if (troopsId == PlayerData.inst.hostPlayer.uid)
                return true;
        }
        return false;
    }

    internal static long GetMyTroopId(AllianceFortressData afd)
    {
        // Returns the value stored under the host player's uid key, or 0 when the player has no
        // entry.
        foreach (long troopsId in afd.Troops.Keys)
        {
            if (troopsId == PlayerData.inst.hostPlayer.uid)
            {
                return afd.Troops[troopsId];
            }
        }
        return 0;
    }

    internal static bool IsFullDurability(object obj)
    {
        // Compares the stored Durability with the config maximum by exact equality, without the
        // interpolation used by the Calc methods. Types other than fortress and temple always
        // return false.
        long configDurability = 0;
        if (obj is DB.AllianceFortressData)
        {
            configDurability = GetFullDurability((obj as AllianceFortressData).ConfigId);
            if (configDurability == (obj as AllianceFortressData).Durability)
            {
                return true;
            }
        }
        if(obj is AllianceTempleData)
        {
            configDurability = GetFullDurability((obj as AllianceTempleData).ConfigId);
            if (configDurability == (obj as AllianceTempleData).Durability)
            {
                return true;
            }
        }
        return false;
    }

    internal static long GetFullDurability(int allianceBuildingId)
    {
        // An unknown config id gives 0.
        AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(allianceBuildingId);
        if (info == null)
        {
            return 0;
        }
        return info.MaxDurability;
    }

    internal static bool HasTroop(AllianceFortressData afd)
    {
        // Counts entries of any kind, including rally_attack or uncached marches, unlike the
        // IsValidateMarch-based helpers. afd must be non-null.
        return afd.Troops.Count != 0;
    }

    internal static long GetSuperMineRemainingResources(int allianceBuildingId)
    {
        AllianceSuperMineData asmd = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(allianceBuildingId);
        if (asmd != null)
        {
            // Amount is the stock at Mtime, and it drains at GatherRate per second since then. For
            // example, an Amount of 10000 with a rate of 2.5 and 1000 seconds elapsed leaves 7500.
            // The result is floored at 0.
            long result = asmd.Amount - (long)(asmd.GatherRate * (NetServerTime.inst.ServerTimestamp - asmd.Mtime));
            result = result >= 0 ? result : 0;
            return result;
        }
        return 0;
    }

    internal static int GetTroopLoad(int allianceBuildingId, long marchId)
    {
        // A march that is not in the cache carries nothing.
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        if (marchData == null)
        {
            return 0;
        }
        int bearLoad = marchData.CalculateTroopLoad();
        AllianceBuildingStaticInfo asbInfo = ConfigManager.inst.DB_AllianceBuildings.Get(allianceBuildingId);
        if (asbInfo != null)
        {
            // The raw load is divided by the per-unit load for the building's resource, using
            // integer division. For example, a load of 12000 with an ore_load of 5 gives 2400.
            // Other resource types keep the raw value. The matching game config entry must exist.
            switch (asbInfo.ResourceType)
            {
                case "food":
                    bearLoad = bearLoad / ConfigManager.inst.DB_GameConfig.GetData("food_load").ValueInt;
                    break;
                case "wood":
                    bearLoad = bearLoad / ConfigManager.inst.DB_GameConfig.GetData("wood_load").ValueInt;
                    break;
                case "ore":
                    bearLoad = bearLoad / ConfigManager.inst.DB_GameConfig.GetData("ore_load").ValueInt;
                    break;
                case "silver":
                    bearLoad = bearLoad / ConfigManager.inst.DB_GameConfig.GetData("silver_load").ValueInt;
                    break;
            }
        }
        // Capped at the config's AmountStored, so a single troop can never be credited with more
        // than the building holds. asbInfo is used here without the null check above.
        bearLoad = (int)Mathf.Min(bearLoad, asbInfo.AmountStored);
        return bearLoad;
    }

    internal static long GetSuperMineGatheredResources(int allianceBuildingId)
    {
        // Estimates what the building's current gathering troop has collected, in proportion to
        // the elapsed share of its march duration.
        AllianceSuperMineData asmd = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(allianceBuildingId);
        if (asmd == null)
        {
            return 0;
        }
        MarchData marchData = DBManager.inst.DB_March.Get(asmd.CurrentTroopId);
        if (marchData == null)
        {
            return 0;
        }
        int bearLoad = GetTroopLoad(allianceBuildingId, asmd.CurrentTroopId);
        // For example, a march that started at 1000, with now at 1600, a duration of 1200 and a
        // load of 2400, gives 600/1200 × 2400 = 1200. The fraction is not capped at 1.
        return (long)((float)(NetServerTime.inst.ServerTimestamp - marchData.startTime) / marchData.timeDuration.duration * bearLoad);
    }

    internal static long GetSuperMineTotalGatheredResources(int allianceBuildingId)
    {
        // Sums the same time-proportional estimate over every march stationed at the player's own
        // super mine for this config id. Uncached marches are skipped.
        AllianceSuperMineData asmd = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(allianceBuildingId);
        long result = 0;
        if (asmd != null)
        {
            foreach (var kvp in asmd.Troops)
            {
                MarchData marchData = DBManager.inst.DB_March.Get(kvp.Value);
                if (marchData == null)
                {
                    continue;
                }
                int bearLoad = GetTroopLoad(allianceBuildingId, kvp.Value);
                result += (long)((float)(NetServerTime.inst.ServerTimestamp - marchData.startTime) / marchData.timeDuration.duration * bearLoad);

            }
        }
        return result;
    }

    internal static long GetSuperMineTotalGatheredResources(AllianceSuperMineData asmd)
    {
        // Same sum as the config-id overload, for a record the caller already holds; the building
        // config id is taken from asmd.ConfigId.
        long result = 0;
        if (asmd != null)
        {
            foreach (var kvp in asmd.Troops)
            {
                MarchData marchData = DBManager.inst.DB_March.Get(kvp.Value);
                if (marchData == null)
                {
                    continue;
                }
                int bearLoad = GetTroopLoad(asmd.ConfigId, kvp.Value);
                result += (long)((float)(NetServerTime.inst.ServerTimestamp - marchData.startTime) / marchData.timeDuration.duration * bearLoad);

            }
        }
        return result;
    }

    internal static string GetSuperMineGatheringSpeed(int allianceBuildingId, Coordinate cor)
    {
        // Builds a string of the form "base/h" followed by a coloured "+ bonus/h" fragment. A
        // missing mine or missing current troop returns "0/h" with no bonus.
        AllianceSuperMineData data = DBManager.inst.DB_AllianceSuperMine.GetSuperMineDataByBuildingConfigId(allianceBuildingId);
        if (data == null)
        {
            return "0/h";
        }
        MarchData marchData = DBManager.inst.DB_March.Get(data.CurrentTroopId);
        if (marchData == null)
        {
            return "0/h";
        }
        int bearLoad = GetTroopLoad(allianceBuildingId, data.CurrentTroopId);
        // The load is capped at the amount still in the mine, so the derived rate cannot be based
        // on more than is left.
        if (bearLoad > data.Amount)
        {
            bearLoad = (int)data.Amount;
        }
        float baseGatherSpeed = GetSuperMineBaseGatherRate(allianceBuildingId);
        // The default rate spreads the capped load evenly over the march duration. A gather_rate
        // entry in the march's battleLog overrides it, and float.Parse throws if that entry is not
        // numeric.
        float gatheringRate = marchData.timeDuration.oneOverTimeDuration * bearLoad;
        if (marchData.battleLog != null &&
            marchData.battleLog.ContainsKey("gather_rate"))
        {
            gatheringRate = float.Parse(marchData.battleLog["gather_rate"].ToString());
        }
        // The rate is never shown below the base, so the bonus is zero or positive.
        if (gatheringRate == 0 || gatheringRate < baseGatherSpeed)
        {
            gatheringRate = baseGatherSpeed;
        }
        // Both figures are per hour. For example, a base of 0.5 per second gives 1800/h, and a
        // rate of 0.75 adds (0.25 × 3600 + 0.5), which truncates to 900. The +0.5 rounds the bonus
        // to the nearest whole number.
        long gatheringBaseRatePerHour = (long)(baseGatherSpeed * 3600);
        string sumString = string.Format("{0}/h",
               Utils.FormatThousands(gatheringBaseRatePerHour.ToString()));

        // The bracketed hex colour and [-] form a colour tag in the label text, so the bonus shows
        // in a different colour from the base.
        sumString += string.Format("[43E024]+ {0}/h[-]",
                Utils.FormatThousands(((int)((gatheringRate - baseGatherSpeed) * 3600 + 0.5f)).ToString()));
        return sumString;
    }

    internal static float GetSuperMineBaseGatherRate(int allianceBuildingId)
    {
        // The configured gather rate is passed through the calc_alliance_resource_gather_speed
        // benefit calculation, so alliance bonuses are included. An unknown config id gives 0.
        AllianceBuildingStaticInfo asbInfo = ConfigManager.inst.DB_AllianceBuildings.Get(allianceBuildingId);
        if (asbInfo != null)
        {
            return ConfigManager.inst.DB_BenefitCalc.GetFinalData(asbInfo.GatherRate, "calc_alliance_resource_gather_speed");
        }
        return 0;
    }

    internal static bool isAllianceBossSummoned()
    {
        // The boss counts as summoned when a boss record is cached, or when the portal reports a
        // positive BossId even if the boss record has not arrived yet.
        AlliancePortalData aiData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        AllianceBossData abData = DBManager.inst.DB_AllianceBoss.GetAllianceBossData();

        if (abData != null)
            return true;
        if (aiData != null && aiData.BossId > 0)
            return true;
        return false;
    }

    internal static AlliancePortalData.BossSummonState GetAlliancePortalBossSummonState()
    {
        AlliancePortalData portalData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        // The maximum energy is read before branching, so that config entry must exist even when
        // the boss is already summoned.
        int maxEnergy = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_donate_energy_max").ValueInt;
        if (isAllianceBossSummoned())
        {
            AllianceBossData abData = DBManager.inst.DB_AllianceBoss.GetAllianceBossData();
            if (abData != null)
            {
                int bossDuration = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_duration").ValueInt;
                // The rally window is CTime plus alliance_boss_duration minutes. For example, a
                // CTime of 1000 with 30 minutes gives rallies until 2800. After that, or without a
                // boss record, the state is plain ACTIVATED.
                bool rallying = (int)(abData.CTime + bossDuration * 60 - NetServerTime.inst.ServerTimestamp) > 0;
                if (rallying)
                {
                    return AlliancePortalData.BossSummonState.ACTIVATED_TO_RALLY;
                }
            }
            return AlliancePortalData.BossSummonState.ACTIVATED;
        }
        else
        {
            if (portalData != null)
            {
                // Before CDTime the portal is cooling down. After it, full energy allows
                // activation and anything less reports the cooldown as finished. With no portal
                // record the state is INVALID.
                int cooldownTime = NetServerTime.inst.ServerTimestamp - (int)portalData.CDTime;
                if (cooldownTime >= 0)
                {
                    if (portalData.CurrentEnergy >= maxEnergy)
                        return AlliancePortalData.BossSummonState.CAN_ACTIVATE;
                    else
                        return AlliancePortalData.BossSummonState.COOLING_DOWN_OVER;
                }
                return AlliancePortalData.BossSummonState.COOLING_DOWN;
            }
            return AlliancePortalData.BossSummonState.INVALID;
        }
    }

    internal static string GetAllianceBossSummonState()
    {
        // Maps the summon state to a status text. INVALID leaves the key empty, and that empty key
        // is still passed to Utils.XLAT.
        AlliancePortalData.BossSummonState state = GetAlliancePortalBossSummonState();
        string localId = string.Empty;
        switch (state)
        {
            case AlliancePortalData.BossSummonState.ACTIVATED:
            case AlliancePortalData.BossSummonState.ACTIVATED_TO_RALLY:
                localId = "alliance_portal_status_opened";
                break;
            case AlliancePortalData.BossSummonState.CAN_ACTIVATE:
                localId = "alliance_portal_status_ready";
                break;
            case AlliancePortalData.BossSummonState.COOLING_DOWN:
                localId = "alliance_portal_status_cooldown";
                break;
            case AlliancePortalData.BossSummonState.COOLING_DOWN_OVER:
                localId = "alliance_portal_status_cooldown_finished";
                break;
        }
        return Utils.XLAT(localId);
    }

    internal static string GetAllianceBossSummonDesc()
    {
        // Picks a tip text and the seconds to plug into its {0} placeholder. States without a
        // timer pass 0 seconds.
        AllianceBossData abData = DBManager.inst.DB_AllianceBoss.GetAllianceBossData();
        AlliancePortalData portalData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();

        AlliancePortalData.BossSummonState state = GetAlliancePortalBossSummonState();
        string localId = string.Empty;
        int timerSec = 0;
        switch (state)
        {
            case AlliancePortalData.BossSummonState.ACTIVATED:
            case AlliancePortalData.BossSummonState.ACTIVATED_TO_RALLY:
                if(abData != null)
                {
                    int bossDuration = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_duration").ValueInt;
                    // Remaining open time uses the same CTime plus duration window as the rally
                    // check, so in plain ACTIVATED state after the window it can be zero or
                    // negative.
                    timerSec = (int)(abData.CTime + bossDuration * 60 - NetServerTime.inst.ServerTimestamp);
                }
                localId = "alliance_portal_close_time";
                break;
            case AlliancePortalData.BossSummonState.CAN_ACTIVATE:
                localId = "alliance_portal_ready_tip";
                break;
            case AlliancePortalData.BossSummonState.COOLING_DOWN:
                if(portalData != null)
                {
                    // In COOLING_DOWN the current time is before CDTime, so the absolute
                    // difference is the number of seconds left until the cooldown ends.
                    timerSec = (int)System.Math.Abs(NetServerTime.inst.ServerTimestamp - portalData.CDTime);
                }
                localId = "alliance_portal_cooldown_time";
                break;
            case AlliancePortalData.BossSummonState.COOLING_DOWN_OVER:
                localId = "alliance_portal_dust_tip";
                break;
        }
        // The localized pattern receives the time formatted by Utils.FormatTime as its single
        // argument.
        return string.Format(Utils.XLAT(localId), Utils.FormatTime(timerSec, true, false));
    }


}
