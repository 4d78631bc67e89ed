/*
 * Holds the HUD's two queue icons: Init resets both, and each Start method runs that icon's
 * StartJob coroutine on this component, which must be active.
 */
using UnityEngine;

public class BuildQueueUI : MonoBehaviour
{
    public BuildQueueIcon normal;
    public BuildQueueIcon addition;

    public void Init()
    {
        normal.Init();
        addition.Init();
    }

    public void Dispose()
    {
        
    }

    public void StartNormalJob(JobHandle jobHandle)
    {
        StartCoroutine(normal.StartJob(jobHandle));
    }
    
    public void StartAdditionJob(JobHandle jobHandle)
    {
        StartCoroutine(addition.StartJob(jobHandle));
    }
}
