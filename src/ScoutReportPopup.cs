/*
 * Builds the scrollable body of a scout report mail from the report's hashtable and collects data
 * for a benefit comparison popup. On show, the popup first loads the local player's benefit lists
 * and the per-category visibility status, then draws each section in a fixed order into
 * contentTable. Each section draws only when its key is present in the report. If the report has
 * no "fail" key, a compare button is added, and it opens ScoutBenefitComparisonPopup with the
 * enemy identity, the four benefit dictionaries and the status read earlier. The share and icon
 * paths hide the share icon for failed reports.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class ScoutReportPopup : BaseReportPopup
{
	/// <summary>
	/// Category passed to every BenefitComparisonHelper setup call, so the four local benefit
	/// dictionaries hold only entries in that category.
	/// </summary>
	private const string FILTER_CATEGORY = "battle";

	public UITexture titleImage;
    public UITable contentTable;
    public GameObject container;
    
    /// <summary>
    /// Local-player benefit dictionaries, rebuilt on every show; UpdateBenefitComparisonDatas later
    /// writes the scouted values into their elements' second value.
    /// </summary>
    private Dictionary<string, BenefitComparisonElement> researchElements;
    private Dictionary<string, BenefitComparisonElement> equipmentElements;
    private Dictionary<string, BenefitComparisonElement> talentElements;
    private Dictionary<string, BenefitComparisonElement> buildingElements;

    public GameObject subTitle;
    public GameObject enemy;
    public GameObject resource;
    public GameObject troopCount;
    public GameObject tier;
    public GameObject reinforceTroop;
    public GameObject research;
    public GameObject equipment;
    public GameObject building;
    public GameObject talent;
    public GameObject oneButton;

    /// <summary>
    /// Filled by DrawEnemyOverView only when the enemy player component yields player data; handed
    /// as-is to the comparison popup.
    /// </summary>
    private ScoutBenefitComparisonPopup.EnemyBaseInfo enemyBaseInfo;

    /// <summary>
    /// Per-category status ints read from the report's "type_status" entry, compared against
    /// Status.hide when deciding whether comparison is possible.
    /// </summary>
    private ScoutBenefitComparisonPopup.TypeStatus typeStatus;

    public GameObject oneLabel;

    /// <summary>
    /// Adds the open source of the mail and the isSlef flag, which CanShowBenefitsComparison checks
    /// together to refuse comparison on mail shared from someone else.
    /// </summary>
    public class Parameter : BaseReportPopup.Parameter
    {
        public FromType fromType;
        public bool isSlef;
    }

	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
	}

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Comparison data must be set up before UpdateUI, because AddCompareButton reads these
        // dictionaries and typeStatus while it draws.
        SetupComparisonDatas();
        UpdateUI ();
    }

    public override void OnHide (UIControler.UIParameter orgParam)
    {
        base.OnHide (orgParam);

        // Releases the texture that UpdateUI loaded through HandyBuild, so each show/hide pair
        // loads and frees it once.
        BuilderFactory.Instance.Release(titleImage);
    }

    public override void OnShareBtnClicked ()
    {
        base.OnShareBtnClicked ();
        if(canShare)
        {
            // The sender name is built from the "default" section; with acronym "ABC" and
            // user_name "Foo" it becomes "[ABC]Foo", and with no acronym the null prefix
            // concatenates as empty, giving "Foo".
            Hashtable mailData = param.hashtable["default"] as Hashtable;
            string acronym = null;
            if (mailData.Contains("acronym"))
            {
                acronym = "[" + mailData["acronym"].ToString() + "]";
            }
            string nickName = acronym;
            if (mailData.Contains("user_name"))
            {
                nickName  = nickName + mailData["user_name"].ToString();
            }
            ChatMessageManager.SendWarReport_Scout(maildata.mailID, PlayerData.inst.uid,nickName);
        }
    }

    void SetupComparisonDatas(){
        researchElements = BenefitComparisonHelper.SetupResearchBenefits(FILTER_CATEGORY);
        equipmentElements = BenefitComparisonHelper.SetupEquipmentBenefits(FILTER_CATEGORY);
        talentElements = BenefitComparisonHelper.SetupTalentBenefits(FILTER_CATEGORY);
        buildingElements = BenefitComparisonHelper.SetupBuildingBenefits(FILTER_CATEGORY);

        // Every status field starts at 0 and keeps 0 when its key is missing; int.TryParse also
        // writes 0 when the value is not a string, since the "as string" cast then yields null.
        typeStatus = new ScoutBenefitComparisonPopup.TypeStatus();

		if(param.hashtable != null && param.hashtable.ContainsKey("type_status"))
		{
			Hashtable _type_status_data  = param.hashtable["type_status"] as Hashtable;
			if(_type_status_data != null)
			{
				if(_type_status_data.ContainsKey("lord_benefits"))
				{
					int.TryParse( _type_status_data["lord_benefits"] as string ,out typeStatus.talentStatus);
				}
				if(_type_status_data.ContainsKey("equipment_benefits"))
				{
					int.TryParse( _type_status_data["equipment_benefits"] as string ,out typeStatus.equipmentStatus);
				}
				
				if(_type_status_data.ContainsKey("research_benefits"))
				{
					int.TryParse( _type_status_data["research_benefits"] as string ,out typeStatus.researchStatus);
				}

				if(_type_status_data.ContainsKey("building_benefits"))
				{
					int.TryParse( _type_status_data["building_benefits"] as string ,out typeStatus.buildingStatus);
				}
			}
		}
    }
    
    private void UpdateUI()
    {
        // Sections are appended to contentTable in call order, so this order is the on-screen
        // order from top to bottom.
        BuilderFactory.Instance.HandyBuild(titleImage, "Texture/GUI_Textures/mail_report_scoute", null);       
        DrawEnemyOverView();
        DrawResource();
        DrawTroops();
        DrawResearch();
        DrawTalent();
        DrawEquipment();
        DrawBuilding();

        // DrawFailure returns true for a failed scout, and then no compare button is added.
        if(!DrawFailure())
            AddCompareButton();

        // Repositioning runs once, after all sections have been added as children.
        contentTable.Reposition();

        if (param.hashtable.ContainsKey("fail") && null != shareIcon)
        {
            shareIcon.SetActive(false);
        }
    }

    protected override void UpdateIconState ()
    {
        base.UpdateIconState ();

        // After the base icon update runs, a failed scout report hides the share icon again,
        // matching the same check in UpdateUI.
        if (param.hashtable.ContainsKey("fail") && null != shareIcon)
        {
            shareIcon.SetActive(false);
        }
    }

    private void DrawEnemyOverView()
    {
        if (!param.hashtable.ContainsKey("default"))
        {
            return;
        }

        AddSubtitle("mail_scout_report_uppercase_enemy_overview_subtitle");

        Hashtable data = param.hashtable["default"] as Hashtable;

        // Each section wraps its rows in a fresh container instance and calls
        // TableContainer.ResetPosition on it once they are all added.
        GameObject table = NGUITools.AddChild(contentTable.gameObject, container);

        GameObject itemGo = NGUITools.AddChild(table, enemy);

        var enemyUser = itemGo.transform.Find("enemyUser").GetComponent<DefaultPlayerComponent>();
        if (param.hashtable.ContainsKey("lord"))
        {
            // Assumes "lord" is a hashtable holding a "level" key; without "lord" the level text
            // is left as the component already had it.
            enemyUser.lv = "Lv." + (param.hashtable["lord"] as Hashtable)["level"].ToString();
        }

        if (data.ContainsKey("city_defense"))
        {
            enemyUser.cityDefence = Utils.XLAT("id_city_defense") + ": " + data["city_defense"].ToString();
        }
        else
        {
            enemyUser.cityDefence = string.Empty;
        }

        enemyUser.FeedData<DefaultPlayerComponentData>(param.hashtable["default"] as Hashtable);

        if (param.hashtable.ContainsKey("dragon"))
        {
            // The child is looked up by the name "enmeyDragon" exactly as the prefab uses it; with
            // no dragon data the child is hidden rather than left empty.
            itemGo.transform.Find("enmeyDragon").GetComponent<DragonWithSkillComponent>().FeedData<DragonWithSkillComponentData>(param.hashtable["dragon"] as Hashtable);
        }
        else
        {
            itemGo.transform.Find("enmeyDragon").gameObject.SetActive(false);
        }

        table.GetComponent<TableContainer>().ResetPosition();
        var playData = enemyUser.PlayerData;
        if(playData != null)
        {
            enemyBaseInfo = new ScoutBenefitComparisonPopup.EnemyBaseInfo();
            enemyBaseInfo.portrait = playData.portrait;
            enemyBaseInfo.icon = playData.icon;
            // With acronym "ABC" and user_name "Foo" the comparison name is "(ABC)Foo"; an empty
            // or null acronym gives just "Foo".
            enemyBaseInfo.name = string.Format("{0}{1}", string.IsNullOrEmpty(playData.acronym)? string.Empty: "("+playData.acronym+")", playData.user_name);
        }
        
    }

    private void DrawResource()
    {
        if (!param.hashtable.ContainsKey("resource"))
        {
            return;
        }

        AddSubtitle("mail_scout_report_resources_subtitle");

        GameObject table = NGUITools.AddChild(contentTable.gameObject, container);

        GameObject itemGo = NGUITools.AddChild(table, resource);
        var c = itemGo.GetComponentInChildren<ResourceWithUnCollectComponent>();
        c.FeedData<ResourceWithUnCollectComponentData>(param.hashtable["resource"] as Hashtable);
        table.GetComponent<TableContainer>().ResetPosition();
    }

    private void DrawTroops()
    {
        if (!param.hashtable.ContainsKey("troops"))
        {
            return;
        }
        // All three troop sections read from the same "troops" hashtable, and each returns early
        // when its own sub-key is missing.
        DrawDefendingTroop(param.hashtable["troops"] as Hashtable);
        DrawReinforceTroop(param.hashtable["troops"] as Hashtable);
        DrawTrap(param.hashtable["troops"] as Hashtable);
    }

    private void DrawDefendingTroop(Hashtable data)
    {
        if (!data.ContainsKey("defending_troops"))
        {
            return;
        }

        AddSubtitle("id_uppercase_troops");

        Hashtable defendingTroop = data["defending_troops"] as Hashtable;

        // The total count row goes straight onto contentTable, above the tier container, unlike
        // traps and reinforcements, which put it inside their container.
        AddUnitCount(contentTable.gameObject, defendingTroop["amount"].ToString(), Utils.XLAT("id_total_troops"));

        GameObject table = NGUITools.AddChild(contentTable.gameObject, container);
        Hashtable tierData = defendingTroop["tier"] as Hashtable;
        if (tierData != null)
        {
            ArrayList keyList = new ArrayList(tierData.Keys);
            // Copying the keys into a string array requires every tier key to be a string, or
            // ToArray throws.
            List<string> sortedKeyList = new List<string>((string[])keyList.ToArray(typeof(string)));

            sortedKeyList.Sort(delegate(string x, string y)
            {
                // Keys are compared by the integer after their first character, so "x2" sorts
                // before "x10", where plain string order would put "x10" first; int.Parse throws
                // if that remainder is not a number.
                return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1)));
            });

            // Walks the ascending list backwards, so the highest tier is drawn first.
            for (int i = sortedKeyList.Count - 1; i >= 0; i--)
            {
                GameObject itemGo = NGUITools.AddChild(table, tier);
                itemGo.GetComponent<TierListComponent>().FeedData(new TierComponentData(sortedKeyList[i].ToString(), tierData[sortedKeyList[i]] as Hashtable)); 
            }
        }

        table.GetComponent<TableContainer>().ResetPosition();
    }

    private void DrawTrap(Hashtable data)
    {
        if (!data.ContainsKey("traps"))
        {
            return;
        }

        AddSubtitle("mail_scout_report_uppercase_traps_subtitle");

        Hashtable trap = data["traps"] as Hashtable;
        GameObject table = NGUITools.AddChild(contentTable.gameObject, container);
        AddUnitCount(table, trap["amount"].ToString(), Utils.XLAT("mail_scout_report_total_traps"));

        Hashtable tierData = trap["tier"] as Hashtable;
        if (tierData != null)
        {
            ArrayList keyList = new ArrayList(tierData.Keys);
            List<string> sortedKeyList = new List<string>((string[])keyList.ToArray(typeof(string)));

            sortedKeyList.Sort(delegate(string x, string y)
            {
                return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1)));
            });

            for (int i = sortedKeyList.Count - 1; i >= 0; i--)
            {
                GameObject itemGo = NGUITools.AddChild(table, tier);
                itemGo.GetComponent<TierListComponent>().FeedData(new TierComponentData(sortedKeyList[i].ToString(), tierData[sortedKeyList[i]] as Hashtable));
            }
        }

        table.GetComponent<TableContainer>().ResetPosition();
    }

    private void DrawReinforceTroop(Hashtable data)
    {
        if (!data.ContainsKey("reinforcing_troops"))
        {
            return;
        }

        AddSubtitle(Utils.XLAT("mail_scout_report_uppercase_reinforcements_subtitle"));

        Hashtable reinforce = data["reinforcing_troops"] as Hashtable;
   
        GameObject table = NGUITools.AddChild(contentTable.gameObject, container);

        AddUnitCount(table, reinforce["amount"].ToString(), Utils.XLAT("mail_scout_report_total_troops"));

        // Every entry other than "amount" is treated as one reinforcing player's hashtable;
        // players without a "troops" entry get no row.
        foreach(DictionaryEntry item in reinforce){
            if(item.Key.ToString() == "amount")
                continue;
            if(!((item.Value as Hashtable).ContainsKey("troops")))
                continue;
            
            var t = ((item.Value as Hashtable)["troops"] as Hashtable)["tier"] as Hashtable;
            List<TierComponentData> tiers = new List<TierComponentData>();
            if(t != null)
            {
                ArrayList keyList = new ArrayList(t.Keys);
                List<string> sortedKeyList = new List<string>((string[])keyList.ToArray(typeof(string)));
                
                sortedKeyList.Sort(delegate(string x, string y)
                                   {
                    return int.Parse(x.Substring(1)).CompareTo(int.Parse(y.Substring(1)));
                });
                
                // Builds the tier list highest tier first, the same ordering the defending troop
                // and trap sections use.
                for (int i = sortedKeyList.Count - 1; i >= 0; i--)
                {   
                    TierComponentData tierData = new TierComponentData(sortedKeyList[i], t[sortedKeyList[i]] as Hashtable); 
                    tiers.Add(tierData);
                }
            }
            // The player row is added to contentTable itself, while its component gets the tier
            // container as parent.
            GameObject itemGo = NGUITools.AddChild(contentTable.gameObject, reinforceTroop);
            var c = itemGo.GetComponent<ReinforcePlayerWithTierComponent>();
            c.parent = table;
            c.FeedData(new ReinforcePlayerWithTierComponentData(tiers, item.Value as Hashtable));
            
        }
        table.GetComponent<TableContainer>().ResetPosition();
    }

    private void DrawResearch(){
        if (!param.hashtable.ContainsKey("research_benefits"))
        {
            return;
        }

        AddSubtitle("id_uppercase_research");

        Hashtable researchBenefits = param.hashtable["research_benefits"] as Hashtable;

        // Research, equipment, building and talent sections follow the same pattern: one prefab
        // instance on contentTable, its component given contentTable as parent, then fed the raw
        // benefit hashtable.
        GameObject itemGo = NGUITools.AddChild(contentTable.gameObject, research);
        var c = itemGo.GetComponent<ResearchComponent>();
        c.parent = contentTable.gameObject;
        c.FeedData(new ResearchComponentData(researchBenefits));
    }

    private void DrawEquipment(){
        if (!param.hashtable.ContainsKey("equipment_benefits"))
        {
            return;
        }

        AddSubtitle("id_uppercase_equipment");
            
        Hashtable equipmentBenefits = param.hashtable["equipment_benefits"] as Hashtable;
        
        GameObject itemGo = NGUITools.AddChild(contentTable.gameObject, equipment);
        var c = itemGo.GetComponent<ScoutMailEquipmentComponent>();
        c.parent = contentTable.gameObject;
        c.FeedData(new ScoutMailEquipmentComponentData(equipmentBenefits));
    }

    private void DrawBuilding(){
        if (!param.hashtable.ContainsKey("building_benefits"))
        {
            return;
        }

        AddSubtitle("mail_scout_report_uppercase_buildings_subtitle");
        
        Hashtable buildingBenefits = param.hashtable["building_benefits"] as Hashtable;
        
        GameObject itemGo = NGUITools.AddChild(contentTable.gameObject, building);
        var c = itemGo.GetComponent<BuildingComponent>();
        c.parent = contentTable.gameObject;
        c.FeedData(new BuildingComponentData(buildingBenefits));
    }

    private void DrawTalent(){
        if (!param.hashtable.ContainsKey("lord_benefits"))
        {
            return;
        }

        AddSubtitle("id_uppercase_lord_talents");

        Hashtable talentBenefits = param.hashtable["lord_benefits"] as Hashtable;
        
        GameObject itemGo = NGUITools.AddChild(contentTable.gameObject, talent);
        var c = itemGo.GetComponent<TalentComponent>();
        c.parent = contentTable.gameObject;
        c.FeedData(new TalentComponentData(talentBenefits));
    }

    private void AddCompareButton()
    {
        GameObject itemGo = NGUITools.AddChild(contentTable.gameObject, oneButton);
        UIButton t = itemGo.GetComponentInChildren<UIButton>();

        // The click handler is always attached; only isEnabled decides whether the button
        // responds.
        EventDelegate.Add(t.onClick, OnCompareButtonClicked);

        if(CanShowBenefitsComparison())
        {
            t.isEnabled  = true;
            // Scouted values are merged into the local dictionaries only when comparison is
            // allowed, so they sit ready when the button is clicked.
            UpdateBenefitComparisonDatas();
        }
        else
        {
            t.isEnabled  = false;
        }
    }

    void UpdateBenefitComparisonDatas(){
        UpdateBenefitComparisonDatas(researchElements, "research_benefits");
        UpdateBenefitComparisonDatas(equipmentElements, "equipment_benefits");
        UpdateBenefitComparisonDatas(talentElements, "lord_benefits");
        UpdateBenefitComparisonDatas(buildingElements, "building_benefits");
    }

    /// <summary>
    /// For each benefit in the report section, the id is mapped to its long id through the local
    /// benefit table and the value is parsed as a float; a non-numeric value makes float.Parse
    /// throw.
    /// </summary>
    void UpdateBenefitComparisonDatas(Dictionary<string, BenefitComparisonElement> dict, string keyName){
        if(dict == null)
        {
            dict = new Dictionary<string, BenefitComparisonElement>();
        }
        if(param.hashtable.ContainsKey(keyName))
        {
            Hashtable _dic = param.hashtable[keyName] as Hashtable;
            if (_dic == null)
                return;
            foreach (DictionaryEntry _item in _dic)
            {
                string _originalID = _item.Key.ToString();
                string _longID = DB.DBManager.inst.DB_Local_Benefit.GetLongID(_originalID);
                float _value = float.Parse( _item.Value.ToString());
                if (dict.ContainsKey(_longID))
                {
                    // A local benefit with the same long id keeps its first value and gets the
                    // scouted value as its second, e.g. a local 5 and a scouted "12.5" end as 5
                    // and 12.5.
                    dict[_longID].value2 = _value;
                }
                else
                {
                    // A benefit the local player lacks is added with 0 as its first value, keyed
                    // by the id as it appears in the report.
                    BenefitComparisonElement _element = new BenefitComparisonElement(_longID, 0f, _value);

                    dict.Add(_originalID, _element);
                }
            }
        }
    }

    bool CanShowBenefitsComparison(){
        // parameter
        Parameter parameter = param as Parameter;
        if (parameter.fromType == FromType.Share && !parameter.isSlef)
        {
            // 공유된 정찰 메일인 경우 비교 불가능！
            return false;
        }

        // data
        if(((researchElements != null
            && researchElements.Count > 0
            && typeStatus.researchStatus != (int)ScoutBenefitComparisonPopup.TypeStatus.Status.hide))
           || param.hashtable.ContainsKey("research_benefits"))
        {
            return true;
        }
        else if(((equipmentElements != null
            && equipmentElements.Count > 0
            && typeStatus.equipmentStatus != (int)ScoutBenefitComparisonPopup.TypeStatus.Status.hide))
                || param.hashtable.ContainsKey("equipment_benefits"))
        {
            return true;
        }
        else if(((talentElements != null
            && talentElements.Count > 0
            && typeStatus.talentStatus != (int)ScoutBenefitComparisonPopup.TypeStatus.Status.hide))
                || param.hashtable.ContainsKey("lord_benefits"))
        {
            return true;
        }
        else if(((buildingElements != null
            && buildingElements.Count > 0
            && typeStatus.buildingStatus != (int)ScoutBenefitComparisonPopup.TypeStatus.Status.hide))
                || param.hashtable.ContainsKey("building_benefits"))
        {
            return true;
        }

        return false;
    }

    public void OnCompareButtonClicked()
    {
        ScoutBenefitComparisonPopup.Parameter param = new ScoutBenefitComparisonPopup.Parameter ();
		param.typeStatus = typeStatus;
        param.enemyBaseInfo = enemyBaseInfo;
        // The popup gets references to the same dictionaries, including the scouted values merged
        // in by AddCompareButton.
        param.reseachElements = researchElements;
        param.equipmentElements = equipmentElements;
        param.talentElements = talentElements;
        param.buildingElements = buildingElements;

        UIManager.inst.OpenPopup("ScoutBenefitComparisonPopup", param);
    }

    private bool DrawFailure()
    {
        if (!param.hashtable.ContainsKey("fail"))
        {
            return false;
        }

        GameObject table = NGUITools.AddChild(contentTable.gameObject, container);
        GameObject itemGo = NGUITools.AddChild(table, oneLabel);

        // The fail value picks the localized reason, e.g. a "fail" value of 3 reads the key
        // "scout_fail_reason_3".
        itemGo.GetComponentInChildren<UILabel>().text = Utils.XLAT("scout_fail_reason_" + param.hashtable["fail"].ToString());
        table.GetComponent<TableContainer>().ResetPosition();
        return true;
    }

    private void AddSubtitle(string titleKey)
    {
        GameObject itemGo = NGUITools.AddChild(contentTable.gameObject, subTitle);
        // Every subtitle is its own row on contentTable, so it appears directly above the section
        // added after it.
        itemGo.GetComponentInChildren<UILabel>().text = Utils.XLAT(titleKey);
    }

    private void AddUnitCount(GameObject parent, string count, string name)
    {
        // The troopCount prefab must have children named "valueLabel" and "nameLabel", or the Find
        // calls return null.
        GameObject unitGo = NGUITools.AddChild(parent, troopCount);
        unitGo.transform.Find("valueLabel").GetComponent<UILabel>().text = count;
        unitGo.transform.Find("nameLabel").GetComponent<UILabel>().text = name;
    }
}
