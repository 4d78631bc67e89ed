/*
 * Lets the player pick one of up to six rally arrival time options, each shown as a check mark.
 * ShowPopup activates the first setTimerCount option rows, hides the rest, clears every mark and
 * marks the given index. ClickToggle moves the single mark. OnSetButtonClick reports the marked
 * index through onSetTime and hides the popup.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// 到达时间分配
/// </summary>
public class RallyAllocTimePopup : MonoBehaviour
{
    [SerializeField] private Panel panel;

    protected struct Data
    {
        /// <summary>
        /// Index into checkers of the one visible check mark.
        /// </summary>
        public int timeIndex;
    }

    private Data data = new Data { };

    public Action<int> onSetTime;

    /// <summary>
    /// 集结时间到达时间分配
    /// </summary>
    /// <param name="index">时间指针的下标</param>
    public void ShowPopup(int index = 0, int setTimerCount = 4)
    {
        this.gameObject.SetActive(true);

        // The first loop also stops at MAX_TOGGLE_COUNT, so a setTimerCount above 6 shows all six
        // rows and the second loop does nothing.
        for (int i = 0; i < setTimerCount && i < Panel.MAX_TOGGLE_COUNT; ++i)
        {
            this.panel.checkersContainers[i].gameObject.SetActive(true);
        }

        for (int i = setTimerCount; i < Panel.MAX_TOGGLE_COUNT; ++i)
        {
            this.panel.checkersContainers[i].gameObject.SetActive(false);
        }

        // index is used as given; it indexes checkers directly and is not compared with
        // setTimerCount.
        this.data.timeIndex = index;
        //清除上一次操作的痕迹

        this.ClearToggle();
        this.panel.checkers[this.data.timeIndex].gameObject.SetActive(true);
    }

    /// <summary>
    /// 隐藏弹出框
    /// </summary>
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    #region onButtonClick

    /// <summary>
    /// 点击了选择框
    /// </summary>
    public void ClickToggle(int i)
    {
        //击中的图标应该显示
        this.panel.checkers[this.data.timeIndex].gameObject.SetActive(false);
        // Hides the old mark, stores i and shows the new mark in one step, so exactly one mark
        // stays visible.
        this.panel.checkers[this.data.timeIndex = i].gameObject.SetActive(true);
    }

    /// <summary>
    /// 清除过往痕迹
    /// </summary>
    private void ClearToggle()
    {
        for (int i = 0; i < Panel.MAX_TOGGLE_COUNT; i++)
        {
            this.panel.checkers[i].gameObject.SetActive(false);
        }
    }

    #region 点击选择时间

    public void OnTime0Click()
    {
        this.ClickToggle(0);
    }

    public void OnTime1Click()
    {
        this.ClickToggle(1);
    }

    public void OnTime2Click()
    {
        this.ClickToggle(2);
    }

    public void OnTime3Click()
    {
        this.ClickToggle(3);
    }

    public void OnTime4Click()
    {
        this.ClickToggle(4);
    }

    public void OnTime5Click()
    {
        this.ClickToggle(5);
    }
    #endregion

    /// <summary>
    /// Cancel closes through the UI manager rather than hiding this object, and does not call
    /// onSetTime.
    /// </summary>
    public void OnCancelButtonClick()
    {
        UI.UIManager.inst.CloseDlg();
    }

    public void OnSetButtonClick()
    {
        if (this.onSetTime != null) this.onSetTime(this.data.timeIndex);
        this.gameObject.SetActive(false);
    }
    #endregion

    [Serializable]
    protected class Panel
    {
        #region 可选时间数量
        /// <summary>
        /// 存储的时间数量
        /// </summary>
        public const int MAX_TOGGLE_COUNT = 6;
        #endregion

        #region 界面按钮
        public UIButton BT_cancel;
        public UIButton BT_set;
        /// <summary>
        /// Both arrays are indexed 0 to MAX_TOGGLE_COUNT - 1 and need that many entries assigned in
        /// the inspector.
        /// </summary>
        public Transform[] checkersContainers = new Transform[MAX_TOGGLE_COUNT];
        public UISprite[] checkers = new UISprite[MAX_TOGGLE_COUNT];
        #endregion
    }
}
