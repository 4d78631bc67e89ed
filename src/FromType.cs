/// <summary>
/// Origin kind: Normal is 0 and Share is 1.
/// </summary>
public enum FromType
{
    Normal,
    Share
}
