/*
 * Shows the leaderboard entrance screen for either the kingdom or the world board. OnOpen stores
 * the parameter. Each OnShow lays out the side bars, fills the grid with one pooled
 * RankEntranceItem per category, and asks the server for the summary; RefreshData hands that reply
 * to every item together with the board type. Hiding, closing or going back returns the items to
 * the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;


public class RankBoardDlg : Dialog
{
    public class Parameter:Dialog.DialogParameter
    {
        public LeaderBoardType LeaderBoardType;
    }

    public enum LeaderBoardType
    {
        Kingdom,
        World,
    }

    public GameObject itemTemplate;
    public GameObject itemRoot;
    public UILabel title;
    public UIGrid grid; 
    public UIScrollView scroll;
    [SerializeField] private UIPanel leftBar;
    [SerializeField] private UIPanel rightBar;

    /// <summary>
    /// Reference width-to-height ratio, about 1.78.
    /// </summary>
    private const float DEFAULT_DESIGN_RATIO = 1200f / 675f;

    private bool m_ItemPoolInitialized = false;
    private GameObjectPool m_ItemPool = new GameObjectPool();
    private List<RankEntranceItem> optItemUI = new List<RankEntranceItem>();
    private float m_DesignResolutionRatio = DEFAULT_DESIGN_RATIO;
    private bool hasOpen = false;

    private Parameter _Parameter; 

    /// <summary>
    /// Each item is hidden before its object returns to the pool, and the list is emptied so the
    /// next InitItems starts from zero.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < optItemUI.Count; i++)
        {
            optItemUI[i].Clear();
            m_ItemPool.Release(optItemUI[i].gameObject);

        }
        optItemUI.Clear();
    }


    /// <summary>
    /// Scales down only for screens narrower than the design ratio: a 4:3 screen (1.333) gives
    /// 1.333 / 1.778 = 0.75, and a wider screen gives 1. If the transform's x and y scale both
    /// already equal that value, 1 is returned instead.
    /// </summary>
    private float getAdjustValue()
    {
        float screenRatio = Screen.width * 1.0f / Screen.height;
        float adjustValue = screenRatio / m_DesignResolutionRatio;
        if (screenRatio >= m_DesignResolutionRatio)
        {
            adjustValue = 1f;
        }

        if (adjustValue != this.transform.localScale.x|| adjustValue != this.transform.localScale.y)
        {
            return adjustValue;
        }

        return 1.0f;
    }

    /// <summary>
    /// With a 1000-wide scroll panel and a 600-wide bar texture, x = 500 - 300 = 200 and
    /// panelMarginX = 600 - 500 = 100. Each bar panel is then 130 wide and clipped at -200 - 50 =
    /// -250, keeping the scroll panel's vertical clip offset.
    /// </summary>
    private void initBar()
    {
        var scrollPanel = scroll.gameObject.GetComponent<UIPanel>();
        var texture = leftBar.gameObject.GetComponentInChildren<UITexture>();

        float barWidth = texture.width;

        float x = scrollPanel.width / 2 - barWidth / 2;
        float panelMarginX = barWidth - scrollPanel.width / 2;

        float height = scrollPanel.height ;
        leftBar.SetRect(0, 0, panelMarginX + 30, height);

        leftBar.clipOffset = new Vector2(-x - panelMarginX / 2 , scrollPanel.clipOffset.y);


        Vector2 scale = new Vector2(texture.transform.parent.localScale.x, texture.transform.parent.localScale.y);
        // The UV window takes the parent's scale, right-aligned and vertically centred: scale
        // (0.8, 0.9) gives offset (0.2, 0.05). Only the left bar's texture gets this adjustment.
        Vector2 uvOffset = new Vector2(1 - scale.x, (1 - scale.y) / 2f);
        texture.uvRect = new Rect(uvOffset, scale);

        rightBar.SetRect(0, 0, panelMarginX + 30, height);
        rightBar.clipOffset = new Vector2(-x - panelMarginX / 2, scrollPanel.clipOffset.y);       
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        _Parameter = orgParam as Parameter;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Clear();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        initBar();


        // The pool is bound to the template once per dialog instance; Clear then releases anything
        // left over from an earlier show.
        if (!m_ItemPoolInitialized)
        {
            m_ItemPool.Initialize(itemTemplate, grid.gameObject);
            m_ItemPoolInitialized = true;
        }
        Clear();

        title.text = ScriptLocalization.Get("leaderboards_uppercase_title", true);
        InitItems();

		// The board type picks the action. The items already exist at this point, so RefreshData
		// finds all of them.
		var method = _Parameter.LeaderBoardType ==LeaderBoardType.Kingdom ? "player:loadAllLeaderboard":"player:loadAllLeaderboardForGlobal";

        MessageHub.inst.GetPortByAction(method).SendLoader(null,RefreshData ,true);
    }

    /// <summary>
    /// A failed request or a reply that is not a Hashtable becomes null, and each item then draws
    /// nothing.
    /// </summary>
    private Hashtable initData(bool result, object sourceData)
    {
        Hashtable data = sourceData as Hashtable;

        if (!result || data == null)
        {
            return null;
        }

        return data;
    }

    private void RefreshData(bool result, object oriData)
    {
        Hashtable data = initData(result, oriData);

        foreach (var item in optItemUI)
        {
            item.SetInfo(data,_Parameter.LeaderBoardType);
        }

    }

    private void InitItems()
    {
        for (int i = 0; i < RankEntranceItem.CATEGORY_MAX; i++)
        {
            GameObject go = m_ItemPool.AddChild(grid.gameObject);
            go.SetActive(true);
            RankEntranceItem optItem = go.GetComponent<RankEntranceItem>();
            optItemUI.Add(optItem);
            optItem.InitItem(i);
        }

        grid.Reposition();

        // The scroll view is reset only on the first show; later shows skip the reset.
        if (!hasOpen)
        {
            scroll.ResetPosition();
            hasOpen = true;
        }
    }

    public void OnCloseBtnClicked()
    {
        Clear();
        UIManager.inst.CloseDlg();
    }

    public void OnBckBtnClicked()
    {
        Clear();
        UIManager.inst.BackToPreDlg();
    }

    public void OnButtonWorldRankClicked()
    {
        var param = new RankBoardDlg.Parameter();
        param.LeaderBoardType = LeaderBoardType.World;

        UIManager.inst.OpenDlg("LeaderBoard/WorldLeaderRankBoardDlg", param, true, true, true);
    }
}
