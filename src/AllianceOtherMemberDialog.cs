/*
 * Shows another alliance's members grouped under rank headers. The first show reads the alliance
 * and nominate flag from its parameter, requests member info from the server, and builds the
 * headers when the reply arrives. Later shows reuse them. While shown, a king appointment event
 * closes the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class AllianceOtherMemberDialog : Dialog
{
    public class Parameter : DialogParameter
    {
        public DB.AllianceData allianceData;
        public bool nominate;
    }

    public UIViewport m_Viewport;
    public UIScrollView m_ScrollView;
    public UITable m_Table;
    public GameObject m_HeaderPrefab;

    private DB.AllianceData m_AllianceData;
    private List<IAllianceRankHeader> m_HeaderList = new List<IAllianceRankHeader>();
    private bool m_Nominate;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Only the first show fetches, because m_AllianceData stays set afterwards.
        if (m_AllianceData == null)
        {
            Parameter param = orgParam as Parameter;

            m_AllianceData = param.allianceData;
            m_Nominate = param.nominate;

            Hashtable ht = new Hashtable();
            ht["alliance_id"] = m_AllianceData.allianceId;
            MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(ht, (ret, data) => {
                // Headers are built whatever the reply's result flag says.
                InitializePage();
            }, true);
        }

        MessageHub.inst.GetPortByAction("wonder:appointKing").AddEvent(OnKingAppointed);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        MessageHub.inst.GetPortByAction("wonder:appointKing").RemoveEvent(OnKingAppointed);
    }

    private void OnKingAppointed(object param)
    {
        UIManager.inst.CloseDlg();
    }

    void ClearData()
    {
        foreach (IAllianceRankHeader renderer in m_HeaderList)
        {
            // Each header is detached before the destroy, so the table stops laying it out
            // immediately.
            renderer.gameObject.transform.parent = null;
            DestroyObject(renderer.gameObject);
        }
        m_HeaderList.Clear();
    }

    void InitializePage()
    {
        ClearData();

        m_Viewport.sourceCamera = UIManager.inst.ui2DCamera;
        m_Viewport.gameObject.SetActive(true);

        // Headers are added top to bottom in this order, and only the first one starts expanded.
        AddRankHeader(m_AllianceData, 6, true);
        AddRankHeader(m_AllianceData, 4, false);
        AddRankHeader(m_AllianceData, 3, false);
        AddRankHeader(m_AllianceData, 2, false);
        AddRankHeader(m_AllianceData, 1, false);

        m_Table.Reposition();
        m_ScrollView.ResetPosition();
    }

    void AddRankHeader(DB.AllianceData allianceData, int title, bool expand)
    {
        GameObject source = Utils.DuplicateGOB(m_HeaderPrefab, m_Table.transform);
        source.SetActive(true);

        // Each header is a prefab copy under the table, reached through its IAllianceRankHeader
        // component.
        IAllianceRankHeader header = source.GetComponent(typeof(IAllianceRankHeader)) as IAllianceRankHeader;
        header.SetNominate(m_Nominate);
        header.SetData(allianceData, title, expand, OnHeaderClicked);

        m_HeaderList.Add(header);
    }

    void OnHeaderClicked()
    {
        // Expanding or collapsing a header changes its height, so the table lays its rows out
        // again.
        m_Table.Reposition();
    }
}
