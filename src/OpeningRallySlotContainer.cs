/*
 * Builds six rally slots in a table at start, then resets the scroll view after a short delay. Any
 * slot's open callback lays out the table again. Clear empties each slot and drops it from the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpeningRallySlotContainer : MonoBehaviour
{
    public OpeningRallySlotItem itemPrefab;
    public UIScrollView scroll;
    public UITable tabel;
    private List<OpeningRallySlotItem> items = new List<OpeningRallySlotItem>();

    void Start()
    {
        for (int i = 0; i < 6; i++)
        {
            var item = GetItem();
            items.Add(item);
            // Must be set before SetData, because the slot copies this delegate into its joined
            // item inside SetData; assigned later, the joined item would keep null.
            item.OnOpenCallBackDelegate = OnOpenHandler;
            item.SetData(i);
        }

        tabel.Reposition();

        Utils.ExecuteInSecs(0.01f, () =>
        {
            scroll.ResetPosition();
        });
    }

    private void OnOpenHandler()
    {
        tabel.repositionNow = true;
        tabel.Reposition();
    }

    private OpeningRallySlotItem GetItem()
    {
        GameObject gob = Utils.DuplicateGOB(itemPrefab.gameObject, tabel.transform);
        OpeningRallySlotItem slot = gob.GetComponent<OpeningRallySlotItem>();
        NGUITools.SetActive(gob, true);

        return slot;
    }

    public void Clear()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Clear();
            NGUITools.SetActive(items[i].gameObject, false);

            items[i].transform.parent = this.transform;
            Destroy(items[i]);
        }
        items.Clear();
    }
}
