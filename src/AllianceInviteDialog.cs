/*
 * Searches for players to invite into the alliance and lists them in a paged, scrolling grid.
 * OnShow and OnSearchButtonClick start a search from offset 0, and dragging the list past its
 * bottom edge requests the next page. The server sends back the lang flag and offset, and the
 * callback stores both for the following request. It then adds one renderer for each uid it has
 * not seen before. InviteSearchData holds one decoded result row.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DB;
using UI;

public class InviteSearchData
{
    public long uid;
    public string name;
    public string language;
    public int power;
    public int portrait;

    /// <summary>
    /// Each field is read from the hashtable by its key through DatabaseTools.UpdateData.
    /// </summary>
    public void Decode(object data)
    {
        var map = data as Hashtable;
        DatabaseTools.UpdateData(map, "uid", ref uid);
        DatabaseTools.UpdateData(map, "name", ref name);
        DatabaseTools.UpdateData(map, "power", ref power);
        DatabaseTools.UpdateData(map, "portrait", ref portrait);
        DatabaseTools.UpdateData(map, "language", ref language);

    }
}
public class AllianceInviteDialog : Dialog
{
    public UIViewport m_Viewport;
    public UIInput m_SearchInput;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public GameObject m_ItemPrefab;
    public GameObject m_Loading;

    private bool m_Language = false;

    private bool m_ShouldResetPosition = false;

    private int m_Offset = 0;

    /// <summary>
    /// Renderers are keyed by player uid, so a player returned on more than one page appears only
    /// once.
    /// </summary>
    private Dictionary<long, AllianceInviteItemRenderer> m_ItemDict = new Dictionary<long, AllianceInviteItemRenderer>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Loading.SetActive(false);
        // The viewport stays hidden until the first response arrives; the callback then shows it.
        m_Viewport.gameObject.SetActive(false);
        m_Viewport.sourceCamera = UIManager.inst.ui2DCamera;
        m_SearchInput.defaultText = I2.Loc.ScriptLocalization.Get("id_search_bar_placeholder", true);
        m_SearchInput.value = string.Empty;
        // Subscribed here and removed in OnHide, so each showing of the dialog adds exactly one
        // handler.
        m_ScrollView.onDragFinished += OnDragFinished;
        m_Language = true;
        m_Offset = 0;
        SendRequest();

    }
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
        m_ScrollView.onDragFinished -= OnDragFinished;
    }

    void OnDragFinished()
    {
        Bounds b = m_ScrollView.bounds;
        Vector3 constraint = m_ScrollView.panel.CalculateConstrainOffset(b.min, b.max);

        // Uses the same -200 threshold as Update, so the loading indicator is visible exactly when
        // releasing the drag would fetch more. Paging leaves the scroll position where it is.
        if (constraint.y <= -200f)
        {
            m_ShouldResetPosition = false;
            SendRequest();
        }
    }

    void Update()
    {
        Bounds b = m_ScrollView.bounds;
        Vector3 constraint = m_ScrollView.panel.CalculateConstrainOffset(b.min, b.max);

        // Zeroing the axes the view cannot scroll along means the indicator reacts only to
        // vertical overshoot.
        if (!m_ScrollView.canMoveHorizontally) constraint.x = 0f;
        if (!m_ScrollView.canMoveVertically) constraint.y = 0f;
        m_Loading.SetActive(constraint.y <= -200f ? true : false);
    }

    void ClearData()
    {
        foreach (AllianceInviteItemRenderer r in m_ItemDict.Values)
        {
            // Destroy takes effect later in the frame, so each item is detached first to drop out
            // of the grid before the next Reposition.
            r.transform.parent = null;
            Destroy(r.gameObject);
        }
        m_ItemDict.Clear();

        m_Viewport.gameObject.SetActive(false);
    }

    public void OnSearchButtonClick()
    {
        // A new search starts from an empty list at offset 0 and resets the scroll position once
        // its results arrive.
        ClearData();

        m_Language = true;
        m_Offset = 0;
        m_ShouldResetPosition = true;
        SendRequest();
    }

    void SendRequest()
    {
        Hashtable data = new Hashtable();
        data["lang"] = m_Language;
        data["offset"] = m_Offset;
        data["context"] = m_SearchInput.value;

        MessageHub.inst.GetPortByAction("Alliance:searchUserByAlliance").SendRequest(data, AllianceMemberListCallback, true);      
    }

    void AllianceMemberListCallback(bool ret, object data)
    {
        try
        {
            Hashtable result = data as Hashtable;
            // The next request sends back the lang flag and offset returned here, so the server
            // decides where the following page starts.
            m_Language = (bool)result["lang"];
            // The offset is expected as a string. If any key is missing or of another type, the
            // exception is caught below, and any rows added before it remain.
            m_Offset = int.Parse(result["offset"] as string);
            m_Viewport.gameObject.SetActive(true);
            ArrayList list = result["res"] as ArrayList;
            for (int i = 0; i < list.Count; ++i)
            {
                InviteSearchData searchData = new InviteSearchData();
                searchData.Decode(list[i]);
                if (!m_ItemDict.ContainsKey(searchData.uid))
                {
                    GameObject go = Utils.DuplicateGOB(m_ItemPrefab);
                    go.SetActive(true);
                    AllianceInviteItemRenderer renderer = go.GetComponent<AllianceInviteItemRenderer>();
                    renderer.SetData(searchData);
                    m_ItemDict.Add(searchData.uid, renderer);
                }
            }
            m_Grid.Reposition();
            if (m_ShouldResetPosition)
            {
                m_ScrollView.ResetPosition();
            }
        }
        catch
        {}
        
    }
}
