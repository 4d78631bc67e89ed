/// <summary>
/// An item the dragon knight finds in the dungeon and carries in its bag (a row of
/// dragon_knight_item.json).
/// </summary>
public class DragonKnightItemInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "name")]
    public string name;

    [Config(Name = "description")]
    public string description;

    [Config(Name = "image")]
    public string image;

    public string LocName
    {
        get { return Utils.XLAT(name); }
    }

    public string LocDesc
    {
        get { return Utils.XLAT(description); }
    }

    public string ImagePath
    {
        get { return "Texture/ItemIcons/" + image; }
    }
}
