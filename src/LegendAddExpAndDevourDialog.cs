/*
 * Hosts an experience page and a devour page for one legend behind two tabs, and passes the legend
 * from the show parameter to whichever page is selected.
 */
using DB;
using UI;

public class LegendAddExpAndDevourDialog : Dialog 
{
	public PageTabsMonitor m_Tabs;
	public LegendExpDialog m_ExpPage;
	public LegendDevourDialog m_DevourPage;

    private Parameter m_Parameter = null;

    public class Parameter : DialogParameter
    {
        public LegendData legendData;
    }   

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;

        // OnHide removes this handler again, so repeated shows don't add it twice.
        m_Tabs.onTabSelected += OnTabSelected;
		m_Tabs.SetCurrentTab(0);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

		m_Tabs.onTabSelected -= OnTabSelected;
        m_ExpPage.Hide();
	}

	void OnTabSelected(int index)
	{	
	    // Index 0 shows the experience page and index 1 the devour page, each hiding the other;
	    // any other index changes nothing.
	    if (index == 0)
	    {            
            m_ExpPage.Show(m_Parameter.legendData);
            m_DevourPage.Hide();
	    }
	    else if (index == 1)
	    {
            m_DevourPage.Show(m_Parameter.legendData);
            m_ExpPage.Hide();
        }
	}
}
