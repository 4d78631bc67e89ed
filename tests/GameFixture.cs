// Test helper: starts the game's server stand-in and the game as the example does (StartScene), on a
// device folder of its own, and runs frames until a condition. The engine's state is the process's,
// so the game tests share one game: mark them [Collection(GameCollection.Name)].
using System;
using System.IO;
using UnityEngine.Headless;
using Xunit;

public sealed class GameFixture : IDisposable
{
    public GameServer Server { get; }

    public GameFixture()
    {
        EngineLoop.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Server = GameServer.Start();
        Server.Log = Console.Error;
        string missing = StartScene.Open(Server.ApiUrl);
        if (missing != null) throw new InvalidOperationException("The game cannot start yet: not built: " + missing);
    }

    /// <summary>Runs frames until the condition holds (true) or maxFrames ran (false).</summary>
    public bool RunUntil(Func<bool> condition, int maxFrames = 3000)
    {
        return EngineLoop.RunUntil(condition, maxFrames);
    }

    /// <summary>Runs the start into the city: GameEngine in city mode and the public HUD up.</summary>
    public bool RunToCity(int maxFrames = 3000)
    {
        return RunUntil(() => GameEngine.Instance != null
            && GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.CityMode
            && UnityEngine.Object.FindObjectOfType<PublicHUD>() != null, maxFrames);
    }

    public void Dispose()
    {
        EngineLoop.Quit();
        Server.Dispose();
    }
}

[CollectionDefinition(Name)]
public sealed class GameCollection : ICollectionFixture<GameFixture>
{
    public const string Name = "Game";
}
