/// <summary>
/// Uses base progress; the sprite icon type makes IconPath return empty.
/// </summary>
public class QuestAllaincePresent : BasePresent
{
    public QuestAllaincePresent()
    {
    }

    public override int IconType
    {
        get{
            return ICON_UISPRITE;
        }
    }
}
