/*
 * Shows a mailed scout report: the target's header, its resources, and the defending troops,
 * traps, reinforcements and boosts. OnOpen turns the parameter hashtable into JSON and
 * deserializes it into ScoutReport, keeping only body and the mail time. OnShow runs Init, which
 * spawns one resource item per resource entry and seeds and stacks each troop section the report
 * contains. UpdateUI then adds an overview block to contentTable. OnHide calls Reset, which
 * releases the spawned items, destroys the overview, and clears and deactivates the four sections
 * so the next show starts empty. ScoutReportContent and DefendTroopDetail turn the string
 * dictionaries into display data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UI;
using UnityEngine.UI;
using System;
using I2.Loc;
using Pathfinding.Serialization.JsonFx;

public class ScoutReportDlg : BaseReportPopup
{
    public class Parameter : BaseReportPopup.Parameter
    {
        /// <summary>
        /// Raw report data that OnOpen round-trips through JSON; time is shown through
        /// Utils.FormatTimeForMail.
        /// </summary>
        public Hashtable hashtable;
        public long time;
    }

    //src data
    private ScoutReportContent src;

    public UIScrollView sv;
    public UILabel location;
    public UISprite underline;

    public UILabel tarname;

    public UILabel tarpos;

    public UILabel tarpower;

    public UITexture taricon;

    public ItemInfo resreward;

    public GameObject troopdetailGroup;
    public GameObject troopdetailContent;
    public GameObject trapsGroup;
    public GameObject trapsContent;
    public GameObject reinforceGroup;
    public GameObject reinforceContent;
    public GameObject boostGroup;
    public GameObject boostContent;

    public UITable contentTable;

    public GameObject container;
    public GameObject enemy;
    /// <summary>
    /// Tracks every resource item spawned in Init so that Reset can hand each one back to
    /// PrefabManagerEx.
    /// </summary>
    List<GameObject> pool = new List<GameObject>();
    private GameObject overviewObj;
    /// <summary>
    /// Horizontal spacing between resource items, passed to Utils.ArrangePosition.
    /// </summary>
    public float gapX = 100f;

    private void Init()
    {
        List<ItemInfo.Data> res = new List<ItemInfo.Data>();
        // res stays empty when the report has no resource dictionary, and then no items are
        // spawned.
        src.SummarizeResourceReward(ref res);

        location.text = MapUtils.GetCoordinateString(src.k, src.x, src.y);
        time.text = Utils.FormatTimeForMail(mailtime);
        // A null acronym leaves k null, and concatenation then gives just user_name; acronym "AB"
        // with name "Bob" gives "(AB)Bob".
        string k = src.acronym != null ? "(" + src.acronym + ")" : null;
        string n = k + src.user_name;
        this.tarname.text = n;
        this.tarpos.text = this.location.text;
        this.tarpower.text = src.power;
        CustomIconLoader.Instance.requestCustomIcon(taricon, DB.UserData.GetPortraitIconPath(int.Parse(src.portrait)), src.icon, false);
        underline.width = tarpos.width;
        List<Vector3> posList = new List<Vector3>(res.Count);
        // posList is built from the template's local position, the item count, gapX and 0. The
        // loop pairs posList[i] with res[i] and spawns each item under the template's parent.
        Utils.ArrangePosition(resreward.transform.localPosition, res.Count, gapX, 0f, ref posList);
        for (int i = 0; i < posList.Count; ++i)
        {
            GameObject g = PrefabManagerEx.Instance.Spawn(resreward.gameObject, resreward.transform.parent);
            pool.Add(g);
            g.transform.localPosition = posList[i];
            g.GetComponent<ItemInfo>().SeedData(res[i]);
        }

        // Without troops, only the header and resources are shown. The template is hidden on both
        // exits because Reset shows it again.
        if (null == src.troops)
        {
            HideTemplate(true);
            return;
        }

        DefendTroopDetail defendingTroops = null;
        // Each section key is optional, and a missing key leaves its group inactive from Reset. A
        // present section subscribes ArrangeLayout to toggleDefendInfo, so toggling it restacks
        // the groups below.
        if (src.troops.TryGetValue("defending_troops", out defendingTroops))
        {
            troopdetailGroup.SetActive(true);
            DefendInfo.Data did = new DefendInfo.Data();
            defendingTroops.SummarizeDefendTroop(ref did);
            DefendInfo di = troopdetailGroup.GetComponent<DefendInfo>();
            di.SeedData(ScriptLocalization.Get("scout_report_section_uppercase_troops", true), did);
            di.toggleDefendInfo += ArrangeLayout;
        }
        DefendTroopDetail traps = null;
        if (src.troops.TryGetValue("traps", out traps))
        {
            trapsGroup.SetActive(true);
            DefendInfo.Data did = new DefendInfo.Data();
            traps.SummarizeDefendTrap(ref did);
            DefendInfo di = trapsGroup.GetComponent<DefendInfo>();
            di.SeedData(ScriptLocalization.Get("scout_report_section_uppercase_traps", true), did);
            di.toggleDefendInfo += ArrangeLayout;
        }
        DefendTroopDetail reinforcingTroops = null;
        if (src.troops.TryGetValue("reinforcing_troops", out reinforcingTroops))
        {
            reinforceGroup.SetActive(true);
            DefendInfo.Data did = new DefendInfo.Data();
            reinforcingTroops.SummarizeDefendReinforcement(ref did);
            DefendInfo di = reinforceGroup.GetComponent<DefendInfo>();
            di.SeedData(ScriptLocalization.Get("scout_report_section_uppercase_reinforcement", true), did);
            di.toggleDefendInfo += ArrangeLayout;
        }
        // The boost section is decided by a null check on battle_boost, not by a troops key.
        if (null != src.battle_boost)
        {
            boostGroup.SetActive(true);
            DefendInfo.Data did = new DefendInfo.Data();
            src.SummarizeDefendBoost(ref did);
            DefendInfo di = boostGroup.GetComponent<DefendInfo>();
            di.SeedData(ScriptLocalization.Get("scout_report_section_uppercase_boostdetails", true), did);
            di.toggleDefendInfo += ArrangeLayout;
        }

        // Runs once after all sections are seeded so that the initial stacking uses their filled
        // sizes.
        ArrangeLayout();
        HideTemplate(true);
    }

    public void OnBackBtnPressed()
    {
        UIManager.inst.BackToPreDlg(null, null);
    }

    public void GotoTarget()
    {
        // k, x and y go through int.Parse. A target that MapUtils.CanGotoTarget rejects only gets
        // a toast.
        if (!MapUtils.CanGotoTarget(int.Parse(src.k)))
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4f, true);
            return;
        }

        // Switching into PVP mode also hides the city camera; if the game is already in PVP mode,
        // both are left as they are.
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.cityCamera.gameObject.SetActive(false);
            GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
        }
        // The destination is stored in PVPMap.PendingGotoRequest, and closing the dialog follows.
        PVPMap.PendingGotoRequest = new Coordinate(int.Parse(src.k), int.Parse(src.x), int.Parse(src.y));
        UIManager.inst.CloseDlg(null);
    }

    //------以下是一些监听事件或按钮事件的处理函数-------------
    private void ArrangeLayout()
    {
        if (null != trapsGroup)
        {
            Bounds trooptable = NGUIMath.CalculateRelativeWidgetBounds(troopdetailGroup.transform);
            float reference2y = troopdetailGroup.transform.localPosition.y - trooptable.size.y;

            Vector3 lp = trapsGroup.transform.localPosition;
            lp.y = reference2y;
            trapsGroup.transform.localPosition = lp;
        }

        if (null != reinforceGroup)
        {
            Bounds trapstable = NGUIMath.CalculateRelativeWidgetBounds(trapsGroup.transform);
            float reference3y = trapsGroup.transform.localPosition.y - trapstable.size.y;

            Vector3 lp = reinforceGroup.transform.localPosition;
            lp.y = reference3y;
            reinforceGroup.transform.localPosition = lp;
        }

        if (null != boostGroup)
        {
            Bounds reinforcetable = NGUIMath.CalculateRelativeWidgetBounds(reinforceGroup.transform);
            float reference4y = reinforceGroup.transform.localPosition.y - reinforcetable.size.y;

            Vector3 lp = boostGroup.transform.localPosition;
            lp.y = reference4y;
            boostGroup.transform.localPosition = lp;
        }
    }

    private void Reset()
    {
        // Resets the scroll view position, and makes any Rigidbody on it kinematic with gravity
        // off.
        sv.ResetPosition();
        Rigidbody rb = sv.transform.GetComponent<Rigidbody>();
        if (null != rb)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        // The template is shown again here and hidden anew at the end of the next Init.
        HideTemplate(false);

        foreach (var g in pool)
        {
            // Each spawned item is unparented before it goes back to PrefabManagerEx, and the list
            // is then emptied so the next Init starts from zero.
            g.transform.parent = null;
            PrefabManagerEx.Instance.Destroy(g);
        }
        pool.Clear();

        // overviewObj is set by DrawEnemyOverView, so without this step each show would add a
        // further overview block.
        if (null != overviewObj)
        {
            NGUITools.Destroy(overviewObj);
            overviewObj = null;
        }

        troopdetailGroup.GetComponent<DefendInfo>().Reset();
        trapsGroup.GetComponent<DefendInfo>().Reset();
        reinforceGroup.GetComponent<DefendInfo>().Reset();
        boostGroup.GetComponent<DefendInfo>().Reset();

        troopdetailGroup.SetActive(false);
        trapsGroup.SetActive(false);
        reinforceGroup.SetActive(false);
        boostGroup.SetActive(false);
    }

    private void HideTemplate(bool hide)
    {
        resreward.gameObject.SetActive(!hide);
    }

    private void UpdateUI()
    {
        DrawEnemyOverView();
        contentTable.Reposition();
    }

    /// <summary>
    /// Adds a container under contentTable with the enemy prefab inside it, and keeps the container
    /// in overviewObj for Reset. The enemyUser child's Icon is fed a fixed IconData before the
    /// container repositions itself.
    /// </summary>
    void DrawEnemyOverView()
    {
        var cObj = NGUITools.AddChild(contentTable.gameObject, container);
        overviewObj = cObj;
        var enemyObj = NGUITools.AddChild(cObj, enemy);
        IconData iconData = new IconData("miss", new string[] { "aa", "b", "c" });
        var user = enemyObj.transform.Find("enemyUser");
        user.GetComponent<Icon>().FeedData(iconData);

        cObj.GetComponent<TableContainer>().ResetPosition();
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // orgParam must be this dialog's Parameter, or p is null and the hashtable read throws.
        var p = orgParam as Parameter;
        var json = Utils.Object2Json(p.hashtable);

        // The hashtable is serialized and read back with JsonFx so that its entries map onto
        // ScoutReport's public fields.
        var des = JsonReader.Deserialize<ScoutReport>(json);
        this.src = des.body;
        this.mailtime = p.time;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Init();
        // Init must run first, because it fills the sections that sit apart from the overview
        // UpdateUI adds.
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        this.Reset();
    }
}

/// <summary>
/// Wraps the report so that the payload's body object deserializes into ScoutReportContent.
/// </summary>
public class ScoutReport
{
    public ScoutReportContent body;
}

public class ScoutReportContent
{
    public string k;
    public string x;
    public string y;

    public string user_name;
    public string acronym;
    public string portrait;
    public string icon;
    public string power;

    /// <summary>
    /// Each key becomes an icon name with "_icon" appended, and each value becomes the item's name;
    /// key "stone" gives icon "stone_icon".
    /// </summary>
    public Dictionary<string, string> resource = null;

    public Dictionary<string, DefendTroopDetail> troops = null;

    public Dictionary<string, string> battle_boost = null;

    public void SummarizeResourceReward(ref List<ItemInfo.Data> res)
    {
        if (null == resource)
            return;
        foreach (var r in resource)
        {
            ItemInfo.Data data = new ItemInfo.Data();
            data.name = r.Value;
            data.icon = r.Key + "_icon";
            res.Add(data);
        }
    }

    /// <summary>
    /// An empty dictionary returns with did.tier unset; otherwise every boost goes into a single
    /// tier named "boost". Each key is resolved with DB_Local_Benefit.GetLongID for the
    /// DB_Properties lookup, and the value is scaled by 100, so "0.25" shows as "+25%". A key with
    /// no matching property is logged and skipped.
    /// </summary>
    public void SummarizeDefendBoost(ref DefendInfo.Data did)
    {
        if (0 == battle_boost.Count)
            return;

        did.tier = new Dictionary<string, List<ScoutBar.Data>>();

        List<ScoutBar.Data> lsd = new List<ScoutBar.Data>();
        did.tier.Add("boost", lsd);
        foreach (var r in battle_boost)
        {
            ScoutBar.Data d = new ScoutBar.Data();
            var id = DB.DBManager.inst.DB_Local_Benefit.GetLongID(r.Key);
            var type = ConfigManager.inst.DB_Properties[id];
            if (type != null)
            {
                d.icon = "Texture/Benefits/" + type.Image;
                d.name = ConfigManager.inst.DB_Properties[id].Name;
                d.count = "+" + float.Parse(r.Value) * 100 + "%";
                did.tier["boost"].Add(d);
            }
            else
            {
               Debug.LogWarning("wrong boost~~~ " + id);
            }
        }
    }

}

/// <summary>
/// amount is parsed with long.Parse. type is copied as is, and tier maps a unit key to its count.
/// </summary>
public class DefendTroopDetail
{
    public string amount;
    public Dictionary<string, string> type;
    public Dictionary<string, string> tier;

    /// <summary>
    /// Groups trap entries by their unit's Type, so two entries of the same Type end up as two bars
    /// in one list, in dictionary enumeration order. Unlike SummarizeDefendTroop, this method does
    /// not copy type.
    /// </summary>
    public void SummarizeDefendTrap(ref DefendInfo.Data did)
    {
        did.amount = long.Parse(amount);
        if (null != tier)
        {
            did.tier = new Dictionary<string, List<ScoutBar.Data>>();
            foreach (var t in tier)
            {
                Unit_StatisticsInfo i = ConfigManager.inst.DB_Unit_Statistics.GetData(t.Key);
                string key = i.Type;
                ScoutBar.Data d = new ScoutBar.Data();
                d.icon = i.Troop_ICON;
                d.name = I2.Loc.ScriptLocalization.Get(i.Troop_Name_LOC_ID, true);
                // t.Value is already a string, so the count is shown unchanged.
                d.count = t.Value.ToString();
                if (did.tier.ContainsKey(key))
                {
                    did.tier[key].Add(d);
                }
                else
                {
                    List<ScoutBar.Data> lsd = new List<ScoutBar.Data>();
                    lsd.Add(d);
                    did.tier.Add(key, lsd);
                }
            }
        }
    }

    public void SummarizeDefendTroop(ref DefendInfo.Data did)
    {
        did.amount = long.Parse(amount);
        if(null != type)
        {
            // The same dictionary instance is assigned, so did.type and this.type refer to one
            // object.
            did.type = this.type;
        }
        if(null != tier)
        {
            did.tier = new Dictionary<string, List<ScoutBar.Data>>();
            foreach (var t in tier)
            {
                Unit_StatisticsInfo i = ConfigManager.inst.DB_Unit_Statistics.GetData(t.Key);
                ScoutBar.Data d = new ScoutBar.Data();
                string key = i.Type;
                d.icon = i.Troop_ICON;
                d.name = I2.Loc.ScriptLocalization.Get(i.Troop_Name_LOC_ID, true);
                d.count = t.Value.ToString();
                if(did.tier.ContainsKey(key))
                {
                    did.tier[key].Add(d);
                }
                else
                {
                    List<ScoutBar.Data> lsd = new List<ScoutBar.Data>();
                    lsd.Add(d);
                    did.tier.Add(key, lsd);
                }
            }
        }
    }

    public void SummarizeDefendReinforcement(ref DefendInfo.Data did)
    {
        // Reinforcements use exactly the summary built for defending troops.
        this.SummarizeDefendTroop(ref did);
    }
}
