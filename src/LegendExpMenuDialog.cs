/*
 * Lists the player's legends as a sorted grid and shows the owned count of each exp potion. OnShow
 * rebuilds the legend list from prefab instances and fills the potion slots, and OnClose destroys
 * those instances. The grid is ordered by Compare through a custom sort: highest level first, then
 * highest power.
 */
using UnityEngine;
using UI;
using System.Collections.Generic;
using I2.Loc;


/// <summary>
/// Legend exp menu dialog calss
/// </summary>
public class LegendExpMenuDialog : Dialog
{
    #region Inspector

    public GameObject m_HeroPrefab;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    /// <summary>
    /// A read-only potion display with one slot per LegendPotion.ITEMS entry by index; these slots
    /// get no tap callback.
    /// </summary>
    public LegendExpUseSlot[] m_UseSlots;

    #endregion
    #region Private data

    /// <summary>
    /// Holds the renderers created by UpdateLegendList; ClearLegendList destroys them.
    /// </summary>
    List<LegendHeroRenderer> m_LegendList = new List<LegendHeroRenderer>();

    #endregion

    #region Override

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        UpdateLegendList();

        UpdatePotions();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        ClearLegendList();
    }

    #endregion

    #region Private function

    void ClearLegendList()
    {
        int length = m_LegendList.Count;
        for (int i = 0; i < length; i++)
        {
            var legend = m_LegendList[i];

            // Detaching before Destroy takes the object out of the grid at once, because Destroy
            // only takes effect at the end of the frame.
            legend.transform.parent = null;

            Destroy(legend.gameObject);
        }

        m_LegendList.Clear();
    }

    void UpdateLegendList()
    {
        // Clears the old entries first so that repeated shows do not stack duplicates.
        ClearLegendList();

        // Filter out the under recruit legends...
        var legends = DB.DBManager.inst.DB_Legend.GetTotalUnderRecruitLegends();
        // Now setup the legend UI
        int length = legends.Count;
        for (int i = 0; i < length; i++)
        {
            var data = legends[i];

            var legendGo = Instantiate(m_HeroPrefab);
            legendGo.SetActive(true);
            legendGo.transform.SetParent(m_Grid.transform, false);

            var hero = legendGo.GetComponent<LegendHeroRenderer>();
            hero.SetData(data);

            m_LegendList.Add(hero);
        }

        // The custom sort must be set before Reposition so the grid orders its children by
        // Compare.
        m_Grid.sorting = UIGrid.Sorting.Custom;
        m_Grid.onCustomSort = Compare;

        m_Grid.Reposition();

        m_ScrollView.ResetPosition();
    }

    /// <summary>
    /// Gets diff for x and y
    /// </summary>
    /// <returns>x - y</returns>
    private static int Compare(Transform x, Transform y)
    {
        // Returns y minus x so higher values sort first. For example, x at level 5 and y at level
        // 3 give -2, which places x ahead; equal level and power return 0.
        var xHero = x.GetComponent<LegendHeroRenderer>();
        var yHero = y.GetComponent<LegendHeroRenderer>();

        var xData = xHero.GetLegendData();
        var yData = yHero.GetLegendData();

        // First compare level

        long diff = yData.Level - xData.Level;
        if (diff != 0)
        {
            return (int)diff;
        }

        // Then compare power

        diff = yData.Power - xData.Power;

        if (diff != 0)
        {
            return (int)diff;
        }

        return 0;
    }

    void UpdatePotions()
    {
        for (int i = 0; i < m_UseSlots.Length; i++)
        {
            var slot = m_UseSlots[i];
            // Shows the owned count from the bag for each potion type.
            int count = ItemBag.Instance.GetItemCount(LegendPotion.ITEMS[i]);

            slot.SetData(ConfigManager.inst.DB_Items.GetItem(LegendPotion.ITEMS[i]), count, null);
        }
    }

    #endregion
}
