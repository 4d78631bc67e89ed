/// <summary>
/// One entry of what a building holds ("in_building" of its city map row, {type: value}):
/// the troops or item waiting to be collected (unit or item id and count), or a value the
/// building keeps, such as "gen_boost", "store_boost", "update_time" or "slot_num".
/// </summary>
public class InBuildingData
{
    public string type;
    public string value;

    public InBuildingData(string type, string value)
    {
        this.type = type;
        this.value = value;
    }
}
