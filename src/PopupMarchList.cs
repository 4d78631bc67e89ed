/*
 * Lists the player's marches from DB_March.marchOwner, using one pooled bar per march. SetInfo
 * runs on open, on show, and on every march change or removal while the dialog is enabled. The
 * bars are bound by setting marchId.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using UI;

public class PopupMarchList : Dialog
{
    [System.Serializable]
    protected class Panel
    {
        public UITable table;
        public UIScrollView scrollView;
        public UIButton BT_Back;
        public UIButton BT_Close;
    }
    public enum MarchListState
    {
        PVP,
        PVE
    }
    public const string MARCH_LIST_STATE = "march_list_state";

    [SerializeField] Panel panel;
    public MarchListItemBar listItemOrg;
    /// <summary>
    /// Bars are created once and reused; an index here matches the same index in marchOwner.
    /// </summary>
    List<MarchListItemBar> _itemBars = new List<MarchListItemBar>();

    public void OnEnable()
    {
        DBManager.inst.DB_March.onDataChanged += DataChanged;
        DBManager.inst.DB_March.onDataRemoved += SetInfo;
        panel.scrollView.onStoppedMoving += OnScrollStropMoving;
    }

    public void OnDisable()
    {
        DBManager.inst.DB_March.onDataChanged -= DataChanged;
        DBManager.inst.DB_March.onDataRemoved -= SetInfo;
        panel.scrollView.onStoppedMoving -= OnScrollStropMoving;
    }

    void DataChanged(long marchId)
    {
        SetInfo();
    }

    public void OnBackButtonPressed()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void OnCloseButtonPressed()
    {
        UIManager.inst.CloseDlg();
    }

    public void SetInfo()
    {
        List<long> marchIds = DBManager.inst.DB_March.marchOwner;
        // New bars are added only when there are more marches than bars, and only then is the
        // table repositioned.
        if (_itemBars.Count < marchIds.Count)
        {
            for (int i = _itemBars.Count; i < marchIds.Count; i++)
            {
                GameObject obj = NGUITools.AddChild(panel.table.gameObject, listItemOrg.gameObject);
                obj.name = i.ToString();
                MarchListItemBar item = obj.GetComponent<MarchListItemBar>();
                _itemBars.Add(item);
                obj.SetActive(true);
            }
            panel.table.repositionNow = true;
            panel.scrollView.ResetPosition();
        }

        for (int i = 0; i < marchIds.Count; i++)
        {
            // Bar i shows march i; bars beyond the march count are hidden, not destroyed.
            _itemBars[i].marchId = marchIds[i];
            _itemBars[i].gameObject.SetActive(true);
        }

        for (int i = marchIds.Count; i < _itemBars.Count; i++)
        {
            _itemBars[i].gameObject.SetActive(false);
        }

        panel.scrollView.ResetPosition();
    }

    /// <summary>
    /// Re-lays out the table whenever scrolling stops.
    /// </summary>
    public void OnScrollStropMoving()
    {
        panel.table.repositionNow = true;
    }

    void OnItemBarDispose()
    {
        panel.table.repositionNow = true;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        SetInfo();
    } 

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        SetInfo();
    }
}
