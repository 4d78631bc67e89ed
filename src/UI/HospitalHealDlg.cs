/*
 * Hosts the hospital heal screen. It builds the heal order from the city's hospital troops, draws
 * one HealUnitRender per unit type, and passes the same list to HealActionPanel, so slider changes
 * feed straight into the panel's costs. OnShow builds the order and then attaches handlers for
 * job, city, map and resource changes, and OnHide detaches them through Dispose. Most of these
 * events rebuild or redraw the order, but a new healing job closes the dialog. While the hospital
 * is idle the order starts at what current resources can pay for, and queue-all toggles between
 * that and healing every troop.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;

namespace UI
{
    public class HospitalHealDlg : Dialog
    {
        public class Parameter : DialogParameter
        {
            public Parameter()
            {
            }
        }

        public HealUnitRender renderTemplate;

        public UIScrollView scrollView;
        public UIGrid grid;

        public HealActionPanel actionPanel;

        public UILabel capacityLabel;

        public UISlider capacitySlider;

        public GameObject emptyMessage;
    
    

        private List<HealTroopInfo> healList;
        private List<HealUnitRender> renders;
        /// <summary>
        /// True when every troop is queued. Init sets it to false whenever it refills affordable
        /// counts, and OnQueueAllPressed flips it.
        /// </summary>
        private bool isInQueueAllState = true;

        public override void OnShow(UIControler.UIParameter orgParam)
        {
            base.OnShow(orgParam);

            // Init runs before the handlers are attached, so the first draw does not depend on any
            // event.
            Init();

            MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
            DBManager.inst.DB_CityMap.onDataChanged += OnCityMapDataChange;
            DBManager.inst.DB_City.onDataChanged += OnCityDataChanged;

            JobManager.Instance.OnJobRemove += JobManager_Instance_OnJobRemove;
            JobManager.Instance.OnJobCreated += JobManager_Instance_OnJobCreated;
            CityManager.inst.onResourcesUpdated += this.OnResourcesUpdated;
        }

        private void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold)
        {
            // Only the panel is re-initialised, so the queued counts stay as they are while costs
            // and shortages are refreshed.
            actionPanel.Init(healList,OnQueueAllPressed);
        }

        private void OnCityDataChanged(long cityId)
        {
            // Changes to other cities are ignored.
            if (cityId == PlayerData.inst.cityId)
            {
                this.Init();
            }
        }

        private void JobManager_Instance_OnJobCreated(long jobId)
        {
            JobHandle job = JobManager.Instance.GetJob(jobId);
               
            // The job handle is tested as a bool before its event is read.
            if (job)
            {
                JobEvent jobEvent = job.GetJobEvent();

                if (jobEvent == JobEvent.JOB_HEALING_TROOPS)
                {
                    // A heal job has started, so the order screen closes.
                    UIManager.inst.CloseDlg(null);
                }
            }
        }

        private void JobManager_Instance_OnJobRemove(long jobId)
        {
            JobHandle job = JobManager.Instance.GetJob(jobId);
            
            if (job)
            {
                 JobEvent jobEvent = job.GetJobEvent();

                if (jobEvent == JobEvent.JOB_HEALING_TROOPS)
                {
                    // With the heal job removed the order is rebuilt, and Init refills the counts
                    // only if no hospital still has a timer.
                    Init();
                }
            }
        }

        public override void OnHide(UIControler.UIParameter orgParam)
        {
            // Handlers are detached before the base hide runs.
            this.Dispose();
            base.OnHide(orgParam);
        }

        void Init()
        {
            InitHealList();
            
            // Counts are refilled only while no hospital is busy; during a heal the stored counts
            // are kept, and FeedData disables the renders.
            CityManager.BuildingItem busyHospital = CityManager.inst.GetBuildingWithActionTimer("hospital");
            if (busyHospital == null)
            {
                CalcCanHealAmount();
                this.isInQueueAllState = false;
            }

            this.FeedData();
        }
        
        void OnCityMapDataChange(CityMapData obj)
        {
            // Redraws from the current list without rebuilding it, so the queued counts survive.
            FeedData();
        }
    
        void OnJobCompleted(object result)
        {
            Hashtable ht = result as Hashtable;
            int eventType = 0;
            // The event type is parsed from its string form, and results without a parseable type
            // are ignored.
            if (ht != null && ht.ContainsKey ("event_type") && int.TryParse(ht["event_type"].ToString(), out eventType)) {
                if(eventType == (int)JobEvent.JOB_HEALING_TROOPS)
                {
                    this.Init ();
                }
            }
        }

        void Dispose()
        {
            MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
            DBManager.inst.DB_CityMap.onDataChanged -= OnCityMapDataChange;
            JobManager.Instance.OnJobRemove -= JobManager_Instance_OnJobRemove;
            JobManager.Instance.OnJobCreated -= JobManager_Instance_OnJobCreated;
            DBManager.inst.DB_City.onDataChanged -= OnCityDataChanged;
            CityManager.inst.onResourcesUpdated -= this.OnResourcesUpdated;
            // The busy panel holds its own per-second handler, which is released here as well.
            this.actionPanel.busyPanel.Dispose();

            
        }

        private void FeedData()
        {
            // Order matters: the renders must exist before SwitchStatus disables them, and the
            // panel is re-initialised with the same list the new renders write into.
            this.DrawHealRenders();
            this.actionPanel.Init(healList, OnQueueAllPressed);
            this.SwitchStatus();
            this.DrawDapcity();
        }

        private void DrawDapcity()
        {
            var cityData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
            long hospitalTroopsCount = cityData.hospitalTroops.totalTroopsCount;

            // The base capacity goes through the benefit calculator to give the effective maximum.
            int hospitalCapacity = (int)DBManager.inst.DB_Local_Benefit.Get("prop_healing_capacity_base_value").total;
            
            int maxHospitalCapacity = ConfigManager.inst.DB_BenefitCalc.GetFinalData(hospitalCapacity, "calc_healing_capacity");
          
            if (hospitalTroopsCount > maxHospitalCapacity)
            {
                // Clamped so the label never reads above the maximum and the slider stays at most
                // 1; for example, 1500 troops against a capacity of 1200 shows "1200/1200" and a
                // full slider.
                hospitalTroopsCount = maxHospitalCapacity;
            }

            this.capacityLabel.text = string.Format("{0}/{1}",hospitalTroopsCount,maxHospitalCapacity);
            
            this.capacitySlider.value = (float) hospitalTroopsCount / (float)maxHospitalCapacity;
        }

        private void InitHealList()
        {
            healList = new List<HealTroopInfo>();
        
        
            CityData cityData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
        
            foreach (KeyValuePair<string, CityHealingTroopInfo> troop in cityData.hospitalTroops.healingTroops) 
            {
                // Types with no troops in the hospital are left out, so they get no render.
                if (troop.Value.totalCount > 0)
                {
                    healList.Add(new HealTroopInfo(troop.Key, (int)troop.Value.totalCount, (int)troop.Value.healingCount));
                }
            }
        
            // Sorts by tier from highest to lowest, and by ascending priority within a tier, so a
            // tier 3 unit comes before any tier 2 unit. This order also decides which types get
            // resources first in CalcCanHealAmount.
            healList.Sort(delegate (HealTroopInfo x, HealTroopInfo y)
            {
                Unit_StatisticsInfo sx = ConfigManager.inst.DB_Unit_Statistics.GetData(x.ID);
                Unit_StatisticsInfo sy = ConfigManager.inst.DB_Unit_Statistics.GetData(y.ID);
                if (sx.Troop_Tier == sy.Troop_Tier)
                {
                    return sx.Priority.CompareTo(sy.Priority);
                }
                else
                {
                    return sy.Troop_Tier.CompareTo(sx.Troop_Tier);
                }
            });
        }

        private void DrawHealRenders()
        {
            // Old renders are removed and the list is replaced, so SwitchStatus only sees the
            // current renders.
            UIUtils.CleanGrid(this.grid);
            renders = new List<HealUnitRender>();
            this.scrollView.ResetPosition();
            for (int i = 0; i < healList.Count; i++)
            {
                GameObject renderObject = NGUITools.AddChild(this.grid.gameObject, this.renderTemplate.gameObject);
                renderObject.SetActive(true);
                HealUnitRender render = renderObject.GetComponent<HealUnitRender>();
                // Every render reports slider moves to the same handler, which re-initialises the
                // action panel.
                render.onValueChanged += OnUnitRenderCountChanged;
                render.Init(healList[i]);
                this.renders.Add(render);
            }

            // Repositioning is deferred to the end of the frame; the null check covers the grid
            // being destroyed before then.
            Utils.ExecuteAtTheEndOfFrame(()=>
            {
                if (this.grid != null)
                {
                    this.grid.Reposition();
                }
            });
            this.emptyMessage.SetActive(healList.Count == 0);
        }

        private void SwitchStatus()
        {
            CityManager.BuildingItem busyHospital = CityManager.inst.GetBuildingWithActionTimer("hospital");
            if (busyHospital != null)
            {
                // While a heal runs, every render is disabled so its count cannot be changed.
                foreach (HealUnitRender render in this.renders)
                {
                    render.IsEnable = false;
                }
            }
        }

        private void OnUnitRenderCountChanged(HealUnitRender render)
        {
            // The count is already in the shared list, so re-initialising the panel is enough to
            // reprice the order.
            actionPanel.Init(healList,OnQueueAllPressed);
        }

        public void OnQueueAllPressed()
        {
            // From affordable counts it queues every troop, and from all it goes back to
            // affordable counts.
            if (!this.isInQueueAllState)
            {
                CalcTotalHealAmount();
                this.isInQueueAllState = true;
            }
            else
            {
                CalcCanHealAmount();
                this.isInQueueAllState = false;
            }

            this.FeedData();

        }

        private void CalcTotalHealAmount()
        {
        
            for (int i = 0; i < healList.Count; i++)
            {
                // Queues each type's full total regardless of resources, so the panel may then
                // report shortages.
                healList[i].healing = healList[i].total;
            }
        }
        private long Min( long a ,long b ,long c ,long d,long e)
        {
            long temp = a;
            temp = System.Math.Min(temp, b);
            temp = System.Math.Min(temp, c);
            temp = System.Math.Min(temp, d);
            temp = System.Math.Min(temp, e);
            return temp;
        }
        private void CalcCanHealAmount()
        {
        
            // Current stocks are read once and then spent down type by type in sort order, so
            // earlier types can leave later ones with less.
            CityData cityData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
            long food = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
            long wood = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
            long ore = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);
            long silver = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);

            for (int i = 0; i < healList.Count; i++)
            {
                string curId = healList[i].ID;
                
                float foodCost =  ConfigManager.inst.DB_Unit_Statistics.GetData(curId).Heal_Food_Benifit;
                float woodCost =  ConfigManager.inst.DB_Unit_Statistics.GetData(curId).Heal_Wood_Benifit;
                float oreCost =  ConfigManager.inst.DB_Unit_Statistics.GetData(curId).Heal_Ore_Benifit;
                float silverCost =  ConfigManager.inst.DB_Unit_Statistics.GetData(curId).Heal_Silver_Benifit;

                // The cap starts at the hospital's total for this type. Each resource with a
                // positive per-unit cost lowers it to what that stock can pay for, and zero-cost
                // resources set no limit.
                long canHealCount = cityData.hospitalTroops.GetTotalCount(healList[i].ID);
                
                if (foodCost > 0)
                {
                    // The cast truncates; for example, 1000 food at 3 per unit allows 333 units.
                    canHealCount = System.Math.Min(canHealCount, (long) (food / foodCost));
                }
                if (woodCost > 0)
                {
                    canHealCount = System.Math.Min(canHealCount, (long) (wood / woodCost));
                }
                if (oreCost > 0)
                {
                    canHealCount = System.Math.Min(canHealCount, (long) (ore / oreCost));
                }
                if (silverCost > 0)
                {
                    canHealCount = System.Math.Min(canHealCount, (long) (silver / silverCost));
                }
                                
                // The chosen count's cost is deducted so the next type sees what is left; in the
                // example, 333 units at 3 food leave 1000 - 999 = 1 food.
                food -= (long)(canHealCount *  ConfigManager.inst.DB_Unit_Statistics.GetData(curId).Heal_Food_Benifit);
                wood -= (long)(canHealCount *  ConfigManager.inst.DB_Unit_Statistics.GetData(curId).Heal_Wood_Benifit);
                ore -= (long)(canHealCount * ConfigManager.inst.DB_Unit_Statistics.GetData(curId).Heal_Ore_Benifit);
                silver -= (long)(canHealCount *  ConfigManager.inst.DB_Unit_Statistics.GetData(curId).Heal_Silver_Benifit);
                
                // The affordable count overwrites the queued count in the shared entry.
                healList[i].healing = (int)canHealCount;
            }
        }
    }
}
