/// <summary>
/// Names of the blockers shown by name through UIManager.ShowSystemBlocker (each the prefab name).
/// </summary>
public static class DialogEnum
{
    public const string CommonBlocker = "CommonBlocker";
}
