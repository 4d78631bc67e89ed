/*
 * Shows or hides an alliance-join entrance node, checking AllianceManager's flag on every second
 * tick and on each alliance data update. Pressing the entrance asks the server for one recommended
 * alliance. If the reply decodes to a nonzero ID, it opens the gold-reward recommendation popup
 * with it.
 */
using UnityEngine;
using System.Collections;
using UI;

public class AllianceJoinHUD : MonoBehaviour
{

    public GameObject rootNode;


    void OnEnable()
    {
		// Removing before adding keeps a single subscription even if OnEnable runs again without a
		// matching OnDisable.
		Oscillator.Instance.secondEvent -= OnSecondEvent;
		Oscillator.Instance.secondEvent += OnSecondEvent;
        DB.DBManager.inst.DB_Alliance.onDataUpdate -= OnAllianceDataUpdated;
        DB.DBManager.inst.DB_Alliance.onDataUpdate += OnAllianceDataUpdated;
    }

    void OnDisable()
    {
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        DB.DBManager.inst.DB_Alliance.onDataUpdate -= OnAllianceDataUpdated;
    }

    void Start()
    {
        // The node starts hidden until the first tick or data update decides.
        rootNode.SetActive(false);
    }

    void OnSecondEvent(int time)
    {
        UpdateUI();
    }

    void OnAllianceDataUpdated(long allianceId)
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        // Hiding happens only while the node is active in the hierarchy, so repeated ticks do not
        // set it inactive again.
        if(AllianceManager.Instance.CanShowAllianceJoinEntrance)
            NGUITools.SetActive(rootNode, true);
        else if (rootNode.activeInHierarchy) 
            NGUITools.SetActive(rootNode, false);
    }

    public void OnEntrancePressed()
    {
        Hashtable postData = new Hashtable();
        postData.Add("lang", Language.Instance.GetAllianceLanguage());
        MessageHub.inst.GetPortByAction("Alliance:recommendOneAlliance").SendRequest(postData, (ret, orgData) =>
        {
            if (ret)
            {
                Hashtable ht = orgData as Hashtable;
                if (ht != null)
                {
                    AllianceSearchItemData itemData = new AllianceSearchItemData();

                    itemData.Decode(ht);

                    // An ID of 0 is treated as no recommendation, and no popup opens.
                    if (itemData.allianceID != 0)
                    {
                        AllianceRecommendationGoldEntryPopup.Parameter pop = new AllianceRecommendationGoldEntryPopup.Parameter();
                        pop.allianceSearchItemData = itemData;

                        UIManager.inst.OpenPopup("Alliance/AllianceRecommendationGoldEntryPopup", pop);
                    }
                }
            }
        }, true);
    }
}
