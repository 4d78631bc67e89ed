/*
 * Shows the leaderboard menu. Each showing returns the old option rows to the pool and builds
 * seven OptionItem rows, each given its index and the Kingdom board type. It then lays out the
 * grid and resets the scroll. The pool is initialized on the first showing, and rows are released
 * again on hide, close and back.
 */
using System.Collections.Generic;
using UI;
using I2.Loc;
using UnityEngine;

public class LeaderBoardDlg : Dialog
{
    public GameObject itemTemplate;
    public GameObject itemRoot;

    public UILabel title;
    public UIGrid grid;
    public UIScrollView scroll;
    private bool m_Initialized = false;
    private GameObjectPool m_ItemPool = new GameObjectPool();
    List<OptionItem> optItemUI = new List<OptionItem>();
	
	private void Clear()
	{
        for (int i = 0; i < optItemUI.Count; i++)
        {
            optItemUI[i].Clear();
            m_ItemPool.Release(optItemUI[i].gameObject);
        }
        optItemUI.Clear();
	}

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Clear();
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        if (!m_Initialized)
        {
            m_ItemPool.Initialize(itemTemplate, grid.gameObject);
            m_Initialized = true;
        }
        Refresh();
    }

    void Refresh()
    {
        Clear();

        title.text = ScriptLocalization.Get("leaderboards_uppercase_title", true);
        // Exactly seven rows are built, with indexes 0 to 6; the index is the only value that
        // tells them apart here.
        for (int i = 0; i < 7; i++)
        {
            GameObject go = m_ItemPool.AddChild(grid.gameObject);
            go.SetActive(true);
            OptionItem optItem = go.GetComponent<OptionItem>();
            optItemUI.Add(optItem);
            optItem.SetInfo(i, RankBoardDlg.LeaderBoardType.Kingdom);
        }
        // Grid layout runs after all rows are added, and the scroll is reset after the layout.
        grid.Reposition();
        scroll.ResetPosition();
    }

    public void OnCloseBtnClicked()
    {
        Clear();
        UIManager.inst.CloseDlg(null);
    }
	
	public void OnBckBtnClicked()
	{
		Clear();
		UIManager.inst.BackToPreDlg();
	}
}
