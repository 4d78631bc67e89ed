/*
 * Renders one alliance log entry and handles taps on it. Init reads the AllianceFeedComponentData
 * handed in by the base class and builds a localization key from the log category and the entry
 * type. It turns each raw parameter into display text, replacing item, building, tech, boss and
 * portal level ids with localized names where the type calls for it, then fills the text, time,
 * icon and background colour. OnClick later uses logType and the same feed data to open a related
 * alliance dialog or move the world map to the entry's position. logType must be set before Init
 * runs, because both the key and the click routing depend on it.
 */
using System;
using System.Collections.Generic;

public class AllianceFeedComponent : ComponentRenderBase
{
    public UILabel time;
    public UISprite icon;
    public UILabel content;
    public UISprite backGroundParent;

    /// <summary>
    /// Set in Init from the base class data, and read again by the click handlers and
    /// UpdateAllianceTagFormat.
    /// </summary>
    private AllianceFeedComponentData feedData;
    /// <summary>
    /// Log category of this row; Init uses it as the CategoryMap key, and OnClick compares it
    /// against AllianceLogPanel.LOG_TYPE values.
    /// </summary>
    [UnityEngine.HideInInspector]
    public int logType;

    public override void Init()
    {
        base.Init();

        feedData = data as AllianceFeedComponentData;
        // Stays empty if the category is unknown; the error is logged and the row is still filled
        // using that empty key.
        string translateColumn = string.Empty;
        if (AllianceLogManager.Instance.CategoryMap.ContainsKey(logType))
        {
            // The key is the category prefix followed by the entry type, e.g. a prefix "P_" with
            // type "building_move" gives "P_building_move".
            translateColumn = AllianceLogManager.Instance.CategoryMap[logType] + feedData.type;
        }
        else
        {
            D.error(string.Format("CategoryMap in Alliance log doesn't include key : {0}", logType));
        }

        // Parameters are keyed by their index as a string ("0", "1", ...) so GetWithPara can
        // substitute them into the template.
        Dictionary<string, string> translateDic = new Dictionary<string, string>();
        if (feedData.data != null)
        {
            for (int i = 0; i < feedData.data.Count; i++)
            {
                // By default a parameter is shown as its own text; a null one becomes an empty
                // string.
                string transedContent = string.Empty;
                if (feedData.data[i] != null)
                {
                    transedContent = feedData.data[i].ToString();
                }
                else
                {
                    D.error(string.Format("Parameter {0} / {1} of {2} is null!", i, feedData.data.Count, translateColumn));
                }
                // For some types, one or two positions hold numeric config ids that are replaced
                // by a localization key. For example, with "building_move" and data[1] = "7", the
                // value is parsed to 7 and replaced by building 7's BuildName. On a failed lookup
                // the helper leaves an empty string.
                switch (feedData.type)
                {
                    case "shop_item_online":
                        if (i == 1)
                        {
                            GetItemKey(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        break;

                    case "building_destroyed":
                    case "building_completed":
                        if (i == 0)
                        {
                            GetAllianceBuildingKey(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        break;

                    case "destroy_building":
                    case "building_move":
                    case "building_settle":
                        if (i == 1)
                        {
                            GetAllianceBuildingKey(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        break;

                    case "building_attack":
                    case "building_destroy":
                        if (i == 2)
                        {
                            GetAllianceBuildingKey(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        break;

                    case "research_level_up":
                        if (i == 0)
                        {
                            GetAllianceTechKey(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        break;

                    case "research_choose":
                    case "research_speed_up":
                    case "research_mark":
                        if (i == 1)
                        {
                            GetAllianceTechKey(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        break;

                    // Boss entries carry two ids, a PortalMonsterLevelMap index and an
                    // AllianceBoss id. They sit at positions 0 and 1 here, and shift to 1 and 2
                    // for BOSS_start.
                    case "BOSS_failed":
                    case "BOSS_killed":
                        if (i == 0)
                        {
                            GetPortalMonsterLevel(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        if (i == 1)
                        {
                            GetAllianceBossKey(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        break;

                    case "BOSS_start":
                        if (i == 1)
                        {
                            GetPortalMonsterLevel(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        if (i == 2)
                        {
                            GetAllianceBossKey(int.Parse(feedData.data[i].ToString()), out transedContent);
                        }
                        break;
                }

                // Every parameter, whether a looked-up key or a plain value, goes through XLAT
                // before substitution.
                translateDic.Add(i.ToString(), Utils.XLAT(transedContent));
            }
        }
        string logContent = I2.Loc.ScriptLocalization.GetWithPara(translateColumn, translateDic, true);
        // The localized text is post-processed to drop "(--)" placeholders for attack entries.
        content.text = UpdateAllianceTagFormat(logContent);
        // time is a numeric string and is parsed to long before formatting.
        time.text = Utils.FormatTimeForMail(long.Parse(feedData.time));

        // Icon and background are both chosen by entry type; a missing key only logs an error and
        // leaves that widget as it was.
        if (AllianceLogManager.Instance.TypeSpriteMap.ContainsKey(feedData.type))
        {
            icon.spriteName = AllianceLogManager.Instance.TypeSpriteMap[feedData.type];
        }
        else
        {
            D.error(string.Format("TypeSpriteMap in Alliance log doesn't include key : {0}", feedData.type));
        }

        if (AllianceLogManager.Instance.TypeBGMap.ContainsKey(feedData.type))
        {
            backGroundParent.color = AllianceLogManager.Instance.TypeBGMap[feedData.type];
        }
        else
        {
            D.error(string.Format("TypeBGMap in Alliance log doesn't include key : {0}", feedData.type));
        }
    }

    /// <summary>
    /// Only the listed membership changes navigate; any other member entry ignores the tap.
    /// </summary>
    private void MemberLogEventDispatcher()
    {
        switch (feedData.type)
        {
            //go to member panel
            case "join_in":
            case "permited_in":
            case "invited_in":
            case "title_up":
            case "title_down":
            case "leader_change":
                GoToAllianceMember();
                break;
        }
    }

    /// <summary>
    /// Tech and store entries open their dialog first. After that, any entry carrying a position
    /// also moves the map, so an entry with both does both.
    /// </summary>
    private void EventLogEventDispatcher()
    {
        switch (feedData.type)
        {
            //go to tec panel
            case "research_level_up":
            case "research_speed_up":
            case "research_choose":
            case "research_mark":
                GoToAllianceTech();
                break;

            //go to booth panel
            case "shop_item_online":
                GoToAllianceStore();
                break;
        }

        if (feedData.pos != null)
        {
            // pos must contain "k", "x" and "y" entries whose text parses as integers.
            GoToTargetPlace(Int32.Parse(feedData.pos["k"].ToString()), Int32.Parse(feedData.pos["x"].ToString()), Int32.Parse(feedData.pos["y"].ToString()));
        }
    }

    /// <summary>
    /// Battle entries navigate only by position; without pos a tap does nothing.
    /// </summary>
    private void BattleLogEventDispatcher()
    {
        if (feedData.pos != null)
        {
            GoToTargetPlace(Int32.Parse(feedData.pos["k"].ToString()), Int32.Parse(feedData.pos["x"].ToString()), Int32.Parse(feedData.pos["y"].ToString()));
        }
    }

    /// <summary>
    /// Routes by logType; values other than MEMBER, EVENT and BATTLE do nothing.
    /// </summary>
    public void OnClick()
    {
        switch (logType)
        {
            case (int)AllianceLogPanel.LOG_TYPE.MEMBER:
                MemberLogEventDispatcher();
                break;

            case (int)AllianceLogPanel.LOG_TYPE.EVENT:
                EventLogEventDispatcher();
                break;

            case (int)AllianceLogPanel.LOG_TYPE.BATTLE:
                BattleLogEventDispatcher();
                break;
        }
    }

    /// <summary>
    /// All lookup helpers share one pattern. key starts empty so the out parameter is always
    /// assigned. It is then filled from config, or left empty with an error logged.
    /// </summary>
    private void GetItemKey(int internalId, out string key)
    {
        key = string.Empty;

        ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(internalId);
        if (itemStaticInfo != null)
        {
            key = itemStaticInfo.Loc_Name_Id;
        }
        else
        {
            D.error(string.Format("Can not get item static info with internal id: {0}", internalId));
        }
    }

    private void GetAllianceBuildingKey(int internalId, out string key)
    {
        key = string.Empty;

        AllianceBuildingStaticInfo allianceBuildingInfo = ConfigManager.inst.DB_AllianceBuildings.Get(internalId);
        if (allianceBuildingInfo != null)
        {
            key = allianceBuildingInfo.BuildName;
        }
        else
        {
            D.error(string.Format("Can not get alliance building info with internal id: {0}", internalId));
        }
    }

    private void GetAllianceTechKey(int internalId, out string key)
    {
        key = string.Empty;

        AllianceTechInfo allianceTechInfo = ConfigManager.inst.DB_AllianceTech.GetItem(internalId);
        if (allianceTechInfo != null)
        {
            key = allianceTechInfo.LocNameId;
        }
        else
        {
            D.error(string.Format("Can not get alliance tech info with internal id: {0}", internalId));
        }
    }

    private void GetAllianceBossKey(int internalId, out string key)
    {
        key = string.Empty;

        AllianceBossInfo allianceBossInfo = ConfigManager.inst.DB_AllianceBoss.Get(internalId);
        if (allianceBossInfo != null)
        {
            key = allianceBossInfo.name;
        }
        else
        {
            D.error(string.Format("Can not get alliance boss info with internal id: {0}", internalId));
        }
    }

    /// <summary>
    /// Unlike the other helpers, this one reads a map held by AllianceLogManager rather than a
    /// ConfigManager table.
    /// </summary>
    private void GetPortalMonsterLevel(int index, out string key)
    {
        key = string.Empty;

        if (AllianceLogManager.Instance.PortalMonsterLevelMap.ContainsKey(index))
        {
            key = AllianceLogManager.Instance.PortalMonsterLevelMap[index];
        }
        else
        {
            D.error(string.Format("PortalMonsterLevelMap doesn't have key: {0}", index));
        }
    }

    private void GoToAllianceMember()
    {
        UI.UIManager.inst.CloseTopPopup(null);
        UI.UIManager.inst.CloseDlg(null);

        // selectedIndex 1 chooses the page AllianceDlg opens on for the member entries routed
        // here.
        AllianceDlg.Parameter param = new AllianceDlg.Parameter();
        param.selectedIndex = 1;
        UI.UIManager.inst.OpenDlg("Alliance/AllianceDlg", param, true, true, true);
    }

    private void GoToAllianceTech()
    {
        UI.UIManager.inst.CloseTopPopup(null);
        UI.UIManager.inst.OpenDlg("Alliance/AllianceTechDlg", null, true, true, true);
    }

    private void GoToAllianceStore()
    {
        UI.UIManager.inst.CloseTopPopup(null);
        UI.UIManager.inst.OpenDlg("Alliance/AllianceStore", null, true, true, true);
    }

    /// <summary>
    /// A kingdom that MapUtils rejects only shows a 4-second toast. Otherwise the coordinate is
    /// stored as PVPMap's pending request before any mode switch. The world map is loaded only when
    /// the game is not already in PVP mode, and all popups and the dialog are closed so the map is
    /// visible.
    /// </summary>
    protected void GoToTargetPlace(int k, int x, int y)
    {
        if (!MapUtils.CanGotoTarget(k))
        {
            UI.UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4f, true);
            return;
        }
        PVPMap.PendingGotoRequest = new Coordinate(k, x, y);
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UI.UIManager.inst.CloseAllPopup(null);
        UI.UIManager.inst.CloseDlg(null);
    }

    /// <summary>
    /// Removes "(--)" from the localized text when a given parameter is "--": position 3 for the
    /// member_attacked types, position 1 for the member_attack types. For example, "Hit by X (--)"
    /// becomes "Hit by X ". Each replacement starts from the original content, and other types
    /// return it unchanged.
    /// </summary>
    private string UpdateAllianceTagFormat(string content)
    {
        string translateContent = content;
        if (feedData.data != null)
        {
            for (int i = 0; i < feedData.data.Count; i++)
            {
                string transedContent = string.Empty;
                if (feedData.data[i] != null)
                {
                    transedContent = feedData.data[i].ToString();
                }
                switch (feedData.type)
                {
                    case "member_attacked":
                    case "member_city_attacked":
                        if (i == 3 && transedContent == "--")
                        {
                            translateContent = content.Replace("(--)", string.Empty);
                        }
                        break;

                    case "member_attack":
                    case "member_attack_city":
                        if (i == 1 && transedContent == "--")
                        {
                            translateContent = content.Replace("(--)", string.Empty);
                        }
                        break;
                }
            }
        }

        return translateContent;
    }
}
