/*
 * Single shared holder for world boss event data. RequestWorldBossData fetches damage, rank and
 * the ready flag, and Decode stores them and raises OnRequestDataReceived. RequestNextActivityTime
 * passes the activity schedule to ActivityManager. RequestData also captures the next boss
 * database change as BossDBInfo.
 */
using System.Collections;
using System;

public class WorldBossActivityPayload
{
    private static WorldBossActivityPayload instance;
    public event Action OnRequestDataReceived;
    private string damage;
    private string rank;
    private bool isPayloadNull = false;
    private int bossInfoReady = 0;
    private DB.KingdomBossData bossDBInfo;
    private bool needToRefreshMainDlg = false;

    /// <summary>
    /// 单例模式
    /// </summary>
    /// <value>The instance.</value>
    public static WorldBossActivityPayload Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new WorldBossActivityPayload();
            }
            return instance;
        }
    }

    /// <summary>
    /// 玩家在世界BOSS活动中的伤害值
    /// </summary>
    public string Damage
    {
        get { return damage; }
    }

    public string Rank
    {
        get { return rank; }
    }

    public bool IsPayloadNull
    {
        get { return isPayloadNull; }
    }

    public int BossInfoReady
    {
        get { return bossInfoReady; }
    }

    public DB.KingdomBossData BossDBInfo
    {
        get { return bossDBInfo; }
    }

    public bool NeedToRefreshActivityMainDlg
    {
        get
        {
            return needToRefreshMainDlg;
        }
        set
        {
            needToRefreshMainDlg = value;
        }
    }

    /// <summary>
    /// 解析收到的数据
    /// </summary>
    /// <param name="orgData">Org data.</param>
    private void Decode(object orgData)
    {
        // Clears first, so values from an earlier reply never survive into this one. A reply that
        // is not a Hashtable leaves everything cleared and raises no event.
        ClearCachedData();

        Hashtable inData = orgData as Hashtable;

        if (inData == null) { return; }

        if (inData.Contains("damage") && inData["damage"] != null)
        {
            damage = inData["damage"].ToString();
        }
        else
        {
            // A missing or null damage value marks the payload as empty, which dialogs show as 0
            // damage.
            isPayloadNull = true;
        }

        if (inData.Contains("rank") && inData["rank"] != null)
        {
            rank = inData["rank"].ToString();
        }

        if (inData.Contains("ready") && inData["ready"] != null)
        {
            // For example, "1" becomes 1. A value that is not an integer makes int.Parse throw
            // before the event is raised.
            bossInfoReady = int.Parse(inData["ready"].ToString());
        }

        if (OnRequestDataReceived != null)
            OnRequestDataReceived();
    }

    /// <summary>
    /// 解析活动时间
    /// </summary>
    /// <param name="data">Activity time data.</param>
    private void DecodeActivityTime(object data)
    {
        Hashtable param = data as Hashtable;

        if (param == null) { return; }

        ActivityManager.Intance.worldBoss.Decode(param);
    }

    /// <summary>
    /// 清除缓存的数据
    /// </summary>
    public void ClearCachedData()
    {
        damage = null;
        rank = null;
        isPayloadNull = false;
        bossInfoReady = 0;
    }

    private void OnDBUpdated(long bossID)
    {
        // Unsubscribes itself, so only the first database change after RequestData is captured.
        DB.DBManager.inst.DB_KingdomBossDB.onDataChanged -= OnDBUpdated;

        bossDBInfo = DB.DBManager.inst.DB_KingdomBossDB.Get((int)bossID);
    }

    public void RequestData(Action<bool, object> callback)
    {
        DB.DBManager.inst.DB_KingdomBossDB.onDataChanged += OnDBUpdated;
        Hashtable param = new Hashtable();
        param.Add("kingdom_id", PlayerData.inst.playerCityData.cityLocation.K);

        RequestWorldBossData(callback, param);
    }

    /// <summary>
    /// 请求后台数据
    /// </summary>
    public void RequestWorldBossData(Action<bool, object> callback, Hashtable param)
    {
        // Decodes only on success but always calls the callback with the raw result.
        MessageHub.inst.GetPortByAction("worldBoss:loadBossInfo").SendRequest(param, (bool ret, object data) =>
        {
            if (ret)
            {
                Decode(data);
            }
            if (callback != null)
            {
                callback(ret, data);
            }

        }, true);
    }

    /// <summary>
    /// 请求下一个的活动时间
    /// </summary>
    public void RequestNextActivityTime(Action<bool, object> callback, Hashtable param)
    {
        MessageHub.inst.GetPortByAction("WorldBoss:loadActivity").SendRequest(param, (bool ret, object data) =>
        {
            if (ret)
            {
                DecodeActivityTime(data);
            }
            if (callback != null)
            {
                callback(ret, data);
            }

        }, true);
    }
}
