using UnityEngine;

/// <summary>
/// A list of reward icons that grows with its data: as many icons as rewards are made from the
/// icon template in the grid (kept for later feeds; those past the data are hidden), then laid
/// out.
/// </summary>
public class RewardItemComponent : IconListComponent
{
    public UIGrid grid;
    public Icon iconPrefab;

    public override void Init()
    {
        IconListComponentData listData = data as IconListComponentData;
        int needed = listData != null && listData.data != null ? listData.data.Count : 0;
        while (icons.Count < needed)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, iconPrefab.gameObject);
            icons.Add(go.GetComponent<Icon>());
        }
        base.Init();
        grid.repositionNow = true;
        grid.Reposition();
    }
}
