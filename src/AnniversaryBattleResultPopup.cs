/*
 * Fills a popup with the result of one tournament battle. OnShow copies the two battle roles, the
 * slot name and the victory flag from its parameter into fields, then calls UpdateUI. UpdateUI
 * fills the titles, the win/lose background (with a VFX and sound on a win), and each side's troop
 * figures and portrait. From the popup's buttons, the player can close it or switch to the
 * battle-report tab of the mail dialog.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
public class AnniversaryBattleResultPopup : UI.Popup
{
    const string VFX_PATH = "Prefab/Anniversary/";
    const string IMAGE_PATH ="Texture/DragonKnight/DungeonTexture/";
    const string BG_PATH = "Texture/GUI_Textures/";
    const string PVP_RESULT_WIN_IMAGE = "dragon_knight_pvp_result_win";
    const string PVP_RESULT_LOSE_IMAGE = "dragon_knight_pvp_result_lose";
    const string PVP_RESULT_WIN_VFX = "fx_AnniversaryKingWarPopup_win";
    const string ANN_WIN = "annv_winner";
    const string ANN_LOSE = "annv_lost";

    public class Parameter : UI.Popup.PopupParameter
    {
        public AnniversaryBattleRole selfBattleRole;
        public AnniversaryBattleRole otherBattleRole;
        public string slotName;
        public bool isVictory;
    }
    public UILabel title;
    public UILabel announcement;
    public UILabel casualty_description;
    public UILabel self_num;
    public UILabel self_power;
    public UILabel self_name;
    public UILabel self_killCount;
    public UILabel self_troopNum;
    public UILabel self_troopPower;
    public UITexture self_image;
    public UILabel self_killDes;
    public UILabel other_num;
    public UILabel other_power;
    public UILabel other_name;
    public UILabel other_killCount;
    public UILabel other_troopNum;
    public UILabel other_troopPower;
    public UITexture other_image;
    public UITexture winner;
    public UILabel battle_detail;
    public UILabel other_killDes;
    public UILabel subTitle;
    public GameObject vfxRoot;
    public UITexture resultPVP;
    /// <summary>
    /// These fields are set in OnShow, and every Update method reads them. If OnShow gets no valid
    /// Parameter, they keep their earlier values.
    /// </summary>
    AnniversaryBattleRole selfbattleRoleInfo;
    AnniversaryBattleRole otherbattleRoleInfo;
    bool isVictory;
    /// <summary>
    /// This stays empty unless a victory sets it, so SetVFX does nothing after a loss.
    /// </summary>
    string vfxName = string.Empty;
    string slotName;
    GameObject vfxObj; 
    /// <summary>
    /// Fills titles, then background, then the self side, then the other side. Titles and both
    /// sides read the role fields, so those must be set first.
    /// </summary>
    void UpdateUI()
    {
        UpdateTitles();
        UpdateBackgroud();
        UpdateSelfInfo();
        UpdateOtherInfo();
    }

    void UpdateBackgroud()
    {
        if (isVictory)
        { 
            // Only a win gets a VFX. The loss branch builds the lose images and plays the lose
            // sound without one.
            vfxName = PVP_RESULT_WIN_VFX;
            subTitle.text = Utils.XLAT("dragon_knight_pvp_success");
            // The banner texture comes from BG_PATH and the result image from IMAGE_PATH. The two
            // calls differ in their fifth argument.
            BuilderFactory.Instance.HandyBuild(winner, BG_PATH + ANN_WIN, null, true, true, string.Empty);
            BuilderFactory.Instance.HandyBuild(resultPVP, IMAGE_PATH + PVP_RESULT_WIN_IMAGE, null, true, false, string.Empty);
            SetVFX(vfxName);
            AudioManager.Instance.PlaySound("sfx_dragon_knight_pvp_win", false);
        }
        else
        {
           
            subTitle.text = Utils.XLAT("dragon_knight_pvp_fail");
            BuilderFactory.Instance.HandyBuild(winner, BG_PATH + ANN_LOSE, null, true, true, string.Empty);
            BuilderFactory.Instance.HandyBuild(resultPVP, IMAGE_PATH + PVP_RESULT_LOSE_IMAGE, null, true, false, string.Empty);
            AudioManager.Instance.PlaySound("sfx_dragon_knight_pvp_lose", false);
        }
    }

    /// <summary>
    /// Loads the prefab at VFX_PATH plus the name, instantiates it, and attaches it under vfxRoot
    /// at zero local position and unit scale. If the name is empty or the load returns null,
    /// nothing is created.
    /// </summary>
    void SetVFX(string vfxUsedName)
    {
        if (!string.IsNullOrEmpty(vfxUsedName))
        {
            vfxObj = AssetManager.Instance.HandyLoad(VFX_PATH + vfxUsedName, typeof(GameObject)) as GameObject;
            if (vfxObj != null)
            {
                // vfxObj first holds the loaded asset and is then overwritten with the instance,
                // so it ends up pointing at the scene copy.
                vfxObj = GameObject.Instantiate<GameObject>(vfxObj);
                vfxObj.transform.parent = vfxRoot.transform;
                vfxObj.transform.localPosition = Vector3.zero;
                vfxObj.transform.localScale = Vector3.one;
            }
        }
    }

    void UpdateTitles()
    {
        title.text = Utils.XLAT("event_1_year_tournament_results_name");
        if (isVictory)
        {
            var dict = new Dictionary<string, string>();
            // In the victory text, placeholder "1" is the localized opponent name and "2" is the
            // slot name. otherbattleRoleInfo must therefore be non-null on a win.
            dict.Add("1", I2.Loc.ScriptLocalization.Get(otherbattleRoleInfo.Name, true));
            dict.Add("2", slotName);
            string annouceText = "event_1_year_tournament_victory_announcement";

            announcement.text = I2.Loc.ScriptLocalization.GetWithPara(annouceText, dict, true);
        }
        else
        { 
            announcement.text = Utils.XLAT("event_1_year_tournament_defeat_announcement");
        }
        casualty_description.text = Utils.XLAT("event_1_year_tournament_casualty_description");
        battle_detail.text = Utils.XLAT("battle_report_button_uppercase_loaddamagedetails");
    }

    void UpdateSelfInfo()
    {
        // The Name property adds the kingdom suffix and alliance tag before the text is localized
        // again here.
        self_name.text = I2.Loc.ScriptLocalization.Get(selfbattleRoleInfo.Name, true);
        self_num.text = selfbattleRoleInfo.troopCount.ToString();
        self_power.text = selfbattleRoleInfo.troopPower.ToString();
        self_killCount.text = selfbattleRoleInfo.killTroopCount.ToString();
        self_troopNum.text = Utils.XLAT("id_total_troops");
        self_troopPower.text = Utils.XLAT("id_troop_power");
        self_killDes.text = Utils.XLAT("battle_report_troopoverview_kills");
        // The portrait id becomes an icon path. requestCustomIcon gets both that path and the
        // role's custom icon string.
        string customIconPath = DB.UserData.GetPortraitIconPath(selfbattleRoleInfo.portrait);
        CustomIconLoader.Instance.requestCustomIcon(self_image, customIconPath, selfbattleRoleInfo.icon, false);
    }

    void UpdateOtherInfo()
    {
        other_name.text = I2.Loc.ScriptLocalization.Get(otherbattleRoleInfo.Name, true);
        other_num.text = otherbattleRoleInfo.troopCount.ToString();
        other_power.text = otherbattleRoleInfo.troopPower.ToString();
        other_killCount.text = otherbattleRoleInfo.killTroopCount.ToString();
        other_troopNum.text = Utils.XLAT("id_total_troops");
        other_troopPower.text = Utils.XLAT("id_troop_power");
        other_killDes.text = Utils.XLAT("battle_report_troopoverview_kills");
        string customIconPath = DB.UserData.GetPortraitIconPath(otherbattleRoleInfo.portrait);
        CustomIconLoader.Instance.requestCustomIcon(other_image, customIconPath, otherbattleRoleInfo.icon, false);
    }
   
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            selfbattleRoleInfo = param.selfBattleRole;
            otherbattleRoleInfo = param.otherBattleRole;
            slotName = param.slotName;
            isVictory = param.isVictory;
        }
        // UpdateUI runs even when param is null, using whatever the fields already hold.
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnCloseBtnClicked()
    {
        UIManager.inst.CloseTopPopup(null);
    }

    public void OnBattleReportBtnClicked()
    {
        // The popup is closed by its own ID before the mail dialog opens on the BattleReport
        // category.
        UIManager.inst.ClosePopup(ID, null);
        var param = new MailMainDlg.Parameter();
        param.category = MailCategory.BattleReport;
        UIManager.inst.OpenDlg("Mail/MailMainDlg", param, true, true, true);
    }
}
