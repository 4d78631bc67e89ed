using System.Collections;
using DB;

/// <summary>
/// The player who plays: the uid given by the login token, the player's own rows looked up in
/// the data store (user, city, alliance, dragon, dragon knight, hero), the settings of the
/// login reply's payload, and the managers that act for the player.
/// </summary>
public class PlayerData
{
    public enum NLPType
    {
        NORMAL = 0,
        TEST = 1,
    }

    public enum NLPEngine
    {
        GOOGLE = 0,
        BING = 1,
    }

    private static PlayerData _inst;

    public static PlayerData inst
    {
        get { return _inst; }
    }

    public HostPlayer hostPlayer = new HostPlayer();
    public ModeratorInfo moderatorInfo = new ModeratorInfo();
    public FriendStatuesManager onlineFriendsManager = new FriendStatuesManager();
    public AllianceWarManager allianceWarManager = new AllianceWarManager();
    public AllianceTechManager allianceTechManager = new AllianceTechManager();
    public QuestManager QuestManager = new QuestManager();
    public MailController mail = new MailController();
    public DragonController dragonController;

    /// <summary>
    /// The hero whose stats and equipment the hero dialogs show.
    /// </summary>
    public HeroData CurrentHero;

    public string Country;
    public int magicStoreUpdateTime;
    public bool ExchangeSwitch;
    public long ServerOpenTime;
    public bool BuildingGloryOpen;
    public long MonthCardValue;
    public NLPType NLPTypeValue = NLPType.NORMAL;
    public NLPEngine NLPEngineValue = NLPEngine.GOOGLE;

    public void Init()
    {
        _inst = this;
        DragonAPI dragonAPI = new DragonAPI();
        dragonAPI.Initialize();
        dragonController = new DragonController(dragonAPI);
        allianceWarManager.Init();
        GameEngine.Instance.OnGameModeReady += allianceTechManager.OnGameModeReady;
        GameEngine.Instance.OnGameModeReady += allianceWarManager.OnGameModeReady;
    }

    /// <summary>
    /// Takes the player's settings from the login reply's payload.
    /// </summary>
    public void InitData(Hashtable payload)
    {
        if (payload == null)
            return;
        DatabaseTools.UpdateData(payload, "magic_store_update_time", ref magicStoreUpdateTime);
        DatabaseTools.UpdateData(payload, "ios_exchange_switch", ref ExchangeSwitch);
        DatabaseTools.UpdateData(payload, "server_open_time", ref ServerOpenTime);
        DatabaseTools.UpdateData(payload, "building_glory_open", ref BuildingGloryOpen);
        DatabaseTools.UpdateData(payload, "month_card", ref MonthCardValue);
        DatabaseTools.UpdateData(payload, "nlp_type", ref NLPTypeValue);
        DatabaseTools.UpdateData(payload, "nlp_engine", ref NLPEngineValue);
        DatabaseTools.UpdateData(payload, "login_bonus", ref hostPlayer.LoginBonus);
        DatabaseTools.UpdateData(payload, "next_login_bonus", ref hostPlayer.NextLoginBonus);
        DatabaseTools.UpdateData(payload, "consecutive_login_days", ref hostPlayer.ConsecutiveLoginDays);
        if (payload.ContainsKey("friends_online"))
            onlineFriendsManager.Init(payload["friends_online"]);
    }

    public long uid
    {
        get { return hostPlayer.uid; }
    }

    public UserData userData
    {
        get { return DBManager.inst.DB_User.Get(uid); }
    }

    public long allianceId
    {
        get
        {
            UserData user = userData;
            return user != null ? user.allianceId : 0;
        }
    }

    public DB.CityData playerCityData
    {
        get { return DBManager.inst.DB_City.GetByUid(uid); }
    }

    public long cityId
    {
        get
        {
            DB.CityData city = playerCityData;
            return city != null ? city.cityId : 0;
        }
    }

    /// <summary>
    /// The player's city as the city view holds it.
    /// </summary>
    public CityManager CityData
    {
        get { return CityManager.inst; }
    }

    public DB.AllianceData allianceData
    {
        get
        {
            long id = allianceId;
            return id > 0 ? DBManager.inst.DB_Alliance.Get(id) : null;
        }
    }

    public DB.DragonData dragonData
    {
        get { return DBManager.inst.DB_Dragon.Get(uid); }
    }

    public DB.DragonKnightData dragonKnightData
    {
        get { return DBManager.inst.DB_DragonKnight.Get(uid); }
    }

    public DB.HeroData heroData
    {
        get { return DBManager.inst.DB_hero.Get(uid); }
    }

    public bool IsInPit
    {
        get
        {
            UserData user = userData;
            return user != null && user.IsPit;
        }
    }

    /// <summary>
    /// True for the alliance's officers (R4) and its leader (R5).
    /// </summary>
    public bool isAllianceR4Member
    {
        get { return allianceId > 0 && (Utils.IsR4Member() || Utils.IsR5Member()); }
    }
}
