/*
 * Holds the structured attachment a chat message can carry, such as a war report or an item, as a
 * flat ArrayList. Slot 0 holds the trace type, slot 1 the speaker flag, and slots from 2 onward
 * the payload values. The type and isSpeaker setters write through into that list, InsertData
 * rebuilds it with a new payload, and Encode returns the same list for serialization. Decode
 * adopts a received list and recovers the type and speaker flag from its first two slots, and the
 * Get methods read payload values by index counted from slot 2.
 */
using UnityEngine;
using System.Collections;

public class ChatTraceData
{
	public enum TraceType
    {
        Empty,
        NoDefined,
        WarReport_Attack,
        WarReport_BeAttack,
        WarReport_Rally,
        WarReport_BeRally,
        WarReport_Scout,
        Item,
        Forge,
        AllianceAdimMessage,
        JoinAlliance,
        AcceptJoinAlliance,
        Knight_Start,
        CasinoCard,
        Rally,
        Trade,
        Bookmark,
        EquimentEnhance,
        MagicReport_Attack,
        MagicReport_BeAttack,
        Chat_Member,
        ForgeDK,
        EquimentEnhanceDK,
        MapPosition
    }

    public const int TRACE_TYPE_INDEX = 0;
    public const int TRACE_SPEAKER_FLAG_INDEX = 1;
    public const int TRACE_PRE_INDEX = 2;

    private bool _isSpeaker;
    public bool isSpeaker
    {
        get { return _isSpeaker; }
        // When the list is empty this changes nothing, not even the cached flag; with only the
        // type slot present, the flag is appended as slot 1.
        set 
        { 
            if(datas.Count > 0)
            {
                if(datas.Count > TRACE_SPEAKER_FLAG_INDEX)
                    datas[TRACE_SPEAKER_FLAG_INDEX] = value;
                else
                    datas.Add(value);
                _isSpeaker = value;
            }
        }
        
    }

    private TraceType _type;
    public TraceType type
    {
        get { return _type; }
        set 
        {
            _type = value; 
            if(datas.Count > 0)
            {
                // Slot 0 holds the type; an empty list has it appended instead.
                datas[TRACE_TYPE_INDEX] = _type;
            }
            else
            {
                datas.Add(_type);
            }
        }
    }
     
    public ArrayList datas;
    public ChatTraceData()
    {
        // Starts as [Empty, false] so both header slots exist before any setter runs.
        datas = new ArrayList(2);
        datas.Clear();
        datas.Add(TraceType.Empty);
        datas.Add(false);
    }

    public bool containeData
    {
        get { return type != TraceType.Empty ;}
    } 

    public void Decode(object orgData)
    {
        if(orgData != null)
        {
            // The received list is adopted as is, and the type and speaker flag are re-derived
            // from it. The string form of the type slot must name a TraceType member; otherwise
            // the type becomes NoDefined.
            datas = orgData as ArrayList;
            _type = TraceType.Empty;
            if(datas != null)
            {
                if (datas.Count > 0 && datas[TRACE_TYPE_INDEX] != null && System.Enum.IsDefined(typeof(TraceType), datas[TRACE_TYPE_INDEX].ToString()))
                {
                    _type = (TraceType)System.Enum.Parse(typeof(TraceType), datas[TRACE_TYPE_INDEX].ToString());
                }
                else
                {
                    _type = TraceType.NoDefined ;
                }
                if (datas.Count > 1 && datas[TRACE_SPEAKER_FLAG_INDEX] != null)
                {
                    // A value that does not parse as a bool leaves the flag false.
                    bool.TryParse(datas[TRACE_SPEAKER_FLAG_INDEX].ToString() , out _isSpeaker);
                }
                else
                {
                    _isSpeaker = false;
                }
            }
        }
    }

    public ArrayList Encode()
    {
        return datas;
    }

    /// <summary>
    /// Keeps the current type and speaker flag and replaces the whole payload with newDatas; a null
    /// argument gives a header-only list.
    /// </summary>
    public void InsertData(string[] newDatas)
    {
        datas.Clear();
        datas.Add(type);
        datas.Add(isSpeaker);
        for(int i = 0 ; newDatas != null && i< newDatas.Length ; i ++)
        {
            datas.Add(newDatas[i]);
        }
    }
    /// <summary>
    /// Indexes count from the payload: with datas [Item, false, "123", "abc"], GetData(0) is "123"
    /// and GetData(2) is null.
    /// </summary>
    public object GetData(int index)
    {
        if(datas != null && index + TRACE_PRE_INDEX < datas.Count)
        {
            return datas[index + TRACE_PRE_INDEX];
        }
        return null;
    }

    /// <summary>
    /// A missing, null or non-numeric entry gives 0; for example, GetInt(1) on [Item, false, "123",
    /// "abc"] reads "abc" and returns 0.
    /// </summary>
    public int GetInt(int index)
    {
        int result = 0;
        if(datas != null && index + TRACE_PRE_INDEX < datas.Count && datas[index + TRACE_PRE_INDEX]!= null && int.TryParse(datas[index + TRACE_PRE_INDEX].ToString(),out result))
        {
            return result;
        }
        return result;
    }

    public long GetLong(int index)
    {
        long result = 0;
        if(datas != null && index + TRACE_PRE_INDEX < datas.Count && datas[index + TRACE_PRE_INDEX]!= null && long.TryParse(datas[index + TRACE_PRE_INDEX].ToString(),out result))
        {
            return result;
        }
        return result;
    }

    public string GetString(int index)
    {
        string result = string.Empty;
        if(datas != null && index + TRACE_PRE_INDEX < datas.Count && datas[index + TRACE_PRE_INDEX]!= null )
        {
            return datas[index + TRACE_PRE_INDEX].ToString();
        }
        return result;
    }

    public string ShowInfo()
    {
        string info = "Type : " + _type.ToString() + " -- ";
        if(datas != null && datas.Count > 0)
        {
            // Starts at slot 1 because the type is printed from _type.
            for(int i = TRACE_SPEAKER_FLAG_INDEX ; i < datas.Count ; i ++)
            {
                info += string.Empty + i + ":" + datas[i] + ", ";
            }
        }
        return info;
    }
};
