/*
 * One slot in the research tree for a single Tech, placed by Row and by Col, which is the tech's
 * Tier. UpdateUI loads the tech's levels once, picks which level to show, writes the rank and
 * name, greys the slot when required tech levels are missing, and starts the progress display.
 * While a level is in progress, the slot listens to Oscillator's per-second event to refresh its
 * slider and remaining time, and spins two sprites in a coroutine. Pressing the slot opens a popup
 * or dialog that depends on the chosen level's state.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class TechSlot : MonoBehaviour
{
    [HideInInspector]
    public string techID;
    public Tech tech;
    public UILabel title;
    public UILabel rankLabel;
    public UITexture techIcon;
    public GameObject progress;
    public UISprite[] AnimSprites;
    public UILabel leftTime;
    private TechLevel _techLevel;
    private JobHandle currentJobHandle;
    private UISlider progressSlider;
    private const float ROTATE_SPEED = 20.0f;
    private List<TechLevel> _techLevels = new List<TechLevel>();

    void OnEnable()
    {
    }

    void OnDisable()
    {
        // Checks IsAvailable before touching Oscillator.Instance to drop the per-second
        // subscription.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecondHandler;
    }

    public void OnButtonPressed()
    {
        // A completed level opens the full-level popup, and the level matching ResearchManager's
        // current research opens the researching popup. Any other level opens the detail dialog by
        // internal ID.
        if (_techLevel != null)
        {
            if (_techLevel.IsCompleted)
            {
                ResearchingStatePopup.Parameter parameter = new ResearchingStatePopup.Parameter();
                parameter.techLevel = _techLevel;
                UIManager.inst.OpenPopup("ResearchFullLevelPopup", parameter);

            }
            else if (ResearchManager.inst.CurrentResearch != null && ResearchManager.inst.CurrentResearch.InternalID == _techLevel.InternalID)
            {
                ResearchingStatePopup.Parameter parameter = new ResearchingStatePopup.Parameter();
                parameter.techLevel = _techLevel;
                UIManager.inst.OpenPopup("ResearchingStatePopup", parameter);
            }
            else
            {
                ResearchDetailDlg.Parameter parameter = new ResearchDetailDlg.Parameter();
                parameter.techLevelInternalID = _techLevel.InternalID;
                UIManager.inst.OpenDlg("Research/ResearchDetailDlg", parameter, true, true, true);
            }
        }
    }

    public int Row
    {
        get
        {
            return tech.Row;
        }
    }

    public int Col
    {
        get
        {
            return tech.Tier;
        }
    }

    public TechLevel CurrentTechLevel
    {
        get
        {
            return _techLevel;
        }
    }

    public void UpdateUI()
    {
        // Skipped while the slot is inactive, so it refreshes only when shown.
        if (!this.gameObject.activeSelf) return;

        //icon
        BuilderFactory.Instance.HandyBuild((UITexture)techIcon, tech.IconPath, null, true, false, string.Empty);

        //get all tech level
        if (_techLevels.Count == 0)
        {
            // The list is fetched only while it is empty, so later calls reuse it. An empty result
            // is fetched again on each call.
            _techLevels = ResearchManager.inst.TechLevelList(tech.InternalID);
        }
        if (_techLevels.Count == 0)
        {
            // A tech with no levels logs a warning and hides its slot.
            D.warn("No such tech: {0}", techID);
            gameObject.SetActive(false);
            return;
        }
        // Chooses the first in-progress level. Otherwise it takes the first Available level, and
        // failing that the last level, for example when every level is Completed.
        TechLevel inProgressLevel = null;
        for (int index = 0; index < _techLevels.Count; ++index)
        {
            if (_techLevels[index].IsInProgress)
            {
                inProgressLevel = _techLevels[index];
                break;
            }
        }
        if (inProgressLevel != null)
        {
            rankLabel.text = "Researching...";
            _techLevel = inProgressLevel;
        }
        else
        {
            _techLevel = null;
            for (var index = 0; index < _techLevels.Count; ++index)
            {
                if (_techLevels[index].IsAvailable)
                {
                    _techLevel = _techLevels[index];
                    break;
                }
            }
            if (_techLevel == null)
            {
                _techLevel = _techLevels[_techLevels.Count - 1];
            }
        }

        //update labels
        int currentRank = ResearchManager.inst.Rank(_techLevel.Tech);
        // Shows the current rank out of the total number of levels; rank 3 of 10 levels reads
        // 3/10.
        rankLabel.text = string.Format("{0}/{1}", currentRank, _techLevels.Count);
        title.text = _techLevel.Name;

        // The slot is greyed when any required tech rank is not yet reached.
        if (!_techLevel.PlayerHasReqTechLevels)
        {
            GreyUtility.Grey(gameObject);
        }
        else
        {
            GreyUtility.Normal(gameObject);
        }

        //update progress
        UpdateProgress();
    }

    private void UpdateProgress()
    {
        if (_techLevel.IsInProgress)
        {
            progress.SetActive(true);
            long jobId = ResearchManager.inst.GetJobId(_techLevel);
            currentJobHandle = JobManager.Instance.GetJob(jobId);
            progressSlider = progress.GetComponent<UISlider>();
            // Removing the handler before adding it keeps exactly one subscription, however many
            // times UpdateUI runs. The direct call then fills the slider without waiting for the
            // first tick.
            Oscillator.Instance.secondEvent -= OnSecondHandler;
            Oscillator.Instance.secondEvent += OnSecondHandler;
            OnSecondHandler(0);

            // Stopping the coroutine by name before starting it keeps only one spinner coroutine
            // running.
            StopCoroutine("PlayAnimSprite");
            StartCoroutine("PlayAnimSprite");
        }
        else
        {
            progress.SetActive(false);
        }

    }

    protected IEnumerator PlayAnimSprite()
    {
        while (true)
        {
            // Needs at least two sprites. The first turns at 20 degrees per second in one
            // direction, and the second at 40 degrees per second in the other. Yielding 1 waits
            // one frame.
            AnimSprites[0].transform.Rotate(-Vector3.forward * Time.deltaTime * ROTATE_SPEED);
            AnimSprites[1].transform.Rotate(Vector3.forward * Time.deltaTime * ROTATE_SPEED * 2f);
            yield return 1;
        }
    }

    private void OnSecondHandler(int timeStamp)
    {
        // The fraction done is 1 - left/duration, so 25 of 100 seconds left gives 0.75. Float
        // division means a zero duration yields a non-finite value instead of an exception. The
        // timestamp argument isn't read.
        progressSlider.value = 1f - (float)currentJobHandle.LeftTime() / (float)currentJobHandle.Duration();
        leftTime.text = Utils.FormatTime(currentJobHandle.LeftTime(), true, false);
    }

}
