/*
 * Tracks a kingdom war schedule and the group of kingdoms taking part. Decode reads the war flag
 * and the next war and divide times, then turns each entry of the group list into a KingdomInfo,
 * stamps it with the next war time and sorts the list by kingdom id. KingdomInfo decodes its own
 * entry and builds the display text: a localized in-progress message while its kingdom is
 * fighting, otherwise the time left until the shared next war time. This Decode does not call the
 * base decode, so only the fields shown here are refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;
using I2.Loc;

public class KingdomWarActivityData : ActivityBaseData
{
    /// <summary>
    /// Server keys for the top-level war fields.
    /// </summary>
    struct Params
    {
        public const string NEXT_WORLD_TIME = "next_war_time";
        public const string IS_IN_WORLD_WAR = "is_in_world_war";
        public const string NEXT_DIVIDE_TIME = "next_divide_time";
        public const string GROUP_KINGDOMS = "group_kingdoms";    
    }
    /// <summary>
    /// Values the per-kingdom "state" field is compared against; only FIGHTING is checked in this
    /// code.
    /// </summary>
    public struct Status
    {
        public const string UNOPEN = "unOpen";
        public const string FIGHTING = "fighting";
        public const string PROTECTED = "protected";
    }
    /// <summary>
    /// One kingdom of the war group; each field keeps its previous value when its key is missing
    /// from the entry.
    /// </summary>
    public class KingdomInfo
    {
        struct Params
        {
            public const string KINGDOM_ID = "world_id";
            public const string KINGDOM_NAME = "name";
            public const string STATUS = "state";
            public const string FLAG = "flag";
            public const string PROTECTED_END_TIME = "protected_end_time";
            public const string KING_UID = "king_uid";
            public const string MTIME = "state_change_time";
            public const string IS_IN_WORLD_WAR = "is_in_world_war";
        }

        int _mTime = 0;
        int _kingdomId = 0;
        string _kingdomName = string.Empty;
        string _status = string.Empty;
        string _flag = string.Empty;
        int _protectedEndTime = 0;
        int _kingUid = 0;
        int _nextTime = 0;
        int _isInWar = 0;

        public KingdomInfo()
        {

        }

        /// <summary>
        /// Computes the seconds left until NextTime and formats them. When the kingdom's state is
        /// "fighting" and its own war flag is positive, it returns the localized
        /// "throne_invasion_in_progress" text instead and does not use the formatted time.
        /// </summary>
        public string GetContent()
        {
            string content = string.Empty;
            int timeRemain = 0;
            Dictionary<string, string> rep = new Dictionary<string, string>();
            string key = string.Empty;
            string tmpStr = string.Empty;
            timeRemain = _nextTime - NetServerTime.inst.ServerTimestamp;
            tmpStr = Utils.FormatTime(timeRemain, true, false);
            if (_status == KingdomWarActivityData.Status.FIGHTING && IsInWar)
            {
                key = "throne_invasion_in_progress";
            }
            if (!string.IsNullOrEmpty(key))
            {
                return ScriptLocalization.Get(key, true);
            }
            return tmpStr;
        }

        public string Status
        {
            get { return _status; }
        }

        public int KingdomId
        {
            get { return _kingdomId; }
        }

        /// <summary>
        /// Shows the server name with the id, e.g. "North #12". Without a name, the localized
        /// "id_kingdom" label takes the name's place before " #12".
        /// </summary>
        public string KingdomName
        {
            get
            {
                if (!string.IsNullOrEmpty(_kingdomName))
                {
                    return string.Format("{0} #{1}", _kingdomName, _kingdomId);
                }
                return string.Format("{0} #{1}", Utils.XLAT("id_kingdom"), _kingdomId);
            }
        }

        public int MTime
        {
            get { return _mTime; }
        }

        /// <summary>
        /// Formats the state-change time with the same formatter and flags that GetContent uses.
        /// </summary>
        public string GetTime()
        {
            return Utils.FormatTime(_mTime, true, false);
        }

        public bool IsInWar
        {
            get
            {
                return _isInWar > 0;
            }
        }

        public int NextTime
        {
            get { return _nextTime; }
            set { _nextTime = value; }
        }
        /// <summary>
        /// Returns false only for a null table. Numeric fields that fail to parse become 0, since
        /// TryParse writes 0 on failure.
        /// </summary>
        public bool Decode(Hashtable souces)
        {
            if (souces == null)
                return false;
            string id = string.Empty;
            if (souces.ContainsKey(Params.MTIME) && souces[Params.MTIME] != null)
            {
                id = souces[Params.MTIME].ToString();
                int.TryParse(id, out _mTime);
            }
            if (souces.ContainsKey(Params.KINGDOM_ID) && souces[Params.KINGDOM_ID] != null)
            {
                id = souces[Params.KINGDOM_ID].ToString();
                int.TryParse(id, out _kingdomId);
            }

            if (souces.ContainsKey(Params.KINGDOM_NAME) && souces[Params.KINGDOM_NAME] != null)
            {
                _kingdomName = souces[Params.KINGDOM_NAME].ToString();
            }
            if (souces.ContainsKey(Params.STATUS) && souces[Params.STATUS] != null)
            {
                _status = souces[Params.STATUS].ToString();
            }

            if (souces.ContainsKey(Params.FLAG) && souces[Params.FLAG] != null)
            {
                _flag = souces[Params.FLAG].ToString();
            }
            if (souces.ContainsKey(Params.KING_UID) && souces[Params.KING_UID] != null)
            {
                id = souces[Params.KING_UID].ToString();
                int.TryParse(id, out _kingUid);
            }
            if (souces.ContainsKey(Params.PROTECTED_END_TIME) && souces[Params.PROTECTED_END_TIME] != null)
            {
                id = souces[Params.PROTECTED_END_TIME].ToString();
                int.TryParse(id, out _protectedEndTime);
            }
            if (souces.ContainsKey(Params.IS_IN_WORLD_WAR) && souces[Params.IS_IN_WORLD_WAR] != null)
            {
                id = souces[Params.IS_IN_WORLD_WAR].ToString();
                int.TryParse(id, out _isInWar);
            }
            return true;
        }
    }

    /// <summary>
    /// These times are compared directly with NetServerTime.inst.ServerTimestamp in RemainTime.
    /// </summary>
    private int _nextWarTime = 0;
    private int _isInWorldWar = 0;
    private int _nextDivideTime = 0;

    List<KingdomWarActivityData.KingdomInfo> _items = new List<KingdomWarActivityData.KingdomInfo>();
    
    public KingdomWarActivityData() : base()
    {
        
    }

    public bool IsInWar
    {
        get { return _isInWorldWar != 0; }
    }
    /// <summary>
    /// A war flag of exactly 1 counts down to the next divide time, and any other value counts down
    /// to the next war time. E.g. flag 0, next war 5000 and server time 4400 give 600.
    /// </summary>
    public override int RemainTime
    {
        get {
            int timeRemain = 0;
            if (_isInWorldWar == 1)
            {
                timeRemain = _nextDivideTime - NetServerTime.inst.ServerTimestamp;
            }
            else
            {
                timeRemain = _nextWarTime - NetServerTime.inst.ServerTimestamp;
            }
            return timeRemain;
        }
    }

    /// <summary>
    /// Reports empty when no positive next war time has been decoded, which is also the state
    /// before the first Decode.
    /// </summary>
    public override bool IsEmpty()
    {
        return _nextWarTime <= 0;
    }

    public override void Decode(Hashtable source)
    {
        if (source == null)
            return;
        // The list is rebuilt from scratch on each decode, while the scalar fields keep their old
        // values when their keys are absent.
        _items.Clear();
        string id = string.Empty;
        if (source.ContainsKey(Params.IS_IN_WORLD_WAR) && source[Params.IS_IN_WORLD_WAR] != null)
        {
            id = source[Params.IS_IN_WORLD_WAR].ToString();
            int.TryParse(id, out _isInWorldWar);
        }
        if (source.ContainsKey(Params.NEXT_WORLD_TIME) && source[Params.NEXT_WORLD_TIME] != null)
        {
            id = source[Params.NEXT_WORLD_TIME].ToString();
            int.TryParse(id, out _nextWarTime);
        }
        if (source.ContainsKey(Params.NEXT_DIVIDE_TIME) && source[Params.NEXT_DIVIDE_TIME] != null)
        {
            id = source[Params.NEXT_DIVIDE_TIME].ToString();
            int.TryParse(id, out _nextDivideTime);
        }
        if (source.ContainsKey(Params.GROUP_KINGDOMS) && source[Params.GROUP_KINGDOMS] != null)
        {
            ArrayList kList = source[Params.GROUP_KINGDOMS] as ArrayList;
            for (int i = 0; i < kList.Count; ++i)
            {
                KingdomWarActivityData.KingdomInfo kInfo = new KingdomWarActivityData.KingdomInfo();
                // Elements that are not Hashtables reach Decode as null, return false and are
                // skipped.
                if(kInfo.Decode(kList[i] as Hashtable))
                {
                    // Every kept kingdom shares the group's next war time, which GetContent counts
                    // down to.
                    kInfo.NextTime = _nextWarTime;
                    _items.Add(kInfo);
                }    
            }
        }
        // Sorts by ascending kingdom id, e.g. 105, 12, 47 become 12, 47, 105.
        _items.Sort(new Comparison<KingdomWarActivityData.KingdomInfo>(Compare));
    }

    /// <summary>
    /// Returns the internal list itself; the next Decode clears and refills this same instance.
    /// </summary>
    public List<KingdomWarActivityData.KingdomInfo> Datas
    {
        get { return _items; }
    }

    private int Compare(KingdomWarActivityData.KingdomInfo a, KingdomWarActivityData.KingdomInfo b)
    {
        return a.KingdomId.CompareTo(b.KingdomId);
    }
}
