/*
 * Fills the army section of a march detail from a Hashtable, revealing more as the watchtower
 * level rises: the total troop estimate from level 11, the per-troop list from 13 and hero
 * presence from 19, with the alternate or locked objects shown below each threshold. The troop
 * list is rebuilt from scratch each time it is shown, with rows tracked in m_RendererList so the
 * next rebuild can remove them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WatchtowerArmyInfo : MonoBehaviour
{

    public GameObject m_Renderer;
    public UITable m_Table;
    public UILabel m_TotalLabel;
    public UILabel m_TotalLabelUnlocked;
    public GameObject m_TroopDetailsLocked;
    public GameObject m_TroopDetailsUnlocked;
    public GameObject m_HeroLocked;
    public GameObject m_HeroUnlocked;
    public GameObject m_HeroExist;
    public GameObject m_HeroNotExist;
    List<GameObject> m_RendererList = new List<GameObject>();
    public void SetMarchDetailData(Hashtable data)
    {
        // The estimate text is set at every level, even when that label ends up hidden.
        m_TotalLabel.text = data["total_troops_estimate"] as string;
        int level = WatchtowerUtilities.GetWatchtowerLevel();
        if (level >= 11)
        {
            m_TotalLabel.gameObject.SetActive(true);
            m_TotalLabelUnlocked.gameObject.SetActive(false);
        }
        else
        {
            m_TotalLabel.gameObject.SetActive(false);
            m_TotalLabelUnlocked.gameObject.SetActive(true);
        }
        
        if (level >= 13)
        {
            m_TroopDetailsLocked.SetActive(false);
            m_TroopDetailsUnlocked.SetActive(true);
            UpdateTroopList(data);
        }
        else
        {
            m_TroopDetailsLocked.SetActive(true);
            m_TroopDetailsUnlocked.SetActive(false);
        }

        if (level >= 19)
        {
            m_HeroLocked.SetActive(false);
            m_HeroUnlocked.SetActive(true);
            UpdateHeroInfo(data);
        }
        else
        {
            
            m_HeroLocked.SetActive(true);
            m_HeroUnlocked.SetActive(false);
        }
    }
    void Clear()
    {
        for (int i = m_RendererList.Count, j = 0; j < i; ++j)
        {
            // Rows are detached before Destroy because Unity destroys objects at the end of the
            // frame; detached, they are no longer children of m_Table when it repositions.
            m_RendererList[j].transform.parent = null;
            Destroy(m_RendererList[j]);

        }
        m_RendererList.Clear();
    }
    void UpdateTroopList(Hashtable data)
    {
        Clear();
        Hashtable troops = data["troops"] as Hashtable;
        IDictionaryEnumerator IDE = troops.GetEnumerator();
        // One row per troops entry, in Hashtable order, which is unspecified; key and value are
        // both read as strings, so a non-string value arrives as null.
        while (IDE.MoveNext())
        {
            var process = IDE.Key as string;
            var state = IDE.Value as string;

            GameObject go = GameObject.Instantiate(m_Renderer);
            go.transform.parent = m_Table.transform;
            // The local transform is reset after reparenting so the row sits at the table's origin
            // at unit scale until Reposition places it.
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            var item = go.GetComponent<WatchtowerToopsItemRenderer>();
            item.SetData(process, state);

            var stretchs = go.GetComponentsInChildren<UIStretch>();
            for (int i = 0; i < stretchs.Length; ++i)
            {
                // Each UIStretch in the row is pointed at the table object.
                stretchs[i].container = m_Table.gameObject;
            }

            m_RendererList.Add(go);
        }

        m_Table.Reposition();
    }

    void UpdateHeroInfo(Hashtable data)
    {
        Hashtable heroinfo = data["hero"] as Hashtable;
        bool exists = false;
        // Anything TryParse rejects, including a missing or non-string value, leaves exists false
        // and shows the not-exist object; "true" in any letter case counts as true.
        bool.TryParse(heroinfo["exists"] as string, out exists);
        if (exists)
        {
            m_HeroExist.SetActive(true);
            m_HeroNotExist.SetActive(false);
        }
        else
        {
            m_HeroExist.SetActive(false);
            m_HeroNotExist.SetActive(true);
        }
    }

}
