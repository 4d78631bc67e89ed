/// <summary>
/// The kind of a council post (ParliamentInfo.positionType): civil posts, and military posts,
/// whose heroes also count for rallies.
/// </summary>
public enum ParliamentPositionType
{
    Civil = 1,
    Military = 2,
}
