/*
 * Shows alliance feed entries in a table. Show clears the old rows, requests
 * "Alliance:loadAllianceDynamic" for the player's uid, and on success activates the panel. If the
 * player has alliance data, it first adds an announcement entry built locally, then one row per
 * response entry, and finally lays out the table. Hide deactivates the panel and destroys the
 * rows. m_ItemList holds every spawned row so ClearData can remove them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AllianceNewsfeed : MonoBehaviour {
    public UIScrollView m_ScrollView;

    public UITable m_Table;

    public GameObject m_AnnoucePrefab;

    public GameObject m_NewsfeedPrefab;

    private List<AllianceFeedComponent> m_ItemList = new List<AllianceFeedComponent>();

    /// <summary>
    /// Selects which prefab AddItem instantiates.
    /// </summary>
    private enum MsgType
    {
        Announcement = 0,
        Newsfeed = 1,
    }

    public void Show()
    {
        this.ClearData();
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);

        // The panel is activated only on success. On failure the rows stay cleared and the panel
        // keeps its current active state.
        MessageHub.inst.GetPortByAction("Alliance:loadAllianceDynamic").SendRequest(postData, (bool success, object orgData) =>
        {
            if (success)
            {
                gameObject.SetActive(true);
                var allianceData = PlayerData.inst.allianceData;
                if (allianceData != null)
                {
                    // The announcement is wrapped in the same shape as server entries, with a
                    // type, an ArrayList of data holding the announcement text, and the server
                    // timestamp as a string. The feed component reads it like any other entry.
                    Hashtable table = new Hashtable();

                    table.Add("type", "announcement");

                    ArrayList data = new ArrayList();
                    data.Add(allianceData.announcement);

                    table.Add("data", data);
                    table.Add("time", NetServerTime.inst.ServerTimestamp.ToString());
                    this.AddItem(MsgType.Announcement, table);
                }

                // load data
                this.UpdateList(orgData as ArrayList);
                // Layout runs once after the announcement and all feed rows are added.
                this.m_Table.Reposition();
                this.m_ScrollView.ResetPosition();
            }
        }, true);
    }

    private void ClearData()
    {
        foreach (var item in m_ItemList)
        {
            item.transform.parent = null;
            item.gameObject.SetActive(false);
            GameObject.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    /// <summary>
    /// A null response, or one that is not an ArrayList, adds nothing. Each element is cast to
    /// Hashtable before being handed to AddItem.
    /// </summary>
    private void UpdateList(ArrayList data)
    {
        if (data == null)
            return;

        for (int i = 0; i < data.Count; i++)
        {
            AddItem(MsgType.Newsfeed, data[i] as Hashtable);
        }
    }

    private void AddItem(MsgType type, Hashtable data)
    {
        GameObject go = null;
        if (type == MsgType.Announcement)
        {
            go = GameObject.Instantiate(m_AnnoucePrefab) as GameObject;
        }
        else if (type == MsgType.Newsfeed)
        {
            go = GameObject.Instantiate(m_NewsfeedPrefab) as GameObject;
        }

        // go stays null only when type matches neither enum value.
        if (go)
        {
            go.SetActive(true);
            // Parenting to the table and resetting the local transform leaves positioning to the
            // table's Reposition.
            go.transform.parent = m_Table.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            var comp = go.GetComponent<AllianceFeedComponent>();
            comp.FeedData<AllianceFeedComponentData>(data);
            m_ItemList.Add(comp);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        this.ClearData();
    }
}
