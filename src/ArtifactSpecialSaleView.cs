/*
 * Builds the fixed set of three sale slots from ArtifactSalePayload's current list and takes the
 * renderer objects from a pool. UpdateUI first releases the earlier renderers through ClearData
 * and then creates new ones. It then lays out the table and resets the scroll view.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtifactSpecialSaleView : MonoBehaviour
{
    private const int ARTIFACT_SPECIAL_SALE_COUNT = 3;

    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private readonly Dictionary<int, ArtifactSpecialSaleItemRenderer> _itemDict = new Dictionary<int, ArtifactSpecialSaleItemRenderer>();
    private readonly GameObjectPool _itemPool = new GameObjectPool();

    public void UpdateUI()
    {
        Initialize();
        ClearData();

        List<ArtifactSpecialSaleData> list = ArtifactSalePayload.Instance.GetArtifactSpecialSaleDataList();

        // Slots run from 1 to 3. A slot missing from the list, or a null list, gives a null entry,
        // and that renderer shows its empty-sale node. ClearData has already emptied the
        // dictionary, so Add finds no duplicate key.
        for (int i = 1; i <= ARTIFACT_SPECIAL_SALE_COUNT; i++)
        {
            ArtifactSpecialSaleItemRenderer item = CreateItemRenderer(null == list ? null : list.Find(x => x.Slot == i));
            _itemDict.Add(i, item);
        }

        Reposition();
    }

    private void Initialize()
    {
        _itemPool.Initialize(itemPrefab, itemRoot);
    }

    public void ClearData()
    {
        foreach (KeyValuePair<int, ArtifactSpecialSaleItemRenderer> kvp in _itemDict)
        {
            // The renderer's per-second tick is removed before its object goes back to the pool.
            kvp.Value.ClearData();
            GameObject go = kvp.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();

        // ReSharper disable once Unity.InefficientPropertyAccess
        scrollView.gameObject.SetActive(false);
        // ReSharper disable once Unity.InefficientPropertyAccess
        scrollView.gameObject.SetActive(true);
    }

    private ArtifactSpecialSaleItemRenderer CreateItemRenderer(ArtifactSpecialSaleData saleData)
    {
        // The pooled object is parented under the table, so Reposition lays it out with the other
        // slots.
        GameObject go = _itemPool.AddChild(table.gameObject);
        go.SetActive(true);
        ArtifactSpecialSaleItemRenderer item = go.GetComponent<ArtifactSpecialSaleItemRenderer>();
        item.SetData(saleData);
        return item;
    }
}
