/*
 * Shows the progress of the dragon lair's training job, updating once per second from the
 * oscillator. The bar is hidden when there is no lair or no running job. OnEnable subscribes and
 * draws immediately with the current server time; OnDisable unsubscribes only while the oscillator
 * is still available.
 */
using DB;
using UnityEngine;

public class NoDragonSlot : MonoBehaviour
{
    public UISlider timer;
    public UILabel timerText;

    public void OnEnable()
    {
        Oscillator.Instance.secondEvent += OnSecond;
        OnSecond(NetServerTime.inst.ServerTimestamp);
    }

    public void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    public void OnSecond(int serverTime)
    {
        CityManager.BuildingItem building = PlayerData.inst.CityData.GetBuildingFromType("dragon_lair");

        if (building != null)
        {
            JobHandle job = JobManager.Instance.GetJob(building.mTrainingJobID);

            if (job != null)
            {
                if (!timer.gameObject.activeSelf)
                {
                    timer.gameObject.SetActive(true);
                }

                // Elapsed fraction of the job. Example: a start of 1000, a duration of 200 and a
                // time of 1050 give 0.25. The label shows EndTime minus the current time.
                timer.value = (float)(serverTime - job.StartTime()) / (float)job.Duration();
                timerText.text = Utils.FormatTime(job.EndTime() - serverTime, false, false);
            }
            else
            {
                timer.gameObject.SetActive(false);
            }
        }
        else
        {
            timer.gameObject.SetActive(false);
        }
    }
}
