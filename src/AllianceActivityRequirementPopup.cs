/*
 * Lists how to earn points. On open it takes the activity data from the parameter and, once, fills
 * a grid with one row per requirement description from IRankUIRewardData. The rows alternate
 * between two prefabs, and the scroll view is reset afterwards.
 */
using UnityEngine;
using UI;

public class AllianceActivityRequirementPopup : Popup
{
    public UIGrid grid;
    public UILabel title;
    public UIScrollView scrollView;
    public GameObject normtalItem;
    public GameObject backItem;
    private bool inited;
    private ActivityBaseData data;

    public class Parameter : UI.Popup.PopupParameter
    {
        public ActivityBaseData data;
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        var param = orgParam as Parameter;
        data = param.data;
        UpdatUI();
    }

    public void OnCloaseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void UpdatUI()
    {
        if (inited)
        {
            return;
        }
        title.text = I2.Loc.ScriptLocalization.Get("event_how_to_get_points_button", true);
        // The parameter must be this popup's Parameter type, and its data must implement
        // IRankUIRewardData.
        var rankData = data as IRankUIRewardData;
        ClearGrid();
        var reqs = rankData.GetRequirementDesc();
        for (int i = 0; i < reqs.Count; ++i)
        {
            AllianceRequirementItem item = GetItem(i);
            item.SetData(reqs[i]);
        }
        grid.Reposition();
        // The scroll reset is deferred by 0.01 seconds, so it runs after Reposition.
        Utils.ExecuteInSecs(0.01f, () => {
            scrollView.ResetPosition();
        });
        inited = true;
    }

    private AllianceRequirementItem GetItem(int index)
    {
        GameObject go = null;
        // Index 0 (row 1) uses backItem, index 1 (row 2) uses normtalItem, and so on alternately.
        if (((index + 1) % 2 == 0))
        {
            go = normtalItem;
        }
        else
        {
            go = backItem;
        }
        var item = NGUITools.AddChild(grid.gameObject, go);
        item.SetActive(true);
        AllianceRequirementItem renderer = item.GetComponent<AllianceRequirementItem>();
        return renderer;

    }

    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }

}
