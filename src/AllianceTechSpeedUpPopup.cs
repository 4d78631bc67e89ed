/*
 * Popup that lets the player spend alliance fund to shorten a running alliance research. OnOpen
 * binds the shared AllianceTechSpeedUpLogic singleton to this popup and research id, and OnClose
 * releases it. The view methods here are called back by that logic on each tick, on alliance
 * changes and after a request. Changes to the progress bar's value feed SelectedCount, whose
 * setter redraws through UpdateViews.
 */
using UnityEngine;
using I2.Loc;
using UI;

public class AllianceTechSpeedUpPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int researchId;
    }

    [SerializeField]
    private UISlider _researchSlider;
    [SerializeField]
    private UILabel _reserchTime;
    [SerializeField]
    private UILabel _fundValue;
    [SerializeField]
    private UILabel _speedUpTime;
    [SerializeField]
    private UIButton _confirmButton;
    [SerializeField]
    private AllianceTechSpeedUpProgressBar _progressBar;


    private AllianceTechSpeedUpLogic mLogic;

    #region UIControler
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // orgParam must be a Parameter; otherwise the as-cast gives null and the field access
        // throws.
        int researchId = (orgParam as Parameter).researchId;

        mLogic = AllianceTechSpeedUpLogic.Instance;
        mLogic.Init(this, researchId);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        mLogic.Release();
        mLogic = null;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        InitViews();
    }
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
    #endregion

    public void OnCloseButtonClicked()
    {
        ClosePopup();
    }

    public void OnSpeedUpConfirmClicked()
    {
        mLogic.ReqeustSpeedup();
    }

    private void InitViews()
    {
        _progressBar.onValueChanged = OnSelectCountChanged;
        // Opens with the recommended count both selected and used as the maximum.
        _progressBar.Init(mLogic.RecommendCount, mLogic.RecommendCount);
        UpdateViews();
    }

    public void ResetProgressBar()
    {
        _progressBar.Init(mLogic.RecommendCount, mLogic.RecommendCount);
    }

    public void FixProgressBar(int curCount)
    {
        _progressBar.Init(curCount,mLogic.RecommendCount);
    }

    private void OnSelectCountChanged(int count)
    {
        mLogic.SelectedCount = count;
    }

    public void UpdateViews()
    {
        UpdateResearchSlider();

        _fundValue.text = string.Format("{0}/{1}", mLogic.FundSelected, mLogic.FundTotal);

        _speedUpTime.text = Utils.FormatTime1(mLogic.SpeedUpTime);

        if (mLogic.RecommendCount > 0)
        {
            _fundValue.color = Color.white;
        }
        else
        {
            _fundValue.color = Color.red;
        }

        // Confirm needs a non-zero fund cost, meaning at least one unit selected at a positive
        // unit cost.
        _confirmButton.isEnabled = mLogic.FundSelected > 0;
    }

    public void UpdateResearchSlider()
    {
        JobHandle job = JobManager.Instance.GetJob(mLogic.JobId);
        if (job == null)
        {
            return;
        }

        _reserchTime.text = Utils.FormatTime(job.LeftTime()>0? job.LeftTime():0);

        // Shows the fraction done; for example, 90 s left of 360 s gives 0.75.
        _researchSlider.value = Mathf.Clamp01(1f - (float)job.LeftTime() / (float)job.Duration());
    }

    public void ClosePopup()
    {
        UIManager.inst.ClosePopup(ID);
    }    
}
