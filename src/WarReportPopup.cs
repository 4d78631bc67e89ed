/*
 * Shows a battle report mail as a popup. OnShow turns the popup's hashtable parameter into a
 * WarReport through JSON, and Init fills every widget from its content; OnHide calls Reset to
 * destroy the rows Init spawned. Init picks the player's side with IsAttacker, so "my" and "other"
 * data mean the viewer and the opponent rather than attacker and defender, and OnLoadTroopDetail
 * maps them back when it opens the detail popup. Disastrous reports stop after the reward icons
 * and loser header. The boost lists of both sides are merged into aligned pairs and spawned as
 * rows under two template BoostInfo objects, and the rows' heights size the backgrounds and place
 * the button group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using UI;


public class WarReportPopup : BaseReportPopup
{

    /// <summary>
    /// Downward shift, in local units, applied to the non-abyss content root for anniversary battle
    /// reports.
    /// </summary>
    private const int Y_OFFSET = 100;

    /// <summary>
    /// Boost rows spawned by Init. Reset hands each one to PrefabManagerEx for destruction and
    /// empties the list, so every spawned row must be added here.
    /// </summary>
    private List<GameObject> pool = new List<GameObject>();
    /// <summary>
    /// First-seen local position of infogroup. Init restores it before any shift, so showing the
    /// popup again does not stack the artifact offset.
    /// </summary>
    private Vector3? infogroupOrigin;
    /// <summary>
    /// First-seen local position of the non-abyss content root. It is restored on each Init, so the
    /// anniversary Y_OFFSET shift is applied once per show and does not accumulate.
    /// </summary>
    private Vector3? contentRootOrigin;
    public float gapX = 100;

    // class variables
    private WarReportContent wrc;

    // txts
    public UIScrollView sv;
    public UILabel winLbl;
    public UILabel lossLbl;
    public IconListComponent ilc;
    public GameObject disastrous;
    public GameObject infogroup;
    public GameObject artifactgroup;
    public Icon artifactIcon;
    public WarOverview mywaroverview;
    public WarOverview otherwaroverview;
    public TroopOverview mytroopoverview;
    public TroopOverview othertroopoverview;
    public GameObject boostdetailGroup;
    public BoostInfo myboostinfo;
    public BoostInfo otherboostinfo;
    public UISprite myboostbg;
    public UISprite otherboostbg;
    public GameObject rootAbyss;
    public Transform contentTransform;
    public Transform contentRootForNotAbyss;
    public Transform contentRootForAbyss;

    public GameObject btnGroup;
    
    //for New Year Battle
    public UILabel casultyDes;
    public GameObject casultObj;

    /// <summary>
    /// Per-side troop, dragon and legend summaries, filled by the WarReportContent Summarize
    /// methods through ref and handed to the detail popup by OnLoadTroopDetail.
    /// </summary>
    private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
    private Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allothertroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
    private Dictionary<string, Hashtable> allmydragondetail = new Dictionary<string, Hashtable>();
    private Dictionary<string, Hashtable> allotherdragondetail = new Dictionary<string, Hashtable>();
    private Dictionary<string, List<Hashtable>> allmylegenddetail = new Dictionary<string, List<Hashtable>>();
    private Dictionary<string, List<Hashtable>> allotherlegenddetail = new Dictionary<string, List<Hashtable>>();
    /// <summary>
    /// Viewer's and opponent's leaders. They are set only when Init gets past the disastrous check,
    /// and GotoMycity and GotoEnemycity read their coordinates.
    /// </summary>
    private TroopLeader mytd;
    private TroopLeader othertd;
    /// <summary>
    /// Passed through to the detail popup as showLegend.
    /// </summary>
    protected bool _showLegend = true;

    /// <summary>
    /// When true, the opponent overview takes its icon from the Merlin trials config, keyed by the
    /// opponent uid, and is flagged as a Merlin trials entry.
    /// </summary>
    protected bool _isMerlinTrials = false;

    /// <summary>
    /// Builds the whole report view from wrc, so OnShow must set wrc first. The order of steps
    /// matters. Reward icons and visibility come first so a disastrous report can return early.
    /// Side selection and legend assignment come before the totals. The boost rows must be spawned
    /// before ArrangeLayout measures boostdetailGroup.
    /// </summary>
    private void Init()
    {
        List<IconData> icondata = new List<IconData>();
        // Resource rewards go first in the icon list. Dragon experience and dragon power follow
        // only when the report carries dragon attributes.
        wrc.SummarizeResourceReward(ref icondata);
        if (wrc.dragon_attr != null)
        {
            IconData dragon_exp = new IconData("Texture/ItemIcons/item_dragon_exp", new string[] { "+" + wrc.dragon_attr.dragon_exp, I2.Loc.ScriptLocalization.Get("id_dragon_xp", true) });
            icondata.Add(dragon_exp);

            // Dark power is shown for disastrous reports and for the attacker; a defender in a
            // non-disastrous report gets light power.
            if (wrc.disastrous || wrc.IsAttacker())
            {
                IconData dargon_dark = new IconData("Texture/Dragon/icon_dragon_power_dark", new string[] { "+" + wrc.dragon_attr.dark, I2.Loc.ScriptLocalization.Get("id_dragon_dark_power", true) });
                icondata.Add(dargon_dark);

            }
            else
            {
                IconData dargon_light = new IconData("Texture/Dragon/icon_dragon_power_light", new string[] { "+" + wrc.dragon_attr.light, I2.Loc.ScriptLocalization.Get("id_dragon_light_power", true) });
                icondata.Add(dargon_light);
            }
        }

        if (ilc != null)
        {
            IconListComponentData data = new IconListComponentData(icondata);
            ilc.FeedData(data);
        }

        // A disastrous report shows only its own group and hides the info and artifact groups.
        NGUITools.SetActive(infogroup, !wrc.disastrous);
        NGUITools.SetActive(disastrous, wrc.disastrous);
        NGUITools.SetActive(artifactgroup, !wrc.disastrous);

        if (wrc.disastrous)
        {
            // Add a lost message and dash the mood of the player
            BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_loser");
            return;
        }
        if (infogroup != null)
        {
            // Restore the cached origin before the optional shift below, because that shift is
            // relative to the current position.
            if (!infogroupOrigin.HasValue) infogroupOrigin = infogroup.transform.localPosition;
            infogroup.transform.localPosition = infogroupOrigin.Value;
        }
        //Show the artifact group
        if (wrc.artifact != 0)
        {
            ArtifactInfo info = ConfigManager.inst.DB_Artifact.Get(wrc.artifact);
            if (artifactIcon != null)
            {
                artifactIcon.SetData(info.ImagePath, new string[] { info.Name });
            }
            
        }
        //No artifact is shown, so shift the infogroup by the height of the artifact group
        else if (artifactgroup != null)
        {
            // With no artifact, infogroup moves up by the artifact group's measured height to
            // close the gap. For example, a 60-unit-tall group moves infogroup from y -200 to y
            // -140.
            Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(artifactgroup.transform);
            Utils.SetLPY(infogroup, (infogroup.transform.localPosition.y + bound.size.y));
        }

        // hide artifactgroup when no artifact is awarded
        NGUITools.SetActive(artifactgroup, !(0 == wrc.artifact));
        // Add a won message and boost the mood of the player

        bool isWinner = wrc.IsWinner();

        List<TroopDetail> myTroopDetail = null;
        List<TroopDetail> otherTroopDetail = null;
        // Attacker and defender are mapped onto viewer and opponent. Both leaders receive the full
        // legend list, and SetLegends below then assigns legends to each troop by uid.
        if (wrc.IsAttacker())
        {
            mytd = wrc.attacker;
            mytd.SetLegend(wrc.legend);
            othertd = wrc.defender;
            othertd.SetLegend(wrc.legend);
            myTroopDetail = wrc.attacker_troop_detail;
            otherTroopDetail = wrc.defender_troop_detail;
        }
        else
        {
            mytd = wrc.defender;
            mytd.SetLegend(wrc.legend);
            othertd = wrc.attacker;
            othertd.SetLegend(wrc.legend);
            myTroopDetail = wrc.defender_troop_detail;
            otherTroopDetail = wrc.attacker_troop_detail;
        }
        #region if in DragonKnight
        
        SetLegends(myTroopDetail, wrc.legend);
        SetLegends(otherTroopDetail, wrc.legend);

        #endregion
        // The alliance tag is wrapped in parentheses and used as a prefix. A null acronym yields
        // null, which concatenation treats as empty, so "ABC" and "Bob" give "(ABC)Bob", while no
        // tag gives "Bob".
        string myname = mytd.acronym != null ? "(" + mytd.acronym + ")" : null;
        string othername = othertd.acronym != null ? "(" + othertd.acronym + ")" : null;
        string myFixedName = string.Empty;
        string otherFixedName = string.Empty;

        // Anniversary reports add a kingdom suffix, e.g. "Bob.K12" for world 12. The opponent gets
        // no suffix when its uid is above the threshold below, and that uid must parse as a long.
        if (maildata.type == MailType.MAIL_TYPE_ANNI_BATTLE_REPORT)
        {
            myFixedName = myname + Utils.XLAT(mytd.name) + ".K" + mytd.world_id;
            if (long.Parse(othertd.uid) > 6000000000)
            {
                otherFixedName = othername + Utils.XLAT(othertd.name);
            }
            else
            {
                otherFixedName = othername + Utils.XLAT(othertd.name) + ".K" + othertd.world_id;
            }
        }
        else
        {
            myFixedName = myname + mytd.name;
            otherFixedName = othername + othertd.name;
        }

        // Totals are computed per side from the troop details chosen above. The "my" values feed
        // the viewer's overview and the "other" values feed the opponent's.
        long POWER_LOST_KEY = wrc.CalculateAllPowerLost(myTroopDetail);
        long POWER_ENEMY_LOST_KEY = wrc.CalculateAllPowerLost(otherTroopDetail);

        long KILL_KEY = wrc.CalculateAllTroopKill(myTroopDetail);
        long KILLED_KEY = wrc.CalculateAllTroopKill(otherTroopDetail);

        long NOT_GOOD_KEY = wrc.CalculateAllTroopNotGood(myTroopDetail);
        long ENEMY_NOT_GOOD_KEY = wrc.CalculateAllTroopNotGood(otherTroopDetail);

        long DEAD_KEY = wrc.CalculateAllTroopLost(myTroopDetail);
        long ENEMY_DEAD_KEY = wrc.CalculateAllTroopLost(otherTroopDetail);

        long WOUNDED_KEY = wrc.CalculateAllTroopWound(myTroopDetail);
        long ENEMY_WOUNDED_KEY = wrc.CalculateAllTroopWound(otherTroopDetail);

        long SURVIVED_KEY = wrc.CalculateAllTroopSurvive(myTroopDetail);
        long ENEMY_SURVIVED_KEY = wrc.CalculateAllTroopSurvive(otherTroopDetail);
        // The ref dictionaries filled here are read later by OnLoadTroopDetail.
        wrc.SummarizeAllTroopDetail(myTroopDetail, ref allmytroopdetail);
        wrc.SummarizeAllTroopDetail(otherTroopDetail, ref allothertroopdetail);
        wrc.SummarizeAllDragonDetail(myTroopDetail, ref allmydragondetail);
        wrc.SummarizeAllDragonDetail(otherTroopDetail, ref allotherdragondetail);
        wrc.SummarizeAllLegendDetail(myTroopDetail, ref allmylegenddetail);
        wrc.SummarizeAllLegendDetail(otherTroopDetail, ref allotherlegenddetail);

        //collecting boost data
        List<BoostInfo.Data> myboostdetail = new List<BoostInfo.Data>();
        List<BoostInfo.Data> otherboostdetail = new List<BoostInfo.Data>();
        mytd.SummarizeBoostDetail(ref myboostdetail);
        othertd.SummarizeBoostDetail(ref otherboostdetail);

        // Zero boosts are dropped first, so any zero-enhance entry met later is a placeholder
        // inserted by the merging passes.
        myboostdetail.RemoveAll(x => x.enhance == 0);
        otherboostdetail.RemoveAll(x => x.enhance == 0);

        // First pass: each opponent boost the viewer lacks gets a zero placeholder in the viewer's
        // list, built from the opponent entry and marked lower with an arrow. Viewer entries that
        // do have a match start without an arrow.
        otherboostdetail.ForEach(x =>
        {
            BoostInfo.Data my = myboostdetail.Find(y => y.name == x.name);
            if (my == null || string.IsNullOrEmpty(my.name))
            {
                my = new BoostInfo.Data(x);
                my.enhance = 0;
                my.isHigher = false;
                my.showArrow = true;
                myboostdetail.Add(my);
            }
            else
            {
                my.showArrow = false;
            }
        });

        // Second pass: each viewer boost the opponent lacks gets a zero placeholder on the
        // opponent side and is marked higher. The placeholders from the first pass are marked
        // lower. After both passes, each name appears on both sides.
        myboostdetail.ForEach(x =>
        {
            BoostInfo.Data other = otherboostdetail.Find(y => y.name == x.name);
            if (other == null || string.IsNullOrEmpty(other.name))
            {
                other = new BoostInfo.Data(x);
                other.enhance = 0;
                otherboostdetail.Add(other);
                x.isHigher = true;
                x.showArrow = true;

            }
            else
            {
                if (x.enhance == 0)
                {
                    x.isHigher = false;
                    x.showArrow = true;
                }
                else
                {
                    x.showArrow = false;
                }
            }
        });

        //find the same node with positive boost and update the value
        List<BoostInfo.Data> tmpResult = new List<BoostInfo.Data>();
        foreach (var my in myboostdetail)
        {
            var other = otherboostdetail.Find(x => x.name == my.name);
            if (other != null && !String.IsNullOrEmpty(other.name))
            {
                if (my.enhance > 0 && other.enhance > 0 && my.enhance != other.enhance)
                {
                    my.isHigher = my.enhance > other.enhance;
                    my.showArrow = true;
                }
                else if (my.enhance < 0 && other.enhance < 0 && my.enhance != other.enhance)
                {
                    my.isHigher = my.enhance < other.enhance;
                    my.showArrow = true;
                }
                tmpResult.Add(other);
            }
        }
        otherboostdetail = tmpResult;


        #region Seed data
        if (headerTexture)
        {
            string header = isWinner ? "Texture/GUI_Textures/mail_report_winner" : "Texture/GUI_Textures/mail_report_loser";
            BuilderFactory.Instance.HandyBuild(headerTexture, header);
        }

        if (coordinate)
        {
            coordinate.text = MapUtils.GetCoordinateString(wrc.k, wrc.x, wrc.y);
        }

        if (time)
        {
            time.text = Utils.FormatTimeForMail(mailtime);
        }

        #region set packets

        WarOverview.Data pack = new WarOverview.Data();
        pack.name = Utils.XLAT(myFixedName);
        pack.icon = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + mytd.portrait;
        pack.setIcon = mytd.icon;
        // A side with neither a portrait nor an icon is treated as an NPC.
        pack.isNpc = String.IsNullOrEmpty(mytd.portrait) && String.IsNullOrEmpty(mytd.icon);
        pack.k = mytd.k;
        pack.x = mytd.x;
        pack.y = mytd.y;
        pack.powerlost = POWER_LOST_KEY;
        pack.dsht = mytd.dragon;
        pack.trooplost = NOT_GOOD_KEY;
        pack.mylegend = mytd.legends;
        mywaroverview.SeedData(pack);


        pack = new WarOverview.Data();
        pack.name = Utils.XLAT(otherFixedName);
        pack.icon = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + othertd.portrait;
        pack.isNpc = String.IsNullOrEmpty(othertd.portrait) && String.IsNullOrEmpty(othertd.icon);
        pack.setIcon = othertd.icon;
        pack.k = othertd.k;
        pack.x = othertd.x;
        pack.y = othertd.y;
        pack.powerlost = POWER_ENEMY_LOST_KEY;
        pack.dsht = othertd.dragon;
        pack.trooplost = ENEMY_NOT_GOOD_KEY;
        pack.mylegend = othertd.legends;
		
        if(_isMerlinTrials)
        {
			// A uid that does not parse leaves 0 as the lookup key. If no config entry is found,
			// the portrait path set above stays.
			int uid = 0;
			int.TryParse(othertd.uid, out uid);
            MerlinTrialsMainInfo merlinInfo = ConfigManager.inst.DB_MerlinTrialsMain.Get(uid);
            if(merlinInfo != null)
            {
                pack.icon = merlinInfo.IconPath;
            }

            pack.isMerlinTrials = true;
    
        }

        otherwaroverview.SeedData(pack);


        TroopOverview.Data td = new TroopOverview.Data();
        td.kill = KILL_KEY;
        td.dragonAoeKill = mytd.dragon_skill_aoe_killed;
        td.dead = DEAD_KEY;
        td.wounded = WOUNDED_KEY;
        td.survived = SURVIVED_KEY;
        mytroopoverview.SeedData(td);

        td.kill = KILLED_KEY;
        td.dragonAoeKill = othertd.dragon_skill_aoe_killed;
        td.dead = ENEMY_DEAD_KEY;
        td.wounded = ENEMY_WOUNDED_KEY;
        td.survived = ENEMY_SURVIVED_KEY;
        othertroopoverview.SeedData(td);
        #endregion

        // Rows stack downward from the template's top edge. py starts at the template's y plus
        // half its height. Each row's span is its measured height plus 15, and py moves down half
        // a span to the row's centre, then another half to the next top edge. Example: a template
        // at y 0 with height 40 starts py at 20; a 40-tall row has span 55, is centred at -7.5,
        // and the next top edge is -35.
        float yoffset = 0;
        float myboostheight = NGUIMath.CalculateRelativeWidgetBounds(myboostinfo.transform).size.y;
        float spanheight = myboostheight;
        float py = myboostinfo.transform.localPosition.y + spanheight / 2.0f;
        foreach (var d in myboostdetail)
        {
            GameObject go = PrefabManagerEx.Instance.Spawn(myboostinfo.gameObject, myboostinfo.transform.parent);

            pool.Add(go);

            BoostInfo info = go.GetComponent<BoostInfo>();
            info.SeedData(d);
            spanheight = NGUIMath.CalculateRelativeWidgetBounds(go.transform).size.y + 15.0f;
            yoffset += spanheight;
            py -= spanheight / 2;
            Vector3 pos = myboostinfo.transform.localPosition;
            pos.y = py;
            go.transform.localPosition = pos;
            py -= spanheight / 2;
        }

        // The background height is the sum of the spans plus half the template height; two 55-unit
        // spans give 110 + 20 = 130. With no rows, the background is hidden.
        if (myboostdetail.Count != 0)
        {
            myboostbg.gameObject.SetActive(true);
            myboostbg.height = (((int)yoffset) + (int)myboostheight / 2);

        }
        else
        {
            myboostbg.gameObject.SetActive(false);
        }

        yoffset = 0;
        // The opponent column repeats the same stacking from its own template's y. It uses the
        // viewer template's height for the starting edge and for the background padding.
        float otherboostheight = otherboostinfo.transform.localPosition.y + myboostheight / 2.0f;
        foreach (var d in otherboostdetail)
        {
            GameObject go = PrefabManagerEx.Instance.Spawn(otherboostinfo.gameObject, otherboostinfo.transform.parent);
            pool.Add(go);
            BoostInfo info = go.GetComponent<BoostInfo>();
            info.SeedData(d);
            spanheight = NGUIMath.CalculateRelativeWidgetBounds(go.transform).size.y + 15.0f;
            yoffset += spanheight;
            otherboostheight -= spanheight / 2;
            Vector3 pos = otherboostinfo.transform.localPosition;
            pos.y = otherboostheight;
            go.transform.localPosition = pos;
            otherboostheight -= spanheight / 2;
        }

        if (otherboostdetail.Count!= 0)
        {
            otherboostbg.gameObject.SetActive(true);
            otherboostbg.height = ((int)yoffset) + (int)myboostheight / 2;
        }
        else
        {
            otherboostbg.gameObject.SetActive(false);
        }

        //Abyss? irregulars?!
        if (maildata.IsInAbyss())
        {
            // Abyss reports show the abyss root and move the content under it. Otherwise the
            // content goes under the regular root, whose cached origin is restored first.
            rootAbyss.SetActive(true);
            contentTransform.SetParent(contentRootForAbyss);
        }
        else
        {
            if (!contentRootOrigin.HasValue) contentRootOrigin = contentRootForNotAbyss.localPosition;
            contentRootForNotAbyss.localPosition = contentRootOrigin.Value;

            // Anniversary reports show the casualty description and shift the regular root; other
            // reports hide the description.
            if (maildata.type == MailType.MAIL_TYPE_ANNI_BATTLE_REPORT)
            {

                casultObj.SetActive(true);
                casultyDes.text = Utils.XLAT("mail_1_year_tournament_casualty_description");
                Vector3 vv = contentRootForNotAbyss.localPosition;
                // The root is moved down Y_OFFSET from its original position.
                contentRootForNotAbyss.localPosition = new Vector3(vv.x, vv.y - Y_OFFSET, vv.z);
            }
            else
            {
                casultObj.SetActive(false);
            }
            rootAbyss.SetActive(false);
            contentTransform.SetParent(contentRootForNotAbyss);

        }

        // After reparenting, the content is snapped to its new parent's origin at unit scale.
        contentTransform.localPosition = Vector3.zero;
        contentTransform.localScale = Vector3.one;

        // ArrangeLayout runs after the rows exist, so the boost group bounds include them. The
        // templates are then hidden and the scroll view is reset.
        ArrangeLayout();
        HideTemplate(true);
        sv.ResetPosition();
        #endregion
    }

    /// <summary>
    /// Replaces each troop's legend list with the entries whose "uid" string equals the troop's
    /// uid; when _legends is null, the troops are left unchanged. Each troop's list is cleared or
    /// created first, so calling this twice does not duplicate entries.
    /// </summary>
    public void SetLegends(List<TroopDetail> troops, List<Hashtable> _legends)
    {
        for (int i = 0; i < troops.Count; i++)
        {
            if (_legends != null)
            {
                if (troops[i].legends != null)
                {
                    troops[i].legends.Clear();
                }
                else
                {
                    troops[i].legends = new List<Hashtable>();
                }
                foreach (var legend in _legends)
                {
                    if (legend["uid"].ToString()
                        == troops[i].uid.ToString())
                    {
                        troops[i].legends.Add(legend);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the detail popup with the summaries. The viewer's data goes to the attacker slots only
    /// when the viewer attacked; otherwise the two sides swap, so the detail view always receives
    /// data by role.
    /// </summary>
    public void OnLoadTroopDetail()
    {
        WarReportDetail.Parameter p = new WarReportDetail.Parameter();
        if (wrc.IsAttacker())
        {
            p.pattackertroopdetail = allmytroopdetail;
            p.pdefendertroopdetail = allothertroopdetail;
            p.pattackerdragon = allmydragondetail;
            p.pdefenderdragon = allotherdragondetail;
            p.pattackerlegend = allmylegenddetail;
            p.pdefenderlegend = allotherlegenddetail;
        }
        else
        {
            p.pattackertroopdetail = allothertroopdetail;
            p.pdefendertroopdetail = allmytroopdetail;
            p.pattackerdragon = allotherdragondetail;
            p.pdefenderdragon = allmydragondetail;
            p.pattackerlegend = allotherlegenddetail;
            p.pdefenderlegend = allmylegenddetail;
        }
        p.showLegend = _showLegend;
        UIManager.inst.OpenPopup("Report/WarReportDetail", p);
    }

    /// <summary>
    /// Places the button group just below the boost group: its y is the group's y minus the group's
    /// measured height. For example, y 100 with height 300 gives -200.
    /// </summary>
    private void ArrangeLayout()
    {
        float ofy = boostdetailGroup.transform.localPosition.y;
        Bounds bd = NGUIMath.CalculateRelativeWidgetBounds(boostdetailGroup.transform);
        float boostHeight = bd.size.y;

        Vector3 vec = btnGroup.transform.localPosition;
        vec.y = ofy - boostHeight;
        btnGroup.transform.localPosition = vec;

        sv.UpdatePosition();
    }

    /// <summary>
    /// Undoes Init before the next show. It resets the scroll view and makes any Rigidbody on it
    /// kinematic without gravity. It re-enables the boost templates so the next Init can measure
    /// and clone them, and it destroys every pooled row.
    /// </summary>
    private void Reset()
    {
        sv.ResetPosition();
        Rigidbody rb = sv.transform.GetComponent<Rigidbody>();
        if (null != rb)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
        HideTemplate(false);

        foreach (var o in pool)
        {
            o.transform.parent = null;
            PrefabManagerEx.Instance.Destroy(o);
        }
        pool.Clear();
    }

    private void HideTemplate(bool hide)
    {
        myboostinfo.gameObject.SetActive(!hide);
        otherboostinfo.gameObject.SetActive(!hide);
    }

    /// <summary>
    /// k, x and y are strings and must parse as integers, or int.Parse throws.
    /// </summary>
    public void GotoMycity()
    {
        GoToTargetPlace(int.Parse(mytd.k), int.Parse(mytd.x), int.Parse(mytd.y));
    }

    public void GotoEnemycity()
    {
        GoToTargetPlace(int.Parse(othertd.k), int.Parse(othertd.x), int.Parse(othertd.y));
    }

    #region Footer's Button
    //////////////////////////////////////////////
    public override void OnShareBtnClicked()
    {
        // canShare is checked after the base call. The chat message names the opponent, with its
        // tag, and the outcome. Rally reports use the rally pair of messages, PvP and anniversary
        // reports use the attack pair, and other mail types send nothing.
        base.OnShareBtnClicked();

        if (!canShare)
            return;

        string fixedName;
        if (maildata.type == MailType.MAIL_TYPE_RALLY_BATTLE_REPORT)
        {
            if (wrc.IsAttacker())
            {
                string name = wrc.defender.acronym != null ? "(" + wrc.defender.acronym + ")" : null;
                fixedName = name + wrc.defender.name;
                ChatMessageManager.SendWarReport_Rally(
                    maildata.mailID,
                    PlayerData.inst.uid,
                    fixedName, wrc.IsWinner());
            }
            else
            {
                string name = wrc.attacker.acronym != null ? "(" + wrc.attacker.acronym + ")" : null;
                fixedName = name + wrc.attacker.name;
                ChatMessageManager.SendWarReport_BeRally(
                    maildata.mailID,
                    PlayerData.inst.uid,
                    fixedName, wrc.IsWinner());
            }
        }
        else if (maildata.type == MailType.MAIL_TYPE_PVP_BATTLE_REPORT || maildata.type == MailType.MAIL_TYPE_ANNI_BATTLE_REPORT)
        {
            if (wrc.IsAttacker())
            {
                string name = wrc.defender.acronym != null ? "(" + wrc.defender.acronym + ")" : null;
                fixedName = name + wrc.defender.name;

                ChatMessageManager.SendWarReport_Attack(
                    maildata.mailID,
                    PlayerData.inst.uid,
                    fixedName, wrc.IsWinner());
            }
            else
            {
                string name = wrc.attacker.acronym != null ? "(" + wrc.attacker.acronym + ")" : null;
                fixedName = name + wrc.attacker.name;
                ChatMessageManager.SendWarReport_BeAttack(
                    maildata.mailID,
                    PlayerData.inst.uid,
                    fixedName, wrc.IsWinner());
            }
        }
    }

    //////////////////////////////////////////////
    #endregion

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        // After the base show, the parameter hashtable is round-tripped through JSON into a typed
        // WarReport, and Init builds the view from its data.
        base.OnShow(orgParam);

        // read data from hashtable
        //  wrc: the mail content
        string h_str = Utils.Object2Json(param.hashtable);
        WarReport report = JsonReader.Deserialize<WarReport>(h_str);
        wrc = report.data;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Reset destroys the rows Init spawned, so the next show starts from the templates alone.
        base.OnHide(orgParam);

        Reset();
    }
}
