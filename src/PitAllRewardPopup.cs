/*
 * Lists every configured rank reward in a scrolling table by cloning one hidden row template per
 * reward. Each row's icons are wired to item tooltips: a tap shows the tip at once, a press shows
 * it after a delay, and a release hides it.
 */
using DB;
using UnityEngine;

public class PitAllRewardPopup : UI.Popup
{
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UITable _tableContainer;
    [SerializeField]
    private PitRewardItem _rewardItemTemplate;

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The template stays hidden so that only the clones appear in the table.
        _rewardItemTemplate.gameObject.SetActive(false);

        UpdateUI();
    }

    private void UpdateUI()
    {
        var allRank = ConfigManager.inst.DB_AbyssRankReward.AllRankReward;
        foreach (AbyssRankRewardInfo rankReward in allRank)
        {
            var item = CreatePitRewardItem();

            item.SetData(rankReward, OnIconClick, OnIconPress, OnIconRelease);
        }

        // Repositioning runs after all rows exist so the table lays them out together, and then
        // the scroll view returns to its start.
        _tableContainer.Reposition();
        _scrollView.ResetPosition();
    }

    private void OnIconClick(Icon icon)
    {
        var data = icon.data as IconData;
        if (data != null)
        {
            // The icon data holds the item id as a boxed int.
            int itemID = (int)data.Data;
            Utils.ShowItemTip(itemID, icon.mBorder, 0, 0, 0);
        }
    }

    private void OnIconPress(Icon icon)
    {
        var data = icon.data as IconData;
        if (data != null)
        {
			int itemID = (int)data.Data;
            Utils.DelayShowTip(itemID, icon.mBorder, 0, 0, 0);
        }
    }

    private void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }

    private PitRewardItem CreatePitRewardItem()
    {
        var go = GameObject.Instantiate<GameObject>(_rewardItemTemplate.gameObject);
        go.SetActive(true);

        go.transform.SetParent(_tableContainer.transform);

        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        return go.GetComponent<PitRewardItem>();
    }

    public void OnButtonCloseClicked()
    {
        UI.UIManager.inst.ClosePopup(ID, null);
    }
}
