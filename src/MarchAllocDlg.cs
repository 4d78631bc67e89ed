/*
 * Runs the dialog where the player picks how many of each troop type, and whether the dragon, go
 * on one march. OnOpen copies the caller's Parameter into the shared Data object, which holds the
 * target, the troop-count target and, for gathering, the load target. OnShow subscribes to events
 * and calls FreshPanel. On the first show after an open, FreshPanel builds one slider per troop
 * type, runs the rally or reinforce checks and then suggests a default selection. Slider moves,
 * the dragon toggle, presets, boost and quick queue change slider counts and then call
 * FreshTroopData, which recomputes the totals, the load, the power and the march time. The march
 * button collects the nonzero counts and SendMarch picks the march-system call by march type; the
 * callbacks then close the dialog or ask the player to confirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using March;
using UI;
using UnityEngine;

/// <summary>
/// The _data instance lives as long as the dialog object, and OnOpen overwrites only some of its
/// fields. The saved per-type counts in troops and the isDragonIn flag therefore carry over from
/// earlier opens until FreshPanel's default suggestion replaces them.
/// </summary>
public class MarchAllocDlg : Dialog
{
    /// <summary>
    /// The value decides several things elsewhere in this class: the dragon benefit category in
    /// dragonType, whether capacity is capped by a requested count, which types get the peace
    /// shield warning, and which march-system call SendMarch makes.
    /// </summary>
    public enum MarchType
    {
        startRally = 0,
        joinRally = 1,
        startGveRally = 2,
        joinGveRally = 3,
        startRabRally = 4,
        joinRabRally = 5,
        reinforce = 6,
        cityAttack = 7,
        encampAttack = 8,
        gatherAttack = 9,
        fortressReinforce = 10,
        fortressAttack = 11,
        wonderAttack = 12,
        wonderReinforce = 13,
        wonderOccupy = 14,
        templeReinforce = 15,
        templeAttack = 16,
        allianceCityBuild = 17,
        gather = 18,
        encamp = 19,
        monsterAttack = 20,
        worldBossAttack = 21,
        miniWonderAttack = 22,
        dig = 23,
        digAttack = 24,
        merlinTrialsAttack = 25,
        allianceMineBuild = 26,
        allianceMineReinforce = 27,
    }

    /// <summary>
    /// Passed to OnOpen, which casts the incoming UI parameter to this type and copies its fields
    /// into _data.
    /// </summary>
    public class Parameter : DialogParameter
    {
        public Coordinate location;
        public MarchType marchType;
        public bool isRally;
        public long rallyId;
        public long targetUid;
        public long targetCityId;
        public int bossIndex;
        public int energyCost;

        /// <summary>
        /// A negative value means no requested count, and OnOpen turns it into int.MaxValue; any
        /// value of zero or more is kept as the request.
        /// </summary>
        public int desTroopCount = -1;
        public int desLoadCount = -1;
    }

    /// <summary>
    /// Working state shared by every refresh, check and button handler in the dialog.
    /// </summary>
    protected class Data
    {
        public class TroopData
        {
            public string troopId;
            public int troopCount;
        }

        public bool isRally;
        /// <summary>
        /// Index into setTimeSecond chosen through the rally timer popup. It stays 0 unless the
        /// popup reports another value.
        /// </summary>
        public int rallyTimerIndex;

        /// <summary>
        /// True by default; OnOpen sets it to false so that the next FreshPanel runs the one-time
        /// setup, and PreCheck sets it back to true.
        /// </summary>
        public bool isInited = true;
        /// <summary>
        /// March capacity recomputed by CalcTroopLimitCount from the base benefit, the dragon
        /// option and, for some march types, orgDesTroopCount.
        /// </summary>
        public int maxTroopCount;

        /// <summary>
        /// The requested troop count, taken from the parameter or from the reinforce popup;
        /// int.MaxValue stands for no request.
        /// </summary>
        public int orgDesTroopCount = -1;
        /// <summary>
        /// The effective troop target, which is orgDesTroopCount clamped to maxTroopCount. The
        /// default suggestion stops filling at this count.
        /// </summary>
        public int desTroopCount = -1;

        public long targetUid;
        public long targetCityId;
        public Coordinate targetLocation;
        /// <summary>
        /// Passed unchanged to the reinforce check popup.
        /// </summary>
        public long tileOwnerId;

        public long rallyId;
        public int bossIndex;
        public int energyCost;

        public MarchType marchType;
        //origin des hold count
        public int orgDesLoadCount;
        /// <summary>
        /// Set only for gather marches in OnOpen; for any other march it stays None, so
        /// resourceSize is 1 and the load icon is the trading icon.
        /// </summary>
        public TileType tileType;

        /// <summary>
        /// Keyed by troop id. InitTroopList writes each slider's count here before destroying it,
        /// so counts survive a rebuild of the slider list.
        /// </summary>
        public Dictionary<string, TroopData> troops = new Dictionary<string, TroopData>();

        /// <summary>
        /// Whether the dragon joins the march. It selects the dragon CalcOption in the capacity,
        /// load and speed calculations.
        /// </summary>
        public bool isDragonIn;

        /// <summary>
        /// Load units per one unit of the tile's resource. OnOpen multiplies the tile value by it
        /// to get the load target, and FreshTroopData divides the total load by it for display. For
        /// example, a tile value of 1000 with an ore_load of 5 gives a target of 5000, and a load
        /// of 5000 is shown as 1000.
        /// </summary>
        public int resourceSize
        {
            get
            {

                // Each resource tile reads its own config key and falls back to a fixed value when
                // the key is missing: 1 for food, wood and pit mine, 5 for ore and 20 for silver.
                switch (tileType)
                {
                    case TileType.Resource1:
                        {
                            GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("food_load");
                            if (config != null)
                                return config.ValueInt;
                            else
                                return 1;
                        }
                    case TileType.Resource2:
                        {
                            GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("wood_load");
                            if (config != null)
                                return config.ValueInt;
                            else
                                return 1;
                        }
                    case TileType.Resource3:
                        {
                            GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("ore_load");
                            if (config != null)
                                return config.ValueInt;
                            else
                                return 5;
                        }
                    case TileType.Resource4:
                        {
                            GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("silver_load");
                            if (config != null)
                                return config.ValueInt;
                            else
                                return 20;
                        }
                    case TileType.PitMine:
                        {
                            GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("abyss_load");
                            if (config != null)
                                return config.ValueInt;
                            else
                                return 1;
                        }
                    case TileType.AllianceSuperMine:
                        {
                            // An alliance super mine has no fixed resource; its resource type
                            // comes from the building config found through the mine data at the
                            // target coordinate.
                            AllianceSuperMineData sData = DBManager.inst.DB_AllianceSuperMine.GetDataByCoordinate(targetLocation);
                            if (sData == null)
                                return 1;
                            AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(sData.ConfigId);
                            if (info != null)
                            {
                                switch (info.ResourceType)
                                {
                                    case "food":
                                        return ConfigManager.inst.DB_GameConfig.GetData("food_load").ValueInt;
                                    case "wood":
                                        return ConfigManager.inst.DB_GameConfig.GetData("wood_load").ValueInt;
                                    case "ore":
                                        return ConfigManager.inst.DB_GameConfig.GetData("ore_load").ValueInt;
                                    case "silver":
                                        return ConfigManager.inst.DB_GameConfig.GetData("silver_load").ValueInt;
                                }
                            }
                            // Reached when the building config is missing or names a resource not
                            // listed above.
                            return 1;
                        }
                    default:
                        return 1;
                }
            }
        }

        /// <summary>
        /// Picks the icon shown next to the load figure, following the same tile-type and
        /// super-mine cases as resourceSize.
        /// </summary>
        public string marchLoadSpriteName
        {
            get
            {
                switch (tileType)
                {
                    case TileType.Resource1:
                        {
                            return "food_icon";
                        }
                    case TileType.Resource2:
                        {
                            return "wood_icon";
                        }
                    case TileType.Resource3:
                        {
                            return "ore_icon";
                        }
                    case TileType.Resource4:
                        {
                            return "silver_icon";
                        }
                    case TileType.PitMine:
                        {
                            return "dragon_fossil_icon";
                        }
                    case TileType.AllianceSuperMine:
                        {
                            AllianceSuperMineData sData = DBManager.inst.DB_AllianceSuperMine.GetDataByCoordinate(targetLocation);
                            if (sData == null)
                                return "trading_icon";
                            AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(sData.ConfigId);
                            if (info != null)
                            {
                                switch (info.ResourceType)
                                {
                                    case "food":
                                        return "food_icon";
                                    case "wood":
                                        return "wood_icon";
                                    case "ore":
                                        return "ore_icon";
                                    case "silver":
                                        return "silver_icon";
                                }
                            }
                            return "trading_icon";
                        }
                    default:
                        {
                            return "trading_icon";
                        }
                }
            }
        }

        /// <summary>
        /// Maps the march type to the key of the dragon benefit category used by benefits and
        /// calcType. Gather maps to "gather", the monster and boss types to "attack_monster", the
        /// reinforce types and alliance city build to "defend", and every other type, including the
        /// unlisted ones, to "attack".
        /// </summary>
        public string dragonType
        {
            get
            {
                switch (marchType)
                {
                    case MarchType.gather:
                        return "gather";
                    case MarchType.startRally:
                    case MarchType.joinRally:
                    case MarchType.cityAttack:
                    case MarchType.encampAttack:
                    case MarchType.gatherAttack:
                    case MarchType.fortressAttack:
                    case MarchType.wonderAttack:
                    case MarchType.wonderOccupy:
                    case MarchType.templeAttack:
                    case MarchType.encamp:
                    case MarchType.miniWonderAttack:
                    case MarchType.dig:
                    case MarchType.digAttack:
                        return "attack";
                    case MarchType.startGveRally:
                    case MarchType.joinGveRally:
                    case MarchType.startRabRally:
                    case MarchType.joinRabRally:
                    case MarchType.monsterAttack:
                    case MarchType.worldBossAttack:
                        return "attack_monster";
                    case MarchType.reinforce:
                    case MarchType.fortressReinforce:
                    case MarchType.wonderReinforce:
                    case MarchType.templeReinforce:
                    case MarchType.allianceCityBuild:
                        return "defend";

                    default:
                        return "attack";
                }
            }
        }

        /// <summary>
        /// Turns dragonType into the option passed to the benefit calculator. dragonType only
        /// returns these four strings, so the none branch is not reached.
        /// </summary>
        public ConfigBenefitCalc.CalcOption calcType
        {
            get
            {
                switch (dragonType)
                {
                    case "gather":
                        return ConfigBenefitCalc.CalcOption.dragonGather;
                    case "attack":
                        return ConfigBenefitCalc.CalcOption.dragonAttack;
                    case "attack_monster":
                        return ConfigBenefitCalc.CalcOption.dragonAttackMonster;
                    case "defend":
                        return ConfigBenefitCalc.CalcOption.dragonDefense;
                    default:
                        return ConfigBenefitCalc.CalcOption.none;
                }
            }
        }

        /// <summary>
        /// The dragon's benefit table for the current category, keyed by property internal id. When
        /// any link in the chain is missing it returns a new empty dictionary, so callers get a
        /// non-null result.
        /// </summary>
        public Dictionary<int, float> benefits
        {
            get
            {
                if (PlayerData.inst.dragonData != null &&
                    PlayerData.inst.dragonData.benefits != null && PlayerData.inst.dragonData.benefits.datas != null &&
                    PlayerData.inst.dragonData.benefits.datas.ContainsKey(dragonType))
                {
                    return PlayerData.inst.dragonData.benefits.datas[dragonType];
                }
                else
                {
                    return new Dictionary<int, float>();
                }
            }
        }
    }

    /// <summary>
    /// Serialized scene references, filled in the inspector or by Reset below.
    /// </summary>
    [Serializable]
    protected class Panel
    {
        public UILabel troopCount;
        public UILabel troopLoad;
        public UILabel troopPower;
        public UISprite troopLoadIcon;
        /// <summary>
        /// slots and slotBts are parallel arrays: CheckSlot reads both with the same index, so they
        /// must have matching lengths and order.
        /// </summary>
        public GameObject[] slots;
        public UIButton[] slotBts;
        public UILabel marchTime;
        public UILabel marchTime2;

        public UIButton BT_boost;
        public UIButton BT_quickQueue;
        public UIButton BT_march;
        public UIButton BT_march2; //march button2 √

        public DragonSlider dragonSlider;
        /// <summary>
        /// A template slider; InitTroopList clones it once for each troop type.
        /// </summary>
        public TroopSlider orgTroopSlider;
        public Transform listParent;
        public Transform NoTroosText;

        public UIButtonBar marchBar;
        public GameObject emptyMarchData;

        public RallyAllocTimePopup POPUP_RallyTimerSet;
        public ReinforceAllocPopup POPUP_ReinforceCheck;

        public GameObject normal;
        public GameObject hasSlot;


        /// <summary>
        /// One slider per non-trap troop type, sorted by tier from high to low and then by
        /// priority. FreshTroopList depends on this same order.
        /// </summary>
        public List<TroopSlider> list = new List<TroopSlider>();

        /// <summary>
        /// Linear search by troop id; returns null when no slider has that type.
        /// </summary>
        public TroopSlider GetTroopSliderById(string troopId)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].troopInfo.ID == troopId)
                    return list[i];
            }
            return null;
        }
    }

    [SerializeField]
    private Panel panel;

    private Data _data = new Data();

    /// <summary>
    /// Rally wait times in seconds, indexed by rallyTimerIndex when a rally starts; index 0 gives
    /// 300.
    /// </summary>
    public static int[] setTimeSecond = new[]
    {
        300, 900, 1800, 3600, 7200, 14400
    };

    /// <summary>
    /// Copies the parameter into _data and derives the load and troop targets. It does not build
    /// any UI; that happens in FreshPanel, which OnShow calls.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter parameter = orgParam as Parameter;
        _data.targetUid = parameter.targetUid;
        _data.targetCityId = parameter.targetCityId;
        _data.targetLocation = parameter.location;
        _data.marchType = parameter.marchType;
        
        _data.rallyId = parameter.rallyId;
        _data.bossIndex = parameter.bossIndex;
        _data.energyCost = parameter.energyCost;
        _data.tileType = TileType.None;
        // Only gathering has a load target. The tile is read from the pit map in pit mode and from
        // the PVP map otherwise, and its value times resourceSize becomes the load needed to empty
        // it.
        if (_data.marchType == MarchType.gather)
        {
            TileData rt = null;
            if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode)
                rt = PitMapData.MapData.GetReferenceAt(parameter.location);
            else
                rt = PVPMapData.MapData.GetReferenceAt(parameter.location);

            if (rt != null)
            {
                _data.tileType = rt.TileType;
                _data.orgDesLoadCount = rt.Value * _data.resourceSize;
            }
        }
        else
        {
            // Any other march gets int.MaxValue, so the load limit never stops the suggestion.
            _data.orgDesLoadCount = int.MaxValue;
        }

        // Zero counts as a request here; only negative values mean no request.
        if (parameter.desTroopCount >= 0)
        {
            _data.orgDesTroopCount = _data.desTroopCount = parameter.desTroopCount;
        }
        else
        {
            _data.orgDesTroopCount = _data.desTroopCount = int.MaxValue;
        }

        // Makes the next FreshPanel rebuild the sliders and run the pre-march popups.
        _data.isInited = false;

        // Sets up the preset slot buttons from how many preset slots the city has.
        CheckSlot();
    }

    /// <summary>
    /// Each handler added here is removed in OnHide, so repeated show and hide cycles do not stack
    /// subscriptions.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        panel.dragonSlider.onDragonSelectedChanged += OnDragonSelectedChanged;
        panel.POPUP_RallyTimerSet.onSetTime += SetRallyTimerIndex;

        DBManager.inst.DB_City.onDataChanged += OnCityDataChanged;
        DBManager.inst.DB_Dragon.onDataChanged += OnDragonDataChanged;

        // The bar reports a zero-based index, which OnSlockSelectedIndex turns into a one-based
        // slot number.
        panel.marchBar.OnSelectedHandler += OnSlockSelectedIndex;

        FreshPanel();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        panel.dragonSlider.onDragonSelectedChanged -= OnDragonSelectedChanged;
        panel.POPUP_RallyTimerSet.onSetTime -= SetRallyTimerIndex;
        panel.marchBar.OnSelectedHandler -= OnSlockSelectedIndex;

        DBManager.inst.DB_City.onDataChanged -= OnCityDataChanged;
        DBManager.inst.DB_Dragon.onDataChanged -= OnDragonDataChanged;
    }

    /// <summary>
    /// The order matters. The one-time block builds the sliders and can open the rally or reinforce
    /// popup. Then capacity is computed before the remaining counts and the slider data that depend
    /// on it. OnDefaultSuggestSelect replaces every slider count, and on some paths it returns
    /// without refreshing, so FreshTroopData runs a second time to show the final selection.
    /// </summary>
    public void FreshPanel()
    {
        if (!_data.isInited)
        {
            InitTroopList();
            PreCheck();
            PrePopup();
        }

        FreshDragonData();
        CalcTroopLimitCount();
        FreshLeftTroopCount();
        FreshTroopList();
        FreshTroopData();
        FreshButtons();

        OnDefaultSuggestSelect();
        FreshTroopData();
    }

    /// <summary>
    /// Rebuilds the sliders from the city's troop table. It saves each old slider's count into
    /// _data.troops and unsubscribes it before destroying it, so a rebuild keeps the player's
    /// choices. New sliders start hidden and without troop info until FreshTroopList fills them.
    /// </summary>
    public void InitTroopList()
    {
        if (panel.list.Count > 0)
        {
            for (int i = 0; i < panel.list.Count; i++)
            {
                string troopId = panel.list[i].troopInfo.ID;
                if (_data.troops.ContainsKey(troopId))
                {
                    _data.troops[troopId].troopCount = panel.list[i].troopCount;
                }
                panel.list[i].onValueChange -= OnTroopCountChanged;
                UnityEngine.Object.Destroy(panel.list[i].gameObject);
            }
            panel.list.Clear();
        }

        CityTroopsInfo troopsInfo = PlayerData.inst.playerCityData.cityTroops;
        // With no troop table the method returns with the list already cleared, before the
        // no-troops text and the capacity are updated.
        if (troopsInfo.troops == null)
            return;

        List<Unit_StatisticsInfo> statlist = new List<Unit_StatisticsInfo>();
        Dictionary<string, int>.KeyCollection.Enumerator iter = troopsInfo.troops.Keys.GetEnumerator();

        while (iter.MoveNext())
        {
            Unit_StatisticsInfo stat_info = ConfigManager.inst.DB_Unit_Statistics.GetData(iter.Current);

            if (stat_info == null)
                continue;
            // Traps are skipped, as are ids with no statistics entry.
            if (stat_info.Type == "trap")
                continue;
            statlist.Add(stat_info);
        }
        // Higher tiers come first, and within one tier lower priority values come first. For
        // example, a tier-3 type comes before two tier-2 types with priorities 1 and 4, in that
        // order.
        statlist.Sort((a, b) =>
        {
            if (a.Troop_Tier == b.Troop_Tier)
                return a.Priority.CompareTo(b.Priority);

            return b.Troop_Tier.CompareTo(a.Troop_Tier);
        });

        for (int i = 0; i < statlist.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(panel.listParent.gameObject, panel.orgTroopSlider.gameObject);
            // Clones are named troop_100, troop_101 and so on, and are placed 250 units apart
            // starting at -250.
            obj.name = "troop_" + (100 + i);
            obj.transform.localPosition = new Vector3(0, -250 * (i + 1), 0);
            // An entry is added only the first time a type appears, so a count saved earlier is
            // kept.
            if (!_data.troops.ContainsKey(statlist[i].ID))
            {
                _data.troops.Add(statlist[i].ID, new Data.TroopData() { troopId = statlist[i].ID });
            }
            TroopSlider slider = obj.GetComponent<TroopSlider>();
            slider.onValueChange += OnTroopCountChanged;
            panel.list.Add(slider);
            // Kept hidden; FreshTroopList shows only types the city actually has.
            obj.SetActive(false);
        }

        panel.NoTroosText.gameObject.SetActive(panel.list.Count == 0);

        // Computes capacity before FreshTroopList so the sliders are filled against the current
        // limit.
        CalcTroopLimitCount();

        FreshTroopList();
    }

    /// <summary>
    /// Starts from the base march capacity benefit and runs it through the capacity calculation,
    /// with the dragon option when the dragon is in. For rally and reinforce types the result is
    /// also capped by orgDesTroopCount. desTroopCount then becomes orgDesTroopCount when that is
    /// between 0 and the cap, and the cap otherwise. For example, with a cap of 50000, a request of
    /// 30000 gives a target of 30000, and int.MaxValue gives 50000.
    /// </summary>
    void CalcTroopLimitCount() {
        _data.maxTroopCount = (int)DBManager.inst.DB_Local_Benefit.Get("prop_march_capacity_base_value").total;

        if (this._data.isDragonIn)
        {
            _data.maxTroopCount =
                (int)ConfigManager.inst.DB_BenefitCalc.
                    GetFinalData(_data.maxTroopCount, "calc_march_capacity", _data.calcType);
        }
        else
        {
            _data.maxTroopCount =
                (int)ConfigManager.inst.DB_BenefitCalc.
                    GetFinalData(_data.maxTroopCount, "calc_march_capacity");
        }

        // Only these types are capped by the requested count; attack types keep the full capacity.
        if (_data.marchType == MarchType.reinforce || _data.marchType == MarchType.fortressReinforce ||
            _data.marchType == MarchType.templeReinforce || _data.marchType == MarchType.startRally ||
            _data.marchType == MarchType.joinRally || _data.marchType == MarchType.startGveRally ||
            _data.marchType == MarchType.joinGveRally || _data.marchType == MarchType.startRabRally ||
            _data.marchType == MarchType.joinRabRally || _data.marchType == MarchType.wonderReinforce)
        {
            _data.maxTroopCount = Mathf.Min(_data.maxTroopCount, _data.orgDesTroopCount);
        }

        if (_data.orgDesTroopCount < 0 || _data.orgDesTroopCount > _data.maxTroopCount)
        {
            _data.desTroopCount = _data.maxTroopCount;
        }
        else
        {
            _data.desTroopCount = _data.orgDesTroopCount;
        }
    }

    /// <summary>
    /// Sums the troop count, load and power over all sliders and finds the slowest speed, then
    /// computes the march time from the player's city to the target and updates the labels. A class
    /// id such as class_infantry is turned into the calc keys calc_infantry_load and
    /// calc_infantry_speed.
    /// </summary>
    public void FreshTroopData() {
        int percentPropID = ConfigManager.inst.DB_Properties["prop_army_load_percent"].InternalID;
        BenefitInfo bb = DBManager.inst.DB_Local_Benefit.Get(percentPropID);
        float load_percent = 1f;
        if (bb != null)
            load_percent += bb.total;
        if (_data.isDragonIn && _data.benefits != null && _data.benefits.ContainsKey(percentPropID))
            load_percent += _data.benefits[percentPropID];

        int troopCount = 0;
        int loadCount = 0;
        int powerCount = 0;
        float minSpeed = float.MaxValue;
        for (int i = 0; i < panel.list.Count; i++)
        {
            troopCount += panel.list[i].troopCount;
            string finalLoadPropStr =
                $"{panel.list[i].troopInfo.Troop_Class_ID.Replace("class_", "calc_")}_load";

            int tLoad = panel.list[i].troopInfo.GatherCapacity * panel.list[i].troopCount;

            ConfigBenefitCalc.UnitFinalStruct ufdata = ConfigManager.inst.DB_BenefitCalc.GetUnitFinalData(panel.list[i].troopInfo.ID, ConfigBenefitCalc.UnitCalcType.load, ConfigBenefitCalc.CalcOption.none);
            float load = ufdata.load;

            // Each type's load is floored on its own before it is added, so the total can be a few
            // units below the floor of the summed values.
            loadCount += Mathf.FloorToInt(ConfigManager.inst.DB_BenefitCalc.
                GetFinalData(tLoad, finalLoadPropStr, _data.isDragonIn ? _data.calcType : ConfigBenefitCalc.CalcOption.none));

            powerCount += panel.list[i].troopInfo.Power * panel.list[i].troopCount;

            Unit_StatisticsInfo statistics = ConfigManager.inst.DB_Unit_Statistics.GetData(panel.list[i].troopInfo.ID);
            float sp = ConfigManager.inst.DB_BenefitCalc.
                GetFinalData(statistics.Speed, $"{panel.list[i].troopInfo.Troop_Class_ID.Replace("class_", "calc_")}_speed", _data.isDragonIn ? _data.calcType : ConfigBenefitCalc.CalcOption.none);

            // Marches against monsters and world bosses, and GvE rallies, pass their speed through
            // an extra PvE speed calculation.
            bool isAttackMonster = _data.marchType == MarchType.monsterAttack || _data.marchType == MarchType.worldBossAttack || _data.marchType == MarchType.startGveRally || _data.marchType == MarchType.joinGveRally;
            
            if(isAttackMonster)
                sp =  ConfigManager.inst.DB_BenefitCalc.GetFinalData(sp, "calc_pve_speed", _data.isDragonIn ? _data.calcType : ConfigBenefitCalc.CalcOption.none);

            // Types with zero troops or zero speed are left out of the minimum. When every type is
            // left out, float.MaxValue is passed on as the speed.
            if (panel.list[i].troopCount != 0 && sp < minSpeed && sp != 0)
                minSpeed = sp;

        }

        // Passed to CalcMarchTime for the march types whose target is treated as a city.
        bool isToCity = false;
        if (_data.marchType == MarchType.cityAttack || _data.marchType == MarchType.startRabRally || _data.marchType == MarchType.startGveRally || _data.marchType == MarchType.startRally || _data.marchType == MarchType.reinforce)
        {
            isToCity = true;
        }

        // The configured integer multiplies the speed; a speed of 50 with a value of 2 becomes
        // 100. A product of zero or less, for example from a value of 0, falls back to the
        // original speed.
        if (_data.marchType == MarchType.worldBossAttack)
        {
            GameConfigInfo gci = ConfigManager.inst.DB_GameConfig.GetData("attack_worldboss_marchspeed");
            if (gci != null)
            {
                float oldSpeed = minSpeed;
                minSpeed = gci.ValueInt * minSpeed;
                if (minSpeed <= 0)
                    minSpeed = oldSpeed;
            }
        }

        int marchTime = MarchData.CalcMarchTime(PlayerData.inst.CityData.Location, _data.targetLocation, minSpeed, isToCity);

        panel.troopCount.text = string.Format("{0} / {1}", Utils.FormatThousands(troopCount.ToString()), Utils.FormatThousands(_data.maxTroopCount.ToString()));

        // Integer division, so the displayed load is in resource units: 5000 load at a resource
        // size of 5 shows 1000.
        panel.troopLoad.text = Utils.FormatThousands(((int)(loadCount / _data.resourceSize)).ToString());
        panel.troopLoadIcon.spriteName = this._data.marchLoadSpriteName;
        panel.troopPower.text = Utils.FormatThousands(powerCount.ToString());
        panel.marchTime.text = panel.marchTime2.text = Utils.FormatTime(marchTime, false, false);

        FreshButtons();
    }

    /// <summary>
    /// Refreshes the dragon slot with the benefit category for this march type.
    /// </summary>
    public void FreshDragonData()
    {
        panel.dragonSlider.Refresh(_data.dragonType, false);
    }

    /// <summary>
    /// Rebuilds the same filtered and sorted list that InitTroopList used, so index j matches the
    /// slider built for that type. It sets each slider's troop info, its maximum from the city's
    /// count and its count from _data.troops. It only shows sliders and never hides any.
    /// </summary>
    public void FreshTroopList()
    {
        CityTroopsInfo troopsInfo = PlayerData.inst.playerCityData.cityTroops;
        if (troopsInfo.troops == null)
            return;

        List<Unit_StatisticsInfo> statlist = new List<Unit_StatisticsInfo>();
        Dictionary<string, int>.KeyCollection.Enumerator iter = troopsInfo.troops.Keys.GetEnumerator();

        while (iter.MoveNext())
        {
            Unit_StatisticsInfo stat_info = ConfigManager.inst.DB_Unit_Statistics.GetData(iter.Current);

            if (stat_info == null)
                continue;
            if (stat_info.Type == "trap")
                continue;
            statlist.Add(stat_info);
        }
        statlist.Sort((a, b) =>
        {
            if (a.Troop_Tier == b.Troop_Tier)
                return a.Priority.CompareTo(b.Priority);

            return b.Troop_Tier.CompareTo(a.Troop_Tier);
        });

        for (int j = 0; j < statlist.Count; j++)
        {
            // Only types the city currently has troops of are shown.
            if (troopsInfo.troops[statlist[j].ID] > 0)
                panel.list[j].gameObject.SetActive(true);

            TroopSlider slider = panel.list[j];
            slider.troopInfo = statlist[j];
            slider.troopMaxCount = troopsInfo.troops[statlist[j].ID];
            slider.troopCount = _data.troops[statlist[j].ID].troopCount;
        }
    }

    /// <summary>
    /// Each slider's targetCount becomes its own count plus the capacity still free. For example,
    /// with a cap of 1000 and sliders at 300 and 200, 500 is free, so the targets are 800 and 700.
    /// </summary>
    private void FreshLeftTroopCount()
    {
        int troopCount = 0;
        for (int i = 0; i < panel.list.Count; i++)
        {
            troopCount += panel.list[i].troopCount;
        }

        int leftCount = _data.maxTroopCount - troopCount;
        for (int i = 0; i < panel.list.Count; i++)
        {
            panel.list[i].targetCount = panel.list[i].troopCount + leftCount;
        }
    }

    /// <summary>
    /// Both march buttons are enabled as soon as any slider has more than zero troops, and disabled
    /// otherwise.
    /// </summary>
    public void FreshButtons()
    {
        for (int i = 0; i < panel.list.Count; i++)
        {
            if (panel.list[i].troopCount > 0)
            {
                panel.BT_march.isEnabled = true;
                panel.BT_march2.isEnabled = true;
                return;
            }
        }
        panel.BT_march.isEnabled = false;
        panel.BT_march2.isEnabled = false;
    }

    /// <summary>
    /// When the total goes over capacity, the slider that just changed is reduced by the total
    /// minus desTroopCount; the count argument is not read. For example, with a cap and target of
    /// 1000, other sliders at 700 and this one moved to 500, the total is 1200, so this slider
    /// drops by 200 to 300.
    /// </summary>
    public void OnTroopCountChanged(string troopId, int count)
    {
        int troopCount = 0;
        for (int i = 0; i < panel.list.Count; i++)
        {
            troopCount += panel.list[i].troopCount;
        }

        if (troopCount > _data.maxTroopCount)
        {
            int shortCount = troopCount - (_data.desTroopCount);

            for (int i = panel.list.Count - 1; i >= 0; i--)
            {
                if (panel.list[i].troopInfo.ID == troopId)
                {
                    panel.list[i].troopCount -= shortCount;
                    break;
                }
            }
            troopCount = _data.maxTroopCount;
        }

        FreshLeftTroopCount();
        FreshTroopData();
        FreshButtons();
    }

    /// <summary>
    /// Toggling the dragon changes capacity. If the current total no longer fits, OnQuickQueueClick
    /// runs; because the total is then nonzero, that clears every slider.
    /// </summary>
    public void OnDragonSelectedChanged(bool isSelected)
    {
        _data.isDragonIn = isSelected;

        CalcTroopLimitCount();
        int troopCount = 0;
        for (int i = 0; i < panel.list.Count; i++)
        {
            troopCount += panel.list[i].troopCount;
        }

        if (troopCount > _data.maxTroopCount)
            OnQuickQueueClick();

        FreshDragonData();
        FreshTroopData();
        FreshLeftTroopCount();
    }

    /// <summary>
    /// Ignores changes to other cities and does nothing while a tutorial runs. The rebuild keeps
    /// the chosen counts through _data.troops.
    /// </summary>
    public void OnCityDataChanged(long cityId)
    {
        if (cityId == PlayerData.inst.cityId)
        {
            if (!TutorialManager.Instance.IsRunning)
            {
                InitTroopList();
                FreshTroopData();
                FreshButtons();
            }
        }
    }

    /// <summary>
    /// Converts the bar's zero-based index to the one-based slot number that OnSlotClick expects.
    /// </summary>
    public void OnSlockSelectedIndex(int index)
    {
        OnSlotClick(index + 1);
    }

    /// <summary>
    /// Closes this dialog first, then sends LinkerHub a serialized event naming the PARADEGROUND
    /// building type.
    /// </summary>
    public void OnGotoParadeGround()
    {
        UIManager.inst.CloseDlg();
        string eventcontent = "{\"classname\":\"LPFocusConstantBuilding\",\"content\":\"{\\\"buildingType\\\":\\\"PARADEGROUND\\\"}\"}";
        LinkerHub.Instance.Distribute(eventcontent);
    }

    /// <summary>
    /// Reacts only to the player's own dragon, matched against the player uid. It reapplies the
    /// current selection so that capacity and totals are recomputed with the new dragon data.
    /// </summary>
    public void OnDragonDataChanged(long dragonId)
    {
        if (dragonId == PlayerData.inst.uid)
        {
            OnDragonSelectedChanged(_data.isDragonIn);
            FreshDragonData();
        }
    }

    #region CheckAndPopup
    /// <summary>
    /// Marks the one-time setup as done so that later FreshPanel calls skip it.
    /// </summary>
    void PreCheck()
    {
        _data.isInited = true;
    }

    /// <summary>
    /// Runs once per open. When all march slots are busy it shows the max-slot message and stops.
    /// Otherwise a rally start checks whether a rally is allowed: a failure shows a warning whose
    /// buttons both return to the previous dialog, and a pass opens the rally timer popup.
    /// Reinforce types open the reinforce popup, and any other type does nothing here.
    /// </summary>
    void PrePopup()
    {
        if (DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }

        switch (_data.marchType)
        {
            case MarchType.startRally:
                {
                    MarchSystem.LocalMarchCheckType result = GameEngine.Instance.marchSystem.CanRally(_data.targetLocation);
                    // A check result of 0 is the pass case; any other value is turned into a
                    // warning message.
                    if (result != 0)
                    {
                        UIManager.inst.OpenPopup(PopupEnum.SingleButtonPopup, new SingleButtonPopup.Parameter()
                        {
                            title = Utils.XLAT("id_uppercase_warning"),
                            description = GameEngine.Instance.marchSystem.GetCheckTypeMsg(result),
                            buttonClickEvent = delegate ()
                            {
                                UIManager.inst.BackToPreDlg();
                            },
                            closeButtonCallbackEvent = delegate ()
                            {
                                UIManager.inst.BackToPreDlg();
                            }
                        });
                    }
                    else
                        panel.POPUP_RallyTimerSet.ShowPopup(0, 4);
                    break;
                }
            case MarchType.startGveRally:
                {
                    MarchSystem.LocalMarchCheckType result = GameEngine.Instance.marchSystem.CanRally(_data.targetLocation);
                    if (result != 0)
                    {
                        // An existing rally gets its own message; other failures use the march
                        // system's generic message.
                        if (result == MarchSystem.LocalMarchCheckType.already_in_rally)
                        {
                            UIManager.inst.OpenPopup(PopupEnum.SingleButtonPopup, new SingleButtonPopup.Parameter()
                            {
                                title = Utils.XLAT("id_uppercase_warning"),
                                description = Utils.XLAT("march_already_in_rally_warning"),
                                buttonClickEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                },
                                closeButtonCallbackEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                }
                            });
                        }
                        else
                        {
                            UIManager.inst.OpenPopup(PopupEnum.SingleButtonPopup, new SingleButtonPopup.Parameter()
                            {
                                title = Utils.XLAT("id_uppercase_warning"),
                                description = GameEngine.Instance.marchSystem.GetCheckTypeMsg(result),
                                buttonClickEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                },
                                closeButtonCallbackEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                }
                            });
                        }
                    }
                    else
                        panel.POPUP_RallyTimerSet.ShowPopup(0, 4);
                    break;
                }
            case MarchType.startRabRally:
                {
                    MarchSystem.LocalMarchCheckType result = GameEngine.Instance.marchSystem.CanRally(_data.targetLocation);
                    if (result != 0)
                    {
                        if (result == MarchSystem.LocalMarchCheckType.already_in_rally)
                        {
                            UIManager.inst.OpenPopup(PopupEnum.SingleButtonPopup, new SingleButtonPopup.Parameter()
                            {
                                title = Utils.XLAT("id_uppercase_warning"),
                                description = Utils.XLAT("alliance_portal_one_battle_at_a_time_warning"),
                                buttonClickEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                },
                                closeButtonCallbackEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                }
                            });
                        }
                        else
                        {
                            UIManager.inst.OpenPopup(PopupEnum.SingleButtonPopup, new SingleButtonPopup.Parameter()
                            {
                                title = Utils.XLAT("id_uppercase_warning"),
                                description = GameEngine.Instance.marchSystem.GetCheckTypeMsg(result),
                                buttonClickEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                },
                                closeButtonCallbackEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                }
                            });
                        }
                    }
                    else
                        panel.POPUP_RallyTimerSet.ShowPopup(0, 2);
                    break;
                }
            // Both reinforce types go through the same reinforce check before the count popup.
            case MarchType.reinforce:
            case MarchType.wonderReinforce:
                {
                    MarchSystem.LocalMarchCheckType result = GameEngine.Instance.marchSystem.CanReinforce(_data.targetLocation);
                    if (result != 0)
                    {
                        {
                            UIManager.inst.OpenPopup(PopupEnum.SingleButtonPopup, new SingleButtonPopup.Parameter()
                            {
                                title = Utils.XLAT("id_uppercase_warning"),
                                description = GameEngine.Instance.marchSystem.GetCheckTypeMsg(result),
                                buttonClickEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                },
                                closeButtonCallbackEvent = delegate ()
                                {
                                    UIManager.inst.BackToPreDlg();
                                }
                            });
                        }
                    }
                    else
                        panel.POPUP_ReinforceCheck.Show(new ReinforceAllocPopup.Data() { targetUid = _data.targetUid, targetLocation = _data.targetLocation, targetCityId = _data.targetCityId, tileOwnerId = _data.tileOwnerId, OnPopupCallback = OnReinforceCheckCallback });
                    break;
                }
        }
    }

    bool _isRallyReinforce()
    {
        return false;
    }


    /// <summary>
    /// Lifts the load limit, makes the returned count the requested count and recomputes the
    /// selection. For example, a return of 20000 with a capacity of 50000 caps reinforce capacity
    /// at 20000 and sets the target to 20000.
    /// </summary>
    void OnReinforceCheckCallback(int desReinforceCount)
    {
        _data.orgDesLoadCount = int.MaxValue;
        _data.orgDesTroopCount = _data.desTroopCount = desReinforceCount;

        CalcTroopLimitCount();
        OnDefaultSuggestSelect();
        FreshTroopData();
    }

    /// <summary>
    /// Preselects the dragon only when a dragon exists, is not on a march and the game is not in
    /// DragonKnight mode. It then clears every slider and fills them again. Gather, reinforce and
    /// join-rally types fill in list order until the load target or the troop target is met, and
    /// the remaining types use quick queue.
    /// </summary>
    void OnDefaultSuggestSelect()
    {
        if (PlayerData.inst.dragonData != null && PlayerData.inst.dragonData.MarchId == 0 && GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.DragonKnight)
            panel.dragonSlider.isSelected = _data.isDragonIn = true;
        else
            panel.dragonSlider.isSelected = _data.isDragonIn = false;

        CalcTroopLimitCount();

        for (int i = 0; i < panel.list.Count; i++)
            panel.list[i].Zero();

        if (_data.marchType == MarchType.gather || _data.marchType == MarchType.reinforce || _data.marchType == MarchType.joinRally ||
            _data.marchType == MarchType.joinGveRally)
        {
            Dictionary<int, float> benefits = _data.benefits;
            int tloadCnt = 0;
            int ttroopCnt = 0;

            int percentPropID = ConfigManager.inst.DB_Properties["prop_army_load_percent"].InternalID;
            BenefitInfo bb = DBManager.inst.DB_Local_Benefit.Get(percentPropID);
            float load_percent = 1f;
            if (bb != null)
                load_percent += bb.total;
            if (_data.isDragonIn && _data.benefits != null && _data.benefits.ContainsKey(percentPropID))
                load_percent += _data.benefits[percentPropID];

            for (int i = 0; i < panel.list.Count; i++)
            {
                // Checks whether the load still needed is more than this whole stack can carry,
                // estimated as capacity times available count times the load percentage, rounded.
                if (_data.orgDesLoadCount - tloadCnt > Mathf.RoundToInt(panel.list[i].troopInfo.GatherCapacity * panel.list[i].troopMaxCount * load_percent))
                {
                    if (_data.desTroopCount - ttroopCnt > panel.list[i].troopMaxCount)
                    {
                        // The whole stack goes. Then its actual count and its load from the
                        // benefit calculation are added to the running totals.
                        panel.list[i].Max();
                        ttroopCnt += panel.list[i].troopCount;
                        string finalLoadPropStr =
                            $"{panel.list[i].troopInfo.Troop_Class_ID.Replace("class_", "calc_")}_load";
                        int tLoad = panel.list[i].troopInfo.GatherCapacity * panel.list[i].troopCount;

                        tloadCnt += Mathf.FloorToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData(tLoad, finalLoadPropStr, _data.isDragonIn ? _data.calcType : ConfigBenefitCalc.CalcOption.none));
                    }
                    else
                    {
                        // The troop target runs out inside this stack, so this stack takes the
                        // rest of the target and filling stops.
                        panel.list[i].troopCount = _data.desTroopCount - ttroopCnt;
                        return;
                    }
                }
                else
                {
                    // This stack can cover the remaining load, so it takes just enough troops. For
                    // example, 900 load left with a capacity of 10 and a percentage of 1.5 needs
                    // ceil(900 / 15) = 60 troops, capped by the troops left in the target.
                    int count = (int)Mathf.Ceil((_data.orgDesLoadCount - tloadCnt) / (load_percent * panel.list[i].troopInfo.GatherCapacity));

                    if (_data.desTroopCount - ttroopCnt > count)
                        panel.list[i].troopCount = count;
                    else
                        panel.list[i].troopCount = _data.desTroopCount - ttroopCnt;
                    return;
                }
            }
        }
        else
        {
            // The sliders were just cleared, so quick queue takes its fill branch and fills from
            // the top of the list.
            OnQuickQueueClick();
            return;
        }
        // Reached only when the loop ran through every slider without meeting either target.
        this.FreshTroopData();
    }

    /// <summary>
    /// Called by the rally timer popup; SendMarch later uses the stored index.
    /// </summary>
    public void SetRallyTimerIndex(int timerIndex)
    {
        _data.rallyTimerIndex = timerIndex;
    }

    #endregion

    #region Events

    /// <summary>
    /// When the target is in a different kingdom (K) from the player's city, the dialog closes and
    /// a blocker is shown, and nothing is sent. Otherwise it maps each troop id with a positive
    /// count to its count. Attack types, plus wonder reinforce and the normal rally types, must
    /// first pass the peace shield warning, whose callback sends the march.
    /// </summary>
    public void OnMarchButtonClick()
    {
        Coordinate pcity = PlayerData.inst.playerCityData.cityLocation;
        if (pcity.K != _data.targetLocation.K)
        {
            UIManager.inst.CloseDlg();
            CommonBlocker.Parameter param = new CommonBlocker.Parameter();
            param.type = CommonBlocker.CommonBlockerType.confirmation;
            param.displayType = 11;
            param.title = Utils.XLAT("exception_title");
            param.buttonEventText = Utils.XLAT("exception_button");
            param.descriptionText = ScriptLocalization.Get("exception_1200200", true);
            param.buttonEvent = null;
            UIManager.inst.ShowSystemBlocker(DialogEnum.CommonBlocker, param);
            return;
        }

        Hashtable troops = new Hashtable();

        int i;
        for (i = 0; i < panel.list.Count; i++)
        {
            if (panel.list[i].troopCount > 0)
                troops.Add(panel.list[i].troopInfo.ID, panel.list[i].troopCount);
        }
        bool needPeaceShieldWarning = false;
        switch (_data.marchType)
        {
            case MarchType.cityAttack:
            case MarchType.encampAttack:
            case MarchType.gatherAttack:
            case MarchType.fortressAttack:
            case MarchType.wonderAttack:
            case MarchType.wonderReinforce:
            case MarchType.wonderOccupy:
            case MarchType.templeAttack:
            case MarchType.miniWonderAttack:
            case MarchType.digAttack:
            case MarchType.startRally:
            case MarchType.joinRally:
                needPeaceShieldWarning = true;
                break;
        }
        if (needPeaceShieldWarning)
        {
            BoostManager.Instance.ShowPeaceShieldWarning(() =>
            {
                SendMarch(troops);
            });
        }
        else
        {
            SendMarch(troops);
        }
    }
    
    /// <summary>
    /// With no preset slots, only the normal layout is shown. Otherwise the preset bar appears when
    /// at least one slot has saved data, and the empty placeholder when none has. Slot buttons past
    /// the unlocked count are disabled and greyed; with 2 unlocked out of 3, only the third is.
    /// </summary>
    void CheckSlot()
    {
        int slot = PlayerData.inst.playerCityData.GetSetMarchSlot();

        if (slot == 0)
        {
            NGUITools.SetActive(panel.normal, true);
            NGUITools.SetActive(panel.hasSlot, false);
            return;
        }

        bool findSomeSlot = false;

        for (int i = 0; i < slot; i++)
        {
            CityData.MarchSetData setData = PlayerData.inst.playerCityData.GetMarchSetData(i + 1);
            if (setData != null)
            {
                findSomeSlot = true;
                break;
            }
        }
        NGUITools.SetActive(panel.marchBar.gameObject, findSomeSlot);
        NGUITools.SetActive(panel.emptyMarchData.gameObject, !findSomeSlot);

        for (int i = 0; i < panel.slots.Length; i++)
        {
            if (i + 1 > slot)
            {
                panel.slotBts[i].isEnabled = false;
                GreyUtility.Grey(panel.slots[i]);
            }
        }
    }

    /// <summary>
    /// The three slot buttons use one-based slot numbers.
    /// </summary>
    public void OnSlot1Click()
    {
        OnSlotClick(1);
    }

    public void OnSlot2Click()
    {
        OnSlotClick(2);
    }

    public void OnSlot3Click()
    {
        OnSlotClick(3);
    }

    /// <summary>
    /// Applies a saved preset. Numbers above the unlocked count are ignored, and an empty slot
    /// leaves the counts as they are. The preset's dragon choice is applied only when the dragon is
    /// not on a march. Types missing from the preset are set to zero, and each listed type is
    /// capped by the city's current count and by the capacity still free.
    /// </summary>
    public void OnSlotClick(int index)
    {
        int setTotalCount = PlayerData.inst.playerCityData.GetSetMarchSlot();
        if (setTotalCount < index)
            return;
        CityData.MarchSetData setData = PlayerData.inst.playerCityData.GetMarchSetData(index);

        if (setData != null)
        {
            DragonData dragon = PlayerData.inst.dragonData;
            if (dragon != null && dragon.MarchId <= 0)
            {
                panel.dragonSlider.isSelected = setData.isDragonIn;
                _data.isDragonIn = setData.isDragonIn;
            }

            CalcTroopLimitCount();

            int troopLimtCount = _data.maxTroopCount;
            Dictionary<string, int> setDataTroops = setData.troops;
            CityData cityData = PlayerData.inst.playerCityData;
            CityTroopsInfo cityTroops = cityData.cityTroops;
            for (int i = 0; i < panel.list.Count; i++)
            {
                if (setDataTroops.ContainsKey(panel.list[i].troopInfo.ID))
                {
                    int troopCount = setDataTroops[panel.list[i].troopInfo.ID];
                    if (cityTroops.troops.ContainsKey(panel.list[i].troopInfo.ID))
                    {
                        troopCount = Mathf.Min(troopCount, cityTroops.troops[panel.list[i].troopInfo.ID]);
                    }
                    // For example, with a cap of 1000 and 800 already used, a preset asking for
                    // 300 gets the remaining 200, and no space is left for later types.
                    troopCount = Mathf.Min(troopCount, troopLimtCount);
                    troopLimtCount -= troopCount;

                    panel.list[i].troopCount = troopCount;
                }
                else
                {
                    panel.list[i].troopCount = 0;
                }
            }
        }
        FreshTroopData();
        FreshButtons();
    }

    /// <summary>
    /// Chooses the march-system call from the march type. The join-rally types share the rally id,
    /// rally starts take their wait time from setTimeSecond, and any other type goes to StartMarch
    /// with its type.
    /// </summary>
    void SendMarch(Hashtable troops)
    {
        switch (_data.marchType)
        {
            case MarchType.reinforce:
                GameEngine.Instance.marchSystem.StartReinforce(_data.targetLocation, troops, _data.isDragonIn, OnStartMarchCallback);
                break;
            case MarchType.fortressReinforce:
                GameEngine.Instance.marchSystem.StartJoinFortress(_data.targetLocation, troops, _data.isDragonIn, OnStartMarchCallback);
                break;
            case MarchType.wonderReinforce:
            case MarchType.wonderOccupy:
                GameEngine.Instance.marchSystem.StartJoinWonder(_data.targetLocation, troops, _data.isDragonIn, OnStartMarchCallback);
                break;
            case MarchType.templeReinforce:
                GameEngine.Instance.marchSystem.StartJoinTemple(_data.targetLocation, troops, _data.isDragonIn, OnStartMarchCallback);
                break;
            case MarchType.joinRally:
                GameEngine.Instance.marchSystem.JoinRally(_data.rallyId, troops, _data.isDragonIn, OnStartMarchCallback);
                break;
            case MarchType.joinGveRally:
                GameEngine.Instance.marchSystem.JoinRally(_data.rallyId, troops, _data.isDragonIn, OnStartMarchCallback);
                break;
            case MarchType.joinRabRally:
                GameEngine.Instance.marchSystem.JoinRally(_data.rallyId, troops, _data.isDragonIn, OnStartMarchCallback);
                break;
            case MarchType.startRally:
            case MarchType.startGveRally:
                // A positive boss index sends a GvE rally, which has its own callback; otherwise
                // it starts a normal rally.
                if (_data.bossIndex > 0)
                {
                    GameEngine.Instance.marchSystem.StartGvERally(_data.targetLocation, _data.bossIndex, troops, setTimeSecond[_data.rallyTimerIndex], _data.isDragonIn, OnStartGveRallyCallback);
                }
                else
                {
                    GameEngine.Instance.marchSystem.StartRally(_data.targetLocation, troops, setTimeSecond[_data.rallyTimerIndex], _data.isDragonIn, OnStartMarchCallback);
                }
                break;
            case MarchType.startRabRally:
                GameEngine.Instance.marchSystem.StartRabRally(_data.targetLocation, troops, setTimeSecond[_data.rallyTimerIndex], _data.isDragonIn, OnStartMarchCallback);
                break;
            default:
                GameEngine.Instance.marchSystem.StartMarch(_data.marchType, _data.targetLocation, troops, _data.isDragonIn, OnStartMarchCallback);
                break;
        }
    }

    #endregion

    #region Button Actions

    /// <summary>
    /// Spreads all troops evenly over the free march slots. The per-march share is the total troops
    /// divided by the free slots, rounded up and capped by capacity, and each type takes that
    /// fraction of its stack, rounded up. For example, three stacks of 3000 with 2 free slots and a
    /// cap of 5000 give a share of 4500, a fraction of 0.5 and 1500 of each type. The preset
    /// selection is cleared even when there are no free slots.
    /// </summary>
    public void OnBoostButtonClick()
    {
        int emptyMarchSlot = PlayerData.inst.playerCityData.marchSlot - DBManager.inst.DB_March.marchOwner.Count;
        panel.marchBar.SelectedIndex = -1;
        if (emptyMarchSlot == 0)
            return;
        int totalCount = 0;
        for (int i = 0; i < panel.list.Count; i++)
        {
            totalCount += panel.list[i].troopMaxCount;
        }

        int singleMarchLimitCount = Mathf.CeilToInt((float)totalCount / emptyMarchSlot);
        if (singleMarchLimitCount > _data.maxTroopCount)
        {
            singleMarchLimitCount = _data.maxTroopCount;
        }

        float boosterLimitPercent = (float)singleMarchLimitCount / totalCount;

        totalCount = 0;
        for (int i = 0; i < panel.list.Count; i++)
        {
            int count = Mathf.CeilToInt(boosterLimitPercent * panel.list[i].troopMaxCount);
            // Once adding the next type would reach capacity, that type gets exactly the remainder
            // and the loop stops, so the total never goes over capacity.
            if (totalCount + count < _data.maxTroopCount)
            {
                panel.list[i].troopCount = count;
                totalCount += count;
            }
            else
            {
                panel.list[i].troopCount = _data.maxTroopCount - totalCount;
                break;
            }
        }

        FreshTroopData();
    }

    /// <summary>
    /// Works as a toggle: when anything is selected it clears all sliders, and otherwise it fills
    /// them in list order up to capacity. For example, with a cap of 1000 and stacks of 600 and
    /// 800, the first stack goes whole and the second gets 400. The preset selection is cleared
    /// either way.
    /// </summary>
    public void OnQuickQueueClick()
    {
        int leftCount = 0;
        int totalCount = 0;
        panel.marchBar.SelectedIndex = -1;
        for (int i = 0; i < panel.list.Count; i++)
        {
            totalCount += panel.list[i].troopCount;
        }

        if (totalCount != 0)
        {
            for (int i = 0; i < panel.list.Count; i++)
            {
                panel.list[i].Zero();
            }
        }
        else
        {
            leftCount = _data.maxTroopCount - totalCount;
            for (int i = 0; i < panel.list.Count; i++)
            {
                if (leftCount == 0)
                    break;
                if (panel.list[i].troopMaxCount - panel.list[i].troopCount == 0)
                    continue;
                // When the free room equals the remaining count, the else branch adds exactly that
                // amount, which gives the same result as Max.
                if (panel.list[i].troopMaxCount - panel.list[i].troopCount < leftCount)
                {
                    leftCount -= panel.list[i].troopMaxCount - panel.list[i].troopCount;
                    panel.list[i].Max();
                }
                else
                {
                    panel.list[i].troopCount = panel.list[i].troopCount + leftCount;
                    leftCount = 0;
                    break;
                }
            }
        }

        FreshTroopData();
    }

    /// <summary>
    /// On success, a monster attack first subtracts its energy cost on the HUD. The response is
    /// parsed and marked with forced set to 1. If it asks for confirmation, Continue sends it again
    /// through PVP:startMarch with this same callback, so the second answer comes back here. On
    /// failure one specific error code refreshes the target block, and the dialog closes in every
    /// case.
    /// </summary>
    public void OnStartMarchCallback(bool result, object orgData)
    {
        if (result)
        {
            if (_data.marchType == MarchType.monsterAttack)
            {
                UIManager.inst.publicHUD.heroMiniDlg.spiritController.Add((-_data.energyCost).ToString());
            }
            
            DatabaseTools.CheckAndParseOrgData(orgData, out Hashtable data);
            if (data.ContainsKey("forced"))
            {
                data["forced"] = 1;
            }
            else
            {
                data.Add("forced", 1);
            }

            if (data.ContainsKey("confirm"))
            {
                UIManager.inst.OpenPopup(PopupEnum.DoubleButtonPopup, new DoubleButtonPopup.Parameter()
                {
                    title = Utils.XLAT("id_uppercase_warning"),
                    description = ScriptLocalization.Get("kingdom_occupy_warning_description", true),
                    leftButtonText = ScriptLocalization.Get("id_uppercase_cancel", true),
                    rightButtonText = ScriptLocalization.Get("id_uppercase_continue", true),
                    leftButtonClickEvent = delegate ()
                    {
                        UIManager.inst.CloseDlg();
                    },
                    setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT,
                    rightButtonClickEvent = delegate ()
                    {
                        MessageHub.inst.GetPortByAction("PVP:startMarch").SendRequest(data, OnStartMarchCallback, true);
                    }
                });
            }
            else
                UIManager.inst.CloseDlg();
        }
        else
        {
            Hashtable data = orgData as Hashtable;
            if (data != null && data.ContainsKey("errno"))
            {
                int errno = 0;
                int.TryParse(data["errno"].ToString(), out errno);
                switch (errno)
                {
                    case 1200080:
                        Utils.RefreshBlock(_data.targetLocation);
                        break;
                }
            }
            UIManager.inst.CloseDlg();
        }
    }


    /// <summary>
    /// On success it always subtracts the energy cost. A confirmation request is marked with the
    /// key force set to 1 and, after Continue, sent again through Rally:startGveRally with this
    /// callback. Cancel, a plain success and a failure all close the dialog.
    /// </summary>
    public void OnStartGveRallyCallback(bool result, object orgData)
    {
        if (result)
        {
            UIManager.inst.publicHUD.heroMiniDlg.spiritController.Add((-_data.energyCost).ToString());
            
            Hashtable data;
            DatabaseTools.CheckAndParseOrgData(orgData, out data);
            if (data != null && data.ContainsKey("confirm"))
            {

                data["force"] = 1;
                UIManager.inst.OpenPopup(PopupEnum.DoubleButtonPopup, new DoubleButtonPopup.Parameter()
                {
                    title = Utils.XLAT("id_uppercase_warning"),
                    description = ScriptLocalization.Get("march_gve_already_rallied_warning", true),
                    leftButtonClickEvent = delegate ()
                    {
                        UIManager.inst.CloseDlg();
                    },
                    rightButtonClickEvent = delegate ()
                    {
                        MessageHub.inst.GetPortByAction("Rally:startGveRally").SendRequest(data, OnStartGveRallyCallback, true);
                    }
                });
            }
            else
                UIManager.inst.CloseDlg();
        }
        else
        {
            UIManager.inst.CloseDlg();
        }
    }
    #endregion

    #region Layout
    /// <summary>
    /// Unity's Reset hook fills the panel references by hierarchy path, so the paths must match the
    /// prefab. If a node is renamed, Find returns null and the .gameObject access throws.
    /// </summary>
    public void Reset()
    {
        GameObject go;

        go = this.transform.Find("CommonFrame/Full_Screen_Title/Btn_Full_Screen_Back").gameObject;
        uiManagerPanel.BT_Back = go.GetComponent<UIButton>();
        go = this.transform.Find("CommonFrame/Full_Screen_Title/Btn_Full_Screen_Close").gameObject;
        uiManagerPanel.BT_Close = go.GetComponent<UIButton>();

        go = this.transform.Find("MarchContainer/RightPanel/TroopCountContainer/Value").gameObject;
        panel.troopCount = go.GetComponent<UILabel>();
        go = this.transform.Find("MarchContainer/RightPanel/TroopLoadContainer/Value").gameObject;
        panel.troopLoad = go.GetComponent<UILabel>();
        go = this.transform.Find("MarchContainer/RightPanel/TroopPowerContainer/Value").gameObject;
        panel.troopPower = go.GetComponent<UILabel>();
        go = this.transform.Find("MarchContainer/RightPanel/TroopLoadContainer/Icon").gameObject;
        panel.troopLoadIcon = go.GetComponent<UISprite>();
        go = this.transform.Find("MarchContainer/RightPanel/btn_march/MarchTime").gameObject;
        panel.marchTime = go.GetComponent<UILabel>();

        go = this.transform.Find("MarchContainer/RightPanel/btn_boost").gameObject;
        panel.BT_boost = go.GetComponent<UIButton>();
        go = this.transform.Find("MarchContainer/RightPanel/btn_quick_queue").gameObject;
        panel.BT_quickQueue = go.GetComponent<UIButton>();
        go = this.transform.Find("MarchContainer/RightPanel/btn_march").gameObject;
        panel.BT_march = go.GetComponent<UIButton>();

        go = this.transform.Find("MarchContainer/LeftPanel/List/DragonSlot").gameObject;
        panel.dragonSlider = go.GetComponent<DragonSlider>();
        // Lets the dragon slot wire its own child references as well.
        panel.dragonSlider.Reset();

        go = this.transform.Find("MarchContainer/LeftPanel/TroopSlotOrg").gameObject;
        panel.orgTroopSlider = go.GetComponent<TroopSlider>();

        go = this.transform.Find("MarchContainer/LeftPanel/List").gameObject;
        panel.listParent = go.transform;
        go = this.transform.Find("MarchContainer/LeftPanel/NoTroops").gameObject;
        panel.NoTroosText = go.transform;

        go = this.transform.Find("Popups/PopupRallySetTimeDlg").gameObject;
        panel.POPUP_RallyTimerSet = go.GetComponent<RallyAllocTimePopup>();
        go = this.transform.Find("Popups/PopupReinforcement").gameObject;
        panel.POPUP_ReinforceCheck = go.GetComponent<ReinforceAllocPopup>();

        // The reinforce popup wires its own references the same way.
        panel.POPUP_ReinforceCheck.Reset();


    }


    #endregion
}
