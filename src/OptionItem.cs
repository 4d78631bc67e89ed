/*
 * Shows one leaderboard category as an icon and a localized title, and when clicked opens the
 * leaderboard detail dialog with the server action and parameters for that category. SetInfo fixes
 * the category id that both the display and the request use. A second path turns a server reply
 * into rank entries: the reply's ranks list and its mine entry become RankData objects built by
 * CreateRankData, and a detail dialog opens with them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

public class OptionItem : MonoBehaviour
{
    public UITexture optIconTexture;
    public UILabel optText;

    private const string ICON_FOLDER_PATH = "Texture/LeaderboardIcons/";
    /// <summary>
    /// The ids are not in listing order. The two alliance categories sit at 0 and 1, below
    /// CATEGORY_PLAYER_POWER, and SendRequest relies on that to choose the alliance action.
    /// </summary>
    public const int CATEGORY_ALLIANCE_POWER = 0;
    public const int CATEGORY_ALLIANCE_TROOPS_KILLED = 1;
    public const int CATEGORY_PLAYER_POWER = 2;
    public const int CATEGORY_PLAYER_TROOPS_KILLED = 5;
    public const int CATEGORY_DRAGON_LEVEL = 3;
    public const int CATEGORY_STRONGHOLD = 6;
    public const int CATEGORY_LORD_LEVEL = 4;

    public const int CATEGORY_MAX = 7;


    private int optItemID;
    private RankBoardDlg.LeaderBoardType _LeadBoardType;
    private string title;

    /// <summary>
    /// Pairs with SetInfo: the texture built there is released here.
    /// </summary>
    public void Clear()
    {
        BuilderFactory.Instance.Release(optIconTexture);
        NGUITools.SetActive(gameObject, false);
    }

    public void SetInfo(int id, RankBoardDlg.LeaderBoardType leadboardType = RankBoardDlg.LeaderBoardType.Kingdom)
    {
        _LeadBoardType = leadboardType;
        optItemID = id;

        // Each known id loads its icon from ICON_FOLDER_PATH and its localized uppercase title; an
        // unknown id leaves both the icon and the text unchanged.
        switch (optItemID)
        {
            case CATEGORY_ALLIANCE_POWER:
                BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_alliance_power");
                optText.text = ScriptLocalization.Get("leaderboards_uppercase_alliance_power", true);
                break;
            case CATEGORY_ALLIANCE_TROOPS_KILLED:
                BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_alliance_troops_killed");
                optText.text = ScriptLocalization.Get("leaderboards_uppercase_alliance_kills", true);
                break;

            case CATEGORY_PLAYER_POWER:
                BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_individual_power");
                optText.text = ScriptLocalization.Get("leaderboards_uppercase_individual_power", true);
                break;
            case CATEGORY_PLAYER_TROOPS_KILLED:
                BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_individual_troops_killed");
                optText.text = ScriptLocalization.Get("leaderboards_uppercase_individual_kills", true);
                break;
            case CATEGORY_STRONGHOLD:
                BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_stronghold_level");
                optText.text = ScriptLocalization.Get("leaderboards_uppercase_stronghold", true);
                break;

            case CATEGORY_DRAGON_LEVEL:
                BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_individual_dragon_Lv");
                optText.text = ScriptLocalization.Get("leaderboards_uppercase_dragon_level", true);
                break;
            case CATEGORY_LORD_LEVEL:
                BuilderFactory.Instance.HandyBuild(optIconTexture, ICON_FOLDER_PATH + "icon_individual_lord_lv");
                optText.text = ScriptLocalization.Get("leaderboards_uppercase_lord_level", true);
                break;
            default:
                break;
        }
    }

    public void OnOptionItemClicked()
    {
        SendRequest();
    }

    /// <summary>
    /// Builds the request but does not send it: the action name and parameters go into the detail
    /// dialog's parameter for that dialog to use.
    /// </summary>
    private void SendRequest()
    {
        var method = "Player:loadUserLeaderboard";
        var param = new System.Collections.Hashtable();
        var category = string.Empty;

        // Ids 0 and 1 switch to the alliance action and add the player's alliance id. For example,
        // id 1 gives "Alliance:loadAllianceLeaderboard" with category "troops_killed", while id 3
        // keeps the player action with "dragon".
        if (optItemID < CATEGORY_PLAYER_POWER)
        {
            method = "Alliance:loadAllianceLeaderboard";
            param.Add("alliance_id", PlayerData.inst.allianceId);
        }

        switch (optItemID)
        {
            case CATEGORY_ALLIANCE_POWER:
                category = "power";
                break;
            case CATEGORY_ALLIANCE_TROOPS_KILLED:
                category = "troops_killed";
                break;
            case CATEGORY_PLAYER_POWER:
                category = "power";
                break;
            case CATEGORY_PLAYER_TROOPS_KILLED:
                category = "troops_killed";
                break;
            case CATEGORY_DRAGON_LEVEL:
                category = "dragon";
                break;
            case CATEGORY_STRONGHOLD:
                category = "stronghold_level";
                break;
            case CATEGORY_LORD_LEVEL:
                category = "lord_level";
                break;
        }

        // An id with no matching case sends an empty category string.
        param.Add("category", category);
   
        LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer orgParam = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
        orgParam.method = method;
        orgParam.param = param;
        orgParam.optItemID = optItemID;
        // The dialog's title is the label text that SetInfo set.
        orgParam.title = optText.text;
        UIManager.inst.OpenDlg("LeaderBoard/LeaderBoardDetailDlg",orgParam, true, true, true);
    }

    /// <summary>
    /// Opens the detail dialog with already parsed rows only when the reply succeeded; on failure
    /// nothing opens.
    /// </summary>
    private void ResultHandler(bool success, object result)
    {
        if (success)
        {
            LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer orgParam = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
            orgParam.optItemID = optItemID;
            orgParam.datas = ParseData(result as Hashtable);
            orgParam.current = GetCurrentRankData(result as Hashtable, orgParam.datas);
            orgParam.title = optText.text;
            UIManager.inst.OpenDlg("LeaderBoard/LeaderBoardDetailDlg", orgParam, true, true, true);
        }
    }

    /// <summary>
    /// allRankData is not read; the player's own row comes only from the reply's "mine" table, or
    /// is null when that key is absent.
    /// </summary>
    private RankData GetCurrentRankData(Hashtable sources, List<RankData> allRankData)
    {
        if (sources.ContainsKey("mine"))
        {
            var rankData = CreateRankData(sources["mine"] as Hashtable);            
            return rankData;
        }

        return null;
    }

    /// <summary>
    /// A missing "ranks" key yields an empty list; each element is expected to be a Hashtable.
    /// </summary>
    private List<RankData> ParseData(Hashtable sources)
    {
        List<RankData> datas = new List<RankData>();
        if (sources.ContainsKey("ranks"))
        {
            var data = sources["ranks"] as ArrayList;
            for (int i = 0; i < data.Count; i++)
            {
                var rankData = CreateRankData(data[i] as Hashtable);
                datas.Add(rankData);
            }
        }
        return datas;
    }

    /// <summary>
    /// If alliance_id is present the row is alliance data, which also needs lang and member;
    /// otherwise it is a player row, which needs portrait. Both kinds require name, score and rank,
    /// and a present tag requires symbol_code, because ToString or Parse throws on a missing key.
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
