/*
 * Lists a report's battle rounds. SetData clears old entries and shows a no-report message when
 * the data has no "battle_log" table. Otherwise it creates one WarReportRoundEntry per round key,
 * in numeric order. Each entry repositions its own table and reports back. Only when every entry
 * is positioned does the page reposition the outer table, resize the content and reset the scroll
 * view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WarReportRoundSummaryPage : MonoBehaviour, WarReportDetailPage.IReportSubPage
{
    public UITable warReportTable;
    public WarReportRoundEntry roundTemplate;
    public GameObject noBattleReportMessage;
    public UIScrollView scrollView;
    public UIPanel panel;
    public EnvelopContent contentContainer;
    public GameObject layoutBackground;

    private Hashtable _data;
    private char _currentChar = 'a';
    private List<WarReportRoundEntry> _roundEntries = new List<WarReportRoundEntry>();

    public void SetData(Hashtable data)
    {
        _data = data;
        Clear();

        Hashtable battleLog = _data["battle_log"] as Hashtable;
        if (battleLog == null)
        {
            layoutBackground.SetActive(false);
            noBattleReportMessage.SetActive(true);
            return;
        }
        layoutBackground.SetActive(true);
        noBattleReportMessage.SetActive(false);

        long playerUid = PlayerData.inst.uid;

        List<object> roundKeys = new List<object>();
        foreach (var key in battleLog.Keys)
            roundKeys.Add(key);
        // A numeric sort puts key "10" after "2"; in string order it would come before.
        roundKeys.Sort((x, y) => int.Parse(x.ToString()).CompareTo(int.Parse(y.ToString())));

        foreach (var roundKey in roundKeys)
        {
            // Round keys must parse as integers. Entries are created in numeric round order,
            // which the letter names then fix in the table.
            int round = int.Parse(roundKey.ToString());

            GameObject go = NGUITools.AddChild(warReportTable.gameObject, roundTemplate.gameObject);
            WarReportRoundEntry entry = go.GetComponent<WarReportRoundEntry>();
            entry.gameObject.transform.parent = warReportTable.gameObject.transform;
            // The handler is subscribed before SetData, which is the call that starts the entry's
            // reposition.
            entry.OnPosition += OnEntryPosition;
            entry.SetData((battleLog[roundKey] as Hashtable), playerUid, round);
            entry.name = _currentChar.ToString();
            _currentChar++;
            entry.gameObject.SetActive(true);
            
            _roundEntries.Add(entry);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        scrollView.ResetPosition();
        panel.alpha = 1f;
    }

    public void Hide()
    {
        // Hiding only lowers the panel alpha; the object stays active.
        panel.alpha = 0.01f;
    }

    private void OnEntryPosition(WarReportRoundEntry entry)
    {
        entry.OnPosition -= OnEntryPosition;

        // The outer reposition waits for the last entry. Each callback checks all entries and goes
        // ahead only if every one reports positioned.
        bool positioned = true;
        foreach (var t in _roundEntries)
        {
            positioned &= t.positioned;
        }

        if (positioned)
        {
            warReportTable.onReposition += OnReposition;
            warReportTable.repositionNow = true;
        }
    }

    private void OnReposition()
    {
        warReportTable.onReposition -= OnReposition;
        warReportTable.transform.localPosition = new Vector3(0f, 0f, 0f);
        contentContainer.Execute();

        scrollView.ResetPosition();
        panel.alpha = 1f;
    }

    private void Clear()
    {
        _currentChar = 'a';
        foreach (var entry in _roundEntries)
        {
            // Entries are destroyed, the list is emptied, and the letter counter restarts at "a".
            Destroy(entry.gameObject);
        }
        _roundEntries.Clear();
    }
}
