/*
 * Describes the building a rally or reinforcement targets, with one subclass each for fortress,
 * temple, wonder and wonder tower. The base class holds an id or map coordinates and returns empty
 * defaults. Each subclass looks up its record lazily and reports name, location, marches, troop
 * cap, owner and reinforce march type. The two Create factories choose the subclass from the
 * database, and Ready refreshes the troop cap before calling back, so MaxCount should be read
 * after the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

public class RallyBuildingData
{
    public enum DataType
    {
        None,
        Fortress,
        Temple,
        Wonder,
        Tower,
    }

    /// <summary>
    /// Stays zero unless Location is set, which only the tower path in Create does; subclasses that
    /// override Location ignore it.
    /// </summary>
    protected Coordinate coordinate = Coordinate.zero;
    /// <summary>
    /// 0 means the record is found by coordinates; subclasses treat any id above 0 as a record id.
    /// </summary>
    protected long id = 0;
    /// <summary>
    /// -1 marks coordinates not given, for objects built from an id.
    /// </summary>
    protected int x = -1;
    protected int y = -1;

    public RallyBuildingData(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public RallyBuildingData(long id)
    {
        this.id = id;
    }

    public virtual string BuildName
    {
        get
        {
            return string.Empty;
        }
    }

    public virtual List<MarchData> MarchList
    {
        get
        {
            return null;
        }
    }

    public virtual long OwnerID
    {
        get
        {
            return 0;
        }
    }

    public virtual long MaxCount
    {
        get
        {
            return 0;
        }
    }

    public virtual Coordinate Location
    {
        get { return coordinate; }
        set { coordinate = value; }
    }

    public virtual MarchAllocDlg.MarchType ReinforceMarchType
    {
        get
        {
            return MarchAllocDlg.MarchType.reinforce;
        }
    }

    public long ID
    {
        get
        {
            return id;
        }
    }

    public virtual DataType Type
    {
        get
        {
            return DataType.None;
        }
    }

    /// <summary>
    /// True if a fortress or temple stands on the tile; wonders and towers are not counted.
    /// </summary>
    public static bool TargetIsBuilding(int x, int y)
    {
        AllianceFortressData fortress = DBManager.inst.DB_AllianceFortress.Get(x, y);
        AllianceTempleData temple = DBManager.inst.DB_AllianceTemple.Get(x, y);
        return fortress != null || temple != null;
    }

    public static bool TargetIsBuilding(long id)
    {
        AllianceFortressData fortress = DBManager.inst.DB_AllianceFortress.Get(id);
        AllianceTempleData temple = DBManager.inst.DB_AllianceTemple.Get(id);
        return fortress != null || temple != null;
    }

    /// <summary>
    /// The fortress is checked before the temple, so a tile with both gives a fortress. The record
    /// id is copied in, so later lookups go by id instead of by tile.
    /// </summary>
    public static RallyBuildingData Create(int x, int y)
    {
        AllianceFortressData fortress = DBManager.inst.DB_AllianceFortress.Get(x, y);

        if (fortress != null)
        {
            RallyBuildingData data = new RallyFortressData(x, y);
            data.id = fortress.fortressId;
            return data;
        }

        AllianceTempleData temple = DBManager.inst.DB_AllianceTemple.Get(x, y);

        if (temple != null)
        {
            RallyBuildingData data = new RallyTempleData(x, y);
            data.id = temple.templeId;
            return data;
        }

        return null;
    }

    public static RallyBuildingData Create(long rallyId)
    {
        // Returns null when the rally is unknown.
        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        if (rallyData == null)
            return null;
        // The rally's fortressId is tried first as a fortress id and then as a temple id.
        AllianceFortressData fortress = DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);

        if (fortress != null)
        {
            RallyBuildingData data = new RallyFortressData(rallyData.fortressId);
            return data;
        }

        AllianceTempleData temple = DBManager.inst.DB_AllianceTemple.Get(rallyData.fortressId);

        if (temple != null)
        {
            RallyBuildingData data = new RallyTempleData(rallyData.fortressId);
            return data;
        }
        //world wonder
        if (WonderUtils.IsWonder(rallyData.location))
        {
            // The wonder id is the K part of the rally's location.
            return new RallyWonderData((long)rallyData.location.K);
        }
        //world wonder tower
        if (WonderUtils.IsWonderTower(rallyData.location))
        {
            // A tower needs the wonder tile id from the alliance war manager's rally map; when the
            // map has no entry, -1 comes back and Create returns null.
            long wonderId = PlayerData.inst.allianceWarManager.GetRallyWonderData(rallyData.rallyId);
            if (wonderId > -1)
            {
                var towerData = new RallyTowerData(wonderId);
                // Location must be set here, before the first read of Tower, because the tower's
                // table key is built from the id and Location.K and the result is cached.
                towerData.Location = rallyData.location;
                return towerData;
            }
        }
        return null;
    }

    /// <summary>
    /// The base version does nothing and never invokes the callback.
    /// </summary>
    public virtual void Ready(System.Action callBack)
    {
    }
}

public class RallyFortressData : RallyBuildingData
{
    public RallyFortressData(int x, int y) : base(x, y)
    {
    }

    public RallyFortressData(long id) : base(id)
    {
    }

    AllianceFortressData _fortressData = null;

    /// <summary>
    /// Cached once a lookup returns a record; a null result is retried on each access. Objects
    /// built from an id look up by id, and those built from coordinates look up by tile.
    /// </summary>
    AllianceFortressData FortressData
    {
        get
        {
            if (_fortressData == null)
            {
                if (id > 0)
                    _fortressData = DBManager.inst.DB_AllianceFortress.Get(id);
                else
                    _fortressData = DBManager.inst.DB_AllianceFortress.Get(x, y);
            }
            return _fortressData;
        }
    }

    public override string BuildName
    {
        get
        {
            return AllianceBuildUtils.GetFortressName(FortressData.fortressId);
        }
    }

    public override long MaxCount
    {
        get
        {
            return FortressData.MaxTroopsCount;
        }
    }

    public override long OwnerID
    {
        get
        {
            return AllianceBuildUtils.GetFortressOwner(FortressData.fortressId);
        }
    }

    public override DataType Type
    {
        get
        {
            return DataType.Fortress;
        }
    }

    public override Coordinate Location
    {
        get
        {
            return FortressData.Location;
        }
    }

    public override List<MarchData> MarchList
    {
        get
        {
            return AllianceBuildUtils.GetMarchsByFortressID(FortressData.fortressId);
        }
    }

    public override MarchAllocDlg.MarchType ReinforceMarchType
    {
        get
        {
            return MarchAllocDlg.MarchType.fortressReinforce;
        }
    }

    /// <summary>
    /// Hands both the cap load and the callback to AllianceBuildUtils.
    /// </summary>
    public override void Ready(System.Action callBack)
    {
        AllianceBuildUtils.LoadMaxTroopCount(FortressData, callBack);
    }
}

public class RallyTempleData : RallyBuildingData
{
    public RallyTempleData(int x, int y) : base(x, y)
    {
    }

    public RallyTempleData(long id) : base(id)
    {
    }

    AllianceTempleData _templeData = null;

    /// <summary>
    /// Same lazy lookup as the fortress record: by id when above 0, otherwise by tile.
    /// </summary>
    AllianceTempleData TempleData
    {
        get
        {
            if (_templeData == null)
            {
                if (id > 0)
                    _templeData = DBManager.inst.DB_AllianceTemple.Get(id);
                else
                    _templeData = DBManager.inst.DB_AllianceTemple.Get(x, y);
            }
            return _templeData;
        }
    }

    public override void Ready(System.Action callBack)
    {
        AllianceBuildUtils.LoadMaxTroopCount(TempleData, callBack);
    }

    public override string BuildName
    {
        get
        {
            // The temple id is narrowed to int for the name, march list and owner helpers.
            return AllianceBuildUtils.GetAllianceTempleName((int)TempleData.templeId);
        }
    }

    public override Coordinate Location
    {
        get
        {
            return TempleData.Location;
        }
    }

    public override List<MarchData> MarchList
    {
        get
        {
            return AllianceBuildUtils.GetMarchsByAllianceTempID((int)TempleData.templeId);
        }
    }

    public override long OwnerID
    {
        get
        {
            return AllianceBuildUtils.GetDragonAltarOwner((int)TempleData.templeId);
        }
    }

    public override DataType Type
    {
        get
        {
            return DataType.Temple;
        }
    }

    public override long MaxCount
    {
        get
        {
            return TempleData.MaxTroopsCount;
        }
    }

    public override MarchAllocDlg.MarchType ReinforceMarchType
    {
        get
        {
            return MarchAllocDlg.MarchType.templeReinforce;
        }
    }
}

public class RallyTowerData : RallyBuildingData
{
    public RallyTowerData(int x, int y) : base(x, y)
    {
    }

    public RallyTowerData(long id) : base(id)
    {
    }

    private WonderTowerData _tower = null;
    private WonderTowerData Tower
    {
        get
        {
            if (_tower == null)
            {
                // The key joins the wonder id with Location.K, so Location must be correct the
                // first time this runs.
                long key = DBManager.inst.DB_WonderTower.GetWonderTowerTableKey(this.id, this.Location.K);
                _tower = DBManager.inst.DB_WonderTower.Get(key);
            }
            return _tower;
        }
    }

    public override string BuildName
    {
        get
        {
            return I2.Loc.ScriptLocalization.Get("throne_minwonder_name", true);
        }

    }

    public override long MaxCount
    {
        get
        {
            return Tower.MaxTroopsCount;
        }
    }

    public override List<MarchData> MarchList
    {
        get
        {
            // Marches are found by a key rebuilt from the tower record's own tower and world ids.
            long towerKey = DBManager.inst.DB_WonderTower.GetWonderTowerTableKey(Tower.TOWER_ID, Tower.WORLD_ID);
            return DBManager.inst.DB_WonderTower.GetMarchsByWonderTowerKey(towerKey);
        }
    }

    /// <summary>
    /// Asks the server for the tower's capacity and stores it in the tower record. A value that
    /// fails to parse keeps the old cap, and a negative cap is stored as 0. The callback runs even
    /// when the request fails.
    /// </summary>
    public override void Ready(System.Action callBack)
    {
        Hashtable hashtable = new Hashtable();
        hashtable.Add("world_id", Tower.WORLD_ID);
        hashtable.Add("tower_id", Tower.TOWER_ID);
        RequestManager.inst.SendRequest("wonder:getWonderCapacity", hashtable, new System.Action<bool, object>(
        (arg1, arg2) =>
        {
            if (arg1)
            {
                var data = arg2 as Hashtable;
                string capacity = string.Empty;
                if (data != null && data.ContainsKey("capacity"))
                {
                    capacity = data["capacity"].ToString();
                }
                // A missing tower record or an empty capacity skips the update but still reaches
                // the callback.
                if (Tower != null && !string.IsNullOrEmpty(capacity))
                {
                    int iCapacity = 0;
                    if (int.TryParse(capacity, out iCapacity))
                    {
                        Tower.MaxTroopsCount = iCapacity;
                    }
                    if (Tower.MaxTroopsCount < 0)
                    {
                        Tower.MaxTroopsCount = 0;
                    }
                }
            }
            if (callBack != null)
            {
                callBack();
            }
        }
        ), true);
    }

    public override MarchAllocDlg.MarchType ReinforceMarchType
    {
        get
        {
            return MarchAllocDlg.MarchType.wonderReinforce;
        }
    }

    public override DataType Type
    {
        get
        {
            return DataType.Tower;
        }
    }
}

public class RallyWonderData : RallyBuildingData
{
    public RallyWonderData(int x, int y) : base(x, y)
    {
    }

    public RallyWonderData(long id) : base(id)
    {
    }

    private DB.WonderData _wonder = null;
    private DB.WonderData Wonder
    {
        get
        {
            // Looked up by id, which Create set from the rally location's K.
            if (_wonder == null)
                _wonder = DBManager.inst.DB_Wonder.Get(id);
            return _wonder;
        }
    }


    public override string BuildName
    {
        get
        {
            return I2.Loc.ScriptLocalization.Get("throne_wonder_name", true);
        }
    }
    public override Coordinate Location
    {
        get
        {
            // Comes from WonderUtils rather than from the coordinate field.
            return WonderUtils.GetWonderLocation();
        }
    }

    public override List<MarchData> MarchList
    {
        get
        {
            return DBManager.inst.DB_Wonder.GetMarchsByWonderID(Wonder.WORLD_ID);
        }
    }
    public override long MaxCount
    {
        get
        {
            return this.Wonder.MaxTroopsCount;
        }
    }
    public override long OwnerID
    {
        get
        {
            // A wonder reports -1 as its owner id.
            return -1;
        }
    }

    /// <summary>
    /// Same capacity flow as the tower, keyed only by the world id: a capacity of "-5" stores 0,
    /// and "abc" keeps the old value unless that value is negative.
    /// </summary>
    public override void Ready(System.Action callBack)
    {
        Hashtable hashtable = new Hashtable();
        hashtable.Add("world_id", Wonder.WORLD_ID);
        RequestManager.inst.SendRequest("wonder:getWonderCapacity", hashtable, new System.Action<bool, object>(
        (arg1, arg2) =>
        {
            if (arg1)
            {
                var data = arg2 as Hashtable;
                string capacity = string.Empty;
                if (data != null && data.ContainsKey("capacity"))
                {
                    capacity = data["capacity"].ToString();
                }
                if (Wonder != null && !string.IsNullOrEmpty(capacity))
                {
                    int iCapacity = 0;
                    if (int.TryParse(capacity, out iCapacity))
                    {
                        Wonder.MaxTroopsCount = iCapacity;
                    }
                    if (Wonder.MaxTroopsCount < 0)
                    {
                        Wonder.MaxTroopsCount = 0;
                    }
                }
            }
            if (callBack != null)
            {
                callBack();
            }
        }
        ), true);
    }

    public override MarchAllocDlg.MarchType ReinforceMarchType
    {
        get
        {
            return MarchAllocDlg.MarchType.wonderReinforce;
        }
    }

    public override DataType Type
    {
        get
        {
            return DataType.Wonder;
        }
    }

}
