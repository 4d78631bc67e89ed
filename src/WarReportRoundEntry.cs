/*
 * Renders one battle round. SetData clears earlier labels, titles the round, and clones the
 * casualty template once for each troop type under each side's key, marking the player's own side.
 * It then asks the table to reposition. When that finishes, it resizes the envelope and raises
 * OnPosition, so the owning page can wait for every round before laying out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WarReportRoundEntry : MonoBehaviour 
{
    public UITable casualtyTable;
    public UILabel roundTitle;
    public TroopCasualtyLabel casualtyTemplate;
    public EnvelopContent envelopContentContainer;

    /// <summary>
    /// Spawned labels are named "a", "b", "c" and so on in creation order; Clear restarts the
    /// sequence at "a".
    /// </summary>
    private char _currentChar = 'a';
    private List<TroopCasualtyLabel> _casualtyList = new List<TroopCasualtyLabel>();

    public bool positioned { get; private set; }

    public System.Action<WarReportRoundEntry> OnPosition;

    public void Start()
    {

    }

    public void SetData(System.Collections.Hashtable data, long playerUid, int round)
    {
        Clear();

        roundTitle.text = I2.Loc.ScriptLocalization.Get("Round", true) + " " + round.ToString();

        foreach (var key in data.Keys)
        {
            long objKey;
            // A side counts as the player's only if its key parses as a long equal to the player's
            // uid.
            bool isMyLog = long.TryParse(key.ToString(), out objKey) && objKey == playerUid;

            System.Collections.Hashtable troopData = data[key] as System.Collections.Hashtable;
            if (troopData == null)
                continue;

            foreach (var key2 in troopData.Keys)
            {
                TroopInfo technoData = TroopInfoManager.Instance.GetTroopInfo(key2.ToString());

                System.Collections.Hashtable targetData = troopData[key2] as System.Collections.Hashtable;
                if (targetData == null)
                    continue;

                GameObject go = NGUITools.AddChild(casualtyTable.gameObject, casualtyTemplate.gameObject);
                TroopCasualtyLabel label = go.GetComponent<TroopCasualtyLabel>();
                // A missing kill count becomes 0.
                int kill = targetData.ContainsKey("kill") ? int.Parse(targetData["kill"].ToString()) : 0;
                TroopInfo target = TroopInfoManager.Instance.GetTroopInfo(targetData["attackee"].ToString());

                label.name = _currentChar.ToString();
                _currentChar++;
                label.gameObject.SetActive(true);

                label.SetData(0, technoData, 0, target, kill, isMyLog);
                _casualtyList.Add(label);
            }
        }

        // OnReposition removes itself, so each SetData gets exactly one callback from this
        // reposition.
        casualtyTable.onReposition += OnReposition;
        casualtyTable.repositionNow = true;
    }

    private void Clear()
    {
        _currentChar = 'a';
        positioned = false;
        foreach (var entry in _casualtyList)
        {
            entry.transform.parent = null;
            Destroy(entry.gameObject);
        }
        _casualtyList.Clear();
    }

    private void OnReposition()
    {
        casualtyTable.onReposition -= OnReposition;
        casualtyTable.transform.localPosition = new Vector3(0f, 0f, 0f);
        envelopContentContainer.Execute();
        // positioned stays false from Clear until this callback. The summary page reads it to know
        // when all rounds are laid out.
        positioned = true;

        if (OnPosition != null)
        {
            OnPosition(this);
        }
    }
}
