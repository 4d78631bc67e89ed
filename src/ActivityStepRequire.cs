/*
 * Lists the requirement descriptions for the current round of the current time-limit activity. It
 * shows one cloned icon per requirement, with an empty second line, then repositions the grid and
 * resets the scroll view. The list is built once, and later calls return at once.
 */
using UnityEngine;

public class ActivityStepRequire : MonoBehaviour {

    public Icon requireRender;
    public UIGrid grid;
    public UIScrollView scrollView;
    private bool inited;
	public void UpdatUI(int mainInternalID)
    {
        if (inited)
        {
            return;
        }

        ClearGrid();
        var items = ConfigManager.inst.DB_ActivityRequirement.GetCurrentRequirementInfo(ActivityManager.Intance.CurrentTimeLimitActivity.CurrentRound.ActivitySubConfigID);
        for (int i = 0; i < items.Count; ++i)
        {
            var go = NGUITools.AddChild(grid.gameObject, requireRender.gameObject);
            go.SetActive(true);
            var requirementInfo = go.GetComponent<Icon>();
            requirementInfo.FeedData(new IconData(null, new[] {items[i].Description, string.Empty }));
        }
        grid.Reposition();
        Utils.ExecuteInSecs(0.01f, () => {
            scrollView.ResetPosition();
        });
        inited = true;
    }

    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
