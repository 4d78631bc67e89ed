/*
 * Keeps a strip of NGUI tabs in step with a single selection. Each TabButton pairs normal and
 * selected objects, and only one selected object is meant to be active. OnTabSelected finds the
 * clicked tab by matching UIButton.current to a tab's normal object. SetCurrentTab selects by ID
 * instead. Both first return any active selected tab to normal, then raise onTabSelected with
 * selection. ShowButton reveals the first count tabs and keeps the current selection when it is
 * within range.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PageTabsMonitor : MonoBehaviour
{
    [System.Serializable]
    public class TabButton                       //用于记录当前列表中有效Tab按钮的状态
    {
        public int mID;
        public GameObject mNormal;
        public GameObject mSelected;
        public GameObject mDisabled;
    }

    public List<TabButton> mTabs = new List<TabButton>();
    public System.Action<int> onTabSelected;
    public int selection = -1;

    public void OnTabSelected()                  //当Tab按钮按下时调用，通过与当前选中的Selected对象和Normal对象的比较，以确认点击的Tab按钮ID。
    {
        foreach (TabButton tb in mTabs)
        {
            if (tb.mSelected.activeSelf)
            {
                tb.mSelected.SetActive(false);
                tb.mNormal.SetActive(true);
            }

            // If no tab matches, selection keeps its previous value and the callback still fires
            // with it.
            if (UIButton.current.gameObject == tb.mNormal)
            {
                tb.mSelected.SetActive(true);
                tb.mNormal.SetActive(false);
                selection = tb.mID;
            }
        }

        if (onTabSelected != null)
        {
            onTabSelected(selection);
        }

    }

    public void SetCurrentTab(int tabID, bool bCallAction = true)
    {
        foreach (TabButton tb in mTabs)
        {
            if (tb.mSelected.activeSelf)
            {
                tb.mSelected.SetActive(false);
                tb.mNormal.SetActive(true);
            }

            if (tabID == tb.mID)
            {
                tb.mSelected.SetActive(true);
                tb.mNormal.SetActive(false);
                selection = tb.mID;
            }
        }

        // Passing false changes the visuals and selection without notifying listeners.
        if (bCallAction && onTabSelected != null)
        {
            onTabSelected(selection);
        }
    }

    public void ShowButton(int count)                     //显示有效的Tab按钮
    {
        HideAllButtons();
        for (int i = 0; i < count && i < mTabs.Count; i++)
        {
            mTabs[i].mNormal.SetActive(true);
            mTabs[i].mSelected.SetActive(false);
        }
        // Here selection is used as an index into mTabs, so it names the same tab only when each
        // mID equals its position.
        if (selection >= 0 && selection < count)
        {
            mTabs[selection].mNormal.SetActive(false);
            mTabs[selection].mSelected.SetActive(true);
        }
        else
        {
            selection = -1;
        }

    }

    /// <summary>
    /// mDisabled objects are left as they are.
    /// </summary>
    public void HideAllButtons()              //隐藏所有Tab按钮
    {
        foreach (TabButton tb in mTabs)
        {
            tb.mSelected.SetActive(false);
            tb.mNormal.SetActive(false);
        }

    }
}
