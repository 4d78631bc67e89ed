using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// A special login event's popup: each day of its group with its reward and that reward's state;
/// a day the player can get is claimed from its row, and the rows are redrawn after.
/// </summary>
public abstract class SuperLoginBasePopup : Popup
{
    public UILabel title;
    public UIGrid grid;
    public SuperLoginDayItem itemPrefab;

    private List<SuperLoginDayItem> list = new List<SuperLoginDayItem>();

    /// <summary>
    /// The event's activity id, which is also the id of its config group.
    /// </summary>
    protected abstract string ActivityId { get; }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        UpdateUI();
    }

    public void OnCloseButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void OnClaim(int day)
    {
        SuperLoginPayload.Instance.ReceiveDailyReward(day, ActivityId, (ret, data) =>
        {
            UpdateUI();
        });
    }

    private void UpdateUI()
    {
        SuperLoginGroupInfo groupInfo = ConfigManager.inst.DB_SuperLoginGroup.Get(ActivityId);
        if (groupInfo != null)
        {
            title.text = groupInfo.Description;
        }
        List<SuperLoginMainInfo> days = ConfigManager.inst.DB_SuperLoginMain.GetSuperLoginMainInfoListByGroup(ActivityId);
        if (days == null)
        {
            return;
        }
        for (int i = 0; i < days.Count; i++)
        {
            SuperLoginDayItem item = i < list.Count ? list[i] : GetItem();
            item.SetData(days[i]);
        }
        grid.Reposition();
    }

    private SuperLoginDayItem GetItem()
    {
        GameObject gameObject = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
        SuperLoginDayItem component = gameObject.GetComponent<SuperLoginDayItem>();
        component.OnClaimDelegate = OnClaim;
        NGUITools.SetActive(gameObject, true);
        list.Add(component);
        return component;
    }
}
