/*
 * Shows one in-progress research: name, description, "level/total", current and next bonus, and a
 * countdown with a progress bar. Every Oscillator second tick refreshes the countdown, the bar and
 * the gold speed-up cost, and closes the popup once the job is finished. Button handlers and the
 * tick subscription are added on each show through Init and UpdateResearchInfo, and Clean removes
 * them on hide. Speed-up goes through a gold confirmation popup to a "City:speedUpByGold" request,
 * and cancelling goes through a yes/no box to "Research:cancelResearch".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

public class ResearchingStatePopup : Popup
{
    public class Parameter : PopupParameter
    {
        public TechLevel techLevel;
    }
    protected TechLevel techLevel;
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public UILabel levelLabel;
    public UITexture researchIcon;
    //Bonus 
    public UILabel totalLabel;
    public UILabel nextLabel;
    public UIButton infoBtn;

    public UIButton speedupBtn;
    public UIButton cancelResearchBtn;
    public UILabel researchLeftTime;
    public UILabel speedupGoldCostLabel;
    public UISlider progressSlider;

    /// <summary>
    /// Fetched again on every show from the tech level's jobId; the per-second handler reads it.
    /// </summary>
    private JobHandle currentJobHandle;
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The parameter must be this popup's Parameter; any other type makes the cast null.
        techLevel = (orgParam as Parameter).techLevel;
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Clean();
    }
    protected virtual void UpdateUI()
    {
        Init();
        UpdateResearchInfo();
        UpdateBonus();
    }

    protected virtual void Clean()
    {
        // Checks availability first so hiding during shutdown does not create the ticker again.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondHandler;
        }
        this.cancelResearchBtn.onClick.Clear();
        this.speedupBtn.onClick.Clear();
        this.infoBtn.onClick.Clear();
    }

    protected virtual void Init()
    {
        var jobId = ResearchManager.inst.GetJobId(techLevel);
        this.currentJobHandle = JobManager.Instance.GetJob(jobId);

        Oscillator.Instance.secondEvent += OnSecondHandler;
        // Called once right away so the labels are filled before the first tick arrives.
        OnSecondHandler(0);
        cancelResearchBtn.onClick.Add(new EventDelegate(OnCancelResearchBtnClick));
        speedupBtn.onClick.Add(new EventDelegate(OnGoldSpeedupBtnClick));
    }

    void OnSecondHandler(int timeStamp)
    {
        // Fraction done: 30 seconds left of 120 gives 0.75.
        this.progressSlider.value = 1 - (float)this.currentJobHandle.LeftTime() / (float)this.currentJobHandle.Duration();
        this.researchLeftTime.text = Utils.FormatTime(this.currentJobHandle.LeftTime());
        int time = currentJobHandle.LeftTime();
        Hashtable timeObject = new Hashtable();
        timeObject.Add("time", time);
        // The cost is recomputed from the remaining seconds on every tick, so the label falls as
        // time passes.
        int goldCost = ItemBag.CalculateCost(timeObject);
    
        this.speedupGoldCostLabel.text = goldCost.ToString();
        if (currentJobHandle.IsFinished())
        {
            UIManager.inst.ClosePopup(ID);
        }
    }


    protected virtual void UpdateResearchInfo()
    {
        descriptionLabel.text = techLevel.Desc;
        titleLabel.text = techLevel.Name;
        // Added on every show and cleared again in Clean.
        infoBtn.onClick.Add(new EventDelegate(OnInfoBtnClick));
    }
    protected virtual void UpdateBonus()
    {
        if(totalLabel != null)
        {
            // totalLabel and nextLabel are optional and skipped when unassigned; levelLabel below
            // is not. CurrentBonus gives the previous level's modifier and NextRank this level's
            // own.
            totalLabel.text = FormattedModifier(techLevel.Effects[0].Property.Format, ResearchManager.inst.CurrentBonus(techLevel));
        
        }
        if(nextLabel != null)
        {
            nextLabel.text = FormattedModifier(techLevel.Effects[0].Property.Format, ResearchManager.inst.NextRank(techLevel));
        }
        // Shows this level over the tech's total level count, such as "3/10".
        levelLabel.text = techLevel.Level + "/" + ResearchManager.inst.GetTechSteps(techLevel.Tech);
        BuilderFactory.Instance.HandyBuild(researchIcon, techLevel.Tech.IconPath, null);
    }

    protected string FormattedModifier(PropertyDefinition.FormatType format, float Modifier)
    {
        if (format == PropertyDefinition.FormatType.Percent)
        {
            // Percent with one decimal, in the current culture's format, so 0.15 shows as about
            // 15.0%.
            return string.Format("{0:P1}", Modifier);
        }
        else if (format == PropertyDefinition.FormatType.Seconds)
        {
            return string.Format("{0}s", Modifier);
        }
        else if (format == PropertyDefinition.FormatType.Boolean)
        {
            return string.Format("{0}", (Modifier > 0));
        }
        // Any other format is rounded to a whole number: 2.6 shows as "3".
        return string.Format("{0:0}", Modifier);

    }

    void OnInfoBtnClick()
    {
        ResearchDetailInfoPopup.UIParam param = new ResearchDetailInfoPopup.UIParam();
        param.techLevel = techLevel;
        UIManager.inst.OpenPopup("ResearchDetailInfoPopup", param);
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }


    private void OnGoldSpeedupBtnClick()
    {
        var jobId = ResearchManager.inst.GetJobId(techLevel);
        GoldConsumePopup.Parameter goldparam = new GoldConsumePopup.Parameter();

        Hashtable timeObject = new Hashtable();

        JobHandle job = JobManager.Instance.GetJob(jobId);
        int time = job.LeftTime();
        int finalTime = time;
        timeObject.Add("time", finalTime);
        
        // The cost shown in the confirmation uses the time left at the moment of the click.
        int goldNum = ItemBag.CalculateCost(timeObject);

        goldparam.confirmButtonClickEvent = ConFirmCallBack;
        goldparam.lefttime = time;
        goldparam.goldNum = goldNum;
        // No free time is taken off, so the full remaining time is charged.
        goldparam.freetime = 0;
        Dictionary<string, string> goldPara = new Dictionary<string, string>();
        goldPara.Add("num", goldNum.ToString());
        goldparam.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", goldPara, true);
        UIManager.inst.OpenPopup("GoldConsumePopup", goldparam);
    }

    void ConFirmCallBack()
    {
        if (Oscillator.IsAvailable)
        {
            // Stops the ticks before sending, so the popup does not update or close on its own
            // while the request is pending.
            Oscillator.Instance.secondEvent -= OnSecondHandler;
        }
        var jobId = ResearchManager.inst.GetJobId(techLevel);
        JobHandle job = JobManager.Instance.GetJob(jobId);
        Hashtable timeObject = new Hashtable();

        int time = job.LeftTime();
        int free_time = 0;
        time -= free_time;
        // The cost is worked out again at confirm time, because time has passed since the
        // confirmation opened; if nothing is left, no request is sent.
        if (time > 0)
        {
            timeObject.Add("time", time);
            int goldCost = ItemBag.CalculateCost(timeObject);
            Hashtable postData = new Hashtable();
            postData.Add("job_id", jobId);
            postData.Add("gold", goldCost);
            // The popup closes only on success; on failure it stays open.
            RequestManager.inst.SendRequest("City:speedUpByGold", postData, (bool success, object argh) =>
            {
                if (success)
                {
                    UIManager.inst.ClosePopup(ID);
                }
            });
        }
    }

    void OnCancelResearchBtnClick()
    {
        MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
        param.title = I2.Loc.ScriptLocalization.Get("research_cancel_research_title", true);
        // The research name fills the localized description, and the note about returned resources
        // follows on a new line.
        param.content = string.Format(Utils.XLAT("research_cancel_research_description"), techLevel.Name) + "\n" + Utils.XLAT("half_resource_return");
        param.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes", true);
        param.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no", true);
        param.yesCallback = OnCancelResearchYesBtnClick;
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
    }

    void OnCancelResearchYesBtnClick() 
    {
        CityData city = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("city_id", city.cityId);
        // The research is identified by its internal ID, the key the research table uses.
        postData.Add("research_id", techLevel.InternalID);
        HubPort port = MessageHub.inst.GetPortByAction("Research:cancelResearch");
        port.SendRequest(postData,CancelResearchCallback);
    }
    void CancelResearchCallback(bool ret, object data)
    {
        // Closes every popup whatever the result, including this one and the confirmation box.
        UIManager.inst.CloseAllPopup();
    }

}
