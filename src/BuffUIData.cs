
/// <summary>
/// Base buff data shared by the boost menu rows and the item list: display strings, an untyped Data
/// payload, a category and a type. By default a buff is clickable, never running and has no
/// progress or remaining time; subclasses override these.
/// </summary>
public class BuffUIData : IBuffUIData
{
    public string Icon { get; set; }
    public string Name { get; set; }
    public string IconPath { get; set; }

    public string Desc { get; set; }

    public object Data { get; set; }

    public BoostCategory _category = BoostCategory.none;

    public BoostCategory Category
    {
        get
        {
            return _category;
        }
        set
        {
            _category = value;
        }
    }

    private BoostType _type = BoostType.none;

    public BoostType Type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    public virtual bool ListenerClick()
    {
        return true;
    }
    public virtual void Refresh()
    {
    }

    public virtual int RemainTime()
    {
        return 0;
    }

    public virtual bool IsRunning()
    {
        return false;
    }

    public virtual float GetProgressValue()
    {

        return 0;
    }

    public int GetLeftCdTime()
    {
        // Only peace-shield boosts have a cooldown, read from the player's city data; every other
        // type returns 0.
        if (Type == BoostType.peaceshield)
        {
            return PlayerData.inst.playerCityData.LeftPeaceShieldCdTime;
        }

        return 0;
    }
}
