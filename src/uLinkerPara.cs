/*
 * Plain parameter containers, one class per kind of link target. Most derive from the empty
 * LPBase, which lets them be passed around as that one type. LinkerPara stands apart, pairing a
 * class name with content text. Only two members, Zone and TarLvl, contain logic; both convert the
 * stored text to an integer.
 */
using UnityEngine;

/// <summary>
/// 各种通用Linker所需参数类型
/// </summary>

// 继承系列
public class LPBase
{
}

public class LPDialog : LPBase
{
    public string dType;
    public string dParaClassName;
    public string dPara;
}

public class LPBuild : LPBase
{
    public int zone;
    public string buildingType;
}

public class LPTroop : LPBase
{
    public long marchId;
}

public class LPTile : LPBase
{
    public int k;
    public int x, y;
    public bool circle;
}

// 引导聚焦所需参数
public class LinkerPara
{
    public string classname;
    public string content;
}

public class LPFocusPlot : LPBase
{
    public string zone;
    public string buildingType;

    public int Zone
    {
        // Parses the stored text on every read; int.Parse throws when the text is null, empty or
        // not an integer. The setter stores the decimal form.
        get { return int.Parse(zone); }
        set { zone = value.ToString(); }
    }
}

public class LPFocusBuilding : LPBase
{
    public string buildingType;
    public int index;
}

public class LPFocusSpecificBuilding : LPBase
{
    public long id;
}

public class LPFocusConstantBuilding : LPBase
{
    public string buildingType;
    public int index;
}

public class LPFocusButton : LPBase
{
    public string buttonName;
    public int fromback;
}

public class LPFocusBlock : LPBase
{
    public int blockid;
}

public class LPUpgrade : LPBase
{ 
    public string buildingType;
    public string tarlvl;

    public int TarLvl
    {
        // Parses like Zone: it throws on null or non-integer text, and the setter writes back the
        // decimal form.
        get { return int.Parse(tarlvl); }
        set { tarlvl = value.ToString(); }
    }
}

public class LPFocusGeneric : LPBase
{
    public string targetName;
}
