/*
 * Keeps one shared, lazily created registry of research tech levels: Init builds a TechLevel for
 * each configured entry, then marks levels Completed or InProgress from the research rows in
 * DBManager, and subscribes to that table so later row changes and removals keep the states, the
 * completed count and the current research in step. Lookups go through two maps, internal ID to
 * TechLevel and string ID to internal ID. A third map groups each tech's levels into a sorted
 * list, which the level-arithmetic methods index by Level. Dispose unsubscribes and drops the
 * singleton, so the next access to inst builds and loads a fresh instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DB;

public class ResearchManager
{

    private static ResearchManager _singleton = null;
    /// <summary>
    /// Keyed by internal ID; this is the map every state change and lookup in this class goes
    /// through.
    /// </summary>
    private Dictionary<int, TechLevel> _techLevels = new Dictionary<int, TechLevel>();
    /// <summary>
    /// String ID to internal ID; when two config entries share a string ID, the first one loaded is
    /// kept.
    /// </summary>
    private Dictionary<string, int> _techLevelIDs = new Dictionary<string, int>();
    private TechLevel _currentTech = null;
    private bool _initialized = false;
    /// <summary>
    /// Built lazily by GetUnlockTechLevel and kept until Dispose.
    /// </summary>
    private Dictionary<int, List<TechLevel>> buildingInternalIDMap;
    /// <summary>
    /// Tech internal ID to all of that tech's levels, sorted; later lookups read index Level-1 as
    /// that level, so they rely on the levels running from 1 upward with no gaps.
    /// </summary>
    private Dictionary<int, List<TechLevel>> _sortedTechLevelsOfTechID = new Dictionary<int, List<TechLevel>>();


    /// <summary>
    /// Returns null when the ID is unknown, since TryGetValue leaves the out value at its default.
    /// </summary>
    public TechLevel GetTechLevel(int internalId)
    {
        TechLevel level;
        _techLevels.TryGetValue(internalId, out level);
        return level;
    }

    public bool Contains(int internalId)
    {
        return _techLevels.ContainsKey(internalId);
    }

    public int CompleteCount { get; set; }

    /// <summary>
    /// _singleton is assigned before Init runs, so the uses of inst inside Init return this same
    /// instance and do not start a second one.
    /// </summary>
    public static ResearchManager inst
    {
        get
        {
            if (_singleton == null)
            {
                _singleton = new ResearchManager();
                _singleton.Init();
            }
            return _singleton;
        }
    }

    /// <summary>
    /// A linear reverse search over the string-to-internal map; returns the first matching string
    /// ID, or an empty string when none matches.
    /// </summary>
    public string ResearchInternalId2ID(int researchId)
    {
        foreach (string id in inst._techLevelIDs.Keys)
        {
            if (inst._techLevelIDs[id] == researchId)
            {
                return id;
            }
        }
        return string.Empty;
    }

    /// when research item was removed from ResearchData
    /// set the currentTechLevel's state be Available
    private void OnDataRemove(long itemID)
    {

        // Any removal clears the current research, even when the removed row is not the one in
        // progress.
        this._techLevels[(int)itemID].SetState(TechLevel.ResearchState.Available);
        _currentTech = null;
    }

    /// when research item was changed from ResearchData
    private void OnDataChange(long itemID)
    {
        // A jobId above zero means a running job and zero means finished; a null row or a negative
        // jobId leaves every state as it was.
        int id = (int)itemID;
        ResearchData data = DBManager.inst.DB_Research.Get(id);
        if (data != null)
        {
            long jobId = data.jobId;
            if (jobId > 0)
            {
                _techLevels[id].SetState(TechLevel.ResearchState.InProgress);
                _currentTech = _techLevels[id];
            }
            else if (jobId == 0)
            {
                _techLevels[id].SetState(TechLevel.ResearchState.Completed);
                CompleteCount++;

                // Clears the current research only when the finished level is the one being
                // tracked, so a level that was never current cannot wipe another.
                if (_currentTech != null)
                {
                    if (id == _currentTech.InternalID)
                    {
                        _currentTech = null;
                    }
                }

                // The toast gets name/value pairs: the research name and its level number.
                ToastManager.Instance.AddBasicToast("toast_research_timer_complete", new string[]
                    {
                        "Research_Name", _techLevels[id].Name,
                        "Level", _techLevels[id].Level.ToString()
                    });

                AudioManager.Instance.PlaySound("sfx_city_research", false);
            }

        }
    }

    /// <summary>
    /// Null when nothing is in progress, either after Init found no running job or after the
    /// tracked job finished or was removed.
    /// </summary>
    public TechLevel CurrentResearch
    {
        get
        {
            return _currentTech;
        }
    }

    /// <summary>
    /// Scans every level and keeps the highest completed Level whose tech matches by internal ID.
    /// With levels 1 and 2 completed and level 3 in progress, this returns 2; a null tech or no
    /// completed level returns 0.
    /// </summary>
    public int Rank(Tech tech)
    {
        TechLevel highLevel = null;
        if (tech != null)
        {
            var enumerator = _techLevels.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value != null)
                {
                    if (enumerator.Current.Value.Tech != null)
                    {
                        if (enumerator.Current.Value.Tech.InternalID == tech.InternalID)
                        {
                            if (enumerator.Current.Value.IsCompleted)
                            {
                                if (highLevel == null)
                                {
                                    highLevel = enumerator.Current.Value;
                                }
                                else
                                {
                                    if (highLevel.Level < enumerator.Current.Value.Level)
                                        highLevel = enumerator.Current.Value;
                                }
                            }
                        }
                    }
                }
            }
        }
        return highLevel == null ? 0 : highLevel.Level;
    }

    /// True if the tech is at least at the provided rank (>=)
    public bool IsResearched(string techLevelID) {
        // Checks the tech's Rank against this level: for a level-3 ID, rank 2 gives false and rank
        // 3 or more gives true. Unknown IDs return false.
        if (_techLevelIDs.ContainsKey(techLevelID)) {
            TechLevel level = _techLevels[_techLevelIDs[techLevelID]];
            int rank = Rank(level.Tech);
            return rank >= level.Level;
        }
        return false;
    }


    public void Init()
    {
        // When the engine is not available it returns without setting _initialized, so a later
        // call to Init can still load.
        if (_initialized || !GameEngine.IsAvailable)
            return;
        CompleteCount = 0;
        _techLevels.Clear();
        _techLevelIDs.Clear();
        _sortedTechLevelsOfTechID.Clear();
        foreach (var item in ConfigManager.inst.DB_TechLevels.Values)
        {
            _techLevels.Add(item.InternalID, new TechLevel(item));
            // Config entries with a repeated string ID still get their own TechLevel, but only the
            // first is reachable by string.
            if (!_techLevelIDs.ContainsKey(item.ID))
            {
                _techLevelIDs.Add(item.ID, item.InternalID);
            }
        }

        foreach (var keyValue in DBManager.inst.DB_Research.Datas)
        {
            // Only rows present in the research table change state; every other level keeps the
            // state the TechLevel constructor gave it.
            if (keyValue.Value.jobId == 0)
            {
                _techLevels[(int)keyValue.Key].SetState(TechLevel.ResearchState.Completed);
                CompleteCount++;
            }
            else
            {
                _techLevels[(int)keyValue.Key].SetState(TechLevel.ResearchState.InProgress);
                // If several rows have a running job, the last one enumerated becomes the current
                // research.
                _currentTech = _techLevels[(int)keyValue.Key];
            }
        }

        var it = inst._techLevels.GetEnumerator();
        while (it.MoveNext())
        {
            if (!_sortedTechLevelsOfTechID.ContainsKey(it.Current.Value.Tech.InternalID))
            {
                _sortedTechLevelsOfTechID[it.Current.Value.Tech.InternalID] = new List<TechLevel>();
            }
            _sortedTechLevelsOfTechID[it.Current.Value.Tech.InternalID].Add(it.Current.Value);
            // Sorting after each insert keeps every list ordered at each step, at the cost of
            // re-sorting on every add.
            _sortedTechLevelsOfTechID[it.Current.Value.Tech.InternalID].Sort();
        }
        
        // Subscribed once, guarded by _initialized; Dispose removes the same two handlers.
        DBManager.inst.DB_Research.onDataChanged += OnDataChange;
        DBManager.inst.DB_Research.onDataRemove += OnDataRemove;
        _initialized = true;
    }
    
    /// when quit game, call this
    public void Dispose()
    {
        // Does nothing when the manager never finished Init, so a second call is harmless.
        if (_initialized)
        {
            _techLevels.Clear();
            _techLevelIDs.Clear();
            _currentTech = null;
            if (buildingInternalIDMap != null)
            {
                buildingInternalIDMap.Clear();
                buildingInternalIDMap = null;
            }

            DBManager.inst.DB_Research.onDataChanged -= OnDataChange;
            DBManager.inst.DB_Research.onDataRemove -= OnDataRemove;
            _initialized = false;
            // Dropping the singleton makes the next inst access create and initialize a new
            // manager.
            _singleton = null;
        }
    }

    /// <summary>
    /// Reads the tech definitions straight from config on each call and returns a new dictionary
    /// with the same keys, holding only techs whose tree field matches.
    /// </summary>
    public Dictionary<int, Tech> TechsOfTree(int tree)
    {
        var allTechs = ConfigManager.inst.DB_Techs.Techs;
        var techs = new Dictionary<int, Tech>();
        foreach (var item in allTechs)
        {
            if (item.Value.tree == tree)
            {
                techs.Add(item.Key, item.Value);
            }
        }
        return techs;

    }


    /// <summary>
    /// Counts the levels whose tech has the same string ID, which is the total number of levels for
    /// that tech; the popup shows it as "Level/total".
    /// </summary>
    public int GetTechSteps(Tech tech)
    {
        int step = 0;
        var it = _techLevels.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value.Tech.ID == tech.ID)
                ++step;
        }
        return step;
    }

    public TechLevel FirstLevelOfSameTechLevel(TechLevel techLevel)
    {
        if (techLevel == null)
        {
            Debug.LogError("techlevel should not be null ==============");
        }
        // Returns the level-1 entry of the same tech, or null if that tech has no level 1.
        var it = _techLevels.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value.Tech.ID == techLevel.Tech.ID && it.Current.Value.Level == 1)
                return it.Current.Value;
        }
        return null;
    }

    /// <summary>
    /// Reads the jobId from the tech level's research row; as OnDataChange shows, above zero means
    /// a running job.
    /// </summary>
    public long GetJobId(TechLevel techLevel)
    {
        return DBManager.inst.DB_Research.Get(techLevel.InternalID).jobId;
    }


    /// <summary>
    /// list[Level] is the entry right after this level: a level-2 tech returns list[2], which is
    /// level 3. On the last level (Level equal to Count) it returns null.
    /// </summary>
    public TechLevel NextTechLevelOfSameTech(TechLevel techLevel)
    {
        var list = _sortedTechLevelsOfTechID[techLevel.Tech.InternalID];
        if (list.Count > techLevel.Level)
            return list[techLevel.Level];
        return null;
    }

    /// <summary>
    /// Throws for a tech internal ID that Init never grouped.
    /// </summary>
    public List<TechLevel> TechLevelList(int techInternalID)
    {
        return _sortedTechLevelsOfTechID[techInternalID];
    }

    /// <summary>
    /// Returns the first effect's modifier of the level below this one: level 3 reads list[1],
    /// which is level 2. Level 1 or below returns 0, since nothing is researched before it.
    /// </summary>
    public float CurrentBonus(TechLevel techLevel)
    {
        var list = _sortedTechLevelsOfTechID[techLevel.Tech.InternalID];
        if (techLevel.Level <= 1)
            return 0.0f;
        return list[techLevel.Level - 2].Effects[0].Modifier;
    }

    /// <summary>
    /// Returns this level's own first modifier (list[Level-1]), which is the bonus gained once it
    /// completes; a level beyond the list returns 0.
    /// </summary>
    public float NextRank(TechLevel techLevel)
    {
        var list = _sortedTechLevelsOfTechID[techLevel.Tech.InternalID];
        if (techLevel.Level <= list.Count)
            return list[techLevel.Level - 1].Effects[0].Modifier;
        return 0.0f;
    }

    /// <summary>
    /// The power gained by this level over the previous one: with power 100 at level 1 and 150 at
    /// level 2, level 2 returns 50. Level 1 returns its full power.
    /// </summary>
    public int GetPowerAdded(TechLevel currentLevel)
    {
        var list = _sortedTechLevelsOfTechID[currentLevel.Tech.InternalID];
        if (currentLevel.Level > 1)
            return currentLevel.Power - list[currentLevel.Level - 2].Power;
        else
            return currentLevel.Power;
    }

    public bool IsTheSameTech(TechLevel a, TechLevel b)
    {
        return a.Tech.InternalID == b.Tech.InternalID;
    }

    /// <summary>
    /// On the first call, builds a map from each level's first required building to the level-1
    /// entries that need it. Every level adds its building key, so a building needed only by higher
    /// levels maps to an empty list.
    /// </summary>
    public List<TechLevel> GetUnlockTechLevel(int buildingInternalID)
    {
        if (buildingInternalIDMap == null)
        {
            buildingInternalIDMap = new Dictionary<int, List<TechLevel>>();
            var it = _techLevels.GetEnumerator();
            while (it.MoveNext())
            {
                int internalID = it.Current.Value.RequiredBuildings[0];
                if (!buildingInternalIDMap.ContainsKey(internalID))
                {
                    buildingInternalIDMap.Add(internalID, new List<TechLevel>());
                }
                if (it.Current.Value.Level == 1)
                {
                    buildingInternalIDMap[internalID].Add(it.Current.Value);
                }
            }
        }
        if (buildingInternalIDMap.ContainsKey(buildingInternalID))
            return buildingInternalIDMap[buildingInternalID];
        // Unknown buildings get a new empty list each time, not the cached map's entry.
        return new List<TechLevel>();
    }

}
