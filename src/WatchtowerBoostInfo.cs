/*
 * Shows the unlocked boost object at watchtower level 15 or higher and the locked one otherwise,
 * switching both so exactly one is active.
 */
using System.Collections;
using UnityEngine;

public class WatchtowerBoostInfo : MonoBehaviour
{
    public GameObject m_BoostLocked;
    public GameObject m_BoostUnlocked;


    public void SetMarchDetailData(Hashtable data)
    {
        int level = WatchtowerUtilities.GetWatchtowerLevel();
        if (level >= 15)
        {
            m_BoostLocked.SetActive(false);
            m_BoostUnlocked.SetActive(true);
        }
        else
        {
            m_BoostLocked.SetActive(true);
            m_BoostUnlocked.SetActive(false);
        }
    }
}
