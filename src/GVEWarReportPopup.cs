/*
 * Shows a battle report against a boss. OnShow turns the popup's hashtable into a typed WarReport,
 * and Init then fills both sides of the report from it. Init arranges the data so that the "my"
 * fields always hold the viewer's side and the "other" fields hold the boss. It then totals losses
 * and kills, builds the per-troop summaries, and spawns one boost row per boost entry under each
 * side's template, keeping every spawned row in a pool. OnLoadTroopDetail hands the summaries Init
 * built to the detail popup. OnHide calls Reset, which destroys the pooled rows and shows the
 * templates again for the next show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Pathfinding.Serialization.JsonFx;
using UI;

public class GVEWarReportPopup : BaseReportPopup
{
    /// <summary>
    /// Assigned only in OnShow, so Init, OnLoadTroopDetail and the goto handlers must not run
    /// before it.
    /// </summary>
    private WarReportContent wrc;
    public UIScrollView sv;
    public WarOverview mywaroverview;
    public WarOverview otherwaroverview;
    public UILabel recovery;
    public TroopOverview mytroopoverview;
    public TroopOverview othertroopoverview;
    public GameObject boostdetailGroup;
    public BoostInfo myboostinfo;
    public BoostInfo otherboostinfo;
    public UISprite myboostbg;
    public UISprite otherboostbg;
    public GameObject btnGroup;
    //pool
    private List<GameObject> pool = new List<GameObject>();

    public float gapX = 100f;
    /// <summary>
    /// Filled in Init from IsAttacker: mytd is the viewer's side and othertd is the boss side. The
    /// goto handlers read their coordinates.
    /// </summary>
    private TroopLeader mytd;
    private TroopLeader othertd;
    /// <summary>
    /// Filled by the Summarize calls in Init and kept on the component so OnLoadTroopDetail can
    /// pass them to the detail popup later.
    /// </summary>
    private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
    private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allothertroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
    private Dictionary<string, Hashtable> allmydragondetail = new Dictionary<string, Hashtable>();
    private Dictionary<string, Hashtable> allotherdragondetail = new Dictionary<string, Hashtable>();
	private Dictionary<string, List<Hashtable>> allmylegenddetail = new Dictionary<string, List<Hashtable>>();
	private Dictionary<string, List<Hashtable>> allotherlegenddetail = new Dictionary<string, List<Hashtable>>();


    private void Init() {
        bool isWinner = wrc.IsWinner();
        List<TroopDetail> attacker_troop_detail = null;
        List<TroopDetail> defender_troop_detail = null;

        // When the viewer defended, the two lists are swapped. From here on the "attacker" locals
        // mean the viewer's side and the "defender" locals mean the boss side, to match the
        // my/other fields.
        if (wrc.IsAttacker())
        {
            mytd = wrc.attacker;
            mytd.SetLegend(wrc.legend);
            othertd = wrc.defender;
            attacker_troop_detail = wrc.attacker_troop_detail;
            defender_troop_detail = wrc.defender_troop_detail;
        }
        else
        {
            mytd = wrc.defender;
            mytd.SetLegend(wrc.legend);
            othertd = wrc.attacker;
            defender_troop_detail = wrc.attacker_troop_detail;
            attacker_troop_detail = wrc.defender_troop_detail;
        }

		// Runs before the summaries below so each troop detail already carries its own matched
		// legend entries.
		SetLegends(attacker_troop_detail, wrc.legend);
        SetLegends(defender_troop_detail, wrc.legend);

		// Wraps the acronym in parentheses. A null acronym gives null, and adding null to the name
		// yields just the name.
		string name = mytd.acronym != null ? ("(" + mytd.acronym + ")") : null;

        string myname = name + mytd.name;
        // The other side's uid is parsed as a boss id to look up its level and name in config. A
        // uid that is not a number throws FormatException here.
        int enemyId = int.Parse(othertd.uid);
        ConfigGveBossData bossData = ConfigManager.inst.DB_GveBoss.GetData(enemyId);
        string othername = Utils.XLAT("id_lv") + bossData.boss_level + " " + Utils.XLAT(bossData.name);

        long mypowerlost = wrc.CalculateAllPowerLost(attacker_troop_detail);
        long otherpowerlost = wrc.CalculateAllPowerLost(defender_troop_detail);
        long myTotalKill = wrc.CalculateAllTroopKill(attacker_troop_detail);
        long otherTotalKill = wrc.CalculateAllTroopKill(defender_troop_detail);
        // The "not good" totals are shown in the overview's trooplost field. The lost totals below
        // go to the troop overview's dead count instead.
        long mynotgooddice = wrc.CalculateAllTroopNotGood(attacker_troop_detail);
        long othernotgooddice = wrc.CalculateAllTroopNotGood(defender_troop_detail);
        long myTotalLost = wrc.CalculateAllTroopLost(attacker_troop_detail);
        long otherTotalLost = wrc.CalculateAllTroopLost(defender_troop_detail);
        long myTotalWound = wrc.CalculateAllTroopWound(attacker_troop_detail);
        long otherTotalWound = wrc.CalculateAllTroopWound(defender_troop_detail);
        long myTotalSurvive = wrc.CalculateAllTroopSurvive(attacker_troop_detail);
        long otherTotalSurvive = wrc.CalculateAllTroopSurvive(defender_troop_detail);

        // caculate all troop detail
        wrc.SummarizeAllTroopDetail(attacker_troop_detail, ref allmytroopdetail);
        wrc.SummarizeAllTroopDetail(defender_troop_detail, ref allothertroopdetail);
        wrc.SummarizeAllDragonDetail(attacker_troop_detail, ref allmydragondetail);
        wrc.SummarizeAllDragonDetail(defender_troop_detail, ref allotherdragondetail);
		wrc.SummarizeAllLegendDetail(attacker_troop_detail, ref allmylegenddetail);
		wrc.SummarizeAllLegendDetail(defender_troop_detail, ref allotherlegenddetail);

        List<BoostInfo.Data> boostDatas1 = new List<BoostInfo.Data>();
        List<BoostInfo.Data> boostDatas2 = new List<BoostInfo.Data>();
        mytd.SummarizeBoostDetail(ref boostDatas1);
        othertd.SummarizeBoostDetail(ref boostDatas2);

        //banner
        if (isWinner)
        {
            BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null, true, true);
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_loser", null, true, true);
        }

        //more information
        coordinate.text = "K: " + wrc.k + " X: " + wrc.x + " Y: " + wrc.y;
        time.text = Utils.FormatTimeForMail(mailtime);

        //war overview (left side)
        WarOverview.Data warOverviewData = new WarOverview.Data();
        warOverviewData.name = myname;
        warOverviewData.icon = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + mytd.portrait;
        warOverviewData.setIcon = mytd.icon;
        warOverviewData.k = mytd.k;
        warOverviewData.x = mytd.x;
        warOverviewData.y = mytd.y;
        warOverviewData.powerlost = mypowerlost;
        warOverviewData.dsht = mytd.dragon;
        warOverviewData.trooplost = mynotgooddice;
        warOverviewData.mylegend = mytd.legends;
        mywaroverview.SeedData(warOverviewData);

        //war overview (right side)
        warOverviewData.name = othername;
        warOverviewData.icon = bossData.ImagePath;
        warOverviewData.setIcon = null;
        warOverviewData.k = othertd.k;
        warOverviewData.x = othertd.x;
        warOverviewData.y = othertd.y;
        warOverviewData.powerlost = otherpowerlost;
        warOverviewData.dsht = othertd.dragon;
        warOverviewData.trooplost = othernotgooddice;
        warOverviewData.mylegend = othertd.legends;
        otherwaroverview.SeedData(warOverviewData);

        //troop overview
        TroopOverview.Data troopOverviewData = new TroopOverview.Data();
        troopOverviewData.kill = myTotalKill;
        troopOverviewData.dragonAoeKill = mytd.dragon_skill_aoe_killed;
        troopOverviewData.dead = myTotalLost;
        troopOverviewData.wounded = myTotalWound;
        troopOverviewData.survived = myTotalSurvive;
        mytroopoverview.SeedData(troopOverviewData);

        troopOverviewData.kill = otherTotalKill;
        troopOverviewData.dragonAoeKill = othertd.dragon_skill_aoe_killed;
        troopOverviewData.dead = otherTotalLost;
        troopOverviewData.wounded = otherTotalWound;
        troopOverviewData.survived = otherTotalSurvive;
        othertroopoverview.SeedData(troopOverviewData);

        // The healed share is 1 minus loss_rate, shown as a percent in placeholder "0". For
        // example, a loss_rate of 0.25 gives 75.
        ConfigBattleWoundedData woundedData = ConfigManager.inst.DB_BattleWounded.GetData("battle_wounded_7");
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("0", ((1f - woundedData.loss_rate) * 100f).ToString());
        recovery.text = ScriptLocalization.GetWithPara("mail_pve_boss_troops_healed_description", para, true);

        float totalheight = 0;
        // The left template's height is measured once. It is used as the starting half-offset and
        // the background padding for both columns.
        float height = NGUIMath.CalculateRelativeWidgetBounds(myboostinfo.transform).size.y;
        float nextoffset = height;
        // Starts half a template height above the template. For a template at y 0 with height 40
        // and rows of 40, the first step is 55, so the first row is centred at 20 - 27.5 = -7.5
        // and the second at -62.5.
        float nexty = myboostinfo.transform.localPosition.y + nextoffset / 2;

        foreach (BoostInfo.Data boostdata in boostDatas1) {
            GameObject obj = PrefabManagerEx.Instance.Spawn(myboostinfo.gameObject, myboostinfo.transform.parent);
            pool.Add(obj);
            BoostInfo boostinfo = obj.GetComponent<BoostInfo>();
            boostinfo.SeedData(boostdata);

            // Each row advances by its own measured height plus 15. The step is split in half
            // before and after placing the row, so rows of different heights stack without
            // overlapping.
            nextoffset = NGUIMath.CalculateRelativeWidgetBounds(obj.transform).size.y + 15;
            totalheight += nextoffset;
            nexty -= nextoffset / 2;
            Vector3 pos = myboostinfo.transform.localPosition;
            pos.y = nexty;
            obj.transform.localPosition = pos;
            nexty -= nextoffset / 2;
        }

        // The background is shown only when there are rows. Its height is the sum of the steps
        // plus half the template height; two rows of 40 give 110 + 20 = 130.
        if (boostDatas1.Count != 0)
        {
            myboostbg.gameObject.SetActive(true);
            myboostbg.height = (int)totalheight + (int)height / 2;
        }
        else
        {
            myboostbg.gameObject.SetActive(false);
        }

        // The right column restarts its total from its own template's y, but still uses the left
        // template's height.
        totalheight = 0;
        nexty = otherboostinfo.transform.localPosition.y + height / 2;

        foreach (BoostInfo.Data boostdata in boostDatas2) {
            GameObject obj = PrefabManagerEx.Instance.Spawn(otherboostinfo.gameObject, otherboostinfo.transform.parent);
            pool.Add(obj);
            BoostInfo boostinfo = obj.GetComponent<BoostInfo>();
            boostinfo.SeedData(boostdata);

            nextoffset = NGUIMath.CalculateRelativeWidgetBounds(obj.transform).size.y + 15;
            totalheight += nextoffset;
            nexty -= nextoffset / 2;
            Vector3 pos = otherboostinfo.transform.localPosition;
            pos.y = nexty;
            obj.transform.localPosition = pos;
            nexty -= nextoffset / 2;
        }

        if (boostDatas2.Count != 0)
        {
            otherboostbg.gameObject.SetActive(true);
            otherboostbg.height = (int)totalheight + (int)height / 2;
        }
        else
        {
            otherboostbg.gameObject.SetActive(false);
        }

        // Placed after all rows are spawned and the backgrounds are sized, so the measured group
        // bounds include them.
        ArrangeLayout();

        // The templates are hidden only after they have been cloned. Reset makes them active again
        // before the next show clones them.
        HideTemplate(true);
        sv.ResetPosition();
    }

	/// <summary>
	/// Replaces each troop's legend list with the entries whose "uid" string equals the troop's
	/// uid. An existing list is cleared and reused, and a missing one is created. If _legends is
	/// null, every troop is left untouched. A troop with no matching entry ends with an empty list.
	/// An entry that has no "uid" key throws NullReferenceException on ToString.
	/// </summary>
	public void SetLegends(List<TroopDetail> troops, List<Hashtable> _legends)
	{
		for (int i = 0; i < troops.Count; i++) {
			if (_legends != null) {
				if (troops[i].legends != null) {
					troops[i].legends.Clear();
				} else {
					troops[i].legends = new List<Hashtable>();
				}
				foreach (Hashtable il in _legends)
                {
                    if(il["uid"].ToString() == troops[i].uid.ToString())
                    {
                        troops[i].legends.Add(il);
                    }
			    }
			}
		}
	}

    /// <summary>
    /// Maps the my/other summaries back to attacker and defender roles for the detail popup. The
    /// same dictionary objects are passed, not copies.
    /// </summary>
    public void OnLoadTroopDetail() {
        WarReportDetail.Parameter w = new WarReportDetail.Parameter();
        if (wrc.IsAttacker()) {
            w.pattackertroopdetail = allmytroopdetail;
            w.pdefendertroopdetail = allothertroopdetail;
            w.pattackerdragon = allmydragondetail;
            w.pdefenderdragon = allotherdragondetail;
			w.pattackerlegend = allmylegenddetail;
			w.pdefenderlegend = allotherlegenddetail;
        } else {
            w.pattackertroopdetail = allothertroopdetail;
            w.pdefendertroopdetail = allmytroopdetail;
            w.pattackerdragon = allotherdragondetail;
            w.pdefenderdragon = allmydragondetail;
			w.pattackerlegend = allotherlegenddetail;
			w.pdefenderlegend = allmylegenddetail;
        }

        UIManager.inst.OpenPopup("Report/WarReportDetail", w);
    }

    /// <summary>
    /// Moves the button group to just below boostdetailGroup by subtracting the group's measured
    /// height from its local y. For example, a group at -200 with height 300 puts the buttons at
    /// -500. The scroll view is then refreshed.
    /// </summary>
    private void ArrangeLayout() {
        float y = boostdetailGroup.transform.localPosition.y;
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(boostdetailGroup.transform);
        float height = bounds.size.y;
        Vector3 pos = btnGroup.transform.localPosition;
        pos.y = y - height;
        btnGroup.transform.localPosition = pos;
        sv.UpdatePosition();
    }

    /// <summary>
    /// Undoes Init. It resets the scroll view, keeps physics from moving it, shows the templates
    /// again and destroys every pooled row, so the next OnShow starts from an empty layout.
    /// </summary>
    private void Reset() {
        sv.ResetPosition();
        Rigidbody ri = sv.transform.GetComponent<Rigidbody>();
        if (null != ri) {
            ri.isKinematic = true;
            ri.useGravity = false;
        }
        HideTemplate(false);
        //clear pool
        for (int i = 0; i < pool.Count; i++) {
            pool[i].transform.parent = null;
            PrefabManagerEx.Instance.Destroy(pool[i]);
        }
        pool.Clear();
    }

    private void HideTemplate(bool hide) {
        myboostinfo.gameObject.SetActive(!hide);
        otherboostinfo.gameObject.SetActive(!hide);
    }

    public void GotoMycity() {
        GoToTargetPlace(int.Parse(mytd.k), int.Parse(mytd.x), int.Parse(mytd.y));
    }

    public void GotoEnemycity() {
        GoToTargetPlace(int.Parse(othertd.k), int.Parse(othertd.x), int.Parse(othertd.y));
    }

    /// <summary>
    /// The hashtable is converted to JSON and back to get a typed WarReport. Init must come after,
    /// because it reads wrc.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        string json = Utils.Object2Json(param.hashtable);
        WarReport wr = JsonReader.Deserialize<WarReport>(json);
        wrc = wr.data;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam) {
        base.OnHide(orgParam);
        Reset();
    }
}
