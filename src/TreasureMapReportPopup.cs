/*
 * Shows a treasure map report by converting the mail's hashtable into typed report data, writing
 * the coordinates into the mail body text and listing one item renderer per reward.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UI;
using UnityEngine;

public class TreasureMapReportPopup : BaseReportPopup
{
    public class Parameter : BaseReportPopup.Parameter
    {
    }
    
    public class TreasureReportData
    {
        public int k;
        public int x;
        public int y;
        public Dictionary<string,string> rewards;
    }

    public class TreasureReport
    {
        public TreasureReportData data;
    }

    public UIGrid Grid;
    public GameObject ItemPrefab;
    
    TreasureReport _report;
    List<TreasureItemRenderer> _items = new List<TreasureItemRenderer>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Round-trips the hashtable through JSON so JsonFx can fill TreasureReport; the hashtable
        // therefore needs a "data" object with x, y and a rewards map of strings.
        var json = Utils.Object2Json(param.hashtable);
        _report = JsonReader.Deserialize<TreasureReport>(json);

        if (mailcontent)
        {
            var coordinates = string.Format("X:{0} Y:{1}", _report.data.x, _report.data.y);
            // The coordinates replace the body's first placeholder, e.g. x 12 and y 34 give "X:12
            // Y:34".
            mailcontent.text = string.Format(maildata.GetBodyString(), coordinates);
        }

        if (headerTexture)
        {
            BuilderFactory.Instance.Build(headerTexture, "Texture/GUI_Textures/mail_report_winner", null, false, true, true, string.Empty);
        }

        UpdateItems();
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    void ClearItems()
    {
        foreach (var item in _items)
        {
            item.gameObject.SetActive(true);
            // Each item is detached before Destroy, because Unity destroys objects only at the end
            // of the frame and Grid.Reposition would otherwise still lay out the old items.
            item.transform.parent = null;
            Destroy(item.gameObject);
        }
        _items.Clear();
    }

    void UpdateItems()
    {
        ClearItems();
        foreach (var item in _report.data.rewards)
        {
            var go = Utils.DuplicateGOB(ItemPrefab);
            go.SetActive(true);

            // Each reward key is an item id and each value an amount, both stored as strings;
            // int.Parse throws on a non-integer.
            var itemId = int.Parse(item.Key);
            var amount = int.Parse(item.Value);
            var ren = go.GetComponent<TreasureItemRenderer>();
            ren.SetData(itemId, amount);
            _items.Add(ren);
        }

        Grid.Reposition();
    }
}
