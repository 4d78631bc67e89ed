/*
 * Builds a scout report's troop breakdown into four tables: defending troops, reinforcements, wall
 * traps and war-rallied troops. ApplyData stores the report Hashtable and rebuilds at once only
 * while the panel is shown; Show rebuilds and Hide tears down. Entries are spawned from a template
 * through PrefabManagerEx and kept in _troopEntries, so DestroyOldData can return them. Each
 * rebuild hooks the tables' reposition events, and the handler resizes the section containers and
 * resets the scroll view.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class PopupScoutDetails : MonoBehaviour
{
    public PopupScoutReport parent;

    public TroopInfoBar template;

    public UILabel defendingTroopCount;
    public UILabel reinforcingTroopCount;
    public UILabel wallTrapCount;
    public UILabel warRalliedTroopCount;

    public UITable defenderTable;
    public UITable reinforcerTable;
    public UITable wallTrapTable;
    public UITable warRallyTable;


    public Transform defenderListTransform;
    public Transform wallTrapListTransform;
    public Transform reinforcementListTransform;
    public Transform warRallyListTransform;

    public EnvelopContent contentEnveloperDefend;
    public EnvelopContent contentEnveloperReinforce;
    public EnvelopContent contentEnveloperWallTrap;
    public EnvelopContent contentEnveloperWarRally;

    public UIScrollView scrollView;

    private Hashtable _data;
    /// <summary>
    /// True between Show and Hide; decides whether ApplyData rebuilds right away.
    /// </summary>
    private bool _shown;

    private List<TroopInfoBar> _troopEntries = new List<TroopInfoBar>();

    /// <summary>
    /// UIRect of each section anchor, fetched once and reused for every entry in that section.
    /// </summary>
    private Dictionary<Transform, UIRect> _cachedRects = new Dictionary<Transform, UIRect>();

    public void ApplyData(Hashtable data)
    {
        _data = data;
        if (_shown)
        {
            DestroyOldData();
            GenerateTroopEntries();
        }
    }

    public void Show()
    {
        _shown = true;

        DestroyOldData();
        GenerateTroopEntries();
        this.gameObject.SetActive(true);
    }
    public void Hide()
    {
        _shown = false;

        DestroyOldData();
        this.gameObject.SetActive(false);
    }

    public void OnClosePressed()
    {
          OnBackPressed();
          // Hides this panel first, then lets the parent report close too.
          parent.OnClosePressed();
    }

    public void OnBackPressed()
    {
        Hide();
    }

    private void GenerateTroopEntries()
    {
        // Without a "troops" table nothing is built, and every section stays hidden from
        // DestroyOldData.
        Hashtable troops = _data["troops"] as Hashtable;
        if (troops == null)
        {
            return;
        }

        // Populate troops into the defender list
        Hashtable defendingTroops = troops["defending_troops"] as Hashtable;
        if (defendingTroops != null)
        {
            // Populate each troop entry with info and fill out the troop count
            ProcessTroopsForTable(defendingTroops, defendingTroopCount, defenderTable, defenderListTransform);
        }


        // Populate troop reinforce list
        Hashtable reinforcingTroops = troops["reinforcing_troops"] as Hashtable;
        if (reinforcingTroops != null)
        {
            ProcessTroopsForTable(reinforcingTroops, reinforcingTroopCount, reinforcerTable, reinforcementListTransform);
        }

        // Populate traps table 
        Hashtable wallTraps = troops["traps"] as Hashtable;
        if (wallTraps != null)
        {
            ProcessTroopsForTable(wallTraps, wallTrapCount, wallTrapTable, wallTrapListTransform);
        }

        // Populate war rallied troops table 
        Hashtable warRalliedTroops = troops["war_rallied_troops"] as Hashtable;
        if (warRalliedTroops != null)
        {
            ProcessTroopsForTable(warRalliedTroops, warRalliedTroopCount, warRallyTable, warRallyListTransform);
        }

        // DestroyOldData removes these handlers, so each rebuild adds them just once.
        defenderTable.onReposition += OnReposition;
        reinforcerTable.onReposition += OnReposition;
        wallTrapTable.onReposition += OnReposition;
        warRallyTable.onReposition += OnReposition;
    }

    private void OnReposition()
    {
        // Refits all four section containers around their entries, then resets the scroll view to
        // the new content size.
        contentEnveloperDefend.Execute();
        contentEnveloperReinforce.Execute();
        contentEnveloperWallTrap.Execute();
        contentEnveloperWarRally.Execute();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Accepts two layouts. One maps each troop type to its count. The other holds "amount", a
    /// total given as a string, and "type", a list of types whose entries show a count of 0. The
    /// label and section appear only when the total is above 0.
    /// </summary>
    private void ProcessTroopsForTable(Hashtable troopList, UILabel labelToSet, UITable table, Transform anchor)
    {
        int count = 0;
        if (!troopList.ContainsKey("type") && !troopList.ContainsKey("amount"))
        {
            foreach (object troopTypeIt in troopList.Keys)
            {
                string troopType = troopTypeIt as string;

                // Types without a tier get "_t1", e.g. "infantry" becomes "infantry_t1", while
                // "archer_t3" stays as it is.
                if (!Regex.IsMatch(troopType, @"_t\d"))
                {
                    troopType += "_t1";
                }

                TroopInfo troopInfo = TroopInfoManager.Instance.GetTroopInfo(troopType);
                int troopCount = (int)troopList[troopTypeIt];
                ApplyTroopEntryToTable(table, troopInfo, anchor, troopCount);

                count += troopCount;

            }
        }
        else
        {
            if (troopList.ContainsKey("amount"))
            {
                count = int.Parse(troopList["amount"] as string);
            }

            if (troopList.ContainsKey("type"))
            {
                foreach (object troopTypeIt in (troopList["type"] as ArrayList))
                {
                    string troopType = troopTypeIt as string;

                    if (!Regex.IsMatch(troopType, @"_t\d"))
                    {
                        troopType += "_t1";
                    }

                    TroopInfo troopInfo = TroopInfoManager.Instance.GetTroopInfo(troopType);
                    int troopCount = 0;
                    ApplyTroopEntryToTable(table, troopInfo, anchor, troopCount);
                }
            }
        }

        if (count > 0)
        {
            labelToSet.text = count.ToString();
            anchor.gameObject.SetActive(true);
        }
    }

    private void ApplyTroopEntryToTable(UITable table, TroopInfo info, Transform anchor, int count)
    {
        // Spawns the entry under the table and copies the section anchor's left and right anchors,
        // so entries match its width.
        GameObject entryObject = PrefabManagerEx.Instance.Spawn(template.gameObject, table.gameObject.transform);
        TroopInfoBar troopInfoBar = entryObject.GetComponent<TroopInfoBar>();
        UISprite entrySprite = entryObject.GetComponent<UISprite>();

        if (!_cachedRects.ContainsKey(anchor))
        {
            UIRect anchorRect = anchor.GetComponent<UIRect>();
            _cachedRects.Add(anchor, anchorRect);
        }

        entrySprite.leftAnchor = _cachedRects[anchor].leftAnchor;
        entrySprite.rightAnchor = _cachedRects[anchor].rightAnchor;
        troopInfoBar.SetData(info, count, 0);
        entryObject.SetActive(true);

        _troopEntries.Add(troopInfoBar);
        // Flags the table for a reposition, which raises onReposition and refits the containers.
        table.repositionNow = true;

    }

    private void DestroyOldData()
    {
        // Entries are deactivated and handed back to PrefabManagerEx; the four sections are then
        // hidden until a rebuild finds troops for them.
        for (int i = 0; i < _troopEntries.Count; i++)
        {
            GameObject entryObject = _troopEntries[i].gameObject;
            entryObject.SetActive(false);
            PrefabManagerEx.Instance.Destroy(entryObject);
        }

        _troopEntries.Clear();

        defenderTable.onReposition -= OnReposition;
        reinforcerTable.onReposition -= OnReposition;
        wallTrapTable.onReposition -= OnReposition;
        warRallyTable.onReposition -= OnReposition;

        defenderListTransform.gameObject.SetActive(false);
        reinforcementListTransform.gameObject.SetActive(false);
        wallTrapListTransform.gameObject.SetActive(false);
        warRallyListTransform.gameObject.SetActive(false);
    }
}
