/*
 * Builds the individual ranking history list for the fallen knight event and follows the same path
 * as the alliance popup. It reads the "user_history" entry of the knight data history and creates
 * rows of type 1. OnShow initializes the row pool and then fills the list. ShowRankInfoList and
 * OnHide both empty the list through ClearData. Rows are tracked in itemDict so that each one can
 * go back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

public class FallenKnightIndividualRankPopup : Popup {

    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;
    public UILabel noRankTipInfo;

    /// <summary>
    /// Rows from the current build, keyed by rank time plus a running index, so ClearData can
    /// release every one of them.
    /// </summary>
    private Dictionary<string, FallenKnightRankListItemRenderer> itemDict = new Dictionary<string, FallenKnightRankListItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The pool gets its prefab and parent before any row is requested from it.
        itemPool.Initialize(itemPrefab, itemRoot);

        ShowRankInfoList();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
    
    private void ShowRankInfoList()
    {
        // Earlier rows are released first, so showing the popup again does not stack a second set
        // of rows.
        ClearData();
        
        ArrayList datas = new ArrayList();
        Hashtable lastHistory = ActivityManager.Intance.knightData.history;
        int index = 0;

        List<KeyValuePair<int, ArrayList>> tempList = new List<KeyValuePair<int, ArrayList>>();
        if (lastHistory != null && lastHistory.Count > 0)
        {
            // Parses the user history; with no history, datas stays an empty list and only the
            // no-rank tip is shown.
            DatabaseTools.CheckAndParseOrgData(lastHistory["user_history"], out datas);
        }
        if (datas != null && datas.Count > 0)
        {
            
            foreach (var h in datas) 
            {
                // Only Hashtable entries are read; each key is a rank time, and its value parses
                // into the list of ranked names.
                var dic = h as Hashtable;
                if (dic != null)
                {
                    var enumerator = dic.Keys.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var key = enumerator.Current.ToString();
                        var rankList = new ArrayList();
                        int keyInt = 0;
                        // A key that fails to parse leaves keyInt at 0, so that entry sorts to the
                        // end.
                        int.TryParse(key, out keyInt);
                        DatabaseTools.CheckAndParseOrgData(dic[key], out rankList);
                        if (rankList != null)
                        {
                            KeyValuePair<int, ArrayList> keyValuePair = new KeyValuePair<int, ArrayList>(keyInt, rankList);
                            // A pair is kept only when its value parsed into a list, so entries
                            // that did not parse give no row.
                            tempList.Add(keyValuePair);
                        }
                    }
                }
            }

            tempList.Sort(SortByRankTime);
            for (int i = 0; i < tempList.Count; i++)
            {
                var item = CreateItemRenderer(1, tempList[i].Value , tempList[i].Key.ToString());
                // The appended index keeps dictionary keys distinct, e.g. two entries with time
                // "800" become "8000" and "8001", so Add does not throw.
                itemDict.Add(tempList[i].Key.ToString() + index++, item);
            }
        }
        else
        {
            noRankTipInfo.gameObject.SetActive(true);
        }
        Reposition();
    }

    /// <summary>
    /// Takes a pooled row, parents it to the table for layout, activates it, and passes the rank
    /// type, the names and the time string to its renderer.
    /// </summary>
    private FallenKnightRankListItemRenderer CreateItemRenderer(int type, ArrayList rankList, string rankTime)
    {
        var item = itemPool.AddChild(table.gameObject);
        item.SetActive(true);
        var render = item.GetComponent<FallenKnightRankListItemRenderer>();
        

        render.SetData(type , rankList , rankTime);
        return render;
    }

    private void ClearData()
    {
        foreach (var dicItem in itemDict)
        {
            var itemObj = dicItem.Value.gameObject;
            itemObj.SetActive(false);
            itemPool.Release(itemObj);
        }
        itemDict.Clear();
        itemPool.Clear();
    }
    
    /// <summary>
    /// Forces the table to lay out the rows at once and moves the scroll view back to its start;
    /// toggling the object reruns its enable handlers.
    /// </summary>
    void Reposition()
    {
        this.table.repositionNow = true;
        this.table.Reposition();
        this.scrollView.ResetPosition();
        this.scrollView.gameObject.SetActive(false);
        this.scrollView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Comparison for List.Sort that puts the larger key first, e.g. 2, 9, 4 sorts to 9, 4, 2.
    /// </summary>
    private int SortByRankTime(KeyValuePair<int, ArrayList> a1, KeyValuePair<int, ArrayList> a2)
    {
        if (a1.Key > a2.Key)
        {
            return -1;
        }
        else if (a1.Key == a2.Key)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }
}
