// Runs the game in this process through the host, as `dotnet run --project host` does, on a fresh data folder.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    public readonly GameHost Host = new GameHost();
    public readonly string DataDir;

    public GameRun(string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
    }

    /// <summary>Starts at the given scene and runs until it is the active one.</summary>
    public GameRun Start(string scene = "logo")
    {
        Host.Start(scene);
        return this;
    }

    public string Do(string command) => Host.Command(command);
    public string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Runs frames until the named scene is active (at most the given seconds).</summary>
    public void WaitFor(string scene, float seconds = 30f)
    {
        for (float t = 0; t < seconds && Scene != scene; t += 0.5f) Host.Command("wait 0.5");
        Assert.Equal(scene, Scene);
    }

    public void Dispose() { }
}
