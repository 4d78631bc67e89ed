/// <summary>
/// Paired hooks around a recycled object's use: OnInitialize first, then OnFinalize.
/// </summary>
public interface IRecycle
{
    void OnInitialize();

    void OnFinalize();
}
