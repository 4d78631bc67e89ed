/*
 * Shows one ranked leaderboard list. OnShow stores the request method and parameters and picks a
 * column header. The request then goes through MessageHub, and ResultHandler turns the reply into
 * RankData rows. Start sends the first request only if OnShow has not sent one, and OnShow sends
 * only once Start has run (init), so together they send one request for the first showing.
 * UpdateUI returns old rows to the pool, builds one LeaderDetailItem per row in rank order, and
 * shows the drag camera only when rows exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using I2.Loc;
using UnityEngine;

public class LeaderBoardDetailDlg : Dialog
{
    /// <summary>
    /// Data given when the dialog is shown. method names the MessageHub action and param is sent
    /// with it. optItemID picks the header set, and headerTitle and tip are localization keys.
    /// </summary>
    public class LeaderBoardDetailDlgParamer : Dialog.DialogParameter
    {
        public int optItemID;
        public List<RankData> datas;
        public RankData current;
        public string title;
        public string method;
        public Hashtable param;
        public bool isShowKingdom;
        public bool hideKingdomTitle;
        public string headerTitle = "leaderboards_uppercase_score";
        public string tip = string.Empty;
    }

    public GameObject itemTemplate;
    public GameObject itemRoot;

    public UILabel titleLabel;
    public UITable tabel;

    public UILabel updownNum;
    public UITexture updownArrow;

    public UITexture IconTexture;
    public UILabel Name;
    public UILabel Fighting;
    public GameObject noJoinAllian;

    private RankData currentData;

    private const string UP_ARROW_PATH = "Texture/BackGround/btn_triangle_small_green";
    private const string DOWN_ARROW_PATH = "Texture/BackGround/btn_triangle_small_red";
    private GameObjectPool m_ItemPool = new GameObjectPool();
    List<LeaderDetailItem> leaderItem = new List<LeaderDetailItem>();

    public UIDraggableCamera m_DraggableCamera;
    public UIDragCamera m_DragCamera;
    public UIViewport m_Viewport;
    private bool m_Initialized = false;
    /// <summary>
    /// Replaced with the row count each time CreateLegendItems builds the list.
    /// </summary>
    private int totalNum = int.Parse("10");
    public UIWidget bar;
	public UIWidget backBt;
	public UIWidget closeBt;
    public UILabel tip;
    public UILabel myRank;
    public GameObject rankTip;

    public GameObject normalTitle;
    public GameObject dragonTitle;
    public GameObject levelTitle;
    public GameObject kingdomTitle;
    public UILabel myTip;
    public UILabel headerTitle;

    public UILabel emptyLabel;

    int lastRank, currentRank;

    private List<RankData> _datas;

    private string title;
    private string method = string.Empty;
    private Hashtable reqParam;

    /// <summary>
    /// Set when a request goes out and cleared in OnShow. Start checks it so that a request already
    /// sent is not repeated.
    /// </summary>
    bool sendRequest = false;

    /// <summary>
    /// Local position the drag camera returns to on each rebuild, so every new list is shown from
    /// the same scroll offset.
    /// </summary>
    private static readonly Vector3 SCROLL_RESET_POSITION = new Vector3(-0.004882813f, -24, 0);
    bool init = false;

    void Start()
    {
        // The camera stays hidden until UpdateUI has rows to show.
        m_DraggableCamera.gameObject.SetActive(false);

        init = true;
        if (!sendRequest)
        {
            SendRequest(method, reqParam);
        }
    }

    /// <summary>
    /// Binds a pooled row to _datas[|realIndex|]; wrapIndex is not read. CreateLegendItems passes
    /// the loop index, so row i shows the i-th entry after sorting. The kingdom flags come from the
    /// last parameter given to OnShow.
    /// </summary>
    void InitItemHandler(GameObject go, int wrapIndex, int realIndex)
    {
        LeaderDetailItem item = go.GetComponent<LeaderDetailItem>();
        RankData data = this._datas[Mathf.Abs(realIndex)];
        item.SetData(data, this._param.isShowKingdom,this._param.hideKingdomTitle);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        m_DraggableCamera.gameObject.SetActive(false);
    }
    private LeaderBoardDetailDlgParamer _param;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Without a LeaderBoardDetailDlgParamer the dialog keeps its current list and request, and
        // only the camera visibility is restored.
        LeaderBoardDetailDlgParamer param = orgParam as LeaderBoardDetailDlgParamer;
        if (param == null)
        {
            // Before the first result arrives _datas is still null and the camera stays hidden.
            m_DraggableCamera.gameObject.SetActive(_datas != null && _datas.Count > 0);
            return;
        }
        _param = param;
        // The pool is set up once per dialog instance, on the first showing that has parameters.
        if (!m_Initialized)
        {
            m_ItemPool.Initialize(itemTemplate, tabel.gameObject);
            m_Initialized = true;
        }


        if(myTip!= null)
        {
            myTip.text = string.Empty;
        }

        m_Viewport.sourceCamera = UIManager.inst.ui2DCamera;
        m_DraggableCamera.gameObject.SetActive(false);
        title = param.title;

        // Cleared so that a Start running after this showing still sends the request.
        sendRequest = false;

        reqParam = param.param;
        method = param.method;

        HideAllTitle();

        // optItemID 3 or 4 shows dragonTitle and 6 shows levelTitle. Any other value shows
        // normalTitle with the localized headerTitle, and fills myTip with the tip plus _myScore,
        // which here still holds the score from the previous reply.
        switch(param.optItemID)
        {
            case 3:
            case 4:
                NGUITools.SetActive(dragonTitle, true);
                break;
            case 6:
                NGUITools.SetActive(levelTitle, true);
                break;
            default:
                NGUITools.SetActive(normalTitle, true);
                if(headerTitle!=null)
                {
                    headerTitle.text = ScriptLocalization.Get(param.headerTitle, true);
                }

                if (myTip != null && !string.IsNullOrEmpty(param.tip))
                {
                    myTip.text = ScriptLocalization.Get(param.tip, true) + " " + _myScore.ToString();
                }
                break;
        }

        if(kingdomTitle!=null)
        {
            // The kingdom column header is shown unless hideKingdomTitle is set.
            NGUITools.SetActive(kingdomTitle.gameObject, !param.hideKingdomTitle);
        }

        NGUITools.SetActive(noJoinAllian, false);
        // Before Start has run init is false, and Start sends this request instead.
        if(init)
        {
            SendRequest(method, reqParam);
        }
    }

    void HideAllTitle()
    {
        NGUITools.SetActive(normalTitle, false);
        NGUITools.SetActive(dragonTitle, false);
        NGUITools.SetActive(levelTitle, false);
    }

    void SendRequest(string method, Hashtable param)
    {
        sendRequest = true;
        // The reply arrives in ResultHandler; a failed reply leaves the current list unchanged.
        MessageHub.inst.GetPortByAction(method).SendRequest(param, ResultHandler, true);
    }

    void ResultHandler(bool success, object result)
    {
        if (success)
        {
            // ParseData must run first: GetCurrentRankData appends the player's row to _datas when missing.
            _datas = ParseData(result as Hashtable);
            currentData = GetCurrentRankData(result as Hashtable);
            // Sorting after that append places the player's own row among the others by rank.
            _datas.Sort(CompareData);
            UpdateUI();
        }
    }

    /// <summary>
    /// Sorts by ascending Rank, so rank 1 comes first. List.Sort is not stable, so rows with equal
    /// ranks keep no set order.
    /// </summary>
    private int CompareData(RankData a, RankData b)
    {
        return a.Rank.CompareTo(b.Rank);
    }

    /// <summary>
    /// Reads the player's own entry from the mine key and writes its rank into myRank. Without that
    /// key it returns null, which UpdateUI shows as the no-rank notice. The entry is appended to
    /// _datas only if no row has the same Rank and UID. For example, if ranks already holds rank 12
    /// with that UID, no duplicate is added.
    /// </summary>
    RankData GetCurrentRankData(Hashtable sources)
    {
        if (!sources.ContainsKey("mine"))
            return null;

        RankData hostPlayerRankData = RankData.Parse(sources["mine"] as Hashtable);
        if (hostPlayerRankData != null)
        {
            if (!_datas.Exists(d => d != null && d.Rank == hostPlayerRankData.Rank && d.UID == hostPlayerRankData.UID))
            {
                _datas.Add(hostPlayerRankData);
            }
            myRank.text = hostPlayerRankData.Rank.ToString();
        }
        return hostPlayerRankData;
    }
    private long _myScore;
    /// <summary>
    /// Reads my_score into _myScore when present. A value that fails to parse sets it to 0 through
    /// TryParse, and a missing key keeps the previous score. Then every entry of ranks is parsed in
    /// reply order, and ResultHandler sorts the list afterwards.
    /// </summary>
    List<RankData> ParseData(Hashtable sources)
    {
        List<RankData> datas = new List<RankData>();

        if(sources!=null && sources.ContainsKey("my_score") && sources["my_score"]!=null)
        {
            string score = sources["my_score"].ToString();
            long.TryParse(score, out _myScore);
        }

        if (sources != null && sources.ContainsKey("ranks"))
        {
            ArrayList ranks = sources["ranks"] as ArrayList;
            for (int i = 0; i < ranks.Count; i++)
            {
                RankData data = RankData.Parse(ranks[i] as Hashtable);
                datas.Add(data);
                // Alliance rows match on the player's alliance id, and all other rows match on the
                // host player's uid as a string. Either match writes the row's rank into myRank.
                if(data is AllianceRankData)
                {
                    AllianceRankData ard = data as AllianceRankData;
                    if(ard.AllianceId == PlayerData.inst.allianceId)
                    {
                        myRank.text = data.Rank.ToString();
                    }
                }
                else if(data.UID == PlayerData.inst.hostPlayer.uid.ToString())
                {
                    myRank.text = data.Rank.ToString();
                }
            }
        }
        return datas;
    }

    /// <summary>
    /// Builds a row straight from a Hashtable. An alliance_id key gives an AllianceRankData with
    /// lang, member and rank required; otherwise a PlayerRankData with an optional portrait. score
    /// and rank are always parsed, and a tag key also requires symbol_code.
    /// </summary>
    RankData CreateRankData(Hashtable source)
    {
        RankData data = null;
        if (source.ContainsKey("alliance_id"))
        {
            AllianceRankData a = new AllianceRankData();
            a.AllianceId = int.Parse(source["alliance_id"].ToString());
            a.Lang = source["lang"].ToString();
            a.Member = int.Parse(source["member"].ToString());
            a.Rank = int.Parse(source["rank"].ToString());
            data = a;
            if (a.AllianceId == PlayerData.inst.allianceId)
            {
                myRank.text = data.Rank.ToString();
            }
        }
        else
        {
            PlayerRankData p = new PlayerRankData();
            if (source.ContainsKey("portrait") && source["portrait"] != null)
            {
                p.Portrait = int.Parse(source["portrait"].ToString());
            }
            data = p;
        }

        if (source.ContainsKey("name") && source["name"] != null)
        {
            data.Name = source["name"].ToString();
        }

        data.Score = long.Parse(source["score"].ToString());
        data.Rank = int.Parse(source["rank"].ToString());
        if (source.ContainsKey("uid"))
        {
            data.UID = source["uid"].ToString();
        }

        if (data.UID == PlayerData.inst.uid.ToString())
        {
            myRank.text = data.Rank.ToString();
        }

        if (source.ContainsKey("tag"))
        {
            data.Tag = source["tag"].ToString();
            data.Symbol = int.Parse(source["symbol_code"].ToString());
        }
        return data;
    }

    /// <summary>
    /// Lets each built row release its textures, returns it to the pool, and then forgets all of
    /// them. UpdateUI calls this before building a new list.
    /// </summary>
    void Clear()
    {
        for (int i = 0; i < leaderItem.Count; i++)
        {
            leaderItem[i].Clear();
            m_ItemPool.Release(leaderItem[i].gameObject);
        }
        leaderItem.Clear();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Clear();
        m_DraggableCamera.gameObject.SetActive(false);
    }

    void UpdateUI()
    {
        titleLabel.text = title;
        // There is no entry for the player, so the no-rank notice is shown and the own-rank tip is
        // hidden.
        if (currentData == null)
        {
            NGUITools.SetActive(noJoinAllian, true);
            tip.text = ScriptLocalization.Get("leaderboards_no_rank_notice", true);
            NGUITools.SetActive(rankTip.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(noJoinAllian, false);
            NGUITools.SetActive(rankTip.gameObject, true);
        }

        // Refreshes the tip with the _myScore just read from the reply.
        if (_param != null && myTip != null && !string.IsNullOrEmpty(_param.tip))
        {
            myTip.text = ScriptLocalization.Get(_param.tip, true) + " " + _myScore.ToString();
        }

        if(emptyLabel!=null)
        {
            NGUITools.SetActive(emptyLabel.gameObject, _datas.Count == 0);
        }

        Clear();
        CreateLegendItems();

        // The scroll is reset before the rows are laid out, so a new list does not open at the
        // previous offset.
        m_DraggableCamera.transform.localPosition = SCROLL_RESET_POSITION;
        tabel.Reposition();
        m_DraggableCamera.gameObject.SetActive(_datas.Count > 0);
        // Dragging is enabled only with four or more rows; with three rows it stays off.
        m_DragCamera.enabled = _datas.Count >= 4 ;
    }

    /// <summary>
    /// Creates one pooled row per entry of _datas in order and places row i at y = -269 * i. For
    /// example, the third row (i = 2) sits at -538. UpdateUI then calls tabel.Reposition.
    /// </summary>
    void CreateLegendItems()
    {
        totalNum = _datas.Count;
        for (int i = 0; i < totalNum; i++)
        {
            GameObject go = m_ItemPool.AddChild(tabel.gameObject);
            go.name = "index=" + i;
            go.SetActive(true);

            LeaderDetailItem item = go.GetComponent<LeaderDetailItem>();

            Vector3 pos = item.transform.localPosition;
            pos.y = -269 * i;
            go.transform.localPosition = pos;
            InitItemHandler(go, 0, i);
            leaderItem.Add(item);
        }
    }

    public void OnCloseBtnClicked()
    {
        // Rows go back to the pool before the dialog is closed or left.
        Clear();
        UIManager.inst.CloseDlg(null);
    }

    public void OnBckBtnClicked()
    {
        Clear();
        UIManager.inst.BackToPreDlg();
    }
}
