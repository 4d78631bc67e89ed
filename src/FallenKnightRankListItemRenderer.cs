/*
 * Shows one rank-time row: a date header and numbered names from a list. The data comes in through
 * SetData, and UpdateUI draws the row from the stored values at once.
 */
using UnityEngine;
using System.Collections;

public class FallenKnightRankListItemRenderer : MonoBehaviour {
    
    [System.Serializable]
    public class ItemInfo
    {
        public UILabel rankNumberLabel;
        public UILabel displayedNameLabel;
    }
    
    /// <summary>
    /// Shows the row's rank time, which must be numeric text because UpdateUI parses it as a long
    /// before formatting it.
    /// </summary>
    public UILabel rankedTimeLabel;
    public ItemInfo[] subItemInfos;

    private ArrayList rankedList;
    private int rankType;
    private string rankedTime;

    /// <summary>
    /// Stores the rank type, the name list and the time string, then redraws at once; the type is
    /// only stored.
    /// </summary>
    public void SetData(int type, ArrayList rankList, string rankedTime)
    {
        this.rankedList = rankList;
        this.rankType = type;
        this.rankedTime = rankedTime;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Formats the parsed time as year/month/day, with "/" as the separator.
        rankedTimeLabel.text = Utils.FormatTimeYYYYMMDD(long.Parse(rankedTime), "/");
        // Names are drawn only when there are enough sub-items for all of them; otherwise no name
        // label is changed. Sub-items past the list length keep their old text.
        if (subItemInfos.Length >= rankedList.Count)
        {
            string itemStr = string.Empty;
            for (int i = 0; i < rankedList.Count; i++)
            {
                subItemInfos[i].displayedNameLabel.text = string.Empty;
                itemStr = rankedList[i].ToString();
                if (string.IsNullOrEmpty(itemStr))
                {
                    // An empty entry is shown as "~", so its slot still gets a rank number.
                    subItemInfos[i].displayedNameLabel.text = "~";
                }
                else
                {
                    subItemInfos[i].displayedNameLabel.text = itemStr;
                }
                if (!string.IsNullOrEmpty(subItemInfos[i].displayedNameLabel.text))
                {
                    // Ranks count from 1, e.g. the third name gets "NO.3".
                    subItemInfos[i].rankNumberLabel.text = "NO." + (i + 1);
                    subItemInfos[i].rankNumberLabel.transform.parent.gameObject.SetActive(true);
                }
            }
        }
    }
}
