/*
 * Holds one decoded king history entry. Decode fills the alliance tag, name, icon, portrait and
 * rank from a server Hashtable, while the caller sets IsCurrentKing and Time. UserName and
 * IsJoinAlliance depend on whether a tag was decoded.
 */
using System.Collections;

public class WonderKingUIData
{
    public bool IsCurrentKing
    {
        get;
        set;
    }

    private string _tag;

    private int _portrait;

    private string _userName;

    private int _rank;

    private string _icon;

    public long Time { get; set; }

    public int Rank 
    {
        get 
        {
            return _rank;
        }
        set 
        {
            _rank = value;
        }
    }

    /// <summary>
    /// Prefixes the alliance tag when one is set, so tag ABC and name Bob give [ABC]Bob. With no
    /// tag, the bare name is returned.
    /// </summary>
    public string UserName 
    {
        get 
        {
            if (string.IsNullOrEmpty(_tag))
            {
                return _userName;
            }
            return "[" + _tag + "]" + _userName;
        }
        set 
        {
            _userName = value;
        }
    }

    public int Portrait
    {
        get 
        {
            return _portrait;
        }
        set 
        {
            _portrait = value;
        }
    }

    public bool IsJoinAlliance 
    {
        get 
        {
            return !string.IsNullOrEmpty(_tag);
        }
    }

    public string Icon 
    {
        get 
        {
            return _icon;
        }
    }

    /// <summary>
    /// Returns false only when source is not a Hashtable, so any Hashtable succeeds, even an empty
    /// one. A missing or null key leaves its field as it was. A portrait or index that fails to
    /// parse becomes 0, because int.TryParse writes 0 on failure.
    /// </summary>
    public bool Decode(object source)
    {
        Hashtable td = source as Hashtable;
        if (td == null)
        {
            return false;
        }
        string str = string.Empty;
        if(td.ContainsKey("king_alliance_tag") &&
            td["king_alliance_tag"] != null)
        {
            _tag = td["king_alliance_tag"].ToString();
        }
        if (td.ContainsKey("king_name") &&
            td["king_name"] != null)
        {
            _userName = td["king_name"].ToString();
        }
        if (td.ContainsKey("icon") &&
            td["icon"] != null)
        {
            _icon = td["icon"].ToString();
        }
        if (td.ContainsKey("king_portrait") &&
            td["king_portrait"] != null)
        {
            str = td["king_portrait"].ToString();
            int.TryParse(str, out _portrait);
        }
        if (td.ContainsKey("king_index") &&
            td["king_index"] != null)
        {
            str = td["king_index"].ToString();
            int.TryParse(str, out _rank);
        }
        return true;
    }
}
