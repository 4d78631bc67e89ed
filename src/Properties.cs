
/// <summary>
/// The properties of one hero, kept by the hero's id (HeroData makes one for each hero).
/// </summary>
public class Properties
{
    private int _heroID;

    public Properties(int heroID)
    {
        _heroID = heroID;
    }
}
