/// <summary>
/// Holds one battle-record entry: a time, the opponent's name and a win flag that starts at 1;
/// Decode leaves all fields unchanged.
/// </summary>
public class DKArenaRecodeData
{
    public int time;
    public string userName;
    public int isWin = 1;

    public void Decode(string json)
    {

    }
}
