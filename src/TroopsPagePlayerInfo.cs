/*
 * Shows one side's player header and troop breakdown on a war report. SetTroopData clears earlier
 * entries and groups units by troop name. For each group it spawns a localized label and a
 * HorizontalTroopList under troopTable, then sets troopProgress to the share of troops lost. Each
 * list reports through OnTablePositioned, and the table repositions once all lists report
 * positioned. Start must run first, because Clear renames returned objects to the template names
 * that Start records; SetPlayerInfo fills the name, power, city, alliance and coordinate labels
 * from a report hashtable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class wraps up the player info we display on the WarReport.
/// </summary>
public class TroopsPagePlayerInfo : MonoBehaviour 
{
    public UIProgressBar                                                troopProgress;
    public UITable                                                      troopTable;
    public UILabel                                                      labelAlliance;
    public UILabel                                                      labelName;
    public UILabel                                                      cityName;
    public UISprite                                                     spritePlayerPortrait;
    public UILabel                                                      currentPower;

    public UILabel                                                      labelK;
    public UILabel                                                      labelX;
    public UILabel                                                      labelY;

    public GameObject                                                   allianceDataContainer;

    /// <summary>
    /// Template name restored on each list before the list goes back to PrefabManagerEx.
    /// </summary>
    string                                                              _troopTableEntryName;
    List<HorizontalTroopList>                                           _troopTableEntries = new List<HorizontalTroopList>();
    public UILabel                                                      troopTypeLabelTemplate;
    public HorizontalTroopList                                          troopInfoTableTemplate;

    /// <summary>
    /// Next name given to a spawned entry. Names run 'a', 'b', 'c' in creation order, label then
    /// list for each group, and Clear restarts them at 'a'.
    /// </summary>
    char                                                                _currentChar = 'a';
    string                                                              _troopLabelEntryName;
    List<UILabel>                                                       _troopLabelEntries = new List<UILabel>();

    public void Start()
    {
        _troopTableEntryName = troopInfoTableTemplate.gameObject.name;
        _troopLabelEntryName = troopTypeLabelTemplate.gameObject.name;
    }

    
    /// <summary>
    /// unitMap maps each troop to a pair whose Key is the troop count and whose Value is the count
    /// lost.
    /// </summary>
    public void SetTroopData(Dictionary<TroopInfo, KeyValuePair<int, int>> unitMap)
    {
        Clear();
        int count = 0, countLost = 0;
        Dictionary<string, List<KeyValuePair<TroopInfo, KeyValuePair<int, int>>>> troopMap = new Dictionary<string, List<KeyValuePair<TroopInfo, KeyValuePair<int, int>>>>();
        {
            // Groups entries by m_Name, so troops that share a name end up in one list, in the
            // order the dictionary enumerates them.
            Dictionary<TroopInfo, KeyValuePair<int, int>>.Enumerator etr = unitMap.GetEnumerator();
            while (etr.MoveNext())
            {
                TroopInfo info = etr.Current.Key;
                if (!troopMap.ContainsKey(info.m_Name))
                    troopMap.Add(info.m_Name, new List<KeyValuePair<TroopInfo, KeyValuePair<int, int>>>());
                troopMap[info.m_Name].Add(etr.Current);
            }
        }


        Dictionary<string, List<KeyValuePair<TroopInfo, KeyValuePair<int, int>>>>.KeyCollection.Enumerator etr_1 = troopMap.Keys.GetEnumerator();
        while (etr_1.MoveNext())
        {
            GameObject go = PrefabManagerEx.Instance.Spawn(troopTypeLabelTemplate.gameObject, troopTable.gameObject.transform);
            UILabel entry = go.GetComponent<UILabel>();
            // The group name itself is the localization key for the label.
            entry.text = I2.Loc.ScriptLocalization.Get(etr_1.Current);
            go.name = _currentChar.ToString();
            _currentChar++;
            go.SetActive(true);
            _troopLabelEntries.Add(entry);

            GameObject go2 = PrefabManagerEx.Instance.Spawn(troopInfoTableTemplate.gameObject, troopTable.gameObject.transform);
            HorizontalTroopList trooplist = go2.GetComponent<HorizontalTroopList>();
            go2.name = _currentChar.ToString();
            _currentChar++;
            go2.SetActive(true);
            // Each list reports back once it has positioned itself; see OnTablePositioned.
            trooplist.OnTablePositioned += OnTablePositioned;
            trooplist.SetData(troopMap[etr_1.Current]);
            _troopTableEntries.Add(trooplist);
        }

        {
            Dictionary<TroopInfo, KeyValuePair<int, int>>.KeyCollection.Enumerator etr = unitMap.Keys.GetEnumerator();
            while (etr.MoveNext())
            {
                int i = unitMap[etr.Current].Key;
                count += i;

                int s = unitMap[etr.Current].Value;
                countLost += s;
            }
        }
        // With no troops the bar is full; otherwise it shows lost over total, so 50 lost of 200
        // gives 0.25 and all lost gives 1.
        if (count == 0)
        {
            troopProgress.value = 1;
        }
        else if (countLost == count)
        {
            troopProgress.value = 1;
        }
        else if (count - countLost == 0)
        {
            troopProgress.value = 0;
        }
        else
        {
            troopProgress.value = (float)countLost / count;
        }
    }

    /// <summary>
    /// ht holds an "attacker" table and a "defender" table, and isAttacker picks which one is
    /// shown; a null ht leaves every label unchanged.
    /// </summary>
    public void SetPlayerInfo(Hashtable ht, bool isAttacker )
    {
        if(null == ht)
        {
            return;
        }
        SetPlayerData(isAttacker?ht["attacker"] as Hashtable:ht["defender"] as Hashtable);
        Coordinate coord;
        if(isAttacker)
        {
            coord = new Coordinate(1, 100, 100);
        }
        else
        {
            coord = new Coordinate(1, 101, 100);
        }

        //set up location
        labelK.text = coord.K.ToString();
        labelX.text = coord.X.ToString();
        labelY.text = coord.Y.ToString();
    }

    /// <summary>
    /// Hides each spawned list and label, restores its template name and returns it to
    /// PrefabManagerEx, then empties both tracking lists.
    /// </summary>
    public void Clear()
    {
        _currentChar = 'a';
        {
            // clear it
            foreach (HorizontalTroopList tableEntry in _troopTableEntries)
            {
                tableEntry.Clear();
                GameObject go = tableEntry.gameObject;
                go.SetActive(false);
                go.name = _troopTableEntryName;
                PrefabManagerEx.Instance.Destroy(go);
            }
            _troopTableEntries.Clear();
        }
        {
            // clear it
            foreach (UILabel tableEntry in _troopLabelEntries)
            {
                GameObject go = tableEntry.gameObject;
                go.SetActive(false);
                go.name = _troopLabelEntryName;
                PrefabManagerEx.Instance.Destroy(go);
            }
            _troopLabelEntries.Clear();
        }
    }

    private void SetPlayerData(Hashtable hashtable)
    {
        // A missing name shows the side with the localized "Monster" text.
        if (hashtable.ContainsKey("name"))
        {
            labelName.text = hashtable["name"].ToString();
        }else
        {
            labelName.text = (I2.Loc.ScriptLocalization.Get("Monster"));
        }
        
        if (hashtable.ContainsKey("end_power"))
        {
            // end_power is parsed as an int from its string form, so a non-integer value throws
            // here.
            int end_power = int.Parse(hashtable["end_power"].ToString());
            currentPower.text = end_power.ToString();
            currentPower.gameObject.SetActive(true);
        }
        else
        {
            currentPower.gameObject.SetActive(false);
        }

        if (hashtable.ContainsKey("city_name"))
        {
            cityName.text = hashtable["city_name"] as string;
            cityName.gameObject.SetActive(true);
        }
        else
        {
            cityName.gameObject.SetActive(false);
        }


        // With an alliance the label reads "(ACR) Alliance Name"; without one the whole alliance
        // block is hidden.
        Hashtable alh = hashtable["alliance"] as Hashtable;
        if(null != alh)
        {
            string fullname = alh["name"] as string;
            labelAlliance.text = "(" + alh["acronym"] + ") " + fullname;
            this.allianceDataContainer.SetActive(true);
            allianceDataContainer.SetActive(true);
        }else
        {
            allianceDataContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Each list unsubscribes itself on its first report; the table's reposition flag is set true
    /// only when every current list has positioned set.
    /// </summary>
    void OnTablePositioned(HorizontalTroopList obj)
    {
        obj.OnTablePositioned -= OnTablePositioned;
        bool allReposition = true;
        foreach (var v in _troopTableEntries)
        {
            allReposition &= v.positioned;
        }
        troopTable.repositionNow = allReposition;
    }

}
