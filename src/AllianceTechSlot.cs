/*
 * Shows one alliance research in the tech tree and refreshes it every server second while enabled.
 * Setup stores the research id and loads its icon. RefreshPanel then combines static config for
 * the current and next level with the alliance's live tech data (donation total and running job
 * id). From these it decides which of the progress bar, max-level label, mark sprite and Mark,
 * Research and SpeedUp buttons are visible. Button clicks check a few local conditions and forward
 * the research id through the matching Action, leaving the request itself to the subscriber.
 */
using UnityEngine;
using System;
using I2.Loc;
using UI;



public class AllianceTechSlot : MonoBehaviour
{
    public Action<int> onSlotClick;
    public Action<int> onMarkClick;
    public Action<int> onResearchClick;
    public Action<int> onSpeedUpClick;

    private int _researchId;

    [Serializable]
    protected class Panel
    {
        public UITexture techIcon;
        public UILabel techName;
        public UILabel techLevel;
        public UILabel techCurEffect;
        public UILabel techMaxLevelText;
        public AllianceTechSlotProgressBar techProgress;
        public UISlider techTimerBar;
        public UILabel techTimerBarText;
        public UIButton BT_Slot;
        public UIButton BT_Mark;
        public UISprite techMarkSprite;
        public UIButton BT_Research;
        public UIButton BT_SpeedUp;
    }
    [SerializeField]
    private Panel panel;

    public void Setup(int researchId)
    {
        _researchId = researchId;
        AllianceTechInfo techInfo = ConfigManager.inst.DB_AllianceTech.GetItem(_researchId);
        BuilderFactory.Instance.HandyBuild(panel.techIcon, techInfo.ImagePath, null, true);
        RefreshPanel();
    }

    void RefreshPanel()
    {
        // Leaving the alliance closes the dialog, since every later step reads allianceData.
        if (PlayerData.inst.allianceData == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }
        long jobId = 0;
        int donation = 0;
        // No server entry means no donations and no running job, so both stay zero.
        DB.AllianceTechData allianceTechData = DB.DBManager.inst.DB_AllianceTech.Get(_researchId);
        if (allianceTechData != null)
        {
            donation = allianceTechData.donation;
            jobId = allianceTechData.jobId;
        }
        AllianceTechInfo techInfoCur = ConfigManager.inst.DB_AllianceTech.GetItem(_researchId);
        AllianceTechInfo techInfoNext = ConfigManager.inst.DB_AllianceTech.GetNextAllianceTechInfo(_researchId);

        panel.techName.text = techInfoCur.LocName;
        panel.techLevel.text = techInfoCur.Level.ToString();
        panel.techCurEffect.text = Utils.GetBenefitsDesc(techInfoCur.Benefits);

        // No next level means max level, so the progress bar gives way to the max-level text.
        if (techInfoNext == null)
        {
            panel.techProgress.gameObject.SetActive(false);
            panel.techMaxLevelText.gameObject.SetActive(true);
        }
        else
        {
            panel.techProgress.gameObject.SetActive(true);
            panel.techMaxLevelText.gameObject.SetActive(false);
            // maxStep is set before curProgress because the progress widths are computed from it.
            panel.techProgress.maxStep = techInfoCur.maxExpIndex;
            panel.techProgress.curProgress = ConfigManager.inst.DB_AllianceTech.GetProgressInTotal(_researchId,donation);
        }


        if (PlayerData.inst.allianceData.techMark == _researchId)
        {
            panel.techMarkSprite.gameObject.SetActive(true);
        }
        else
        {
            panel.techMarkSprite.gameObject.SetActive(false);
        }

        // Only R4 members get the Mark or Research buttons; other members see neither.
        if (!PlayerData.inst.isAllianceR4Member)     //成员不能点击
        {
            panel.BT_Mark.gameObject.SetActive(false);
            panel.BT_Research.gameObject.SetActive(false);
        }
        else
        {
            // While donations are below the level's TotalExp, Research stays hidden. Mark is
            // offered unless this tech is already marked or is at max level.
            if (donation < techInfoCur.TotalExp)     //r4没捐满(^_^)v
            {
                panel.BT_Research.gameObject.SetActive(false);

                if (PlayerData.inst.allianceData.techMark != _researchId && techInfoNext != null)
                {
                    panel.BT_Mark.gameObject.SetActive(true);
                }
                else
                {
                    panel.BT_Mark.gameObject.SetActive(false);
                }

            }
            else
            {
                // Fully donated: research can start, so the mark sprite is hidden whatever
                // techMark says.
                panel.BT_Mark.gameObject.SetActive(false);
                panel.techMarkSprite.gameObject.SetActive(false);
                panel.BT_Research.gameObject.SetActive(true);
            }
        }


        // A running job overrides the choices above: only the timer bar shows, plus SpeedUp for R4
        // members.
        if (jobId != 0)
        {
            panel.BT_Mark.gameObject.SetActive(false);
            panel.BT_Research.gameObject.SetActive(false);

            panel.techMarkSprite.gameObject.SetActive(false);
            panel.techProgress.gameObject.SetActive(false);
            panel.techTimerBar.gameObject.SetActive(true);
            panel.BT_SpeedUp.gameObject.SetActive(PlayerData.inst.isAllianceR4Member);

            JobHandle job = JobManager.Instance.GetJob(jobId);
            if (job != null)
            {
                // Remaining time is clamped at zero before formatting.
                panel.techTimerBarText.text = Utils.FormatTime(job.EndTime() - NetServerTime.inst.ServerTimestamp > 0 ? job.EndTime() - NetServerTime.inst.ServerTimestamp : 0);
                // The bar shows elapsed/duration clamped to 0..1; for example, 30 s into a 120 s
                // job gives 0.25.
                panel.techTimerBar.value = Mathf.Clamp01((float)(NetServerTime.inst.ServerTimestamp - job.StartTime()) / (float)job.Duration());

            }
        }
        else
        {
            panel.techTimerBar.gameObject.SetActive(false);
            panel.BT_SpeedUp.gameObject.SetActive(false);
        }
    }

