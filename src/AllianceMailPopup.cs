/*
 * Builds a war report mail popup from the report JSON, shown from the viewer's side against the
 * opponent. OnShow turns the whole parameter hashtable into a WarReportContent, and Init reads it
 * to fill the win/loss header, dragon light and dark values, both sides' overviews and troop
 * totals, and one spawned row per boost. Every spawned clone goes into pool. OnHide calls Reset,
 * which destroys the clones and shows the templates again so the next Init can clone them.
 * ArrangeLayout then moves the button group under the boost area, whose height depends on the
 * data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class AllianceMailPopup : BaseReportPopup
{
    /// <summary>
    /// Report payload set in OnShow. Init, the troop-detail popup and the goto methods all read it
    /// or the leaders taken from it, so OnShow must run first.
    /// </summary>
    private WarReportContent wrc;
    public UIScrollView sv;
    public UILabel winLbl;
    public UILabel lossLbl;
    public ItemInfo resreward;
    public ItemInfo lightpower;
    public ItemInfo darkpower;
    public WarOverview mywaroverview;
    public WarOverview otherwaroverview;
    public TroopOverview mytroopoverview;
    public TroopOverview othertroopoverview;
    public GameObject boostdetailGroup;
    public BoostInfo myboostinfo;
    public BoostInfo otherboostinfo;
    public UISprite myboostbg;
    public UISprite otherboostbg;
    public GameObject btnGroup;

    /// <summary>
    /// Holds every clone spawned from the resreward and boost templates until Reset hands them back
    /// to PrefabManagerEx.
    /// </summary>
    List<GameObject> pool = new List<GameObject>();
    /// <summary>
    /// The viewer's leader and the opponent's leader. Init assigns them according to whether the
    /// viewer attacked.
    /// </summary>
    private TroopLeader mytd;
    private TroopLeader othertd;
    /// <summary>
    /// Filled by SummarizeAllTroopDetail in Init and passed as-is to the WarReportDetail popup.
    /// </summary>
    private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
    private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allothertroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
    /// <summary>
    /// Horizontal spacing passed to Utils.ArrangePosition for the reward row.
    /// </summary>
    public float gapX = 100f;

    void Init()
    {
        bool isWin = wrc.IsWinner();

        //reward
        List<ItemInfo.Data> rewardItems = new List<ItemInfo.Data>();
        List<TroopDetail> tdl;
        List<TroopDetail> otdl;

        // Swaps the attacker and defender data so that every "my" value below describes the
        // viewer, whichever role the viewer had.
        if (wrc.IsAttacker())
        {
            mytd = wrc.attacker;
            othertd = wrc.defender;
            tdl = wrc.attacker_troop_detail;
            otdl = wrc.defender_troop_detail;

        }
        else
        {
            mytd = wrc.defender;
            othertd = wrc.attacker;
            tdl = wrc.defender_troop_detail;
            otdl = wrc.attacker_troop_detail;

        }
        // Concatenating a null acronym leaves just the name. For example, acronym "ABC" and name
        // "Bob" give "(ABC)Bob", while a null acronym gives "Bob".
        string leaderAcronym = mytd.acronym != null ? "(" + mytd.acronym + ")" : null;
        string otherLeanderAcronym = othertd.acronym != null ? "(" + othertd.acronym + ")" : null;
        string mycolname = leaderAcronym + mytd.name;
        string othercolname = otherLeanderAcronym + othertd.name;
        long mypowerlost = wrc.CalculateAllPowerLost(tdl);
        long otherpowerlost = wrc.CalculateAllPowerLost(otdl);
        long mytroopkill = wrc.CalculateAllTroopKill(tdl);
        long othertroopkill = wrc.CalculateAllTroopKill(otdl);
        long mytroopnotgood = wrc.CalculateAllTroopNotGood(tdl);
        long othertroopnotgood = wrc.CalculateAllTroopNotGood(otdl);
        long mytrooplost = wrc.CalculateAllTroopLost(tdl);
        long othertrooplost = wrc.CalculateAllTroopLost(otdl);
        long mytroopwound = wrc.CalculateAllTroopWound(tdl);
        long othertroopwound = wrc.CalculateAllTroopWound(otdl);
        long mytroopsurvive = wrc.CalculateAllTroopSurvive(tdl);
        long othertroopsurvive = wrc.CalculateAllTroopSurvive(otdl);

        wrc.SummarizeAllTroopDetail(tdl, ref allmytroopdetail);
        wrc.SummarizeAllTroopDetail(otdl, ref allothertroopdetail);

        List<BoostInfo.Data> myboosts = new List<BoostInfo.Data>();
        List<BoostInfo.Data> otherboosts = new List<BoostInfo.Data>();

        mytd.SummarizeBoostDetail(ref myboosts);
        othertd.SummarizeBoostDetail(ref otherboosts);

        //title
        winLbl.gameObject.SetActive(isWin);
        lossLbl.gameObject.SetActive(!isWin);
        if (isWin)
        {
            // The header texture is the only visual besides the two labels that changes with the
            // outcome.
            BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null);
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_loser", null);
        }
        time.text = Utils.FormatTimeForMail(mailtime);

        //reward
        List<Vector3> positions = new List<Vector3>(rewardItems.Count);
        // The number of positions follows rewardItems.Count, and the spawn loop runs once per
        // position.
        Utils.ArrangePosition(resreward.transform.localPosition, rewardItems.Count, gapX, 0, ref positions);
        for (int i = 0; i < positions.Count; ++i)
        {
            GameObject go = PrefabManagerEx.Instance.Spawn(resreward.gameObject, resreward.transform.parent);
            pool.Add(go);
            go.transform.localPosition = positions[i];
            go.GetComponent<ItemInfo>().SeedData(rewardItems[i]);
        }

        //dragon info
        ItemInfo.Data dragonattr = new ItemInfo.Data();
        // When the report carries no dragon attributes, both light and dark show "0". The same
        // Data object is reused for both calls.
        if (wrc.dragon_attr != null)
            dragonattr.name = wrc.dragon_attr.light;
        else
            dragonattr.name = "0";
        lightpower.SeedData(dragonattr);
        if (wrc.dragon_attr != null)
            dragonattr.name = wrc.dragon_attr.dark;
        else
            dragonattr.name = "0";
        darkpower.SeedData(dragonattr);

        // One Data instance is filled for the viewer, seeded, then overwritten with the opponent's
        // values and seeded again. The same pattern is used for tovedata below.
        WarOverview.Data overviewdata = new WarOverview.Data();
        overviewdata.name = mycolname;
        overviewdata.icon = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + mytd.portrait;
        overviewdata.setIcon = mytd.icon;
        overviewdata.k = mytd.k;
        overviewdata.x = mytd.x;
        overviewdata.y = mytd.y;
        overviewdata.powerlost = mypowerlost;
        overviewdata.dsht = mytd.dragon;
        overviewdata.trooplost = mytrooplost;
        mywaroverview.SeedData(overviewdata);

        overviewdata.name = othercolname;
        overviewdata.icon = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + othertd.portrait;
        overviewdata.setIcon = othertd.icon;
        overviewdata.k = othertd.k;
        overviewdata.x = othertd.x;
        overviewdata.y = othertd.y;
        overviewdata.powerlost = otherpowerlost;
        overviewdata.dsht = othertd.dragon;
        overviewdata.trooplost = othertrooplost;
        otherwaroverview.SeedData(overviewdata);


        TroopOverview.Data tovedata = new TroopOverview.Data();
        tovedata.kill = mytroopkill;
        tovedata.dragonAoeKill = mytd.dragon_skill_aoe_killed;
        tovedata.dead = mytrooplost;
        tovedata.wounded = mytroopwound;
        tovedata.survived = mytroopsurvive;
        mytroopoverview.SeedData(tovedata);

        tovedata.kill = othertroopkill;
        tovedata.dragonAoeKill = othertd.dragon_skill_aoe_killed;
        tovedata.dead = othertrooplost;
        tovedata.wounded = othertroopwound;
        tovedata.survived = othertroopsurvive;
        othertroopoverview.SeedData(tovedata);

        //my boosts
        float height = myboostinfo.GetComponent<UIWidget>().height;
        float startingPos = myboostinfo.transform.localPosition.y + height / 2;
        foreach (var d in myboosts)
        {
            startingPos -= height / 2;
            GameObject go = PrefabManagerEx.Instance.Spawn(myboostinfo.gameObject, myboostinfo.transform.parent);
            pool.Add(go);
            Vector3 currentpos = myboostinfo.transform.localPosition;
            currentpos.y = startingPos;
            go.transform.localPosition = currentpos;
            startingPos -= height / 2;
            BoostInfo bi = go.GetComponent<BoostInfo>();
            bi.SeedData(d);
        }
        // The background is sized to exactly cover the rows. For example, 3 boosts with height 40
        // give 120. With no boosts the background is hidden.
        if (myboosts.Count != 0)
        {
            myboostbg.gameObject.SetActive(true);
            myboostbg.height = myboosts.Count * (int)height;
        }
        else
        {
            myboostbg.gameObject.SetActive(false);
        }


        //other boost
        float startingPosOther = otherboostinfo.transform.localPosition.y + height / 2;
        foreach (var d in otherboosts)
        {
            startingPosOther -= height / 2;
            GameObject go = PrefabManagerEx.Instance.Spawn(otherboostinfo.gameObject, otherboostinfo.transform.parent);
            pool.Add(go);
            Vector3 currentpos = otherboostinfo.transform.localPosition;
            currentpos.y = startingPosOther;
            go.transform.localPosition = currentpos;
            startingPosOther -= height / 2;
            BoostInfo bi = go.GetComponent<BoostInfo>();
            bi.SeedData(d);
        }
        if (otherboosts.Count != 0)
        {
            otherboostbg.gameObject.SetActive(true);
            otherboostbg.height = otherboosts.Count * (int)height;
        }
        else
        {
            otherboostbg.gameObject.SetActive(false);
        }

        // Layout runs after every row exists. The templates are hidden only after all clones have
        // been made from them.
        ArrangeLayout();
        HideTemplate(true);

    }

    /// <summary>
    /// Opens the detail popup with the viewer's data in the attacker slot and the opponent's in the
    /// defender slot, whatever their actual roles were.
    /// </summary>
    public void OnLoadTroopDetail()
    {
        UIManager.inst.OpenPopup("Report/WarReportDetail", new WarReportDetail.Parameter()
        {
            pattackertroopdetail = this.allmytroopdetail,
            pdefendertroopdetail = this.allothertroopdetail
        });

    }
    /// <summary>
    /// Places btnGroup directly under boostdetailGroup, using that group's measured widget bounds,
    /// so the buttons follow the variable number of boost rows. The scroll view is then refreshed
    /// to the new content size.
    /// </summary>
    void ArrangeLayout()
    {
        float _startingPos = boostdetailGroup.transform.localPosition.y;
        //with different data, the sizes are different so need to recalculate each time
        Bounds templateSize = NGUIMath.CalculateRelativeWidgetBounds(boostdetailGroup.transform);
        float height = templateSize.size.y;
        Vector3 currentpos = btnGroup.transform.localPosition;
        currentpos.y = _startingPos - height;
        btnGroup.transform.localPosition = currentpos;
        sv.UpdatePosition();
    }

    /// <summary>
    /// Undoes Init before the next show: scrolls back to the start, stops any physics on the scroll
    /// view, shows the templates again and destroys every pooled clone.
    /// </summary>
    void Reset()
    {
        sv.ResetPosition();
        Rigidbody rigd = sv.transform.GetComponent<Rigidbody>();
        if (null != rigd)
        {
            rigd.isKinematic = true;
            rigd.useGravity = false;
        }

        HideTemplate(false);
        foreach (var go in pool)
        {
            // Clones are detached from the UI hierarchy before PrefabManagerEx takes them.
            go.transform.parent = null;
            PrefabManagerEx.Instance.Destroy(go);
        }
        pool.Clear();
    }

    /// <summary>
    /// Only the three clone templates are toggled. Init passes true after cloning and Reset passes
    /// false.
    /// </summary>
    void HideTemplate(bool hide)
    {
        resreward.gameObject.SetActive(!hide);
        myboostinfo.gameObject.SetActive(!hide);
        otherboostinfo.gameObject.SetActive(!hide);
    }

    public void GotoMycity()
    {
        // The leader coordinates are strings. int.Parse throws if any of them is null or not
        // numeric.
        GoToTargetPlace(int.Parse(mytd.k), int.Parse(mytd.x), int.Parse(mytd.y));
    }

    public void GotoEnemycity()
    {
        GoToTargetPlace(int.Parse(othertd.k), int.Parse(othertd.x), int.Parse(othertd.y));
    }

    #region override
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The whole hashtable, not a "data" entry, is serialized and read back as a WarReport. Its
        // data field becomes wrc before Init runs.
        string jsonstr = Utils.Object2Json(param.hashtable);
        WarReport wr = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WarReport>(jsonstr); 
        wrc = wr.data;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Clears the spawned rows so that a later show does not stack new clones on old ones.
        Reset();
    }

	#endregion
}
