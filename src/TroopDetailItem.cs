/*
 * Fills one side's troop detail panel of a war report. SeedData reads template sizes and sets the
 * owner name. It then clones hidden template objects to lay out legend items from left to right,
 * and soldier headers and rows from top to bottom. Last, it decides which legend and dragon parts
 * show and feeds the dragon data. Two cursors, myheight and parliaX, carry the next free position
 * between SeedData, LayoutLegend and Layout. Every clone goes into pool; Reset, which OnFinalize
 * also runs, returns the clones and shows the templates again, so Reset must run before the panel
 * is seeded again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TroopDetailItem : MonoBehaviour, IRecycle {

    /// <summary>
    /// Input for SeedData. soldiers must not be null, and only its infantry, cavalry, ranged, siege
    /// and trap lists are shown, in that order.
    /// </summary>
    public class Data
    {
        public string ownername = null;
        public Dictionary<string, List<SoldierInfo.Data>> soldiers = null;
        public Hashtable dragondata = new Hashtable();
        public bool needdragon = false;
        public List<Hashtable> legends = new List<Hashtable>();        
        public bool showLegend = true;
        public AbstractMailEntry mail;
   
    }
    /// <summary>
    /// Horizontal space added to the legend template's width to get the step from one legend item
    /// to the next.
    /// </summary>
    const float parliaGapX = 124.0f;
    public UILabel owner = null;
    public GameObject soldierType = null;
    public SoldierInfo soldierInfo = null;
    public DragonSkillForWarReportComponent dragonUI;
    public GameObject legendContainer;
    public GameObject parliaitem; 
    public GameObject noDragon = null;
    public GameObject noLegend = null;
    private float soldierTypeHeight;
    private float soldierInfoHeight;
    private float parliaItemWidth;
    /// <summary>
    /// Running y position for the next soldier clone; Layout moves it down half a height before and
    /// after placing each object, so it stays at the bottom edge of the last object placed.
    /// </summary>
    private float myheight;
    /// <summary>
    /// Running x position for the next legend clone, reset from the template's position each time
    /// SeedData runs.
    /// </summary>
    private float parliaX;
    /// <summary>
    /// Every clone spawned by this panel, kept so Reset can give them all back.
    /// </summary>
    private List<GameObject> pool = new List<GameObject>();
    

    public void SeedData(Data d)
    {
        owner.text = d.ownername;
        soldierTypeHeight = soldierType.GetComponent<UIWidget>().height;
        soldierInfoHeight = soldierInfo.GetComponent<UIWidget>().height;
        parliaItemWidth = parliaitem.GetComponent<UIWidget>().width + parliaGapX;

        // For an altar-result report the list starts at the owner label; otherwise it starts at
        // the top edge of the soldier-type template, which is its center plus half its height.
        if (d.mail != null && d.mail.type == MailType.MAIL_TYPE_DRAGON_ALTER_RESULT)
        {
            myheight = owner.transform.localPosition.y;
        }
        else
        {
            myheight = soldierType.transform.localPosition.y + soldierTypeHeight / 2 ;
        }
        parliaX = parliaitem.transform.localPosition.x;

        if (d.legends != null && d.legends.Count != 0)
        {
            legendContainer.SetActive(d.showLegend);
            LayoutLegend(d.legends,d.ownername);
            noLegend.SetActive(false);
        }
        else
        {
            legendContainer.SetActive(false);
            noLegend.SetActive(d.showLegend);
        }
        // With legends hidden, the start moves up by one header height plus one row height.
        if (!d.showLegend)
        {
            myheight += (soldierTypeHeight + soldierInfoHeight); 
        }
        // The legend template is only a source for clones and stays hidden.
        parliaitem.gameObject.SetActive(false);

        //add soldiers
        List<SoldierInfo.Data> ss = null;
        // TryGetValue leaves ss null when a key is missing, so absent soldier types are skipped.
        d.soldiers.TryGetValue("infantry", out ss);
        if (ss != null)
        {
            Layout("infantry", ss);
            ss = null;
        }
         d.soldiers.TryGetValue("cavalry", out ss);
        if (ss != null)
        {
            Layout("cavalry", ss);
            ss = null;
        }
        d.soldiers.TryGetValue("ranged", out ss);
        if (ss != null)
        {
            Layout("ranged", ss);
            ss= null;
        }
        d.soldiers.TryGetValue("siege", out ss);
        if (ss != null)
        {
            Layout("siege", ss);
            ss = null;
        }
        d.soldiers.TryGetValue("trap", out ss);
        if (ss != null)
        {
            Layout("trap", ss);
            ss = null;
        }

        // The templates are hidden only after all clones are made from them; Reset shows them
        // again.
        soldierType.SetActive(false);
        soldierInfo.gameObject.SetActive(false);

        Debug.Log(d.dragondata);
        if (d.dragondata != null)
        {
            Debug.Log(d.dragondata.Count);
        }
        Debug.Log(d.needdragon);
        // The no-dragon marker is hidden only when a dragon is required and dragondata has
        // entries.
        if (d.needdragon)
        {
            if (d.dragondata != null && d.dragondata.Count > 0)
            {
                NGUITools.SetActive(noDragon, false);
            }
            else
            {
                NGUITools.SetActive(noDragon, true);
            }
        }
        else
        {
            NGUITools.SetActive(noDragon, true);
        }
        // Visibility is set again, so the altar-report rules override the settings above; the
        // dragon data is fed after them, so a side without a dragon hides its dragon part.
        AdjustWarReportDisplay(d);
        dragonUI.FeedData<DragonSkillForWarReportComponentData>(d.dragondata);
    }

    private void LayoutLegend(List<Hashtable> legend,string name)
    {
        foreach (var item in legend)
        {
            GameObject go = PrefabManagerEx.Instance.Spawn(parliaitem.gameObject, legendContainer.transform );
            go.gameObject.SetActive(true);
            pool.Add(go);
            Vector3 pos = parliaitem.transform.localPosition;
            pos.x = parliaX;
            go.transform.localScale = parliaitem.transform.localScale;
            go.transform.localPosition = pos;
            // Each item steps right by the template width plus the gap; with a width of 100 and a
            // start of 0, items land at x = 0, 224 and 448.
            parliaX += parliaItemWidth;
            
            ParliaInfo info = go.GetComponent<ParliaInfo>();
            info.SeedData(item,name);
        }
    }

    /// <summary>
    /// Places one localized header for type (key type + "_name") and then one row per soldier,
    /// stacked downward from myheight.
    /// </summary>
    private void Layout(string type, List<SoldierInfo.Data> ss)
    {
        // Worked example with header height 40, row height 60 and myheight 0: the header center
        // goes to -20, the cursor to -40, the first row center to -70 and the cursor to -100.
        myheight -= soldierTypeHeight / 2;
        GameObject go = PrefabManagerEx.Instance.Spawn(soldierType.gameObject, soldierType.transform.parent);
        go.SetActive(true);
        pool.Add(go);
        Vector3 pos = soldierType.transform.localPosition;
        pos.y  = myheight;
        go.transform.localPosition = pos;

		UILabel typeLabel = go.GetComponentInChildren<UILabel>();
		if(null != typeLabel)
		{
			typeLabel.text = I2.Loc.ScriptLocalization.Get(type + "_name");
		}

        myheight -= soldierTypeHeight / 2;
        foreach (var item in ss)
        {
            myheight -= soldierInfoHeight / 2;
            GameObject infoGo =  PrefabManagerEx.Instance.Spawn(soldierInfo.gameObject, soldierInfo.transform.parent);
            infoGo.gameObject.SetActive(true);
            pool.Add(infoGo);
            Vector3 infoPos = soldierInfo.transform.localPosition;
            infoPos.y = myheight;
            infoGo.transform.localPosition = infoPos;
            myheight -= soldierInfoHeight / 2;

            SoldierInfo info = infoGo.GetComponent<SoldierInfo>();
            info.SeedData(item);
        }
    }

    private void AdjustWarReportDisplay(Data d)
    {
        // Altar-result reports hide the legend, dragon and player-name parts; other reports show
        // them and repeat the legend and no-dragon choices made in SeedData.
        if (d.mail != null && d.mail.type == MailType.MAIL_TYPE_DRAGON_ALTER_RESULT)
        {
            ApplyForAltarReport(false);
            noLegend.SetActive(false);
            legendContainer.SetActive(false);
            NGUITools.SetActive(noDragon , false);
        }
        else
        {
            ApplyForAltarReport(true);
            if (d.legends != null && d.legends.Count != 0)
            {
                legendContainer.SetActive(d.showLegend);
                noLegend.SetActive(false);
            }
            else
            {
                legendContainer.SetActive(false);
                noLegend.SetActive(d.showLegend);
            }

            if (d.needdragon)
            {
                if (d.dragondata != null && d.dragondata.Count > 0)
                {
                    NGUITools.SetActive(noDragon, false);
                }
                else
                {
                    NGUITools.SetActive(noDragon, true);
                }
            }
            else
            {
                NGUITools.SetActive(noDragon, true);
            }
        }
        // LegendTitle is looked up by name and is hidden only if it exists.
        if (d.showLegend == false)
        {
            Transform legendTitle = this.transform.FindChild("LegendTitle");
            if (legendTitle)
            {
                legendTitle.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each named object must be a direct child of this transform, because the FindChild result is
    /// used without a null check.
    /// </summary>
    private void ApplyForAltarReport(bool enable)
    {
        this.transform.FindChild("NoLegend").gameObject.SetActive(enable);
        this.transform.FindChild("your").gameObject.SetActive(enable);
        this.transform.FindChild("PlayerNameBg").gameObject.SetActive(enable);
        this.transform.FindChild("LegendTitle").gameObject.SetActive(enable);
        this.transform.FindChild("DragonTitle").gameObject.SetActive(enable);
        this.dragonUI.gameObject.SetActive(enable);
    }

    #region IRecycle implementation
    public void OnInitialize()
    {
    }

    public void OnFinalize()
    {
        Reset();
    }

    #endregion

    public void Reset()
    {
        // Show again the templates that were hidden at the end of SeedData.
        soldierType.SetActive(true);
        soldierInfo.gameObject.SetActive(true);

        // The true argument includes inactive children, so legend items under a hidden container
        // are reset too.
        ParliaInfo[] parlialist = gameObject.GetComponentsInChildren<ParliaInfo>(true);
        foreach(var item in parlialist)
        {
            item.Reset();
        }


        // Clones are detached from this panel before being handed back to PrefabManagerEx.
        foreach (var item in pool)
        {
            item.transform.parent = null;
            PrefabManagerEx.Instance.Destroy(item);
        }
        pool.Clear();
    }

}
