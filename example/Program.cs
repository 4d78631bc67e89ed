// The host's part: what Unity's player does before the game's own scripts run. It starts the game's
// server stand-in in-process (or takes the port of one already running: `dotnet run --project example
// [port]`), opens the start scene against it and runs the stand-in engine's loop on standard input and
// output (commands: screen, click, type, send, tap, frames, quit). Logs go to standard error.
using System;
using UnityEngine.Headless;

public static class Program
{
    public static int Main(string[] args)
    {
        GameServer server = null;
        string serverUrl;
        if (args.Length > 0)
        {
            serverUrl = "http://127.0.0.1:" + int.Parse(args[0]) + "/api/";
        }
        else
        {
            server = GameServer.Start();
            server.Log = Console.Error;
            serverUrl = server.ApiUrl;
        }
        Console.Error.WriteLine("Server stand-in: " + serverUrl);

        string missing = StartScene.Open(serverUrl);
        if (missing != null)
        {
            Console.Error.WriteLine("The game cannot start yet: not built: " + missing + ".");
            if (server != null) server.Dispose();
            return 1;
        }
        EngineLoop.Run(Console.In, Console.Out);
        if (server != null) server.Dispose();
        return 0;
    }
}
