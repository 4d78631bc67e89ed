/*
 * Builds a scrollable grid of benefit rows from a Benefits object. Init clears earlier rows and
 * clones the template once for each benefit pair, feeding each clone its pair. It then repositions
 * the grid and resets the scroll view after a short delay. Dispose releases each row's icon
 * through that row's own Dispose.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class EquipmentBenefits : MonoBehaviour
{
    public UIGrid grid;
    public UIScrollView scrollView;
    public EquipmentBenefitComponent template;

    /// <summary>
    /// Holds the rows made by the last Init that had non-null benefits, and is null before that.
    /// </summary>
    private List<EquipmentBenefitComponent> benefitsComponentList;

    public void Init(Benefits benefits)
    {
        ClearGrid();
        ClearEquipmentBenefitComponents();
        // With null benefits no rows are created, but the grid is still repositioned below.
        if (benefits != null)
        {
            List<Benefits.BenefitValuePair> list = benefits.GetBenefitsPairs();
            benefitsComponentList = new List<EquipmentBenefitComponent>();
            for (int i = 0; i < list.Count; i++)
            {
                // Each clone is parented under the grid and activated, so the template itself can
                // stay hidden.
                GameObject obj = NGUITools.AddChild(grid.gameObject, template.gameObject);
                obj.SetActive(true);
                EquipmentBenefitComponent comp = obj.GetComponent<EquipmentBenefitComponent>();
                comp.FeedData(new EquipmentBenefitComponentData(list[i]));
                benefitsComponentList.Add(comp);
            }

        }
        grid.repositionNow = true;
        grid.Reposition();
        if (scrollView != null)
        {
            Utils.ExecuteInSecs(0.01f, delegate { scrollView.ResetPosition(); });
        }
    }

    public void Dispose()
    {
        if (benefitsComponentList != null)
        {
            benefitsComponentList.ForEach(delegate(EquipmentBenefitComponent obj)
            {
                obj.Dispose();
            });
        }
    }

    void ClearEquipmentBenefitComponents()
    {
        if (benefitsComponentList != null)
        {
            for (int i = 0; i < benefitsComponentList.Count; i++)
            {
                // Each old row is hidden before its component is destroyed.
                NGUITools.SetActive(benefitsComponentList[i].gameObject, false);
                Destroy(benefitsComponentList[i]);
            }
        }
    }

    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