    public void OnSecond(int serverTime)
    {
        RefreshPanel();
    }

    /// <summary>
    /// Clicks are ignored once fully donated or while a job runs. With no server entry the click
    /// always passes through.
    /// </summary>
    public void OnSlotButtonClick()
    {
        DB.AllianceTechData allianceTechData = DB.DBManager.inst.DB_AllianceTech.Get(_researchId);
        if (allianceTechData != null)
        {
            if (allianceTechData.info.TotalExp <= allianceTechData.donation)     //捐满了,不能研究
            {
                return;
            }
            else if (allianceTechData.jobId != 0)
            {
                return;
            }
        }

        if (onSlotClick != null)
        {
            onSlotClick(_researchId);
        }
    }

    public void OnMarkButtonClick()
    {
        DB.AllianceTechData allianceTechData = DB.DBManager.inst.DB_AllianceTech.Get(_researchId);
        if (allianceTechData != null)
        {
            if (allianceTechData.info.TotalExp <= allianceTechData.donation)     //捐满了,不能研究
            {
                return;
            }
            else if (allianceTechData.jobId != 0)
            {
                return;
            }
        }
        if (onMarkClick != null)
        {
            onMarkClick(_researchId);
        }
    }

    /// <summary>
    /// Only one alliance research can run at a time, checked through researchingId before
    /// forwarding.
    /// </summary>
    public void OnResearchButtonClick()
    {
        if (DB.DBManager.inst.DB_AllianceTech.researchingId != 0)
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_alliance_tech_already_researching", true));
        }
        else
        {
            if (onResearchClick != null)
            {
                onResearchClick(_researchId);
            }
        }

    }

    public void OnSpeedUpButtonClick()
    {
        if (onSpeedUpClick != null)
        {
            onSpeedUpClick(_researchId);
        }
    }

    /// <summary>
    /// The tick subscription follows the enable state.
    /// </summary>
    void OnEnable()
    {
        Oscillator.Instance.secondEvent += OnSecond;
    }

    void OnDisable()
    {
        // Unsubscribes only when Oscillator.IsAvailable is true.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }
}
