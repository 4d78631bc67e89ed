/*
 * Shows the bosses of one GVE camp tile as a scrollable list of expandable rows, with a progress
 * bar and a countdown for the camp's lifetime. OnOpen reads the Parameter, builds the rows through
 * UpdateUI, focuses the map on the tile and subscribes OnSecond to the per-second oscillator;
 * OnClose removes that subscription. Each row is a GveBossItemRenderer that calls OnItemChanged
 * after it expands or collapses, and calls OnRally with its boss index. Row height changes are
 * laid out over two frames: the table's reposition callback raises m_Reposition, and Update
 * requests one more layout on the next frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class GveBossDetailDialog : Dialog
{
    /// <summary>
    /// Dialog input. The tile supplies the map location to focus on and rally to, and the camp data
    /// supplies timing, the boss list and job state.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public TileData tileData;
        public DB.GveCampData gveCampData;
    }

    public UIWidget m_FocusTarget;
    public GameObject m_NoBossKilled;
    public GameObject m_RefreshCD;
    public UISlider m_Slider;
    public UILabel m_Duration;
    public UIScrollView m_ScrollView;
    public UITable m_Table;
    public GameObject m_ItemPrefab;
    public GameObject m_NoBoss;

    private Parameter m_Parameter;
    /// <summary>
    /// Holds every row that UpdateUI creates, so ClearData can destroy all of them before a
    /// rebuild.
    /// </summary>
    private List<GveBossItemRenderer> m_ItemList = new List<GveBossItemRenderer>();
    private bool m_Reposition;

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;
        UpdateUI();

        Vector3 world_coord = PVPMapData.MapData.ConvertTileKXYToWorldPosition(m_Parameter.tileData.Location);
        PVPSystem.Instance.Map.FocusTile(world_coord, m_FocusTarget);

        // 屏蔽气泡
        UIManager.inst.CloseKingdomTouchCircle();

        // 各种计时处理
        OnSecond(NetServerTime.inst.ServerTimestamp);
        // The direct call above fills the slider and label at once. The subscription then
        // refreshes them each second until OnClose removes it.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
        // Unsubscribes only while the oscillator is reported available.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    /// <summary>
    /// The slider shows the used fraction of the camp span. With startTime 1000, endTime 1600 and
    /// serverTime 1150, the total is 600, 450 are left and 150 used, so the slider reads 0.25 and
    /// the label shows 450 seconds. Once no time is left, the slider is full and the label shows
    /// the fallen-knight text when knightAmount is positive, otherwise a zero time.
    /// </summary>
    private void OnSecond(int serverTime)
    {
        var data = m_Parameter.gveCampData;
        long total_time = data.endTime - data.startTime;
        long time_left = data.endTime - serverTime;
        long time_used = total_time - time_left;
        if (time_left > 0)
        {
            m_Slider.value = (float)time_used / (float)total_time;
            m_Duration.text = Utils.FormatTime((int)time_left, false, false);
        }
        else
        {
            m_Slider.value = 1f;
            if (data.knightAmount > 0)
            {
                m_Duration.text = Utils.XLAT("event_fallen_knight_title");
            }
            else
            {
                m_Duration.text = Utils.FormatTime(0, false, false);
            }
        }
    }

    /// <summary>
    /// Rebuilds every row from bossList, looks up each boss's config by bossId and passes along the
    /// entry's index, which OnRally later returns. Then it shows the no-kill marker when jobId is
    /// 0, the refresh countdown when jobId is positive, and the empty marker when no rows exist.
    /// </summary>
    private void UpdateUI()
    {
        // 清理旧的
        ClearData();
        // 显示新的
        var data = m_Parameter.gveCampData;
        for (int i = 0; i < data.bossList.Count; ++i)
        {
            GameObject item = Utils.DuplicateGOB(m_ItemPrefab, m_Table.transform);
            item.SetActive(true);
            var bossData = ConfigManager.inst.DB_GveBoss.GetData(data.bossList[i].bossId);

            var itemChanger = item.GetComponent<GveBossItemRenderer>();
            itemChanger.SetData(bossData, data.bossList[i].index, OnItemChanged, OnRally);
            m_ItemList.Add(itemChanger);
        }
        m_Table.Reposition();   // 虽然有resize，但会有镜头晃动的问题
        m_ScrollView.ResetPosition();
        m_NoBossKilled.SetActive(data.jobId == 0);
        m_RefreshCD.SetActive(data.jobId > 0);
        m_NoBoss.SetActive(m_ItemList.Count == 0);
    }

    private void ClearData()
    {
        foreach (var item in m_ItemList)
        {
            // Detaching first takes the row out of the table at once, because Destroy only takes
            // effect at the end of the frame.
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    /// <summary>
    /// Asks the table to animate its layout. When that layout finishes, the handler invalidates the
    /// scroll panel and clears itself, so later repositions don't rerun it.
    /// </summary>
    private void OnItemChanged()
    {
        // 为了表格动画
        m_Table.repositionNow = true;
        m_Table.onReposition = delegate
        {
            m_ScrollView.panel.Invalidate(true);
            m_Table.onReposition = null;
            // 背景图高度变化但表格动画不出现，只能第2帧刷新了
            m_Reposition = true;
        };
    }

    /// <summary>
    /// Stops with an error when the hero's spirit is below the configured cost. With a war rally
    /// building and an alliance, it opens march allocation for a GVE rally on this tile with the
    /// boss index. Otherwise it shows a warning whose text comes from the march system's CanRally
    /// check.
    /// </summary>
    private void OnRally(int bossIndex)
    {
        // When the spirit cost config is missing, the check is skipped and the war-rally branch
        // below passes an energy cost of zero.
        GameConfigInfo actConfig = ConfigManager.inst._DB_GameConfig.GetData("gve_boss_spirit_cost");
        if (actConfig != null &&
            PlayerData.inst.heroData.spirit < actConfig.ValueInt)
        {
            Utils.ShowException(1200050);
            return;
        }
        if (CityManager.inst.GetHighestBuildingLevelFor("war_rally") > 0 && PlayerData.inst.allianceId != 0L)
        {
            // 有战争大厦的先选配兵界面
            MarchAllocDlg.Parameter dlgParam = new MarchAllocDlg.Parameter();
            dlgParam.location = m_Parameter.tileData.Location;
            dlgParam.marchType = MarchAllocDlg.MarchType.startGveRally;
            dlgParam.bossIndex = bossIndex;
            dlgParam.energyCost = actConfig != null ? actConfig.ValueInt : 0;
            UIManager.inst.OpenDlg("MarchAllocDlg", dlgParam, true, true, true);
        }
        else
        {
            var ret = GameEngine.Instance.marchSystem.CanRally(m_Parameter.tileData.Location);
            UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
            {
                title = Utils.XLAT("id_uppercase_warning"),
                description = GameEngine.Instance.marchSystem.GetCheckTypeMsg(ret),
            });
        }
    }

    /// <summary>
    /// Second frame of the layout: the flag raised in the previous frame's reposition callback
    /// triggers one more table layout.
    /// </summary>
    private void Update()
    {
        if (m_Reposition)
        {
            m_Reposition = false;
            m_Table.repositionNow = true;
        }
    }
}
