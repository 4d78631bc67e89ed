/*
 * Each frame, once the game engine is ready, it works out whether the wall is burning from the
 * wall-on-fire job's end time compared with server time. It creates or removes the fire effect to
 * match and toggles the HUD burning button. It estimates current defence as the city's defence
 * value minus burning speed times the seconds since the job started. The crack objects are shown
 * when that estimate falls below the wall defence limit. Clicking the crack forwards to
 * CitadelSystem.
 */
using UnityEngine;
using DB;
using UI;


public class CityWallFireController : MonoBehaviour
{
    public GameObject m_FireEffect;
    public GameObject m_WallCrack;

    GameObject m_FireEffectInstance;

    // Update is called once per frame
    void Update ()
    {
        if (!CanDoAction())
        {
            return;
        }

        JobHandle job = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_WALL_ONFIRE);
        CityData city = PlayerData.inst.playerCityData;
        int jobEndTime = (job != null) ? job.EndTime() : 0;
        // With no job the end time is 0, so the difference is negative and the wall counts as not
        // burning.
        int deltaSeconds = jobEndTime - NetServerTime.inst.ServerTimestamp;
        bool isWallOnFire = deltaSeconds > 0;

        if (isWallOnFire)
        {
            if (m_FireEffectInstance == null)
            {
                m_FireEffectInstance = Instantiate(m_FireEffect);
                m_FireEffectInstance.transform.parent = CitadelSystem.inst.gameObject.transform;

            }
        }
        else
        {
            // stop fire eff
            Destroy(m_FireEffectInstance);
            m_FireEffectInstance = null;
        }

        UIManager.inst.publicHUD.mCityButtons.mBurningButton.SetActive(isWallOnFire);
 
        // crack
        int accDu = (job != null && !job.IsFinished()) ? (NetServerTime.inst.ServerTimestamp - job.StartTime()) : 0; // the sooner, the much less burning value
        double burningSpeed = AllianceBuildUtils.BurningSpeedInSecond;
        double limitPercentage = Utils.GetWallDefenceLimit();
        double currentDefencePercentage = city.defenseValue - burningSpeed * accDu;
        bool isLessLimit = currentDefencePercentage < limitPercentage;

        m_WallCrack.SetActive(isLessLimit);
        BuildingControllerWall wall = CitadelSystem.inst.GetBuildingByType("walls") as BuildingControllerWall;
        // The walls building or its crack Transform may be absent, in which case only m_WallCrack
        // is toggled.
        if (null != wall)
        {
            Transform crack = wall.crack;
            if (crack != null)
            {
                crack.gameObject.SetActive(isLessLimit);
            }
        }
    }

    public void OnWallCrackClick()
    {
        if (!CanDoAction())
        {
            return;
        }
        CitadelSystem.inst.OnWallDefensePressed();
    }

    bool CanDoAction()
    {
        return GameEngine.IsAvailable && !GameEngine.IsShuttingDown && GameEngine.IsReady();
    }
}
