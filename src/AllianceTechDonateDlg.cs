/*
 * Popup for donating toward one alliance tech and starting its research. OnShow takes researchId
 * from AllianceTechDonateParam and fills the static texts and benefit values. UpdateUI then
 * decides which tips, buttons and cooldown are visible, and RefreshCallBackUI fills the donate
 * items and the staged progress bar. The items call back into DonateHandler and OnRefreshHandler,
 * and a successful donate writes the response into the tech DB and tech manager before redrawing.
 * A per-second tick re-runs UpdateUI while shown, leaving the alliance closes the popup, and
 * OnHide removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;
using DB;
using System.Collections;

public class AllianceTechDonateDlg : Popup {
    /// <summary>
    /// Carries the tech id the popup shows; OnShow does nothing when it receives any other
    /// parameter type.
    /// </summary>
    public class AllianceTechDonateParam:Popup.PopupParameter
    {
        public int researchId;

    }
    public UILabel allianceTechName;
    public UILabel allianceDesc;
    public UITexture icon;
    public UILabel allainceLev;
    public UILabel currentValue;
    public UILabel nextValue;
    public UILabel exp;
    public UILabel title;

    #region // 进度条相关
    public UIProgressBar progressbar;
    #endregion
    // 统一文本
    public UILabel normalTip;
    // 研究中
    public UILabel researchTip;
    // 研究按钮
    public UIButton researchButton;
    // 冷却倒计时
    public UILabel remainTime;
    public GameObject remainTimeContent;
    // 捐赠item容器(框体打开时，判断三个条目都捐赠满后再打开)
    public GameObject donateContainer;
    // 标记显示
    public GameObject mark;
    // 3个捐赠条目
    public AllianceTechDonateItem[] donateItems;

    /// <summary>
    /// Tech shown by the popup, set from the parameter in OnShow and used by every lookup and
    /// request.
    /// </summary>
    int researchId;

    /// <summary>
    /// One sprite per donation stage; GetDonateProgressIndex can return up to index 4, so up to
    /// five entries are read.
    /// </summary>
    public UISprite[] progressBars;

    public UILabel rewardPlus;

    /// <summary>
    /// True between OnShow and OnHide; UpdateUI does nothing while it is false, so a tick arriving
    /// after hiding changes no labels.
    /// </summary>
    bool _isShow;
    private static Dictionary<string, int> atx;
    private Dictionary<int, Color> progressColors = new Dictionary<int, Color>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        // Set before the rest of OnShow so that UpdateUI, called below, is not skipped.
        _isShow = true;
        base.OnShow(orgParam);
        AllianceTechDonateParam param = orgParam as AllianceTechDonateParam;
        if (param != null)
        {
            Init();
            researchId = param.researchId;
            // All stage sprites are hidden first; ResetProgressBarColorAndValue later re-activates
            // those up to the current stage.
            for (int i = 0; i < progressBars.Length; i++)
            {
                UISprite progressBar = progressBars[i];
                NGUITools.SetActive(progressBar.gameObject, false);
            }
            // 必须前后都隐藏
            RefreshNormalUI();
            // UpdateUI sets visibility from the donation state, then RefreshCallBackUI fills the
            // items and progress bar, and only after that are the tick and leave handlers added.
            UpdateUI();
            RefreshCallBackUI();
            AddEventHandler();
        }
    }


    private void Init()
    {
    }

    private void ResetProgressBarColorAndValue()
    {
        float currentProgressValue = 0;
        // The current stage's sprite becomes the bar's foreground, and the bar shows that stage's
        // fraction, or 1 once the total donation is reached.
        int progressBarIndex = GetDonateProgressIndex(out currentProgressValue);
        UISprite currentProgressBar = progressBars[progressBarIndex];
        progressbar.value = 1;
        progressbar.foregroundWidget = currentProgressBar;
        if (CurrentDonateIsFull())
            progressbar.value = 1;
        else
            progressbar.value = currentProgressValue;
        SetPreProgressBar(progressBarIndex);
    }

    /// <summary>
    /// 设置之前的进度条全部满血
    /// </summary>
    /// <param name="index"></param>
    private void SetPreProgressBar(int index)
    {
        // Activates every stage sprite from 0 through index and sets each one's width to 1516;
        // index must lie within progressBars.
        for (int i = 0; i <= index; ++i)
        {
            UISprite progressBar = progressBars[i];
            progressBar.width = 1516;
            NGUITools.SetActive(progressBar.gameObject, true);
        }
    }

    /// <summary>
    /// 获得当前进度条的下标和进度
    /// </summary>
    /// <param name="currentProgressValue"></param>
    /// <returns></returns>
    private int GetDonateProgressIndex(out float currentProgressValue)
    {
        // Finds the first threshold of Exp1 to Exp5 above the donation and returns that stage, its
        // fraction and a done/needed label. Example: Exp1 100, Exp2 300 and donation 150 give
        // index 1, value (150-100)/(300-100) = 0.25 and label 50/200. With no DB record the
        // donation counts as 0, and a donation of at least Exp5 leaves index 0, value 0 and an
        // empty label.
        DB.AllianceTechData techDB = DBManager.inst.DB_AllianceTech.Get(researchId);
        AllianceTechInfo info = ConfigManager.inst.DB_AllianceTech.GetItem(researchId);
        int index = 0;
        int donation = techDB == null ? 0 : techDB.donation;
        currentProgressValue = 0;
        string expInfo = string.Empty;
        if (info.Exp1 > donation)
        {
            index = 0;
            currentProgressValue = (float)donation / info.Exp1;
            expInfo = donation.ToString() + "/" + info.Exp1.ToString();
        }
        else if (info.Exp2 > donation)
        {
            index = 1;
            currentProgressValue = (float)(donation - info.Exp1) / (info.Exp2 - info.Exp1);
            expInfo = (donation - info.Exp1).ToString() + "/" + (info.Exp2 - info.Exp1).ToString();
        }
        else if (info.Exp3 > donation)
        {
            index = 2;
            currentProgressValue = (float)(donation - info.Exp2) / (info.Exp3 - info.Exp2);
            expInfo = (donation - info.Exp2).ToString() + "/" + (info.Exp3 - info.Exp2).ToString();
        }
        else if (info.Exp4 > donation)
        {
            index = 3;
            currentProgressValue = (float)(donation - info.Exp3) / (info.Exp4 - info.Exp3);
            expInfo = (donation - info.Exp3).ToString() + "/" + (info.Exp4 - info.Exp3).ToString();
        }
        else if (info.Exp5 > donation)
        {
            index = 4;
            currentProgressValue = (float)(donation - info.Exp4) / (info.Exp5 - info.Exp4);
            expInfo = (donation - info.Exp4).ToString() + "/" + (info.Exp5 - info.Exp4).ToString();
        }
        exp.text = expInfo;
        return index;
    }

    /// <summary>
    /// Per-second tick; the time argument is ignored because UpdateUI reads the server time itself.
    /// </summary>
    void UpdateUIBySecond(int time)
    {
        UpdateUI();
    }



    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }
    private void RefreshNormalUI()
    {
        title.text = ScriptLocalization.Get("alliance_knowledge_donations_title", true);
        // This text is kept when the alliance_donate_mark_boost config is missing; otherwise the
        // config value is read as a fraction, e.g. 0.5 gives +50%.
        rewardPlus.text = "+50%";
        GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("alliance_donate_mark_boost");
        if (gameConfigInfo != null)
        {
            rewardPlus.text = "+" + (gameConfigInfo.Value * 100) + "%";
        }
        DB.AllianceTechData techDB = DBManager.inst.DB_AllianceTech.Get(researchId);
        AllianceTechInfo info = ConfigManager.inst.DB_AllianceTech.GetItem(researchId);       
        allianceTechName.text = info.LocName;
        allianceDesc.text = info.LocDescription;
        BuilderFactory.Instance.HandyBuild(icon, info.ImagePath, null, true);
        allainceLev.text = info.Level.ToString();
        string benfits = Utils.GetBenefitsOneDesc(info.Benefits);

        currentValue.text = benfits;
        // For this research type the current and next values show the level in a color tag instead
        // of benefit text.
        if (info.ResearchType == "alliance_temple_level_1")
        {
            currentValue.text = "[99ff00]" + info.Level;
        }

        AllianceTechInfo nextInfo = ConfigManager.inst.DB_AllianceTech.GetNextAllianceTechInfo(researchId);
        if (nextInfo == null)
        {
            NGUITools.SetActive(nextValue.gameObject, nextInfo == null);
        }
        else
        {
            nextValue.text = Utils.GetBenefitsOneDesc(nextInfo.Benefits);
            if (info.ResearchType == "alliance_temple_level_1")
            {
                nextValue.text = "[99ff00]" + nextInfo.Level;
            }
        }


    }

    void UpdateUI()
    {
        // Skipped while hidden or when the player has no alliance data.
        if (!_isShow)
            return;
        if (PlayerData.inst.allianceData == null)
            return;
        normalHide();
        // Cooldown left is the manager's cooldown end minus server time, and the text is only
        // written while that is positive, e.g. an end of 5060 and a time of 5000 give 60 seconds.
        int codeDownTime = PlayerData.inst.allianceTechManager.codeDownTime - NetServerTime.inst.ServerTimestamp;
        if (codeDownTime > 0)
        {
            remainTime.text = Utils.FormatTime(codeDownTime, false, false);
        }
        // The cooldown text uses one colour while donating is allowed and red while it is not.
        remainTime.color = PlayerData.inst.allianceTechManager.canDonate ? new Color(0.7176471f, 0.38431373f, 0f) : new Color(1, 0, 0);
      
    }
    void RefreshCallBackUI()
    {
        // Without donate data for this tech, one item is built from the tier config for the first
        // slot and every other slot gets null. Otherwise each returned entry fills the item with
        // the same index, and entries beyond donateItems are ignored.
        AllianceTechDonateData donateData = PlayerData.inst.allianceTechManager.GetDonateData(researchId);
        if (donateData == null)
        {
            AllianceTechDonateData.AllianceTechDonateStruct donateStruct = CreateDonateItem();
            for (int i = 0; i < donateItems.Length; ++i)
            {
                AllianceTechDonateData.AllianceTechDonateStruct itemStruct = null;
                if (i == 0)
                {
                    itemStruct = donateStruct;
                }
                donateItems[i].SetData(itemStruct);
                donateItems[i].OnDonateDelegater = DonateHandler;
                donateItems[i].OnRefreshHandler = OnRefreshHandler;
            }
        }
        else
        {
            for (int i = 0; i < donateData.datas.Count; ++i)
            {
                var donateStruct = donateData.datas[i];
                if (donateItems.Length > i)
                {
                    donateItems[i].SetData(donateStruct);
                    donateItems[i].OnDonateDelegater = DonateHandler;
                    donateItems[i].OnRefreshHandler = OnRefreshHandler;
                }
            }
        }
        // Runs last so the progress bar reflects the state loaded above.
        ResetProgressBarColorAndValue();
    }

    AllianceTechDonateData.AllianceTechDonateStruct CreateDonateItem()
    {
        AllianceTechDonateData donateData = new AllianceTechDonateData();
        AllianceTechInfo techInfo = ConfigManager.inst.DB_AllianceTech.GetItem(researchId);
        AllianceTechTier techTier = ConfigManager.inst.DB_AllianceTech.GetAllianceTechTier(techInfo.TierId);
        int curDonateFlag = 0;

        AllianceTechDonateData.AllianceTechDonateStruct donateStruct = new AllianceTechDonateData.AllianceTechDonateStruct();
        // Rewards come from the tech's tier, and the donation amount is the tier's value for the
        // tech's initial resource type; an unrecognised type leaves count at its default.
        donateStruct.rewardFund = techTier.Reward_Fund_Value;
        donateStruct.rewardHonor = techTier.Reward_Honor_Value;
        donateStruct.rewardXp = techTier.Reward_EXP_Value;
        donateStruct.rewardDonation = techTier.Reward_Donation_Value;
        donateStruct.type = techInfo.InitResources;
        switch (donateStruct.type)
        {
            case "food":
                donateStruct.count = techTier.Donate_Food_Value;
                break;
            case "wood":
                donateStruct.count = techTier.Donate_Wood_Value;
                break;
            case "ore":
                donateStruct.count = techTier.Donate_Ore_Value;
                break;
            case "silver":
                donateStruct.count = techTier.Donate_Silver_Value;
                break;
            case "gold":
                donateStruct.count = techTier.Donate_Gold_Value;
                break;
        }

        return donateStruct;
    }

    
    void Clear()
    {
        BuilderFactory.Instance.Release(icon);
    }
    void AddEventHandler()
    {
        // Paired with RemoveEventHandler in OnHide; each show adds these handlers once.
        Oscillator.Instance.secondEvent += UpdateUIBySecond;
        AllianceManager.Instance.onLeave += OnLeavelHandler; 
    }
    void OnAllianceDataChange(long allianceId)
    {
        // Only changes to the player's own alliance redraw the popup.
        if (allianceId == PlayerData.inst.allianceId)
        {
            UpdateUI();
            RefreshCallBackUI();
        }
    }
    void OnLeavelHandler()
    {
        OnCloseHandler();
    }
    void RemoveEventHandler()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateUIBySecond;
        }
        AllianceManager.Instance.onLeave -= OnLeavelHandler;
    }

    /// <summary>
    /// 捐赠回调
    /// </summary>
    /// <param name="index">捐赠条目</param>
    /// <param name="gold">是否使用黄金进行捐赠</param>
    void DonateHandler(int index, int gold)
    {
        // Players below the configured minimum city level get error 1300090 and no request is
        // sent; with no config row this check is skipped.
        GameConfigInfo donateInfo = ConfigManager.inst.DB_GameConfig.GetData("alliance_donate_min_level");
        if (donateInfo != null && PlayerData.inst.playerCityData.level < donateInfo.ValueInt)
        {
            Utils.ShowException(1300090);
            return;
        }
        // While donating is not allowed the click sends nothing.
        if (PlayerData.inst.allianceTechManager.canDonate)
        {
            Hashtable donateHashTable = new Hashtable();
            donateHashTable.Add("uid", PlayerData.inst.uid);
            donateHashTable.Add("research_id", researchId);
            donateHashTable.Add("index", index);
            // Gold is only sent when positive, and then as a string.
            if (gold > 0)
            {
                donateHashTable.Add("gold", gold.ToString());
            }
            RequestManager.inst.SendRequest("AllianceTech:donate", donateHashTable, DonateCallBack, true);
        }
    }

    void OnRefreshHandler()
    {
        UpdateUI();
        RefreshCallBackUI();
    }
    void DonateCallBack(bool success, object result)
    {
        if (success)
        {
            // The response goes to the tech DB, stamped with the current server time, and then to
            // the tech manager before the redraws, because both redraws read from them.
            DB.DBManager.inst.DB_AllianceTech.UpdateDatas(result, NetServerTime.inst.ServerTimestamp);
            PlayerData.inst.allianceTechManager.Update(result);
            UpdateUI();
            RefreshCallBackUI();
        }
    }


    /// <summary>
    /// 研发
    /// </summary>
    public void Research()
    {
        // Research is refused with a toast, and the popup closed, when any research is already
        // running or the donation total is not reached; otherwise the request is sent and the
        // popup closes on success.
        if (DBManager.inst.DB_AllianceTech.researchingId > 0)
        {
            OnCloseHandler();
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_alliance_tech_already_researching", true), null, 4);
            return;
        }
        if (!CurrentDonateIsFull())
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_alliance_tech_already_researching", true), null, 4);
            OnCloseHandler();
            return;
        }
        Hashtable hashTable = new Hashtable();
        hashTable.Add("uid", PlayerData.inst.uid);
        hashTable.Add("research_id", researchId);
        RequestManager.inst.SendRequest("AllianceTech:research", hashTable, OnResearchCallBack, true);
    }

    void OnResearchCallBack(bool success, object result)
    {
        if (success)
        {
            OnCloseHandler();
        }
    }

    private void normalHide()
    {
        // The mark icon shows when this tech is the alliance's marked tech.
        NGUITools.SetActive(mark.gameObject, PlayerData.inst.allianceData.techMark == researchId);
        int codeDownTime = PlayerData.inst.allianceTechManager.codeDownTime - NetServerTime.inst.ServerTimestamp;
        // Any positive researching id means the alliance is researching, which hides the research
        // button for R4 members once donations are full.
        bool isResearch = DBManager.inst.DB_AllianceTech.researchingId > 0;
        /// 研究时间
        NGUITools.SetActive(remainTimeContent, (codeDownTime > 0));
        /// 当前的捐赠index满了就隐藏捐赠内容
        NGUITools.SetActive(donateContainer, !CurrentDonateIsFull());
        /// 正在研究
        NGUITools.SetActive(researchTip.gameObject, isResearch && IsR4Member());
        /// 如果当前的捐赠index满了的话
        if (CurrentDonateIsFull())
        {
            /// 如果不是R4的话显示 等待联盟领导开启研究
            NGUITools.SetActive(normalTip.gameObject, !IsR4Member());
            /// 如果是R4的话显示开始研究的按钮
            NGUITools.SetActive(researchButton.gameObject, IsR4Member() && !isResearch);
            /// 隐藏倒计时
            NGUITools.SetActive(remainTimeContent, false);
            // 进度条置满
            progressbar.value = 1f;
        }
        else
        {
            // Before the total is reached no research button or tip is shown, overriding the
            // researchTip state set above.
            NGUITools.SetActive(researchButton.gameObject, false);
            NGUITools.SetActive(normalTip.gameObject, false);
            NGUITools.SetActive(researchTip.gameObject, false);
        }
    }

    bool CurrentDonateIsFull()
    {
        // A missing DB record counts as not full; otherwise full means the donation has reached
        // the config TotalExp.
        DB.AllianceTechData data = DB.DBManager.inst.DB_AllianceTech.Get(researchId);
        if(data == null) return false;
        AllianceTechInfo info = ConfigManager.inst.DB_AllianceTech.GetItem(researchId);
        return data.donation >= info.TotalExp;
    }
    bool IsR4Member()
    {
        // Players without a member record are treated as TITLE_VASSAL, and the check passes only
        // for titles at or above TITLE_DUKE.
        int title = AllianceMemberData.TITLE_VASSAL;
        AllianceMemberData member = PlayerData.inst.allianceData.members.Get(PlayerData.inst.userData.uid);
        if (member != null)
        {
            title = member.title;
        }
        return title >= AllianceMemberData.TITLE_DUKE;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Cleared first so ticks arriving while hiding skip UpdateUI; then the icon texture is
        // released and the handlers removed.
        _isShow = false;
        base.OnHide(orgParam);
        Clear();
        RemoveEventHandler();
    }
}
