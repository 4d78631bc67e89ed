/*
 * Builds the detail view of one watched entity from a report Hashtable passed in Parameter. OnShow
 * stores the parameter and entity, runs UpdateUI, and subscribes to WatchtowerUtilities.onRemoved
 * so the popup closes itself when that entity's id is removed; OnHide drops the subscription.
 * UpdateUI calls one Draw method per report section, and each returns at once when its top-level
 * key is missing, so the hashtable decides which sections appear. A section is a clone of the
 * container prefab under contentTable holding a localized subtitle and prefab rows filled through
 * FeedData, and contentTable is repositioned once at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;


public class WatchTowerDetailPopup : UI.Popup
{
    /// <summary>
    /// Input for the popup: hashtable holds the report sections keyed by name (such as "default",
    /// "dragon", "troops"), and entity is the watched item whose id is matched against removal
    /// events and passed to the overview row.
    /// </summary>
    public class Parameter : UI.Popup.PopupParameter
    {
        public Hashtable hashtable;
        public WatchEntity entity;
    }

    protected Parameter param;
    protected WatchEntity entity;
    private PlayerWithMarchInfoComponentData linker0 = new PlayerWithMarchInfoComponentData();
    private DragonWithSkillComponentData linker1 = new DragonWithSkillComponentData();
    private ResourceWithUnCollectComponentData linker2 = new ResourceWithUnCollectComponentData();
    /// <summary>
    /// The GameObject fields below are templates cloned with NGUITools.AddChild; contentTable is
    /// the parent of every section, and container is the section wrapper whose TableContainer lays
    /// out its own children.
    /// </summary>
    public UITable contentTable;
    public GameObject container;
    public GameObject subTitle;
    public GameObject marchInfo;
    public GameObject dragon;
    public GameObject resource;
    public GameObject troopCount;
    public GameObject tier;
    public GameObject reinforceTroop;
    public GameObject buildings;
    public GameObject research;
    public GameObject equipment;
    public GameObject talent;
    public GameObject oneLabel;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        // Runs before OnShow and resets the three linker objects to fixed values and an empty
        // collect map.
        base.OnOpen(orgParam);
        linker0.x = "1";
        linker1.level = "1";
        linker2.collect = new Dictionary<string, string>();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The cast yields null for any other parameter type and the next line would then throw, so
        // this popup must be opened with a Parameter.
        param = orgParam as Parameter;
        entity = param.entity;
        UpdateUI();
        // Subscribed after UpdateUI and removed in OnHide; each OnShow must be matched by an
        // OnHide, or a later show adds a second handler.
        WatchtowerUtilities.onRemoved += OnRemoveHandler;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        WatchtowerUtilities.onRemoved -= OnRemoveHandler;
    }
    void OnRemoveHandler(WatchEntity eventEntity)
    {
        // Closes only when the removed entity has the same m_Id as the one shown; removals of
        // other entities are ignored.
        if (entity.m_Id == eventEntity.m_Id)
            OnCloseBtnClick();
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    void UpdateUI()
    {
        // Sections are added to contentTable in this call order, each skipped when its key is
        // absent; Reposition runs once after all are added so the layout sees every child.
        DrawEnemyOverView();
        DrawDragon();
        DrawResource();
        DrawTroops();
        DrawResearch();
        DrawEquipment();
        DrawTalent();
        DrawFailure();
        DrawBuildings();

        contentTable.Reposition();
    }

    void DrawEnemyOverView()
    {
        // The overview needs "default"; "purpose" is then read without a check, so a report with
        // "default" must also carry "purpose".
        if (!param.hashtable.ContainsKey("default"))
            return;

        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("id_uppercase_player_info", container);

        var go = NGUITools.AddChild(container, marchInfo);
        var comp = go.GetComponent<PlayerWithMarchInfoComponent>();
        comp.purpose = param.hashtable["purpose"].ToString();
        // Optional lord level: with lord.level of 25 the label becomes "Lv.25"; without "lord"
        // comp.lv is not set here.
        if (param.hashtable.ContainsKey("lord"))
            comp.lv = "Lv." + (param.hashtable["lord"] as Hashtable)["level"].ToString();

        // SetData receives the entity before FeedData applies the "default" table.
        comp.SetData(entity);
        comp.FeedData<PlayerWithMarchInfoComponentData>(param.hashtable["default"] as Hashtable);
        // Lays out the subtitle and row inside this section after both have been added.
        container.GetComponent<TableContainer>().ResetPosition();
    }

    void DrawDragon()
    {
        if (!param.hashtable.ContainsKey("dragon"))
            return;

        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("id_uppercase_dragon", container);

        var go = NGUITools.AddChild(container, dragon);

        // The dragon prefab must have a direct child named enmeyDragon carrying
        // DragonWithSkillComponent; Transform.Find returns null otherwise and this call throws.
        var comp = go.transform.Find("enmeyDragon").GetComponent<DragonWithSkillComponent>();
        comp.FeedData<DragonWithSkillComponentData>(param.hashtable["dragon"] as Hashtable);

        container.GetComponent<TableContainer>().ResetPosition();
    }
    void DrawResource()
    {
        if (!param.hashtable.ContainsKey("resource"))
            return;

        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle(Utils.XLAT("id_uppercase_resources"), container);

        var go = NGUITools.AddChild(container, resource);

        // The component may sit on any descendant of the resource prefab, since
        // GetComponentInChildren searches the whole hierarchy.
        var comp = go.GetComponentInChildren<ResourceWithUnCollectComponent>();
        comp.FeedData<ResourceWithUnCollectComponentData>(param.hashtable["resource"] as Hashtable);

        container.GetComponent<TableContainer>().ResetPosition();
    }

    void DrawTroops()
    {
        if (!param.hashtable.ContainsKey("troops"))
            return;

        // All five troop sub-sections read the same "troops" table; each checks its own key, so
        // any subset can appear, in the order marching, defending, reinforcing, rally, traps.
        DrawMarchingTroop(param.hashtable["troops"] as Hashtable);
        DrawDefendingTroop(param.hashtable["troops"] as Hashtable);
        DrawReinforceTroop(param.hashtable["troops"] as Hashtable);
        DrawRallyTroop(param.hashtable["troops"] as Hashtable);
        DrawTrap(param.hashtable["troops"] as Hashtable);
    }

    void DrawDefendingTroop(Hashtable data)
    {
        if (!data.ContainsKey("defending_troops"))
            return;

        var defendingData = data["defending_troops"] as Hashtable;
        // A missing or null amount shows "0". The count row goes under contentTable itself, as a
        // sibling created before the section container rather than inside it.
        AddTroopCount (contentTable.gameObject, defendingData ["amount"] == null ? "0" : defendingData ["amount"].ToString ());
        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle ("TROOPS", container);
        var tierList = defendingData["tier"] as Hashtable;
        if (tierList != null)
        {
            // Tier keys are one leading character followed by an integer; Substring(1) strips that
            // character so keys compare numerically, e.g. "a2", "a10", "a1" sort to a1, a2, a10
            // where a plain string sort would put a10 before a2. A key whose remainder is not an
            // integer makes Int32.Parse throw.
            ArrayList keys = new ArrayList(tierList.Keys);
            // ToArray(typeof(string)) requires every tier key to be a string.
            List<String> keyToSort = new List<String>((string[])keys.ToArray(typeof(string)));
            keyToSort.Sort(delegate (String x, String y) {
                return Int32.Parse(x.Substring(1)).CompareTo(Int32.Parse(y.Substring(1)));
            });

            // Walks the ascending list backwards so the highest-numbered tier row is added first:
            // a10, a2, a1 in the example.
            for (int i = keyToSort.Count - 1; i >= 0; --i)
            {
                GameObject go = NGUITools.AddChild(container, tier);
                TierListComponent comp = go.GetComponent<TierListComponent>();

                var val = tierList[keyToSort[i]] as Hashtable;
                comp.FeedData(new TierComponentData(keyToSort[i].ToString(), val));
            }
        }

        container.GetComponent<TableContainer>().ResetPosition();
    }
    void DrawMarchingTroop(Hashtable data)
    {
        if (!data.ContainsKey("march"))
            return;

        var marchingData = data["march"] as Hashtable;
        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("id_uppercase_troops", container);
        // Here the count row sits inside the container, under the subtitle; a null amount shows
        // "0".
        AddTroopCount (container, marchingData ["amount"] == null ? "0" : marchingData ["amount"].ToString ());
        var tierList = marchingData["tier"] as Hashtable;
        if (tierList != null)
        {
            // Same numeric tier ordering as in DrawDefendingTroop, with rows added highest tier
            // first.
            ArrayList keys = new ArrayList(tierList.Keys);
            List<String> keyToSort = new List<String>((string[])keys.ToArray(typeof(string)));
            keyToSort.Sort(delegate (String x, String y) {
                return Int32.Parse(x.Substring(1)).CompareTo(Int32.Parse(y.Substring(1)));
            });

            for (int i = keyToSort.Count - 1; i >= 0; --i)
            {
                GameObject go = NGUITools.AddChild(container, tier);
                TierListComponent comp = go.GetComponent<TierListComponent>();
                comp.FeedData(new TierComponentData(keyToSort[i].ToString(), tierList[keyToSort[i]] as Hashtable));
            }
        }

        container.GetComponent<TableContainer>().ResetPosition();
    }
    void DrawTrap(Hashtable data)
    {
        if (!data.ContainsKey("traps"))
            return;

        var marchingData = data["traps"] as Hashtable;
        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("TRAPS", container);
        // Traps use the marching layout under a TRAPS subtitle.
        AddTroopCount (container, marchingData ["amount"].ToString ());
        var tierList = marchingData["tier"] as Hashtable;
        if (tierList != null)
        {
            ArrayList keys = new ArrayList(tierList.Keys);
            List<String> keyToSort = new List<String>((string[])keys.ToArray(typeof(string)));
            keyToSort.Sort(delegate (String x, String y) {
                return Int32.Parse(x.Substring(1)).CompareTo(Int32.Parse(y.Substring(1)));
            });

            for (int i = keyToSort.Count - 1; i >= 0; --i)
            {
                GameObject go = NGUITools.AddChild(container, tier);
                TierListComponent comp = go.GetComponent<TierListComponent>();
                comp.FeedData(new TierComponentData(keyToSort[i].ToString(), tierList[keyToSort[i]] as Hashtable));
            }
        }

        container.GetComponent<TableContainer>().ResetPosition();
    }

    void DrawReinforceTroop(Hashtable data)
    {
        if (!data.ContainsKey("reinforcing_troops"))
            return;

        var reinforceData = data["reinforcing_troops"] as Hashtable;
        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("REINFORCE TROOPS", container);
        AddTroopCount (container, reinforceData ["amount"].ToString ());
        // Every entry except "amount" is one player's table; Hashtable enumeration order is
        // unspecified, so player rows have no fixed order.
        foreach (DictionaryEntry entry in reinforceData)
        {
            if (entry.Key.ToString() == "amount")
                continue;

            var playerData = entry.Value as Hashtable;
            // Each player table must contain a "troops" table; a missing "tier" inside it leaves
            // tierData empty and the row is still drawn.
            var tierList = (playerData["troops"] as Hashtable) ["tier"] as Hashtable;
            List<TierComponentData> tierData = new List<TierComponentData> ();
            if (tierList != null)
            {
                ArrayList keys = new ArrayList(tierList.Keys);
                List<String> keyToSort = new List<String>((string[])keys.ToArray(typeof(string)));
                keyToSort.Sort(delegate (String x, String y) {
                    return Int32.Parse(x.Substring(1)).CompareTo(Int32.Parse(y.Substring(1)));
                });

                // Collected highest tier first, the same order the other troop sections display.
                for (int i = keyToSort.Count - 1; i >= 0; --i)
                {
                    var data1 = new TierComponentData (keyToSort [i].ToString (), tierList [keyToSort [i]] as Hashtable);
                    tierData.Add (data1);
                }
            }

            // The player row is created under contentTable rather than under container, and
            // receives container through comp.parent.
            GameObject go = NGUITools.AddChild(contentTable.gameObject, reinforceTroop);
            ReinforcePlayerWithTierComponent comp = go.GetComponent<ReinforcePlayerWithTierComponent>();
            comp.parent = container;
            comp.FeedData(new ReinforcePlayerWithTierComponentData(tierData, entry.Value as Hashtable));
        }
    }

    void DrawRallyTroop(Hashtable data)
    {
        if (!data.ContainsKey("rally_troops"))
            return;

        var reinforceData = data["rally_troops"] as Hashtable;
        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        // Renames the section object to RALLY TROOPS; the visible subtitle comes from the
        // localized key instead.
        container.name = "RALLY TROOPS";
        AddSubtitle(Utils.XLAT("watchtower_march_rally"), container);
        AddTroopCount (container, reinforceData ["amount"].ToString ());
        foreach (DictionaryEntry entry in reinforceData)
        {
            if (entry.Key.ToString() == "amount")
                continue;

            var playerData = entry.Value as Hashtable;
            var tierList = (playerData["troops"] as Hashtable) ["tier"] as Hashtable;
            List<TierComponentData> tierData = new List<TierComponentData> ();
            if (tierList != null)
            {
                ArrayList keys = new ArrayList(tierList.Keys);
                List<String> keyToSort = new List<String>((string[])keys.ToArray(typeof(string)));
                keyToSort.Sort(delegate (String x, String y) {
                    return Int32.Parse(x.Substring(1)).CompareTo(Int32.Parse(y.Substring(1)));
                });

                for (int i = keyToSort.Count - 1; i >= 0; --i)
                {
                    var data1 = new TierComponentData (keyToSort [i].ToString (), tierList [keyToSort [i]] as Hashtable);
                    tierData.Add (data1);
                }
            }

            // Rally player rows are parented inside container, so its ResetPosition below covers
            // them.
            GameObject go = NGUITools.AddChild(container, reinforceTroop);
            ReinforcePlayerWithTierComponent comp = go.GetComponent<ReinforcePlayerWithTierComponent>();
            comp.parent = container;
            comp.FeedData(new ReinforcePlayerWithTierComponentData(tierData, entry.Value as Hashtable));
        }

        container.GetComponent<TableContainer>().ResetPosition();
    }

    void DrawBuildings()
    {
        if (!param.hashtable.ContainsKey("building_benefits"))
            return;

        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("mail_scout_report_uppercase_buildings_subtitle", container);

        Hashtable buildingData = param.hashtable["building_benefits"] as Hashtable;

        // The building row is created under contentTable as a sibling of the section container and
        // linked to it through comp.parent; research, equipment and talent follow the same
        // pattern.
        GameObject go = NGUITools.AddChild(contentTable.gameObject, buildings);
        BuildingComponent comp = go.GetComponent<BuildingComponent>();
        comp.parent = container;
        comp.FeedData(new BuildingComponentData(buildingData));
        container.GetComponent<TableContainer>().ResetPosition();
    }
    void DrawResearch()
    {
        if (!param.hashtable.ContainsKey("research_benefits"))
            return;

        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("id_uppercase_research", container);

        Hashtable researchData = param.hashtable["research_benefits"] as Hashtable;

        GameObject go = NGUITools.AddChild(contentTable.gameObject, research);
        ResearchComponent comp = go.GetComponent<ResearchComponent>();
        comp.parent = container;
        comp.FeedData(new ResearchComponentData(researchData));
        container.GetComponent<TableContainer>().ResetPosition();
    }
    void DrawEquipment()
    {
        if (!param.hashtable.ContainsKey("equipment_benefits"))
            return;

        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("id_uppercase_equipment", container);

        Hashtable equipmentData = param.hashtable["equipment_benefits"] as Hashtable;

        GameObject go = NGUITools.AddChild(contentTable.gameObject, equipment);
        ScoutMailEquipmentComponent comp = go.GetComponent<ScoutMailEquipmentComponent>();
        comp.parent = container;
        comp.FeedData(new ScoutMailEquipmentComponentData(equipmentData));
        container.GetComponent<TableContainer>().ResetPosition();
    }
    void DrawTalent()
    {
        if (!param.hashtable.ContainsKey("lord_benefits"))
            return;

        var container = NGUITools.AddChild(contentTable.gameObject, this.container);
        AddSubtitle("id_uppercase_lord_talents", container);

        Hashtable talentData = param.hashtable["lord_benefits"] as Hashtable;

        GameObject go = NGUITools.AddChild(contentTable.gameObject, talent);
        TalentComponent comp = go.GetComponent<TalentComponent>();
        comp.parent = container;
        comp.FeedData(new TalentComponentData(talentData));
        container.GetComponent<TableContainer>().ResetPosition();
    }
    void DrawFailure()
    {
        if (!param.hashtable.ContainsKey("fail"))
            return;

        // Here container is the prefab field, since no local variable shadows it in this method;
        // the clone holds a single label row.
        GameObject go = NGUITools.AddChild(contentTable.gameObject, container);

        GameObject child = NGUITools.AddChild(go, oneLabel);
        var comp = child.GetComponentInChildren<UILabel> ();
        // The fail value is appended to a key prefix: a fail value of 2 looks up
        // scout_fail_reason_2.
        comp.text = Utils.XLAT("scout_fail_reason_" + param.hashtable["fail"].ToString());
        go.GetComponent<TableContainer>().ResetPosition();
    }

    void AddSubtitle(string titleKey, GameObject parent)
    {
        // Every subtitle key goes through Utils.XLAT, and the label may be anywhere under the
        // cloned subtitle prefab.
        GameObject newGO = NGUITools.AddChild(parent, subTitle);
        var comp = newGO.GetComponentInChildren<UILabel>();
        comp.text = Utils.XLAT(titleKey);
    }

    void AddTroopCount(GameObject parent, string count)
    {
        // The troopCount prefab must have a direct child named TroopCountLabel with a UILabel;
        // count is shown as given, without localization.
        GameObject newGO = NGUITools.AddChild(parent, troopCount);
        var comp = newGO.transform.Find ("TroopCountLabel").GetComponent<UILabel>();
        comp.text = count;
    }
}
