/*
 * Holds, in one shared instance created on first read of Instance, the lookup tables the alliance
 * log screen uses and the last list of log entries fetched from the server. InitCommonData fills
 * four tables: row background colours and sprite names keyed by log type string, key prefixes
 * keyed by category index, and subtitle keys for five portal monster levels. ClearCommonData
 * empties them again, and the two calls must alternate because the tables are filled with
 * Dictionary.Add. RequestAllianceCategoryLog sends a category request, stores a successful reply's
 * payload through Decode, then hands the raw reply to the caller, who reads the stored list
 * through DataList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceLogManager
{
    /// <summary>
    /// Null until Instance is first read; the public constructor can still make separate instances
    /// that do not share this state.
    /// </summary>
    private static AllianceLogManager _instance;

    public static AllianceLogManager Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = new AllianceLogManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Values placed in categoryMap for indices 0, 1 and 2.
    /// </summary>
    private const string ALLIANCE_LOG_MEMBER = "alliance_log_member_";
    private const string ALLIANCE_LOG_EVENT = "alliance_log_event_";
    private const string ALLIANCE_LOG_BATTLE = "alliance_log_battle_";

    /// <summary>
    /// Number of entries InitPortalMonsterLevel creates, keyed 0 to 4.
    /// </summary>
    private const int PORTAL_MONSTER_LEVEL_COUNT = 5;

    /// <summary>
    /// Last payload Decode accepted: null before the first successful request, and also null after
    /// a reply whose payload is not an ArrayList.
    /// </summary>
    private ArrayList _dataList;

    /// <summary>
    /// Maps a category index to the type string sent to the server; the same 0/1/2 indices key
    /// categoryMap.
    /// </summary>
    private Dictionary<int, string> allianceLogCatetory = new Dictionary<int, string>
    {
        { 0, "member" },
        { 1, "event" },
        { 2, "battle" }
    };

    /// <summary>
    /// Filled by InitCommonData and emptied by ClearCommonData; the properties below return these
    /// same dictionary objects.
    /// </summary>
    private Dictionary<string, Color> typeBGMap = new Dictionary<string, Color>();
    private Dictionary<string, string> typeSpriteMap = new Dictionary<string, string>();
    private Dictionary<int, string> categoryMap = new Dictionary<int, string>();

    private Dictionary<int, string> portalMonsterLevelMap = new Dictionary<int, string>();

    public AllianceLogManager()
    {

    }

    public event Action OnDataReceived;

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so a second call without ClearCommonData in between
    /// fails at once on the first table, the portal monster levels.
    /// </summary>
    public void InitCommonData()
    {
        InitPortalMonsterLevel();
        InitLogBGColor();
        InitLogLogo();
        InitCatetoryMap();
    }

    public Dictionary<string, Color> TypeBGMap
    {
        get { return typeBGMap; }
    }

    public Dictionary<string, string> TypeSpriteMap
    {
        get { return typeSpriteMap; }
    }

    public Dictionary<int, string> CategoryMap
    {
        get { return categoryMap; }
    }

    public Dictionary<int, string> PortalMonsterLevelMap
    {
        get { return portalMonsterLevelMap; }
    }

    public ArrayList DataList
    {
        get { return _dataList; }
    }

    /// <summary>
    /// A null payload leaves the previous list in place. Otherwise the old list is emptied before
    /// the reference is replaced, so anything still holding the old ArrayList sees it empty. A
    /// payload of any other type leaves _dataList null.
    /// </summary>
    private void Decode(object orgData)
    {
        if(null == orgData)
        {
            return;
        }
        if(null != _dataList)
        {
            _dataList.Clear();
            _dataList = null;
        }
        _dataList = orgData as ArrayList;
    }

    /// <summary>
    /// Index 0, 1 or 2 picks the category; for any other index the request is still sent, with
    /// neither uid nor type. On success Decode runs before the callback, so a callback reading
    /// DataList sees the new entries. The callback gets the result and raw data whether or not the
    /// request succeeded, and blockScreen is passed straight to SendRequest.
    /// </summary>
    public void RequestAllianceCategoryLog(Action<bool, object> callback, int index, bool blockScreen = true)
    {
        Hashtable postData = new Hashtable();
        if (allianceLogCatetory.ContainsKey(index))
        {
            postData.Add("uid", PlayerData.inst.uid);
            postData.Add("type", allianceLogCatetory[index]);
        }
        MessageHub.inst.GetPortByAction("Alliance:loadAllianceDynamicByCategory").SendRequest(postData,
        (bool result, object data) =>
        {
            if (result)
            {
                Decode(data);
            }
            if (null != callback)
            {
                callback(result, data);
            }
        }, blockScreen);
    }

    /// <summary>
    /// Keys run 0 to 4 while the number inside each string runs 1 to 5: key 0 maps to
    /// alliance_portal_monster_level_1_subtitle and key 4 to
    /// alliance_portal_monster_level_5_subtitle.
    /// </summary>
    private void InitPortalMonsterLevel()
    {
        string prefix = "alliance_portal_monster_level_";
        string suffix = "_subtitle";
        for (int i = 0; i < PORTAL_MONSTER_LEVEL_COUNT; i++)
        {
            string orgValue = prefix + (i + 1) + suffix;
            portalMonsterLevelMap.Add(i, orgValue);
        }
    }

    /// <summary>
    /// Each integer is turned into a colour by Utils.GetColorFromHex, and only three distinct
    /// values appear. This table and typeSpriteMap use the same 32 type strings, so a new log type
    /// needs an entry in both.
    /// </summary>
    private void InitLogBGColor()
    {
        //member
        typeBGMap.Add("join_in", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("permited_in", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("invited_in", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("leave", Utils.GetColorFromHex(8553090));
        typeBGMap.Add("kicked_out", Utils.GetColorFromHex(8553090));
        typeBGMap.Add("title_up", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("title_down", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("leader_change", Utils.GetColorFromHex(6912863));

        //alliance event
        typeBGMap.Add("building_completed", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("level_up", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("destroy_building", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("building_move", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("building_settle", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("research_level_up", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("research_choose", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("research_speed_up", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("research_mark", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("shop_item_online", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("fallen_knight_start", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("BOSS_start", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("BOSS_killed", Utils.GetColorFromHex(6912863));
        typeBGMap.Add("BOSS_failed", Utils.GetColorFromHex(8553090));

        //war
        typeBGMap.Add("member_attacked", Utils.GetColorFromHex(8939371));

        typeBGMap.Add("member_attack", Utils.GetColorFromHex(8553090));
        typeBGMap.Add("building_destroyed", Utils.GetColorFromHex(8939371));

        typeBGMap.Add("member_city_attacked", Utils.GetColorFromHex(8939371));
        typeBGMap.Add("member_attack_city", Utils.GetColorFromHex(8553090));
        typeBGMap.Add("building_attack", Utils.GetColorFromHex(8553090));
        typeBGMap.Add("building_destroy", Utils.GetColorFromHex(8553090));

        typeBGMap.Add("wonder_avalon_occupying", Utils.GetColorFromHex(8553090));
        typeBGMap.Add("wonder_tower_occupying", Utils.GetColorFromHex(8553090));
        typeBGMap.Add("wonder_avalon_occupied", Utils.GetColorFromHex(8553090));
    }

    /// <summary>
    /// Several types share one sprite name; for example every war type maps to icon_alliance_war
    /// and all four research types to icon_tech.
    /// </summary>
    private void InitLogLogo()
    {
        //member
        typeSpriteMap.Add("join_in", "icon_alliance_join");
        typeSpriteMap.Add("permited_in", "icon_alliance_join");
        typeSpriteMap.Add("invited_in", "icon_alliance_join");
        typeSpriteMap.Add("leave", "icon_alliance_kick_out");
        typeSpriteMap.Add("kicked_out", "icon_alliance_kick_out");
        typeSpriteMap.Add("title_up", "icon_alliance");
        typeSpriteMap.Add("title_down", "icon_alliance");
        typeSpriteMap.Add("leader_change", "icon_alliance");

        //alliance event
        typeSpriteMap.Add("building_completed", "icon_alliance_fortress");
        typeSpriteMap.Add("level_up", "icon_alliance_fortress");
        typeSpriteMap.Add("destroy_building", "icon_alliance_fortress");
        typeSpriteMap.Add("building_move", "icon_alliance_fortress");
        typeSpriteMap.Add("building_settle", "icon_alliance_fortress");
        typeSpriteMap.Add("research_level_up", "icon_tech");
        typeSpriteMap.Add("research_choose", "icon_tech");
        typeSpriteMap.Add("research_speed_up", "icon_tech");
        typeSpriteMap.Add("research_mark", "icon_tech");
        typeSpriteMap.Add("shop_item_online", "icon_alliance_store");
        typeSpriteMap.Add("fallen_knight_start", "icon_intergral_fallen_knight");
        typeSpriteMap.Add("BOSS_start", "icon_alliance_boss");
        typeSpriteMap.Add("BOSS_failed", "icon_alliance_boss");
        typeSpriteMap.Add("BOSS_killed", "icon_alliance_boss");

        //war
        typeSpriteMap.Add("building_destroyed", "icon_alliance_war");
        typeSpriteMap.Add("member_attacked", "icon_alliance_war");
        typeSpriteMap.Add("member_attack", "icon_alliance_war");
        typeSpriteMap.Add("member_city_attacked", "icon_alliance_war");
        typeSpriteMap.Add("member_attack_city", "icon_alliance_war");
        typeSpriteMap.Add("building_attack", "icon_alliance_war");
        typeSpriteMap.Add("building_destroy", "icon_alliance_war");
        typeSpriteMap.Add("wonder_avalon_occupying", "icon_alliance_war");
        typeSpriteMap.Add("wonder_tower_occupying", "icon_alliance_war");
        typeSpriteMap.Add("wonder_avalon_occupied", "icon_alliance_war");
    }

    /// <summary>
    /// Keys 0, 1 and 2 match allianceLogCatetory, so one index gives both the server type string
    /// and the key prefix.
    /// </summary>
    private void InitCatetoryMap()
    {
        categoryMap.Add(0, ALLIANCE_LOG_MEMBER);
        categoryMap.Add(1, ALLIANCE_LOG_EVENT);
        categoryMap.Add(2, ALLIANCE_LOG_BATTLE);
    }

    /// <summary>
    /// The dictionaries are emptied, not replaced, so references obtained earlier through the
    /// properties stay valid but become empty. _dataList is left as it is.
    /// </summary>
    public void ClearCommonData()
    {
        if(null != typeBGMap)
        {
            typeBGMap.Clear();
        }
        if(null != typeSpriteMap)
        {
            typeSpriteMap.Clear();
        }
        if(null != categoryMap)
        {
            categoryMap.Clear();
        }
        if(null != portalMonsterLevelMap)
        {
            portalMonsterLevelMap.Clear();
        }
    }
}
