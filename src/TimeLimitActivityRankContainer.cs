/*
 * One ranking section. SetData fetches the rank rows stored for a given time and mode, adds one
 * row per entry to the grid, and sets the title. It shows the date only in non-normal mode. Rows
 * are kept so Clear can release their icons and destroy them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeLimitActivityRankContainer : MonoBehaviour
{
    public TimeLimitActivityRankItem itemPrefab;
    public UILabel titleLabel;
    public UILabel timeLabel;
    public UIGrid grid;
    public UIScrollView scrollView;

    List<TimeLimitActivityRankItem> items = new List<TimeLimitActivityRankItem>();

    public void SetData(int time, string title, bool isNormal = true)
    {
        // time selects which stored ranking is read. isNormal is also handed to each row to choose
        // its style.
        List<ActivityRankData> fakeData = ActivityManager.Intance.GetCurrentRankData(time, isNormal);
        for (int i = 0; i < fakeData.Count; i++)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
            NGUITools.SetActive(go,true);
            TimeLimitActivityRankItem item = go.GetComponent<TimeLimitActivityRankItem>();
            // Must be set before SetData, because the row picks its backgrounds, crown and rank
            // label from it.
            item.Normal = isNormal;
            item.SetData(fakeData[i]);
            items.Add(item);
        }
        titleLabel.text = title;

        if (!isNormal)
        {
            // The date uses "/" as the separator. Normal mode leaves the label empty.
            timeLabel.text = Utils.FormatTimeYYYYMMDD(time, "/");
        }
        else
        {
            timeLabel.text = string.Empty;
        }
        // Repositions once, after all rows exist.
        grid.Reposition();
    }

    List<ActivityRankData> CreateFakeData()
    {
        List<ActivityRankData> datas = new List<ActivityRankData>();
        for (int i = 0; i < 10; i++)
        {
            ActivityRankData tmp = new ActivityRankData();
            tmp.rank = i + 1;
            tmp.playerName = "Test";
            tmp.acronym = "sss";
            datas.Add(tmp); 
        }
        return datas;
    }

    public void Clear()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Releases each row's loaded icon, then destroys the row GameObject.
            items[i].Clear();
            NGUITools.Destroy(items[i].gameObject);
        }
        items.Clear();
    }
}
