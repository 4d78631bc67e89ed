/// <summary>
/// Fields for a player card, all strings; k, x and y are parsed as integers for the goto link.
/// </summary>
public class DefaultPlayerComponentData : IComponentData
{
    public string k;
    public string x;
    public string y;
    public string user_name;
    public string acronym;
    public string portrait;     // icon name -> Icon/portrait_1
    public string icon;         // custom icon
    public string power;
    public string city_defence;
    public string troopAmount;
    public string level;
}
