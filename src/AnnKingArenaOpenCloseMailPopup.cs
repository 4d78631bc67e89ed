/*
 * Displays system mails for the anniversary tournament, the anniversary start and end, and a world
 * boss start; the mail type picks the header texture, the button label and the click handler.
 * OnShow keeps the mail as a SystemMessage and runs UpdateUI, which loads the header, sets the
 * body, sets the button label and state, rebinds the click, and flags the table for reposition.
 * Only the tournament-start and anniversary-start types gate the button by the tournament time
 * window. Every click handler closes this popup first, then either opens an anniversary dialog or
 * sends the player to the boss coordinates on the world map.
 */
using UnityEngine;
using System.Collections;
using UI;

public class AnnKingArenaOpenCloseMailPopup : BaseReportPopup
{
    private const string HEAD_PATH = "Texture/GUI_Textures/mail_report_winner";
    private const string BOSS_BANNER_PATH = "Texture/AllianceBoss/world_boss";

    #region Inspector Property
    public UITable contentTable;
    public UILabel actionBtnLabel;
    public UILabel messageLabel;
    public UIButton actionButton;

    #endregion

    #region Private Property
    /// <summary>
    /// Null when the shown mail is not a SystemMessage; only the world boss handler reads it.
    /// </summary>
    private SystemMessage systemMessage;
    #endregion

    #region Private Method
    private void UpdateUI()
    {
        LoadHeader();
        UpdateMessage();
        UpdateButtonDisplay();
        // RegistEventHandler clears onClick first, so showing the popup again does not stack
        // handlers.
        RegistEventHandler();
        RepositionContentTable();
    }

    private void LoadHeader()
    {
        string _headerPath = HEAD_PATH;
        // Only the world boss mail uses the boss banner; every other type gets the winner header.
        if (maildata.type == MailType.MAIL_TYPE_WORLD_BOSS_START)
        {
            _headerPath = BOSS_BANNER_PATH;
        }

        BuilderFactory.Instance.HandyBuild(headerTexture, _headerPath, null, true, true, string.Empty);
    }

    private void UpdateMessage()
    {
        messageLabel.text = maildata.GetBodyString();
    }

    private void UpdateButtonDisplay()
    {
        // For types not listed here, the label keeps its previous text. The end and boss cases
        // also leave the button's enabled state unchanged.
        switch (maildata.type)
        {
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_KINGS_START:
                actionBtnLabel.text = Utils.XLAT("event_1_year_celebration_1_year_tournament_name");
                UpdateButtonState();
                break;
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_START:
                actionBtnLabel.text = Utils.XLAT("id_view_details");
                UpdateButtonState();
                break;
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_END:
                actionBtnLabel.text = Utils.XLAT("event_1_year_tournament_hall_of_champions_name");
                break;
            case MailType.MAIL_TYPE_WORLD_BOSS_START:
                actionBtnLabel.text = Utils.XLAT("pve_monster_uppercase_attack");
                break;
        }
    }

    private void UpdateButtonState()
    {
        // The window is half open. With a show time of 1000 and an end time of 2000, the button is
        // enabled at 1000 and at 1999, and disabled at 2000.
        if (NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.TournamentShowTime
        && NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.EndTime)
        {
            actionButton.isEnabled = true;
        }
        else
        {
            actionButton.isEnabled = false;
        }
    }

    private void RepositionContentTable()
    {
        // Asks the UITable to lay out its children again on its next update, after the label texts
        // above have changed.
        contentTable.repositionNow = true;
    }

    #endregion

    #region UI Event Handler

    private void OnKingArenaBtnClicked()
    {
        CloseCurrentPopup();
        UIManager.inst.OpenDlg("Anniversary/AnniversaryMainDlg", new AnniversaryMainDlg.Parameter() { catalogType = AnniversaryCatalog.CatalogType.TOURNAMENT }, true, true, true);
    }

    private void OnFinalKingBtnClicked()
    {
        CloseCurrentPopup();
        UIManager.inst.OpenDlg("Anniversary/AnniversaryOverDlg", null, true, true, true);
    }

    private void OnGotoViewBoss()
    {
        CloseCurrentPopup();

        if (systemMessage != null && systemMessage.HtBody != null)
        {
            if (systemMessage.HtBody.ContainsKey("data") && systemMessage.HtBody["data"] != null)
            {
                // A value of -1 marks a missing coordinate. int.TryParse writes 0 when parsing
                // fails, so a value that is present but unparsable becomes 0. Only a missing key
                // keeps -1.
                int x = -1;
                int y = -1;

                System.Collections.Hashtable data = systemMessage.HtBody["data"] as System.Collections.Hashtable;
                if (data != null)
                {
                    if (data.ContainsKey("x") && data["x"] != null)
                    {
                        string xString = data["x"].ToString();
                        int.TryParse(xString, out x);
                    }
                    if (data != null)
                    {
                        if (data.ContainsKey("y") && data["y"] != null)
                        {
                            string yString = data["y"].ToString();
                            int.TryParse(yString, out y);
                        }
                    }
                    // Both coordinates must be set. For example, x=120 with y=-1 does nothing
                    // after the popup has closed.
                    if (x > -1 && y > -1)
                    {
                        if (MapUtils.CanGotoTarget(PlayerData.inst.userData.world_id))
                        {
                            // The target uses the player's own world id. It is stored as a pending
                            // request, and the world map is loaded only when the game is not
                            // already in PVP mode.
                            PVPMap.PendingGotoRequest = new Coordinate(PlayerData.inst.userData.world_id, x, y);
                            if(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
                            {
                                CitadelSystem.inst.OnLoadWorldMap();
                            }
                            UIManager.inst.CloseDlg(null);
                        }
                        else
                        {
                            // Shown for 4 seconds when MapUtils refuses travel in the player's
                            // world.
                            UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4f, true);
                        }
                    }
                }
            }
        }
    }

    private void OnCheckDetailBtnClicked()
    {
        CloseCurrentPopup();
        UIManager.inst.OpenDlg("Anniversary/AnniversaryMainDlg", new AnniversaryMainDlg.Parameter() { catalogType = AnniversaryCatalog.CatalogType.IAP_PACKAGE }, true, true, true);
    }

    private void CloseCurrentPopup()
    {
        // ID identifies this popup instance to the UI manager.
        UIManager.inst.ClosePopup(ID, null);
    }

    #region Event Handler

    private void RegistEventHandler()
    {
        actionButton.onClick.Clear();
        switch (maildata.type)
        {
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_KINGS_START:
                EventDelegate.Add(actionButton.onClick, OnKingArenaBtnClicked);
                break;
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_START:
                EventDelegate.Add(actionButton.onClick, OnCheckDetailBtnClicked);
                break;
            case MailType.MAIL_TYPE_SYSTEM_ANNIVERSARY_END:
                EventDelegate.Add(actionButton.onClick, OnFinalKingBtnClicked);
                break;
            case MailType.MAIL_TYPE_WORLD_BOSS_START:
                EventDelegate.Add(actionButton.onClick, OnGotoViewBoss);
                break;
            default:
                break;
        }
    }
    #endregion
    #endregion

    #region Override
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        BaseReportPopup.Parameter param = orgParam as BaseReportPopup.Parameter;
        if (param != null)
        {
            systemMessage = param.mail as SystemMessage;
        }
        UpdateUI();
    }

    /// <summary>
    /// This calls base.OnHide.
    /// </summary>
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Stops any pending Invoke calls on this component, so none of them run after the popup is
        // hidden.
        CancelInvoke();
    }
    #endregion
}
