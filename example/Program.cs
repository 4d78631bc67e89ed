// The host's part: what Unity's start scene and player would do before the game's own scripts run.
public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.WriteLine("The stand-in engine is not in yet; the game cannot start.");
        return 0;
    }
}
