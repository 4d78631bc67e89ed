/*
 * Shows a popup for one ranked player. OnOpen takes the RankData from its parameter and fills the
 * name, alliance, power, portrait and alliance symbol, and the buttons then act on that same row.
 * The block toggle checks the local blocked-contacts list on each click and changes its label only
 * after ContactManager reports success. Lookup and email open another dialog and then close this
 * popup.
 */
using UnityEngine;
using UI;
using I2.Loc;
using System.Collections.Generic;
using DB;

public class LeaderBoardPlayerInfo : Popup
{
    public class LeaderBoardPlayerInfoParameter : Popup.PopupParameter
    {
        public long playerID;
        public RankData data;
        public bool showKingdom;
    }
    public UILabel title;
	public UITexture crown;
	public UITexture playerIcon;
	public UITexture allianceIcon;
	public UILabel allianceName;
	public UILabel playerName;
	public UILabel playerPower;
    public UIButton blockBtn;
    public UIButton lookupBtn;
    public UIButton emailBtn;
    public UILabel blockLabel;
    public AllianceSymbol symbol;

    private long id;
    private bool _showKingdom;
    private RankData _data;

    private const string CROWN_PATH = "Texture/LeaderboardIcons/icon_crown";
	private const string PLAYER_ICON_PATH = "TextureAtlas/Portrait_icons/icon_";
	private const string ALLIANCE_ICON_PATH = "Texture/Alliance/Shields/b_";

    private void Clear()
    {
    }
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        Clear();
        base.OnOpen(orgParam);
        LeaderBoardPlayerInfoParameter param = orgParam as LeaderBoardPlayerInfoParameter;
        id = param.playerID;
        _data = param.data;
        _showKingdom = param.showKingdom;

        // A null AllianceName shows as empty text.
        if (_data.AllianceName != null)
        {
            allianceName.text = _data.AllianceName;
        }
        else
        {
            allianceName.text= string.Empty;
        }
        // showKingdom selects FullName instead of Name.
        if (!_showKingdom)
        {
            playerName.text = _data.Name;
        }
        else
        {
            playerName.text = _data.FullName;
        }
        // Score is shown for most rows. PlayerRankData rows show Power instead and may also carry
        // a custom icon URL.
        long power = _data.Score;
        // UID must be a numeric string; a missing or non-numeric UID makes long.Parse throw here.
        long uid=long.Parse(_data.UID);
        string customIconUrl = string.Empty;
        if (_data is PlayerRankData)
        {
            PlayerRankData data = _data as PlayerRankData;
            customIconUrl = data.CustomIconUrl;
            power = data.Power;
        }
        playerPower.text = power.ToString();
        CustomIconLoader.Instance.requestCustomIcon(playerIcon, _data.Image, customIconUrl, false);
        if (!DBManager.inst.DB_Contacts.blocking.Contains(uid))
        {
            blockLabel.text = ScriptLocalization.Get("lord_details_uppercase_block_button", true);
        }
        else
        {
            blockLabel.text = ScriptLocalization.Get("lord_details_uppercase_unblock_button", true);

        }

        // The label is still set above, but the block button itself stays hidden for every row.
        NGUITools.SetActive(blockBtn.gameObject,false);

        NGUITools.SetActive(symbol.gameObject, false);

        // The alliance symbol appears only for rows that carry a tag.
        if (!string.IsNullOrEmpty(_data.Tag))
        {
            NGUITools.SetActive(symbol.gameObject, true);
            symbol.SetSymbols(_data.Symbol);
        }
    }

    /// <summary>
    /// Chooses block or unblock from the current blocked list, so each click toggles the state. The
    /// label changes in the callback, and only on success.
    /// </summary>
    public void OnBlockBtnClicked()
    {
        long uid=long.Parse(_data.UID);
        if(!DBManager.inst.DB_Contacts.blocking.Contains(uid))
        {
            ContactManager.BlockUser(uid, BlockCallBack);
        }
        else
        {
            ContactManager.UnblockUser(uid, UnBlockCallBack);
        }
    }

    private void BlockCallBack(bool success, object result)
    {
        if (success)
        {
            blockLabel.text=ScriptLocalization.Get("lord_details_uppercase_unblock_button", true);
        }
    }

    private void UnBlockCallBack(bool success, object result)
    {
        if(success)
        {
            blockLabel.text = ScriptLocalization.Get("lord_details_uppercase_block_button", true);
        }
    }

    public void OnLookUpBtnClicked()
    {
        long uid=long.Parse(_data.UID);
        // Opens the profile for this uid, then closes this popup.
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter() { uid = uid }, true, true, true);
        OnCloseBtnClicked();
    }

    public void OnEmailBtnClicked()
    {
        List<string> recipents = new List<string>();
        // The mail recipient is the row's OrginName, not the name shown in the popup.
        recipents.Add(_data.OrginName);
        UIManager.inst.OpenDlg("Mail/MailComposeDlg", new MailComposeDlg.Parameter() { recipents = recipents }, true, true, true);
        OnCloseBtnClicked();
    }

    public void OnCloseBtnClicked()
    {
        Clear();
        UIManager.inst.ClosePopup(ID);
    }
}
