/*
 * Shows one leaderboard category on the entrance screen: its localized title and the current top
 * entry's name and kingdom, with either an alliance symbol or a player portrait. InitItem fixes
 * the category and builds the shared lookup tables on first use. SetInfo then picks this
 * category's top entry out of the summary reply and draws it through RankData.Parse. A click opens
 * the kingdom or world detail dialog with the action and parameters for the category; a separate
 * reply path parses rank lists into a detail dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

public class RankEntranceItem : MonoBehaviour
{

    private const string ICON_FOLDER_PATH = "Texture/LeaderboardIcons/";
    public const int CATEGORY_ALLIANCE_POWER = 0;
    public const int CATEGORY_ALLIANCE_TROOPS_KILLED = 1;
    public const int CATEGORY_PLAYER_POWER = 2;
    public const int CATEGORY_DRAGON_LEVEL = 3;
    public const int CATEGORY_LORD_LEVEL = 4;
    public const int CATEGORY_PLAYER_TROOPS_KILLED = 5;
	public const int CATEGORY_STRONGHOLD = 6;
    public const int CATEGORY_MAX = 7;

    private const string USER = "user";
    private const string ALLIANCE = "alliance";

    public GameObject player;
    public UITexture playerIcon;
    public AllianceSymbol allianceIcon;
    public UILabel titleText;
    public UILabel nameText;
	public UILabel kingdomText;

    private RankBoardDlg.LeaderBoardType _LeaderBoardType; 
    private int optItemID;
    private Hashtable rankFirstInformation;
    private string title;

    /// <summary>
    /// Static tables keyed by category id and shared by every item: one holds the localization key
    /// for the title, the other the server category name.
    /// </summary>
    private static Dictionary<int, string> labelKeys;
    private static Dictionary<int, string> categoryMap;

    /// <summary>
    /// Set by the first InitItem of any instance, so the tables are built once for all items.
    /// </summary>
    private static bool isInit = false;

    /// <summary>
    /// Ids 0 and 1 rank alliances; the others rank players.
    /// </summary>
    public bool isAllianceItem { get { return optItemID == CATEGORY_ALLIANCE_POWER || optItemID == CATEGORY_ALLIANCE_TROOPS_KILLED; } }

    public void Clear()
    {
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Rebuilds both tables from scratch on each call and covers ids 0 to 6. Two pairs share a
    /// server name: "power" for alliance and player power, and "troops_killed" for both kill
    /// boards.
    /// </summary>
    public void shareDataInit()
    {
        labelKeys = new Dictionary<int, string>();
        labelKeys.Add(CATEGORY_ALLIANCE_POWER, "leaderboards_uppercase_alliance_power");
        labelKeys.Add(CATEGORY_ALLIANCE_TROOPS_KILLED, "leaderboards_uppercase_alliance_kills");
        labelKeys.Add(CATEGORY_PLAYER_POWER, "leaderboards_uppercase_individual_power");
        labelKeys.Add(CATEGORY_DRAGON_LEVEL, "leaderboards_uppercase_dragon_level");
        labelKeys.Add(CATEGORY_LORD_LEVEL, "leaderboards_uppercase_lord_level");
        labelKeys.Add(CATEGORY_PLAYER_TROOPS_KILLED, "leaderboards_uppercase_individual_kills");
        labelKeys.Add(CATEGORY_STRONGHOLD, "leaderboards_uppercase_stronghold");

        categoryMap = new Dictionary<int, string>();
        categoryMap.Add(CATEGORY_ALLIANCE_POWER, "power");
        categoryMap.Add(CATEGORY_ALLIANCE_TROOPS_KILLED, "troops_killed");
        categoryMap.Add(CATEGORY_PLAYER_POWER, "power");
        categoryMap.Add(CATEGORY_DRAGON_LEVEL, "dragon");
        categoryMap.Add(CATEGORY_LORD_LEVEL, "lord_level");
        categoryMap.Add(CATEGORY_PLAYER_TROOPS_KILLED, "troops_killed");
        categoryMap.Add(CATEGORY_STRONGHOLD, "stronghold_level");
    }

    public void InitItem(int id)
    {
        if (!isInit)
        {
            shareDataInit();
            isInit = true;
        }

        optItemID = id;     
        // An id outside 0 to 6 makes this lookup throw KeyNotFoundException.
        titleText.text = ScriptLocalization.Get(labelKeys[optItemID], true);

        // Exactly one of the alliance symbol and the player portrait is active, matching the
        // category.
        if (isAllianceItem)
        {
            player.SetActive(false);
            allianceIcon.gameObject.SetActive(true);
        }
        else
        {
            allianceIcon.gameObject.SetActive(false);
            player.SetActive(true);
        }
    }

    public void SetInfo(Hashtable data, RankBoardDlg.LeaderBoardType leaderBoardType)
    {
        _LeaderBoardType = leaderBoardType;
        Hashtable source = null;
        if (data != null)
        {
            // The reply has separate alliance and user tables keyed by server category: id 3 reads
            // data["user"]["dragon"], and id 1 reads data["alliance"]["troops_killed"].
            source = isAllianceItem ? data[ALLIANCE] as Hashtable : data[USER] as Hashtable;
        }
        
        // A null reply or a missing table leaves no entry, and the init methods below then return
        // without touching the labels.
        rankFirstInformation = source != null ? source[categoryMap[optItemID]] as Hashtable : null;
        
        if (isAllianceItem)
        {
            initAllianceItem();
        }
        else
        {
            initPlayerItem();
        }


    }

    public void OnOptionItemClicked()
    {
        OpenRankDetailDlg();
    }

    private void initAllianceItem()
    {
        if (rankFirstInformation == null)
        {
            return;
        }

        // The cast gives null unless Parse built alliance data, and then nothing is drawn. Name
        // includes the tag prefix.
        var rankData = RankData.Parse(rankFirstInformation) as AllianceRankData;

        if (rankData != null)
        {
            allianceIcon.SetSymbols(rankData.Symbol);
            nameText.text = rankData.Name;
            // kingdomText may be unassigned, in which case Unity's bool conversion skips it. A row
            // without world_id shows "K0".
            if (kingdomText)
            {
                kingdomText.text = "K" + rankData.KingdomId.ToString();
            }
        }
    }

    private void initPlayerItem()
    {
        if (rankFirstInformation == null)
        {
            return;
        }

        var rankData = RankData.Parse(rankFirstInformation) as PlayerRankData;
        if (rankData != null)
        {
            // Image is the portrait icon path for the portrait number; the custom icon URL stays
            // null when the row had no icon.
            CustomIconLoader.Instance.requestCustomIcon(playerIcon, rankData.Image, rankData.CustomIconUrl);
            nameText.text = rankData.Name;
			if (kingdomText)
			{
				kingdomText.text = "K" + rankData.KingdomId.ToString();
			}
        }
    }

    /// <summary>
    /// For example, id 0 on the world board sends "Alliance:loadAllianceLeaderboardForGlobal" with
    /// the player's alliance id and category "power" to "LeaderBoard/WorldLeaderBoardDetailDlg".
    /// Player categories use "Player:loadUserLeaderboard" without alliance_id. The opened dialog
    /// makes the request itself.
    /// </summary>
    private void OpenRankDetailDlg()
    {
        var method = "Player:loadUserLeaderboard";
        var param = new System.Collections.Hashtable();
        var category = string.Empty;

        if (optItemID == CATEGORY_ALLIANCE_POWER || optItemID == CATEGORY_ALLIANCE_TROOPS_KILLED)
        {
            method = "Alliance:loadAllianceLeaderboard";
            param.Add("alliance_id", PlayerData.inst.allianceId);
        }
        else
        {
            method = "Player:loadUserLeaderboard";
        }

        category = categoryMap[optItemID];
        param.Add("category", category);

        LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer orgParam = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
        orgParam.method = method;
        if (_LeaderBoardType == RankBoardDlg.LeaderBoardType.World)
        {
            orgParam.method = orgParam.method + "ForGlobal";

        }
        orgParam.param = param;
        orgParam.optItemID = optItemID;
        orgParam.title = titleText.text;
        var dlgPath = _LeaderBoardType == RankBoardDlg.LeaderBoardType.Kingdom ? "LeaderBoard/LeaderBoardDetailDlg" : "LeaderBoard/WorldLeaderBoardDetailDlg";
        UIManager.inst.OpenDlg(dlgPath, orgParam, true, true, true);
    }

    /// <summary>
    /// Opens the kingdom detail dialog with parsed rows, and only on success; the board type is not
    /// consulted here.
    /// </summary>
    private void ResultHandler(bool success, object result)
    {
        if (success)
        {
            LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer orgParam = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
            orgParam.optItemID = optItemID;
            orgParam.datas = ParseData(result as Hashtable);
            orgParam.current = GetCurrentRankData(result as Hashtable, orgParam.datas);
            orgParam.title = titleText.text;
            UIManager.inst.OpenDlg("LeaderBoard/LeaderBoardDetailDlg", orgParam, true, true, true);
        }
    }

    /// <summary>
    /// allRankData is not read; the own row comes from the reply's "mine" table, or is null without
    /// it.
    /// </summary>
    private RankData GetCurrentRankData(Hashtable sources, List<RankData> allRankData)
    {
        if (sources.ContainsKey("mine"))
        {
            return CreateRankData(sources["mine"] as Hashtable);
        }

        return null;
    }

    /// <summary>
    /// Without a "ranks" key the list is empty.
    /// </summary>
    private List<RankData> ParseData(Hashtable sources)
    {
        List<RankData> datas = new List<RankData>();
        if (sources.ContainsKey("ranks"))
        {
            var ranks = sources["ranks"] as ArrayList;
            for(int i =0; i < ranks.Count; i++)
            {
                var rankData = CreateRankData(ranks[i] as Hashtable);
                datas.Add(rankData);
            }
        }
        return datas;
    }

    /// <summary>
    /// Unlike RankData.Parse, this always requires name and, for player rows, portrait. It reads no
    /// alliance name, kingdom id, or dragon or lord level. A missing required key throws when
    /// ToString or Parse runs on it.
    /// </summary>
    private RankData CreateRankData(Hashtable source)
    {
        RankData retValue = null;
        if (source.ContainsKey("alliance_id"))
        {
            retValue = new AllianceRankData()
            {                
                AllianceId = int.Parse(source["alliance_id"].ToString()),
                Lang = source["lang"].ToString(),                
                Member = int.Parse(source["member"].ToString())
            };
        }
        else
        {
            retValue = new PlayerRankData()
            {                
                Portrait = int.Parse(source["portrait"].ToString())                
            };
        }

        retValue.Name = source["name"].ToString();
        retValue.Score = long.Parse(source["score"].ToString());
        retValue.Rank = int.Parse(source["rank"].ToString());
        if (source.ContainsKey("uid"))
        {
            retValue.UID = source["uid"].ToString();
        }

        if (source.ContainsKey("tag"))
        {
            retValue.Tag = source["tag"].ToString();
            retValue.Symbol = int.Parse(source["symbol_code"].ToString());
        }

        return retValue;
    }
}
