/*
 * Offers a player who is in no alliance a tip for one recommended alliance. All scheduling goes
 * through one coroutine handle, and every start first stops the running job, so at most one
 * delayed request is pending. A one-minute job starts when the component starts, after leaving an
 * alliance, and when the player's own city data changes while no job is pending. Joining an
 * alliance hides the tip and stops the job. After the delay the server is asked for one alliance.
 * The tip shows it, or the job retries in five minutes when nothing usable comes back or after the
 * tip is hidden.
 */
using UnityEngine;
using System.Collections;
using DB;

public class AllianceActiveRecommendation : MonoBehaviour
{
    public const float ONE_MINUTE = 60f;
    public const float FIVETEEN_MINUTES = 300f;

    public AllianceRecommendTip m_Tip;
    Coroutine m_RecommendCoroutine;

    void Start()
    {
        AllianceManager.Instance.onJoin += OnJoin;
        AllianceManager.Instance.onLeave += OnLeave;
        DBManager.inst.DB_City.onDataUpdate += OnCityDataChanged;

        m_Tip.gameObject.SetActive(false);
        StartRecommendJob(ONE_MINUTE);
    }

    void OnDestroy()
    {
        AllianceManager.Instance.onJoin -= OnJoin;
        AllianceManager.Instance.onLeave -= OnLeave;
        if (GameEngine.IsAvailable && !GameEngine.IsShuttingDown) {
            DBManager.inst.DB_City.onDataUpdate -= OnCityDataChanged;
        }

        StopRecommendJob();
    }

    void OnJoin()
    {
        m_Tip.Hide();
        StopRecommendJob();
    }

    void OnLeave()
    {
        StartRecommendJob(ONE_MINUTE);
    }

    void OnCityDataChanged(long cityId)
    {
        // Only starts a job when none is pending. For example, a city reaching level 3 can start
        // one without resetting a countdown that is already running.
        if (cityId == PlayerData.inst.playerCityData.cityId && m_RecommendCoroutine == null)
        {
            StartRecommendJob(ONE_MINUTE);
        }
    }

    void OnTipHide()
    {
        StartRecommendJob(FIVETEEN_MINUTES);
    }

    void StartRecommendJob(float delay)
    {
        StopRecommendJob();

        // Requires allianceId 0 and city level 3 or higher. Otherwise no job runs and the handle
        // stays null, so a later city update can try again.
        if (PlayerData.inst.allianceId == 0 && PlayerData.inst.playerCityData.level >= 3)
        {
            m_RecommendCoroutine = StartCoroutine(RecommendJob(delay));
        }
    }

    void StopRecommendJob()
    {
        if(m_RecommendCoroutine != null)
        {
            StopCoroutine(m_RecommendCoroutine);
            m_RecommendCoroutine = null;
        }
    }

    IEnumerator RecommendJob(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Cleared before the request goes out, so a StartRecommendJob call from the callback finds
        // nothing to stop. It also lets OnCityDataChanged schedule a new job while the request is
        // in flight.
        m_RecommendCoroutine = null;

        // Other recommendation types end here without scheduling another job.
        if (AllianceManager.Instance.ActiveRecommendationType == AllianceManager.RecommendationType.AllianceBased)
        {
            Hashtable htRequset = new Hashtable();
            htRequset["lang"] = Language.Instance.GetAllianceLanguage();
            MessageHub.inst.GetPortByAction("Alliance:recommendOneAlliance").SendRequest(htRequset, (bool ret, object orgData) =>
            {
                Hashtable hash = orgData as Hashtable;
                if(hash != null)
                {
                    AllianceSearchItemData itemData = new AllianceSearchItemData();
                    itemData.Decode(hash);

                    // An allianceID of 0 means no alliance was decoded, so the tip is skipped and
                    // the job retries in five minutes.
                    if(itemData.allianceID != 0)
                    {
                        m_Tip.Show(itemData, OnTipHide);
                    }
                    else
                    {
                        StartRecommendJob(FIVETEEN_MINUTES);
                    }
                }
                else
                {
                    StartRecommendJob(FIVETEEN_MINUTES);
                }
            }, false);
        }
    }
}
