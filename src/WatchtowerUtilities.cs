/*
 * Keeps a static list of watched marches and rallies mirrored from the watchtower database, with a
 * flag per entity saying whether it is ignored. Init subscribes once to the database's create,
 * change and remove notifications and loads rows that already exist. Each row is routed by its
 * IsMarch flag to the march or rally handlers, which add or remove entries and raise onAdded,
 * onRemoved or onUpdate. Rallies are tracked only when the highest watchtower is level 5 or above.
 * GetPriorityEntity returns the most urgent entity that is not ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

/// <summary>
/// Identity is the type plus the id; as a struct without custom equality, List.Contains and
/// dictionary lookups compare both fields by value.
/// </summary>
public struct WatchEntity : System.IComparable<WatchEntity>
{
    public WatchType m_Type;
    public long m_Id;

    public WatchEntity(WatchType type, long id)
    {
        m_Type = type;
        m_Id = id;
    }

    public bool IsDefaultIgnore()
    {
        // Entities whose watchtower color is the reinforce or trade color start out ignored in
        // IgnorMap, while attack and unknown ones do not.
        Color color = GetColor();
        return color == WatchtowerUtilities.REINFORCE_COLOR
            || color == WatchtowerUtilities.TRADE_COLOR;
    }

    public bool IsEmpty()
    {
        bool isEmpty = false;
        // Any type other than March is looked up as a rally.
        if (m_Type == WatchType.March)
        {
            isEmpty = DBManager.inst.DB_March.Get(m_Id) == null;
        }
        else
        {
            isEmpty = DBManager.inst.DB_Rally.Get(m_Id) == null;
        }
        return isEmpty;
    }

    public Color GetColor()
    {
        Color color = WatchtowerUtilities.UNKNOWN_COLOR;
        // The row is looked up by m_Id. Color codes 1, 2 and 3 map to attack, reinforce and trade,
        // and a missing row or any other code stays UNKNOWN_COLOR.
        UserWatchTowerData watchData = DBManager.inst.DB_WatchTower.GetDataById(m_Id);
        if (watchData != null)
        {
            switch (watchData.Color)
            {
            case 1:
                color = WatchtowerUtilities.ATTACK_COLOR;
                break;
            case 2:
                color = WatchtowerUtilities.REINFORCE_COLOR;
                break;
            case 3:
                color = WatchtowerUtilities.TRADE_COLOR;
                break;
            }
        }
        return color;
    }

    /// <summary>
    /// Orders by UrgentLevel ascending, then by EventId ascending as a tie-break. Both entities
    /// need a watchtower row for their id.
    /// </summary>
    public int CompareTo(WatchEntity compareEntity){
        UserWatchTowerData userData = DBManager.inst.DB_WatchTower.GetDataById(m_Id);
        UserWatchTowerData compareData = DBManager.inst.DB_WatchTower.GetDataById(compareEntity.m_Id);
        if(userData.UrgentLevel == compareData.UrgentLevel){
            return userData.EventId.CompareTo(compareData.EventId);    
        }else{
            return userData.UrgentLevel.CompareTo(compareData.UrgentLevel);
        }
    }
}

public static class WatchtowerUtilities
{
    /// <summary>
    /// Raised after an entity is added to Entities and IgnorMap; onRemoved fires after it leaves
    /// both, and onUpdate fires on any march change.
    /// </summary>
    public static event System.Action<WatchEntity> onAdded;
    public static event System.Action<WatchEntity> onRemoved;
    public static event System.Action onUpdate;


    public const string SCREEN_EFFECT_PATH = "Prefab/VFX/flash_red";
    public const string RED_SMOKE_PATH = "Prefab/VFX/fx_red_smoke";
    public const string BLUE_SMOKE_PATH = "Prefab/VFX/fx_blue_smoke";
    public const string GREEN_SMOKE_PATH = "Prefab/VFX/fx_green_smoke";


    public static Color TRADE_COLOR = Utils.GetColorFromHex(0x00FF00);
    public static Color REINFORCE_COLOR = Utils.GetColorFromHex(0x0000F9);
    public static Color SCOUT_COLOR = Utils.GetColorFromHex(0xFF0000);
    public static Color ATTACK_COLOR = Utils.GetColorFromHex(0xFF0000);
    public static Color RALLY_COLOR = Utils.GetColorFromHex(0xFF0000);
    public static Color UNKNOWN_COLOR = Utils.GetColorFromHex(0x800080);


    public static string ATTACK_ICON_NAME = "icon_Watchtower_attack";
    public static string REINFORCE_ICON_NAME = "icon_Watchtower_reinforcing";
    public static string TRADE_ICON_NAME = "icon_Watchtower_trade";

    public static List<WatchEntity> Entities = new List<WatchEntity>();
    /// <summary>
    /// A value of true means GetPriorityEntity skips the entity; entries are added and removed
    /// together with Entities.
    /// </summary>
    public static Dictionary<WatchEntity, bool> IgnorMap = new Dictionary<WatchEntity, bool>();

    /// <summary>
    /// Guards against subscribing the database handlers twice, and Deinit resets it so a later Init
    /// subscribes and reloads again.
    /// </summary>
    private static bool inited = false;
    public static void Init()
    {
        if (!inited)
        {
            DBManager.inst.DB_WatchTower.onDataCreated += OnWatchTowerDataCreated;
            DBManager.inst.DB_WatchTower.onDataChanged += OnWatchTowerDataChanged;
            DBManager.inst.DB_WatchTower.onDataRemove += OnWatchTowerDataRemove;
            // Loads rows that already exist, since the create handler only sees rows added
            // afterwards.
            Initialize();
            inited = true;
        }
    }
    private static void OnWatchTowerDataCreated(long eventId)
    {
        var eventData = DBManager.inst.DB_WatchTower.GetDataById(eventId);
        if (eventData != null)
        {
            if (eventData.IsMarch)
            {
                OnMarchAdded(eventId);
            }
            else
            {
                OnRallyAdded(eventId);
            }
        }
    }

    private static void OnWatchTowerDataChanged(long eventId)
    {
        var eventData = DBManager.inst.DB_WatchTower.GetDataById(eventId);
        if (eventData != null)
        {
            if (eventData.IsMarch)
            {
                OnMarchChanged(eventId);
            }
            else
            {
                OnRallyChanged(eventId);
            }
        }
    }

    private static void OnWatchTowerDataRemove(long eventId)
    {
        // The row is read to learn whether it was a march or a rally. If GetDataById returns null
        // here, nothing is removed.
        var eventData = DBManager.inst.DB_WatchTower.GetDataById(eventId);
        if (eventData != null)
        {
            if (eventData.IsMarch)
            {
                OnMarchRemoved(eventId);
            }
            else
            {
                OnRallyRemoved(eventId);
            }
        }
    }

    public static void Update()
    {
        
    }

    public static void Deinit()
    {
        // Unsubscribing and clearing touch DBManager, so they run only while the engine is
        // available and not shutting down; inited is reset either way.
        if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
        {
            DBManager.inst.DB_WatchTower.onDataCreated -= OnWatchTowerDataCreated;
            DBManager.inst.DB_WatchTower.onDataChanged -= OnWatchTowerDataChanged;
            DBManager.inst.DB_WatchTower.onDataRemove -= OnWatchTowerDataRemove;
            IgnorMap.Clear();
            Entities.Clear();
        }
        inited = false;
    }
    private static void Initialize()
    {
        var ids = DBManager.inst.DB_WatchTower.GetAllDatas();
        for (int i = 0; i < ids.Count; i++)
        {
            long eventId = ids[i];
            var eventData = DBManager.inst.DB_WatchTower.GetDataById(eventId);
            if (eventData.IsMarch)
            {
                OnMarchAdded(eventId);
            }
            else
            {
                OnRallyAdded(eventId);
            }
        }
    }


    public static int GetWatchtowerLevel()
    {
        // This is the highest level among the city's watchtower buildings, and OnRallyAdded
        // compares it with 5.
        return CityManager.inst.GetHighestBuildingLevelFor("watchtower");
    }
    public static bool IsAlive()
    {
        return Entities.Count > 0;
    }

    private static void OnMarchAdded(long marchId)
    {
        WatchEntity entity = new WatchEntity(
            WatchType.March,
            marchId
        );
        // A repeated add for the same march only logs a warning, leaving the existing entry and
        // its ignore flag untouched.
        if (!Entities.Contains(entity)
            && !IgnorMap.ContainsKey(entity))
        {
            Entities.Add(entity);
            Vibration.Vibrate();
            // The initial ignore flag comes from the color, so a march whose row has color code 2
            // (reinforce) starts out ignored.
            IgnorMap.Add(entity, entity.IsDefaultIgnore());
            if (onAdded != null)
                onAdded(entity);
        }
        else
        {
            D.warn("[WatchtowerUtilites]OnMarchAdded: duplicated entity found.");
        }
    }

    private static void OnMarchChanged(long marchId)
    {
        if(onUpdate!=null)
            onUpdate();
    }

    private static void OnMarchRemoved(long marchId)
    {
        int count = Entities.Count;
        for (int i = 0; i < count; ++i)
        {
            var entity = Entities[i];
            if (entity.m_Type == WatchType.March && entity.m_Id == marchId)
            {
                if (IgnorMap.ContainsKey(entity))
                {
                    IgnorMap.Remove(entity);
                }
                // Removing inside the loop works because the loop breaks right after, so the
                // cached count is never used against the shortened list.
                Entities.RemoveAt(i);
                if (onRemoved != null)
                    onRemoved(entity);
                break;
            }
        }
    }

	public static WatchEntity GetPriorityEntity()
	{
        // Sorts the shared Entities list in place by CompareTo. For example, urgency 2/event 9
        // (ignored), urgency 2/event 4 and urgency 3/event 1 sort as events 4, 9, 1, and event 4
        // is returned. If every entity is ignored, the first after sorting is returned. The list
        // must not be empty, which IsAlive reports.
        Entities.Sort();
        for (int i = 0; i < Entities.Count; ++i)
        {
            if (IgnorMap[Entities[i]] == false)
            {
                return Entities[i];
            }
        }
	    return Entities[0];
	}

    private static void OnRallyAdded(long rallyId)
    {
        // Rallies reported while the watchtower is below level 5 are dropped without a warning.
        if (GetWatchtowerLevel() >= 5)
        {
            WatchEntity entity = new WatchEntity(
                WatchType.Rally,
                rallyId
            );
            if (!Entities.Contains(entity)
                && !IgnorMap.ContainsKey(entity))
            {
                Entities.Add(entity);
                IgnorMap.Add(entity, entity.IsDefaultIgnore());
                if (onAdded != null)
                    onAdded(entity);
                Vibration.Vibrate();
            }
            else
            {
                D.warn("[WatchtowerUtilites]OnRallyAdded: duplicated entity found.");
            }
        }
    }

    private static void OnRallyChanged(long rallyId)
    {

    }

    private static void OnRallyRemoved(long rallyId)
    {
        int count = Entities.Count;
        for (int i = 0; i < count; ++i)
        {
            var entity = Entities[i];
            if (entity.m_Type == WatchType.Rally && entity.m_Id == rallyId)
            {
                if (IgnorMap.ContainsKey(entity))
                {
                    IgnorMap.Remove(entity);
                }
                Entities.RemoveAt(i);
                if (onRemoved != null)
                    onRemoved(entity);
                break;
            }
        }
    }
}
