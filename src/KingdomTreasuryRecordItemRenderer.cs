/*
 * Renders one treasury log entry. SetData stores the record type, time and Hashtable, remembers
 * the frame's starting geometry, prepares the pool and calls UpdateUI. UpdateUI builds the
 * localized description and calls ShowSubRecordContent to add one pooled row per resource with a
 * positive amount. It then resizes and shifts the frame to fit. The row count feeds the frame
 * size, so the rows must exist before the height is computed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;

/// <summary>
/// item renderer of kingdom treasury record
/// </summary>
public class KingdomTreasuryRecordItemRenderer : MonoBehaviour
{
    public UILabel recordDesc;
    public UISprite recordFrame;
    public UIGrid grid;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private string _recordType;
    private int _recordTime;
    private Hashtable _recordData;
    private Vector3 _recordFramePosition;
    /// <summary>
    /// Baseline height taken in SetData; UpdateUI compares the new height with it to move the
    /// frame.
    /// </summary>
    private int _recordFrameHeight;

    private Dictionary<int, KingdomTreasuryItemRenderer> _itemDict = new Dictionary<int, KingdomTreasuryItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public void SetData(string recordType, int recordTime, Hashtable recordData)
    {
        _recordType = recordType;
        _recordTime = recordTime;
        _recordData = recordData;

        // Read before UpdateUI changes the frame, so these hold the frame's geometry at the moment
        // SetData is called.
        _recordFramePosition = recordFrame.transform.localPosition;
        _recordFrameHeight = recordFrame.height;

        _itemPool.Initialize(itemPrefab, itemRoot);

        UpdateUI();
    }

    /// <summary>
    /// show sub record content
    /// </summary>
    private void ShowSubRecordContent()
    {
        ClearData();

        // A record without a "resource" table gets no rows, and UpdateUI then sizes the frame as
        // empty.
        Hashtable resHash = _recordData["resource"] as Hashtable;
        if (resHash != null)
        {
            long food = 0L;
            long wood = 0L;
            long ore = 0L;
            long silver = 0L;
            long steel = 0L;

            DatabaseTools.UpdateData(resHash, "food", ref food);
            DatabaseTools.UpdateData(resHash, "wood", ref wood);
            DatabaseTools.UpdateData(resHash, "ore", ref ore);
            DatabaseTools.UpdateData(resHash, "silver", ref silver);
            DatabaseTools.UpdateData(resHash, "steel", ref steel);

            // add resource item
            Dictionary<string, long> resDict = new Dictionary<string, long>();
            resDict.Add("food", food);
            resDict.Add("wood", wood);
            resDict.Add("ore", ore);
            resDict.Add("silver", silver);

            int i = 0;
            foreach (var resType in resDict.Keys)
            {
                // Only positive amounts get a row, so a record with every amount at 0 shows text
                // only.
                if (resDict[resType] > 0)
                {
                    KingdomTreasuryItemRenderer item = CreateItemRenderer(resType, resDict[resType]);
                    _itemDict.Add(i++, item);
                }
            }
        }

        Reposition();
    }

    /// <summary>
    /// update ui
    /// </summary>
    private void UpdateUI()
    {
        // Without data, the description and the frame are left as they were.
        if (_recordData == null)
            return;

        string descId = string.Empty;
        Dictionary<string, string> contentPara = new Dictionary<string, string>();
        // Key "0" is the date for both record kinds; the following keys fill the rest of the
        // chosen template.
        contentPara.Add("0", Utils.FormatTimeYYYYMMDD((int)_recordTime, "-"));
        // date
        if (_recordType == "assign_log")   // record content is "time + king nickname + character nickname"
        {
            // Distribution records fill keys 1 and 2 with the king's and the target's names; any
            // other record type falls to the tax template below.
            descId = "throne_treasury_distribution_history_description";
            string kingNickName = string.Empty;
            string targetNickName = string.Empty;
            DatabaseTools.UpdateData(_recordData, "king", ref kingNickName);
            DatabaseTools.UpdateData(_recordData, "target", ref targetNickName);

            contentPara.Add("1", kingNickName);
            contentPara.Add("2", targetNickName);
        }
        else
        {
            descId = "throne_treasury_tax_history_description";
            string nowKingdomName = string.Empty;
            string targetKingdomName = string.Empty;
            // The ids start at -1 and appear as -1 in the text unless UpdateData writes them.
            // Empty kingdom names fall back to the localized "id_kingdom" text.
            int nowKingdomId = -1;
            int targetKingdomId = -1;
            DatabaseTools.UpdateData(_recordData, "kingdom_name", ref nowKingdomName);
            DatabaseTools.UpdateData(_recordData, "target_kingdom_name", ref targetKingdomName);
            DatabaseTools.UpdateData(_recordData, "kingdom_id", ref nowKingdomId);
            DatabaseTools.UpdateData(_recordData, "target_kingdom_id", ref targetKingdomId);

            contentPara.Add("1", string.IsNullOrEmpty(nowKingdomName) ? Utils.XLAT("id_kingdom") : nowKingdomName);
            contentPara.Add("2", nowKingdomId.ToString());
            contentPara.Add("3", string.IsNullOrEmpty(targetKingdomName) ? Utils.XLAT("id_kingdom") : targetKingdomName);
            contentPara.Add("4", targetKingdomId.ToString());
        }

        // Must run before the height calculation, which reads _itemDict.Count.
        ShowSubRecordContent();

        recordDesc.text = ScriptLocalization.GetWithPara(descId, contentPara, true);

        // caculate the frame height
        float recordFrameHeight = 0f;
        float recordFrameHeightScale = 1f;
        // With no rows, the whole renderer's half-height is doubled and the item area adds
        // nothing. With one or two rows, the item area's half-height counts 2.25 times; with more
        // rows, 1.8 times.
        if (_itemDict.Count <= 0)
        {
            recordFrameHeightScale = 2;
        }
        else if (_itemDict.Count <= 2)  // only has one row
        {
            recordFrameHeight = 2.25f;
        }
        else
        {
            recordFrameHeight = 1.8f;
        }

        // Worked example: renderer extents.y 30 and item-area extents.y 20 with three rows give 30
        // × 1 + 20 × 1.8 = 66. With no rows, extents.y 30 gives 60.
        recordFrame.height = (int)(NGUIMath.CalculateRelativeWidgetBounds(transform).extents.y * recordFrameHeightScale + NGUIMath.CalculateRelativeWidgetBounds(itemRoot.transform).extents.y * recordFrameHeight);
        // recalculate the frame position
        int heightDelta = recordFrame.height - _recordFrameHeight;
        recordFrame.transform.localPosition = new Vector3(_recordFramePosition.x, _recordFramePosition.y - (heightDelta / 2), _recordFramePosition.z);
    }

    /// <summary>
    /// clear the old data
    /// </summary>
    private void ClearData()
    {
        // Hidden rows go back to the pool before the dictionary and the pool are cleared, so each
        // UpdateUI starts with no rows.
        foreach (var item in _itemDict)
        {
            var itemObj = item.Value.gameObject;
            itemObj.SetActive(false);
            _itemPool.Release(itemObj);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    /// <summary>
    /// reposition the grid
    /// </summary>
    private void Reposition()
    {
        // Unlike the treasury popup's Reposition, no scroll view is reset here.
        grid.repositionNow = true;
        grid.Reposition();
    }

    /// <summary>
    /// create a item renderer at runtime
    /// </summary>
    private KingdomTreasuryItemRenderer CreateItemRenderer(string resType, long resAmount)
    {
        GameObject item = _itemPool.AddChild(grid.gameObject);
        item.SetActive(true);
        KingdomTreasuryItemRenderer itemRenderer = item.GetComponent<KingdomTreasuryItemRenderer>();
        itemRenderer.SetData(resType, resAmount);
        return itemRenderer;
    }
}
