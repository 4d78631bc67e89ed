/*
 * Draws one leaderboard row from a RankData. SetData stores the row and the kingdom flags, and
 * UpdateUI fills every field. A click opens either the alliance detail dialog after a server
 * request or the player info popup. Ranks 1 to 3 show a crown texture, other ranks show the
 * number, and the background sprite is chosen from bgs by rank. The owning list calls Clear to
 * release the two textures before the row returns to a pool.
 */
using UnityEngine;
using UI;
using System.Collections;

public class LeaderDetailItem : MonoBehaviour
{
    public UITexture IconTexture;

    public UILabel Name;
    public UILabel Fighting;
    public UILabel rank;
    public UILabel Level;
    public UITexture texture;
    public UILabel kingdom;
    private long itemOrder;
    private long playerID;
    public AllianceSymbol symbol;
    public GameObject playerIcon;

    private const string ICON_FOLDER_PATH = "Texture/LeaderboardIcons/";
    private const string FIRST_CROWN_PATH = ICON_FOLDER_PATH + "icon_no1";
    private const string SECOND_CROWN_PATH = ICON_FOLDER_PATH + "icon_no2";
    private const string THIRD_CROWN_PATH = ICON_FOLDER_PATH + "icon_no3";

    /// <summary>
    /// Background sprites indexed 0 to 4: 0 to 2 for ranks 1 to 3, 3 for other odd ranks, and 4 for
    /// other even ranks. UpdateUI indexes the array whenever it is non-empty, so a non-empty array
    /// needs all five.
    /// </summary>
    public UISprite[] bgs;
    RankData _data;
    private bool _showKingdomName;
    /// <summary>
    /// True unless SetData is told to hide the kingdom. It controls the kingdom label and is passed
    /// on to the player info popup.
    /// </summary>
    private bool _showKingdom=true;

    public void Clear()
    {
        BuilderFactory.Instance.Release(IconTexture);
        BuilderFactory.Instance.Release(texture);
    }

    public void SetData(RankData data,bool showKingdomInName=false,bool hideKingdom=false)
    {
        _showKingdomName = showKingdomInName;
        _showKingdom = !hideKingdom;
        _data = data;
        UpdateUI();
    }

    void UpdateUI()
    {
        if (_data == null)
            return;

        // Cleared first because pooled rows are reused; only dragon and lord level rows write it
        // again.
        Level.text = string.Empty;

        string customIconUrl = string.Empty;
        // Alliance rows show the symbol in place of the portrait. Level rows only set Level and
        // leave both objects as they were. Any other row shows the portrait and hides the symbol.
        if (_data is AllianceRankData)
        {
            if (playerIcon != null)
            {
                NGUITools.SetActive(symbol.gameObject, true);
                NGUITools.SetActive(playerIcon, false);
            }
        }
        else if(_data is DragonLevelRankData)
        {
            DragonLevelRankData _d = (_data as DragonLevelRankData);
            Level.text = _d.DragonLevel.ToString();
        }
        else if(_data is LordLevelRankData)
        {
            LordLevelRankData _l = (_data as LordLevelRankData);
            Level.text = _l.LordLevel.ToString();
        }
        else if(symbol != null)
        {
            NGUITools.SetActive(symbol.gameObject, false);
            NGUITools.SetActive(playerIcon, true);
        }

        int id = 3;

        NGUITools.SetActive(rank.gameObject, false);
        NGUITools.SetActive(texture.gameObject, true);

        for (int i = 0; i < bgs.Length; i++)
        {
            NGUITools.SetActive(bgs[i].gameObject, false);
        }

        symbol.SetSymbols(_data.Symbol);
        if (_data.Rank == 1)
        {
            BuilderFactory.Instance.HandyBuild(texture, FIRST_CROWN_PATH, null, true, false, string.Empty);
            id = 0;
        }
        else if (_data.Rank == 2)
        {
            BuilderFactory.Instance.HandyBuild(texture, SECOND_CROWN_PATH, null, true, false, string.Empty);
            id = 1;
        }
        else if (_data.Rank == 3)
        {
            BuilderFactory.Instance.HandyBuild(texture, THIRD_CROWN_PATH, null, true, false, string.Empty);
            id = 2;
        }
        else
        {
            NGUITools.SetActive(texture.gameObject, false);
            NGUITools.SetActive(rank.gameObject, true);
            rank.text = _data.Rank.ToString();
            id = 3;

            // Example: rank 7 uses bgs[3] and rank 8 uses bgs[4], so backgrounds alternate for
            // rows past the top three.
            if (_data.Rank % 2 == 0)
            {
                id = 4;
            }
        }

        if (bgs.Length > 0)
        {
            NGUITools.SetActive(bgs[id].gameObject, true);
        }

        if (_data is PlayerRankData)
        {
            PlayerRankData data = _data as PlayerRankData;
            customIconUrl = data.CustomIconUrl;
        }
        // Only PlayerRankData rows supply a custom icon URL; other rows pass an empty string along
        // with their Image.
        CustomIconLoader.Instance.requestCustomIcon(IconTexture, _data.Image, customIconUrl, false);

        if(!_showKingdomName)
            Name.text = _data.Name;
        else
        { 
            Name.text = _data.FullName;
        }

        Fighting.text = Utils.FormatThousands(_data.Score.ToString());

        // The kingdom label is optional. Unity's object bool test skips it when it is unassigned.
        if(kingdom)
        {
            if (_showKingdom)
            {
                kingdom.text = _data.KingdomId.ToString();
            }
            else
            {
                kingdom.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Alliance rows first ask the server for alliance detail and open the join dialog only on
    /// success, reading the alliance from DB_Alliance. The dialog is view-only when the player
    /// already has an alliance (allianceId above 0). Other rows open the player info popup with
    /// this row and the kingdom flag.
    /// </summary>
    public void OnItemClicked()
    {
        if (_data is AllianceRankData)
        {
            AllianceRankData ard = _data as AllianceRankData;

            Hashtable _query = new Hashtable();
            _query["alliance_id"] = ard.AllianceId;
            MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest( _query, (bool ret, object data) =>
            {
                if (ret)
                {
                    AllianceJoinAndApplyDialog.Parameter param = new AllianceJoinAndApplyDialog.Parameter();

                    param.allianceData = DB.DBManager.inst.DB_Alliance.Get(ard.AllianceId);

                    if (PlayerData.inst.allianceId > 0)
                    {
                        param.justView = true;
                    }
                    else
                    {
                        param.justView = false;
                    }

                    UIManager.inst.OpenDlg("Alliance/AllianceJoinAndApplyDialog", param, true, true, true);
                }
            }, true);

        }
        else
        {
            LeaderBoardPlayerInfo.LeaderBoardPlayerInfoParameter param = new LeaderBoardPlayerInfo.LeaderBoardPlayerInfoParameter();
            param.playerID = playerID;
            param.data = _data;
            param.showKingdom = _showKingdom;
            UIManager.inst.OpenPopup("LeaderBoard/LeaderBoardPlayerInfo", param);
        }
    }
}
