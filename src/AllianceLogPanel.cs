/// <summary>
/// The alliance log's categories, as its tabs number them (AllianceLogManager.CategoryMap).
/// </summary>
public static class AllianceLogPanel
{
    public enum LOG_TYPE
    {
        MEMBER = 0,
        EVENT = 1,
        BATTLE = 2,
    }
}
